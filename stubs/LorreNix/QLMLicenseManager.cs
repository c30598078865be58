// Stand-in for the licence server's client (LorreNix.QLM). No licence server here: activation is always refused.
using UnityEngine;

namespace LorreNix.QLM
{
    public class QLMLicenseManager : MonoBehaviour
    {
        public void OpenLicenseForm()
        {
            Debug.LogError(gameObject.name + ": no licence can be activated here, the licence server is out of reach.");
        }
    }
}
