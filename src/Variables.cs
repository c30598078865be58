/// <summary>
/// The assessment's settings, chosen in the menu and read by the assessment's scripts.
/// </summary>
public class Variables
{
    public enum Exercises { SOT, CTSIB_VR, hCTSIB }

    public static Variables Instance = new Variables();

    public Exercises CurrentExercise = Exercises.SOT;
    public int TrialNumber = 3;                 // Trials per condition, up to 3
    public float ConditionDuration = 20f;       // Seconds
    public float Size = 170f;                   // Subject's height, in centimetres
    public int Age = 40;                        // Years
    public float MotionVRAmplitude = 1f;        // Sway-referencing factor of the MotionVR, from 0 to 1
    public bool APSwayOnly = false;
    public bool RandomSequenceOrder = false;
    public bool StableBetweenTrials = false;
}
