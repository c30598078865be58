using UnityEngine;

namespace LorreNix.Menu
{
    /// <summary>
    /// The informations of one of the software's exercises, shown by the menu and the update notification.
    /// </summary>
    public class SoftwareInformations : MonoBehaviour
    {
    }
}
