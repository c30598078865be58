/*
 * A singleton toggles a black overlay object and switches the environment between following the VR
 * camera and staying fixed in world space; ResetCameraSettings turns both off.
 */
using UnityEngine;

public class CameraEventsManager : MonoBehaviour
{
    public Transform VRCamera;
    public GameObject BlackFiler;
    public Transform EnvironmentRoot;

    public static CameraEventsManager instance;

    void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }


    public void SetBlackFiler(bool enabled)
    {
        BlackFiler.SetActive(enabled);
    }


    public void SetSwayReferencedCamera(bool enabled)
    {
        // Parenting to the camera makes the environment move with the head; by default SetParent
        // keeps the current world pose at that moment.
        EnvironmentRoot.SetParent(enabled == true ? VRCamera : null);

        // After unparenting, the root snaps back to the world origin with zero rotation, so
        // offsets gained while following the camera do not carry over.
        if (enabled == false)
        {
            EnvironmentRoot.transform.position = Vector3.zero;
            EnvironmentRoot.transform.eulerAngles = Vector3.zero;
        }
    }


    public void ResetCameraSettings()
    {
        SetBlackFiler(false);
        SetSwayReferencedCamera(false);
    }
}
