/*
 * Holds a public SoftwareInformations reference and has no behaviour of its own.
 */
using UnityEngine;

namespace LorreNix.Menu
{
    public class UpdateNotificationManager : MonoBehaviour
    {
        public SoftwareInformations softwareInformations;
    }
}
