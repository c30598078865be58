// Stand-in for the LorreNix platform package: the StaticVR balance platform. No device here:
// the host writes the platform's latest reading, from the device or from a recording.
using UnityEngine;

namespace LorreNix.PlatformPackage.StaticVR
{
    public class StaticVR_Manager : MonoBehaviour
    {
        public static StaticVR_Manager instance;
        public bool PopUpsActive = true;

        void Awake()
        {
            instance = this;
        }

        public static class Input
        {
            // The latest reading of the centre of pressure, each axis in [-1, 1].
            public static Vector2 Reading;

            public static Vector2 GetAxis(bool normalized) => Reading;
        }
    }

    public static class StaticVR_ModelInfo
    {
        // Plate dimensions in millimetres: the plate, and the gap beside it.
        public static Vector2 motionVRSize = new Vector2(460f, 460f);
        public static Vector2 motionVRGap = new Vector2(40f, 0f);
    }
}

namespace LorreNix.PlatformPackage
{
    public class SubPlatformPanel_UIManager : MonoBehaviour
    {
        public static SubPlatformPanel_UIManager instance;

        void Awake()
        {
            instance = this;
        }
    }
}
