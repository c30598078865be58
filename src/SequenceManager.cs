using System.Collections;
using UnityEngine;
using LorreNix.PlatformPackage;
using LorreNix.PlatformPackage.StaticVR;

public class SequenceManager : MonoBehaviour
{
    #region Variables

    // Referencce to the number of different sensory conditions of the assessment. 
    public const int conditionNumber = 6;

    // Contains the current sequence in the form
    // E.G -> 0 = Eyes opened, on stable surface ; 4 = Eyes closed, on foam ; 5 = Sway referenced vision, on foam
    private int[] ConditionsSequence;
    private int currentSequenceIndex;
    private int currentCondition;
    private int[] trialsPerCondition;
    private bool sequenceIsRunning;
    private float elapsedTime;

    private bool ellipseDone;

    // Instance
    public static SequenceManager instance = null;

    #endregion

    #region Methods

    #region Callbacks

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // This removes only the component, not its GameObject.
            Destroy(this);
        }

        // The sequence must exist before InitVariables reads its first entry. With TrialNumber 0
        // the array is empty and that read throws.
        InitConditionsSequence();
        InitVariables();
    }

    private void Update()
    {
        if (sequenceIsRunning)
        {
            // Updates the timer
            elapsedTime += Time.deltaTime;

            // The image fills.
            SetCurrentTimerSlider(elapsedTime / Variables.Instance.ConditionDuration);

            // If the timer ends, end the condition.
            if (elapsedTime >= Variables.Instance.ConditionDuration)
            {
                StartCoroutine(EndTrial());
            }
        }
    }

    private void FixedUpdate()
    {
        if (sequenceIsRunning)
        {
            // Samples at the fixed timestep, stamped with elapsedTime as last advanced in Update.
            DataOutputManager.instance.AddValue(elapsedTime, DataInputManager.instance.GetCurrentData(), currentCondition, GetCurrentTrialNumber());
            StatokinesigramDrawer.instance.DrawPoint(DataOutputManager.instance.GetLastValue(currentCondition, GetCurrentTrialNumber()));
        }
    }

    #endregion

    #region Getters

    /// <summary>
    /// Gets the current condition.
    /// </summary>
    /// <returns></returns>
    public int GetCurrentCondition()
    {
        return currentCondition;
    }

    /// <summary>
    /// Gets the next condition.
    /// </summary>
    /// <returns></returns>
    public int GetNextCondition()
    {
        if (GetCurrentTrialNumber() < Variables.Instance.TrialNumber)
        {
            return GetCurrentCondition();
        }

        // Steps to the next condition index, not the next sequence entry, capped at
        // conditionNumber - 1. For example, after the last trial of condition 5 this still returns
        // 5.
        return Mathf.Min(Mathf.Min(GetCurrentCondition() + 1, SequenceManager.conditionNumber - 1), SequenceManager.conditionNumber);
    }

    /// <summary>
    /// Gets the previous condition.
    /// </summary>
    /// <returns></returns>
    public int GetPreviousCondition()
    {
        if (currentSequenceIndex > 0)
        {
            return ConditionsSequence[currentSequenceIndex - 1];
        }
        else
        {
            // At the start this returns 0, so the first condition is compared against condition 0.
            return 0;
        }       
    }

    /// <summary>
    /// Gets the current trial number of the current condition.
    /// </summary>
    /// <returns></returns>
    public int GetCurrentTrialNumber()
    {
        return trialsPerCondition[currentCondition];
    }

    /// <summary>
    /// Gets the previous trial number of the given condition.
    /// </summary>
    /// <param name="condition"></param>
    /// <returns></returns>
    public int GetPreviousTrialNumber(int condition)
    {
        return trialsPerCondition[condition] - 1;
    }

    /// <summary>
    /// Returns true when the sequence has reached its final index.
    /// </summary>
    /// <returns></returns>
    public bool AssessmentIsOver()
    {
        return currentSequenceIndex >= ConditionsSequence.Length;
    }

    #endregion

    #region Initializers

    /// <summary>
    /// Initialises the conditions sequence.
    /// </summary>
    private void InitConditionsSequence()
    {
        // The total sequence has a length equal to the number of trials * the number of conditions.
        ConditionsSequence = new int[Variables.Instance.TrialNumber * conditionNumber];

        // Creates an array where each value corresponds to the index of the condition.
        // For example : [ 0, 0, 0, 1, 1, 1, 2, 2, 2 ] or [ 3, 3, 3, 4, 4, 4, 5, 5, 5 ]
        int index = 0;
        for (int i = 0; i < conditionNumber; i++)
        {
            for (int j = 0; j < Variables.Instance.TrialNumber; j++)
            {
                ConditionsSequence[index] = i;
                index++;
            }
        }

        // If the user clicked on the "randomise" checkbox, randomize the sequence.
        if (Variables.Instance.RandomSequenceOrder)
        {
            RandomizeSequence(ConditionsSequence);
        }
    }

    /// <summary>
    /// Initialises variables.
    /// </summary>
    private void InitVariables()
    {
        // Sets da base variables.
        currentSequenceIndex = 0;
        currentCondition = ConditionsSequence[currentSequenceIndex];
        trialsPerCondition = new int[conditionNumber];
        elapsedTime = 0f;
    }

    /// <summary>
    /// Initialises the condition (plays the eyes instructions, toggles the screen filter and the sway referenced camera).
    /// </summary>
    private void InitCondition()
    {
        // Conditions 1 and 4 are the eyes-closed ones. The close instruction plays only on
        // entering them from another condition, and the open instruction only on leaving them, so
        // moving between 1 and 4 plays nothing.
        if ((currentCondition == 1 || currentCondition == 4) && (GetPreviousCondition() != 4 && GetPreviousCondition() != 1))
        {
            AudioManager.instance.PlayCloseEyes();
        }
        else if ((currentCondition != 1 && currentCondition != 4) && (GetPreviousCondition() == 4 || GetPreviousCondition() == 1))
        {
            AudioManager.instance.PlayOpenEyes();
        }

        CameraEventsManager.instance.SetBlackFiler(currentCondition == 1 || currentCondition == 4);
        CameraEventsManager.instance.SetSwayReferencedCamera(currentCondition == 2 || currentCondition == 5);

        if (Variables.Instance.CurrentExercise == Variables.Exercises.SOT)
        { 
            // In SOT, conditions 3 to 5 turn on the sway-referenced mode here, and SetNextTrial
            // turns it off for conditions 0 to 2.
            if (currentCondition > 2)
                MotionVREventsManager.instance.EnableSwayReferenced();
        }
    }

    #endregion
    #region Settings

    /// <summary>
    /// Randomizes the sequence.
    /// </summary>
    /// <param name="array"></param>
    private static void RandomizeSequence(int[] array)
    {
        // Randomizes the order of the entries without align constraints.
        int n = array.Length;
        for (int i = n - 1; i > 0; i--)
        {
            // NextInt is inclusive at the start and exclusive at the end so I use Random.Range 
            int j = Random.Range(0, i);
            int swap = array[i];
            array[i] = array[j];
            array[j] = swap;
        }

        // Moves a trial of the first condition to the first entry, then a trial of the second condition to the second entry.
        int firstIndex = System.Array.IndexOf(array, 0);
        int tmp = array[0];
        array[0] = array[firstIndex];
        array[firstIndex] = tmp;

        int secondIndex = System.Array.IndexOf(array, 1);
        tmp = array[1];
        array[1] = array[secondIndex];
        array[secondIndex] = tmp;
    }

    #endregion
    #region Trial Logic

    /// <summary>
    /// Setups the next trial.
    /// </summary>
    private void SetNextTrial()
    {
        currentCondition = ConditionsSequence[currentSequenceIndex];
        // Incremented before any UI call, so trial numbers are 1-based while a trial runs and 0
        // before the first one.
        trialsPerCondition[currentCondition]++;
        RefreshConditionsUI();

        if (Variables.Instance.CurrentExercise == Variables.Exercises.SOT)
        {
            if (currentCondition < 3)
                MotionVREventsManager.instance.DisableSwayReferenced();
        }
    }

    /// <summary>
    /// Begins the trial.
    /// </summary>
    public void StartTrial()
    {
        UIManager.instance.FallButton.SetActive(true);

        // Switch to the next trial.
        if (!AssessmentIsOver())
        {
            // SetNextTrial must run first because InitCondition reads the updated
            // currentCondition.
            SetNextTrial();
            InitCondition();
            sequenceIsRunning = true;
        }

        // Finish the assessment.
        else
        {
            SubPlatformPanel_UIManager.instance.gameObject.SetActive(false);
            StaticVR_Manager.instance.PopUpsActive = false;
            UIManager.instance.LoadingPanel.SetActive(true);
            DataOutputManager.instance.ProcessAllAnalysis();
        }
    }

    /// <summary>
    /// Ends the trial.
    /// </summary>
    private IEnumerator EndTrial()
    {
        // Cleared before the first yield, which Unity runs inside StartCoroutine, so Update starts
        // only one EndTrial per timer expiry and FixedUpdate stops recording.
        sequenceIsRunning = false;
        elapsedTime = 0;
        UIManager.instance.FallButton.SetActive(false);

        if (Variables.Instance.StableBetweenTrials == true)
        {
            MotionVREventsManager.instance.DisableSwayReferenced();
        }

        StatokinesigramDrawer.instance.DrawEllipse(currentCondition, GetCurrentTrialNumber());

        // Polls once per frame until EllipseIsDone is called; the scoring and saving below run
        // only after the ellipse is drawn.
        while (ellipseDone == false)
        {
            yield return new WaitForEndOfFrame();
        }
        // Reset here so the next trial waits for its own ellipse.
        ellipseDone = false;
        EquilibriumScore.instance.SetEquilibriumScore(currentCondition, GetCurrentTrialNumber());
        DataOutputManager.instance.SaveStatokinesigram(currentCondition, GetCurrentTrialNumber());
        DataOutputManager.instance.SetVelocity(currentCondition, GetCurrentTrialNumber());
        StatokinesigramDrawer.instance.ClearPoints();

        // The index moves past the finished trial, but currentCondition is unchanged, so the UI
        // below still marks the trial that just ended.
        currentSequenceIndex++;
        MarkCurrentTrialDone();

        // Camera settings are reset only when more trials remain; after the last one, sway
        // referencing is turned off instead.
        if (currentSequenceIndex < ConditionsSequence.Length)
        {
            CameraEventsManager.instance.ResetCameraSettings();
        }
        else
        {
            MotionVREventsManager.instance.DisableSwayReferenced();

        }

        UIManager.instance.NotificationEndTrial.SetActive(true);
    }

    /// <summary>
    /// Restarts the previous trial.
    /// </summary>
    public void RestartPreviousTrial()
    {
        // These run while currentCondition and the trial count still point at the trial that just
        // ended, so the LED, positions and fall flag of that trial are cleared.
        MarkCurrentTrialUndone();
        DataOutputManager.instance.ClearPositions(currentCondition, GetCurrentTrialNumber());
        DataOutputManager.instance.SetFall(false, currentCondition, GetCurrentTrialNumber());
        RefreshConditionsUI();
        trialsPerCondition[currentCondition]--;
        // Must follow EndTrial having advanced the index; at index 0 this pre-decrement gives -1
        // and the array access throws. StartTrial then increments the trial count again, so the
        // same trial slot is recorded anew.
        currentCondition = ConditionsSequence[--currentSequenceIndex];
        StartTrial();
    }

    /// <summary>
    /// Sets the fall state of the current condition and trial number.
    /// </summary>
    /// <param name="condition"></param>
    /// <param name="trial"></param>
    /// <param name="hasFallen"></param>
    public void SetFall(int condition, int trial, bool hasFallen)
    {
        DataOutputManager.instance.SetFall(hasFallen, condition, trial);
        LeftPanelUIManager.instance.ConditionPanels[condition].SetFall(condition, trial, hasFallen);
    }

    /// <summary>
    /// Toggles the fall state of the current condition and trial number. Returns true if the subject has fallen.
    /// </summary>
    /// <param name="condition"></param>
    /// <param name="trial"></param>
    /// <returns></returns>
    public bool ToggleFall(int condition, int trial)
    {
        bool hasFallen = !DataOutputManager.instance.HasFallen(condition, trial);
        SetFall(condition, trial, hasFallen);
        return hasFallen;
    }

    /// <summary>
    /// Logs a fall and end the current trial.
    /// </summary>
    public void InterruptTrial()
    {
        // The fall is stored before EndTrial saves this trial's data.
        SetFall(currentCondition, GetCurrentTrialNumber(), true);
        StartCoroutine(EndTrial());
    }


    #region Setters

    /// <summary>
    /// Sets the ellipse as done
    /// </summary>
    public void EllipseIsDone()
    {
        ellipseDone = true;

    }

    #endregion
    #region UI Methods

    /// <summary>
    /// *Refreshes the visual ui in accordance to the current condition.
    /// </summary>
    private void RefreshConditionsUI()
    {
        HighlightCurrentCondition();
        HighlightCurrentTrial();
    }

    /// <summary>
    /// *Highlights the current condition on the UI.
    /// </summary>
    private void HighlightCurrentCondition()
    {
        LeftPanelUIManager.instance.HighlightPanel(currentCondition);
    }

    /// <summary>
    /// *Highlights the current trial on the UI.
    /// </summary>
    private void HighlightCurrentTrial()
    {
        LeftPanelUIManager.instance.ConditionPanels[currentCondition].BlinkLED(GetCurrentTrialNumber());
    }

    /// <summary>
    /// *Marks the current trial as done on the UI.
    /// </summary>
    private void MarkCurrentTrialDone()
    {
        LeftPanelUIManager.instance.ConditionPanels[currentCondition].SetLEDValidated(GetCurrentTrialNumber());
        // The equilibrium is read with the trial number minus one, while the other calls here pass
        // the 1-based trial number.
        LeftPanelUIManager.instance.ConditionPanels[currentCondition].SetScore(currentCondition, GetCurrentTrialNumber(), DataOutputManager.instance.GetEquilibrium(GetCurrentCondition(), GetCurrentTrialNumber() - 1));
    }

    /// <summary>
    /// *Marks the current trial as undone on the UI.
    /// </summary>
    private void MarkCurrentTrialUndone()
    {
        LeftPanelUIManager.instance.ConditionPanels[currentCondition].SetLEDOff(GetCurrentTrialNumber());
        LeftPanelUIManager.instance.ConditionPanels[currentCondition].SetScore(currentCondition, GetCurrentTrialNumber(), 0.0f);
    }

    /// <summary>
    /// *Updates the current timer feedback slider value.
    /// </summary>
    /// <param name="newValue"></param>
    private void SetCurrentTimerSlider(float newValue)
    {
        LeftPanelUIManager.instance.ConditionPanels[currentCondition].SetTimerFeedbackSlider(newValue);
    }

    #endregion

    #endregion

    #endregion
}
