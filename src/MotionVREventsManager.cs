/*
 * Drives the MotionVR platform's sway-referenced mode. At start it turns on flexible mode and
 * activates MotionVR only for the SOT exercise. On request it ramps the motion factors over two
 * seconds, either toward the stored amplitude or down to zero. SetFactorWhenEnabled stores that
 * amplitude as a fraction, and the enable ramp reads it as its target.
 */
using UnityEngine;
using LorreNix.PlatformPackage.MotionVR;
using System.Collections;
using LorreNix.PlatformPackage;

public class MotionVREventsManager : MonoBehaviour
{
    #region Variables

    // Instance
    public static MotionVREventsManager instance;
    private readonly float transitionDuration = 2.0f;

    #region Init
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroys only this component, not its GameObject, so the first instance keeps the
            // static reference.
            Destroy(this);
        }
    }

    private IEnumerator Start()
    {
        // Waits until the end of the first frame before reading MotionVR_Manager.instance and
        // Variables.Instance.
        yield return new WaitForEndOfFrame();

        MotionVR_Manager.instance.FlexibleMode.isFlexibleModeEnable = Variables.Instance.CurrentExercise == Variables.Exercises.SOT;

        if (Variables.Instance.CurrentExercise == Variables.Exercises.SOT) 
        {
            if (MotionVR_Manager.instance.isActive == false)
            {
                MotionVR_Manager.Activate();
            }
        }
    }   
    #endregion

    #region Callbacks
    public void SetFactorWhenEnabled(float newValue)
    {
        // Converts a percentage to a fraction, so 50 becomes 0.5. An enable ramp in progress reads
        // this value every frame, so changing it moves that ramp's target mid-way.
        Variables.Instance.MotionVRAmplitude = newValue / 100f;
    }
    #endregion

    #region Methods
    public void EnableSwayReferenced() => StartCoroutine(EnableSwayReferencedCoroutine());
    public void DisableSwayReferenced() => StartCoroutine(DisableSwayReferencedCoroutine());

    private IEnumerator EnableSwayReferencedCoroutine()
    {
        // Starts from the current front factor. With start 0 and amplitude 0.5, at 1 s t is 0.5
        // and every factor is set to 0.25.
        for (float elapsedTime = 0f, startFactor = MotionVR_Manager.GetCurrentFactors().factor_Front; elapsedTime < transitionDuration; elapsedTime += Time.deltaTime)
        {
            SetMotionVRFactors(Mathf.Lerp(startFactor, Variables.Instance.MotionVRAmplitude, elapsedTime / transitionDuration));

            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator DisableSwayReferencedCoroutine()
    {
        for (float elapsedTime = 0f, startFactor = MotionVR_Manager.GetCurrentFactors().factor_Front; elapsedTime < transitionDuration; elapsedTime += Time.deltaTime)
        {
            SetMotionVRFactors(Mathf.Lerp(startFactor, 0f, elapsedTime / transitionDuration));

            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// Writes the same value to each factor on the object returned by GetCurrentFactors.
    /// </summary>
    private void SetMotionVRFactors(float newFactor)
    {
        MotionVR_Manager.GetCurrentFactors().factor_Front = newFactor;
        MotionVR_Manager.GetCurrentFactors().factor_Rear = newFactor;

        // When only anterior-posterior sway is wanted, left, right, up and down keep whatever
        // values they already had.
        if (Variables.Instance.APSwayOnly == false)
        {
            MotionVR_Manager.GetCurrentFactors().factor_Left = newFactor;
            MotionVR_Manager.GetCurrentFactors().factor_Right = newFactor;
            MotionVR_Manager.GetCurrentFactors().factor_Up = newFactor;
            MotionVR_Manager.GetCurrentFactors().factor_Down = newFactor;
        }
    }
    #endregion
    #endregion
}
