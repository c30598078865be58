// Stand-in for the LorreNix platform package: the MotionVR motion platform. No device here:
// the manager keeps its mode, its activation and the sway-referencing factors that it is given.
using UnityEngine;

namespace LorreNix.PlatformPackage.MotionVR
{
    public class MotionVR_Manager : MonoBehaviour
    {
        public class Flexible
        {
            public bool isFlexibleModeEnable;
        }

        public class Factors
        {
            public float factor_Front, factor_Rear, factor_Left, factor_Right, factor_Up, factor_Down;
        }

        public static MotionVR_Manager instance;
        public Flexible FlexibleMode = new Flexible();
        public bool isActive;
        readonly Factors factors = new Factors();

        void Awake()
        {
            instance = this;
        }

        public static void Activate()
        {
            instance.isActive = true;
            Debug.Log("MotionVR activated.");
        }

        public static Factors GetCurrentFactors() => instance.factors;
    }
}
