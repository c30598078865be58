/*
 * A singleton supplies the current two-axis balance input. For hCTSIB it estimates a centre of
 * gravity from the headset position and rescales it into the same -1 to 1 range the StaticVR
 * platform reports. For other exercises it reads the platform axis directly.
 */
using System.Collections;
using UnityEngine;
using LorreNix.PlatformPackage.StaticVR;

public class DataInputManager : MonoBehaviour
{
    public Transform MainCamera;

    private Vector3 gravityCenter;

    public float StaticVRHalfWidth { get; private set; }
    public float StaticVRHalfLength { get; private set; }


    public static DataInputManager instance;

    void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }

    /// <summary>
    /// This waits until the end of the first frame before reading the platform model size; until
    /// then both half extents stay 0.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        
        // The width includes the gap between plates; each sum is halved and divided by 1000.
        StaticVRHalfWidth = (StaticVR_ModelInfo.motionVRSize.x + StaticVR_ModelInfo.motionVRGap.x) / 2000f;
        StaticVRHalfLength = StaticVR_ModelInfo.motionVRSize.y / 2000f;
    }


    public Vector2 GetCurrentData()
    {
        if (Variables.Instance.CurrentExercise == Variables.Exercises.hCTSIB)
            return GetValueFromHeadset();
        else
            return StaticVR_Manager.Input.GetAxis(true);
    }

    private Vector2 GetValueFromHeadset()
    {
        gravityCenter = GetCoGFromHeadset();
        // Only the horizontal x and z of the estimate are passed on; the height is dropped.
        return SimulateStaticVROutput(new Vector2(gravityCenter.x, gravityCenter.z));
    }

    public Vector3 GetCoGFromHeadset()
    {
        // This is the point 55.27% of the way from the world origin to the camera: a camera at
        // (0.1, 1.7, 0.05) gives (0.05527, 0.93959, 0.027635).
        return Vector3.Lerp(Vector3.zero, MainCamera.position, Constant.gravityCenterRatio);
    }

    /// <summary>
    /// This maps the range from minus half to plus half linearly onto -1 to 1 and clamps anything
    /// outside it. With a half width of 0.25, x = 0.05527 gives 0.61054 after InverseLerp, then
    /// 0.22108.
    /// </summary>
    private Vector2 SimulateStaticVROutput(Vector2 gravityCenter)
    {
        return new Vector2(Mathf.Clamp01(Mathf.InverseLerp(-StaticVRHalfWidth, StaticVRHalfWidth, gravityCenter.x)) * 2f - 1f,
                            Mathf.Clamp01(Mathf.InverseLerp(-StaticVRHalfLength, StaticVRHalfLength, gravityCenter.y)) * 2f - 1f);
    }


    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(MainCamera.position, 0.1f);
        // This draws the centre of gravity last stored by GetValueFromHeadset, not a freshly
        // computed one.
        Gizmos.DrawSphere(gravityCenter, 0.1f);
        Gizmos.DrawLine(Vector3.zero, MainCamera.position);
    }
}
