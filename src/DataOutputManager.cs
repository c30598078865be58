/*
 * Stores and analyses balance-test recordings for a grid of six conditions, each with a number of
 * trials read from Variables.Instance.TrialNumber at Start. Recording code appends time-stamped
 * sway samples with AddValue, then sets the fall flag, equilibrium score, velocity and
 * statokinesigram snapshot per trial. Reporting code reads these back to build averages, the
 * composite score and sensory ratios, while ProcessAllAnalysis starts the other result components
 * and the asynchronous wavelet and polar images, whose callbacks write textures back into the same
 * per-trial records. Some methods take a zero-based trial index and others a one-based one (they
 * subtract 1), so callers must match each method's convention.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorreNix.MathFunctions;

public class DataOutputManager : MonoBehaviour
{
    /// <summary>
    /// One recorded sample: the time passed to AddValue and the raw sway value, which the rest of
    /// the class treats as lying in [-1, 1] on each axis.
    /// </summary>
    public struct Position
    {
        public float Time;
        public Vector2 Value;

        public Position(float time, Vector2 value)
        {
            Time = time;
            Value = value;
        }
    }

    /// <summary>
    /// Holds one record per trial of a condition, all created up front so every index from 0 to
    /// trialNumber - 1 is valid.
    /// </summary>
    public class ConditionOutputData
    {
        public TrialOutputData[] TrialsOutput;

        public ConditionOutputData(int trialNumber)
        {
            TrialsOutput = new TrialOutputData[trialNumber];

            for (int i = 0; i < trialNumber; i++)
            {
                TrialsOutput[i] = new TrialOutputData();
            }
        }
    }

    public class TrialOutputData
    {
        public List<Position> Positions;
        public bool Fall;
        public float EquilibriumScore;
        public Texture2D Statokinesigram;
        public float Velocity;
        public Texture2D WaveletAP;
        public Texture2D WaveletML;
        public Texture2D Polar;

        /// <summary>
        /// Each trial allocates four 1024x1024 RGB24 textures; the wavelet and polar ones are later
        /// replaced by reference rather than written into.
        /// </summary>
        public TrialOutputData()
        {
            Positions = new List<Position>();
            Fall = false;
            Statokinesigram = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
            WaveletAP = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
            WaveletML = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
            Polar = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
        }
    }

    public Gradient WaveletColors;
    public Gradient PolarColors;
    public static DataOutputManager instance;
    private ConditionOutputData[] conditionOutput;

    /// <summary>
    /// Keeps the first instance as the shared singleton; a later duplicate removes only this
    /// component, not its GameObject.
    /// </summary>
    void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }

    /// <summary>
    /// Variables.Instance must already hold the final TrialNumber here, because the per-condition
    /// arrays are sized once and never resized.
    /// </summary>
    private void Start()
    {
        conditionOutput = new ConditionOutputData[6];

        for (int i = 0; i < 6; i++)
        {
            conditionOutput[i] = new ConditionOutputData(Variables.Instance.TrialNumber);
        }
    }

    /// <summary>
    /// Zero-based trial. Returns the stored list itself, so changes made by the caller alter the
    /// recorded data.
    /// </summary>
    public List<Position> GetPositions(int condition, int trial)
    {
        return conditionOutput[condition].TrialsOutput[trial].Positions;
    }

    /// <summary>
    /// Zero-based trial. Maps each raw value from [-1, 1] to [0, 1] with Normalize01, in recording
    /// order.
    /// </summary>
    public List<Vector2> GetPositions01(int condition, int trial)
    {
        List<Vector2> vector = new List<Vector2>();
        for (int i = 0; i < GetPositions(condition, trial).Count; i++)
        {
            vector.Add(Normalize01(conditionOutput[condition].TrialsOutput[trial].Positions[i].Value));
        }
        return vector;
    }

    /// <summary>
    /// Zero-based trial. Mean of the raw values; with no samples it divides zero by a zero count
    /// and the components come out NaN.
    /// </summary>
    public Vector2 GetPositionsAverage(int condition, int trial)
    {
        Vector2 average = Vector2.zero;
        int count = 0;
        foreach (var element in GetPositions(condition, trial))
        {
            average += element.Value;
            count++;
        }
        return average /= count;
    }

    public List<Vector2> GetValues(int condition, int trial)
    {
        List<Vector2> vector = new List<Vector2>();

        foreach (var position in conditionOutput[condition].TrialsOutput[trial].Positions)
        {
            vector.Add(position.Value);
        }
        return vector;
    }

    /// <summary>
    /// One-based trial: trial 1 reads the first record.
    /// </summary>
    public bool HasFallen(int condition, int trial)
    {
        return conditionOutput[condition].TrialsOutput[trial - 1].Fall;
    }

    public Texture2D GetStatokinesigram(int condition, int trial)
    {
        return conditionOutput[condition].TrialsOutput[trial].Statokinesigram;
    }

    /// <summary>
    /// Zero-based trial; the value is whatever SetVelocity last stored, 0 if never set.
    /// </summary>
    public float GetTrialVelocity(int condition, int trial)
    {
        return conditionOutput[condition].TrialsOutput[trial].Velocity;
    }

    /// <summary>
    /// Get the Condition (all trials) Velocity averaging
    /// </summary>
    public float GetConditionVelocity(int condition)
    {
        float average = 0f;
        // Counts i from 1 but passes i - 1, so it reads the zero-based trials 0 to TrialNumber -
        // 1.
        for (int i = 1; i <= Variables.Instance.TrialNumber; i++)
        {
            average += GetTrialVelocity(condition, i - 1);
        }
        return average /= Variables.Instance.TrialNumber;
    }

    public Texture2D GetWaveletAP(int condition, int trial)
    {
        return conditionOutput[condition].TrialsOutput[trial].WaveletAP;
    }

    public Texture2D GetWaveletML(int condition, int trial)
    {
        return conditionOutput[condition].TrialsOutput[trial].WaveletML;
    }

    public Texture2D GetPolar(int condition, int trial)
    {
        return conditionOutput[condition].TrialsOutput[trial].Polar;
    }

    /// <summary>
    /// Zero-based trial. A fallen trial scores 0 regardless of any stored score.
    /// </summary>
    public float GetEquilibrium(int condition, int trial)
    {
        if (conditionOutput[condition].TrialsOutput[trial].Fall)
            return 0f;
        else
            return conditionOutput[condition].TrialsOutput[trial].EquilibriumScore;
    }

    /// <summary>
    /// Mean of GetEquilibrium over every trial of the condition, so falls pull the average down as
    /// zeros.
    /// </summary>
    public float GetAverage(int condition)
    {
        float average = 0;

        for (int i = 0; i < Variables.Instance.TrialNumber; i++)
        {
            average += GetEquilibrium(condition, i);
        }

        average = average / Variables.Instance.TrialNumber;
        return average;
    }

    /// <summary>
    /// Conditions 0 and 1 contribute one averaged value each, while conditions 2 to 5 contribute
    /// every trial separately; the divisor matches that count. With 3 trials it is 2 + 3 * 4 = 14
    /// values.
    /// </summary>
    public float GetCompositeScore()
    {
        float score = GetAverage(0) + GetAverage(1);

        for (int i = 2; i < 6; i++)
        {
            for (int j = 0; j < Variables.Instance.TrialNumber; j++)
            {
                score += GetEquilibrium(i, j);
            }
        }
        Debug.Log(score);
        return score / (2 + (Variables.Instance.TrialNumber * 4));
    }

    /// <summary>
    /// One-based trial. ReadPixels copies from whichever RenderTexture is active, so the renderer
    /// must be made active first, and Apply uploads the copied pixels so the texture shows them.
    /// </summary>
    public void SaveStatokinesigram(int condition, int trial)
    {
        RenderTexture.active = StatokinesigramDrawer.instance.StatokinesigramRenderer;
        conditionOutput[condition].TrialsOutput[trial - 1].Statokinesigram.ReadPixels(
            new Rect(0, 0, StatokinesigramDrawer.instance.StatokinesigramRenderer.width, StatokinesigramDrawer.instance.StatokinesigramRenderer.height), 0, 0);
        conditionOutput[condition].TrialsOutput[trial - 1].Statokinesigram.Apply();
    }

    /// <summary>
    /// One-based trial; samples are appended in call order and never sorted by time.
    /// </summary>
    public void AddValue(float currentTime, Vector2 newPosition, int condition, int trial)
    {
        conditionOutput[condition].TrialsOutput[trial - 1].Positions.Add(new Position(currentTime, newPosition));
    }

    /// <summary>
    /// One-based trial. Ignored once the trial is marked fallen, so marking a fall before scoring
    /// leaves the score unwritten; otherwise it is clamped to [0, 100].
    /// </summary>
    public void SetEquilibrium(float score, int condition, int trial)
    {
        if (!HasFallen(condition, trial))
            conditionOutput[condition].TrialsOutput[trial - 1].EquilibriumScore = Mathf.Clamp(score, 0, 100);
    }

    public void SetFall(bool fall, int condition, int trial)
    {
        conditionOutput[condition].TrialsOutput[trial - 1].Fall = fall;
    }

    /// <summary>
    /// Flips the one-based trial's fall flag and returns the new state.
    /// </summary>
    public bool ToggleFall(int condition, int trial)
    {
        SetFall(!HasFallen(condition, trial), condition, trial);
        return HasFallen(condition, trial);
    }

    /// <summary>
    /// One-based trial. Sums the sway angle between each pair of consecutive samples after scaling
    /// them with ValueToPosition; the first loop pass compares the first sample with itself and
    /// adds 0. The total angle is divided by the configured condition duration, not by the span of
    /// the recorded times.
    /// </summary>
    public void SetVelocity(int condition, int trial)
    {
        if (conditionOutput[condition].TrialsOutput[trial - 1].Positions.Count == 0)
        {
            throw new System.Exception("Trying to set Velocity of an empty trial.");
        }

        float distance = 0f;
        Vector2 currentPosition = ValueToPosition(conditionOutput[condition].TrialsOutput[trial - 1].Positions[0].Value);

        foreach (var item in conditionOutput[condition].TrialsOutput[trial - 1].Positions)
        {
            distance += DistanceToSwayAngle(Vector2.Distance(currentPosition, ValueToPosition(item.Value)));
            currentPosition = ValueToPosition(item.Value);
        }

        conditionOutput[condition].TrialsOutput[trial - 1].Velocity = distance / (Variables.Instance.ConditionDuration);
    }

    /// <summary>
    /// One-based trial; an empty trial has no last element and the index lookup fails.
    /// </summary>
    public Vector2 GetLastValue(int condition, int trial)
    {
        return conditionOutput[condition].TrialsOutput[trial - 1].Positions[conditionOutput[condition].TrialsOutput[trial - 1].Positions.Count - 1].Value;
    }

    /// <summary>
    /// One-based trial. Picks the sample farthest from the origin; ties keep the earlier sample,
    /// and an empty trial returns zero.
    /// </summary>
    public Vector2 GetFarthestValues(int condition, int trial)
    {
        Vector2 currentMax = Vector2.zero;
        float currentDistance = 0f;

        foreach (var position in conditionOutput[condition].TrialsOutput[trial - 1].Positions)
        {
            float distance = Vector2.Distance(Vector2.zero, position.Value);
            if (distance > currentDistance)
            {
                currentMax = position.Value;
                currentDistance = distance;
            }
        }
        return currentMax;
    }

    /// <summary>
    /// One-based trial. Picks the sample nearest the origin; an empty trial returns a vector of
    /// positive infinities.
    /// </summary>
    public Vector2 GetClosestValues(int condition, int trial)
    {
        Vector2 currentMin = Vector2.one * Mathf.Infinity;
        float currentDistance = Mathf.Infinity;

        foreach (var position in conditionOutput[condition].TrialsOutput[trial - 1].Positions)
        {
            float distance = Vector2.Distance(Vector2.zero, position.Value);
            if (distance < currentDistance)
            {
                currentMin = position.Value;
                currentDistance = distance;
            }
        }
        return currentMin;
    }

    /// <summary>
    /// One-based trial. Maximum taken per axis independently, so x and y may come from different
    /// samples; empty yields negative infinities.
    /// </summary>
    public Vector2 GetMaxValues(int condition, int trial)
    {
        Vector2 maxOutput = Vector2.one * Mathf.NegativeInfinity;
        foreach (var position in conditionOutput[condition].TrialsOutput[trial - 1].Positions)
        {
            if (position.Value.x > maxOutput.x)
                maxOutput.x = position.Value.x;
            if (position.Value.y > maxOutput.y)
                maxOutput.y = position.Value.y;
        }

        return maxOutput;
    }

    /// <summary>
    /// One-based trial. Per-axis minimum, like GetMaxValues; empty yields positive infinities.
    /// </summary>
    public Vector2 GetMinValues(int condition, int trial)
    {
        Vector2 minOutput = Vector2.one * Mathf.Infinity;
        foreach (var position in conditionOutput[condition].TrialsOutput[trial - 1].Positions)
        {
            if (position.Value.x < minOutput.x)
                minOutput.x = position.Value.x;
            if (position.Value.y < minOutput.y)
                minOutput.y = position.Value.y;
        }

        return minOutput;
    }

    public void ClearPositions(int condition, int trial)
    {
        conditionOutput[condition].TrialsOutput[trial - 1].Positions.Clear();
    }

    /// <summary>
    /// Convert the provided distance into the angle between the normal axis and the sway axis.
    /// </summary>
    /// <param name="distance">The distance to convert.</param>
    /// <returns>The angle.</returns>
    public float SwayAngleFromDistance(float distance)
    {
        // Arcsine of distance over Size times gravityCenterRatio, in degrees; a distance equal to
        // half that length gives 30 degrees, and a ratio above 1 makes Mathf.Asin return NaN.
        return Mathf.Asin(distance / (Variables.Instance.Size * Constant.gravityCenterRatio)) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Convert the provided Value into a Position compatible with the StaticVR.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The Position corresponding.</returns>
    public Vector2 ValueToPosition(Vector2 value)
    {
        // Scales each axis by the matching StaticVR half-dimension and by 100; a value of (0.5,
        // -1) becomes (50 * half-width, -100 * half-length).
        return new Vector2(DataInputManager.instance.StaticVRHalfWidth * value.x * 100f,
            DataInputManager.instance.StaticVRHalfLength * value.y * 100f);
    }

    /// <summary>
    /// The hCTSIB exercise only runs the sensorial, statokinesigram and sway-curve displays; other
    /// exercises also start wavelets, polars, strategy and centre-of-gravity analysis.
    /// </summary>
    public void ProcessAllAnalysis()
    {
        ResultsSensorialAnalysis.instance.ProcessSensorialAnalysis();
        ResultsStatokinesigram.instance.DisplayStatokinesigram();
        ResultSwayCurves.instance.DrawCurves();
        if (Variables.Instance.CurrentExercise != Variables.Exercises.hCTSIB)
        {
            ProcessAllWavelets();
            ProcessAllPolars();
            ProcessStrategy(ResultsStrategy.instance.containerStrategy, ResultsStrategy.instance.templatesStrategy);
            ProcessCoG(ResultsCoG.instance.containerCoG, ResultsCoG.instance.templatesCoG);
        }
    }

    /// <summary>
    /// Return the somatosensory substitution value.
    /// </summary>
    public float GetSomatosensory()
    {
        // Ratio of condition 1 to condition 0 clamped to [0, 1]; when condition 0 averages 0 the
        // raw condition 1 average is returned unclamped, so values up to 100 can come out.
        if (GetAverage(0) != 0)
            return Mathf.Clamp01(GetAverage(1) / GetAverage(0));
        return GetAverage(1);
    }

    /// <summary>
    /// Return the visual substitution value.
    /// </summary>
    public float GetVisual()
    {
        // Same scheme as GetSomatosensory, with condition 3 over condition 0.
        if (GetAverage(0) != 0)
            return Mathf.Clamp01(GetAverage(3) / GetAverage(0));
        return GetAverage(3);
    }

    /// <summary>
    /// Return the vestibular substitution value.
    /// </summary>
    public float GetVestibular()
    {
        // Same scheme as GetSomatosensory, with condition 4 over condition 0.
        if (GetAverage(0) != 0)
            return Mathf.Clamp01(GetAverage(4) / GetAverage(0));
        return GetAverage(4);
    }

    /// <summary>
    /// Return the visual dependance value.
    /// </summary>
    public float GetVisualDependence()
    {
        // Compares conditions 2 and 5 against conditions 1 and 4; unlike the other ratios, the
        // zero-denominator fallback is also clamped to [0, 1].
        if (GetAverage(1) + GetAverage(4) != 0)
            return Mathf.Clamp01((GetAverage(2) + GetAverage(5)) / (GetAverage(1) + GetAverage(4)));
        return Mathf.Clamp01(GetAverage(2) + GetAverage(5));
    }

    #region Wavelets

    /// <summary>
    /// Starts two wavelet calculations for every zero-based trial of all six conditions; results
    /// arrive through callbacks, not before this method returns.
    /// </summary>
    private void ProcessAllWavelets()
    {
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < Variables.Instance.TrialNumber; j++)
            {
                ProcessWavelet(i, j);
            }
        }
    }

    private void ProcessWavelet(int condition, int trial)
    {
        // The AP wavelet uses the normalised y component and the ML wavelet below uses x. Progress
        // is reported as 1 - f, and on completion the texture is stored and the loading screen
        // flagged for that trial.
        Wavelet.StartCalculation(this, GetPositions01(condition, trial).Select(x => x.y).ToList(), new Vector2Int(1024, 1024), WaveletColors,
            tex =>
            {
                SaveWaveletAP(tex, condition, trial);
                LoadingScreen.instance.FlagWaveletAP(condition, trial);
            },
            f =>
            {
                LoadingScreen.instance.SetWaveletAPLoading(1 - f, condition, trial);
            }, condition + "-" + trial);
        Wavelet.StartCalculation(this, GetPositions01(condition, trial).Select(x => x.x).ToList(), new Vector2Int(1024, 1024), WaveletColors,
            tex =>
            {
                SaveWaveletML(tex, condition, trial);
                LoadingScreen.instance.FlagWaveletML(condition, trial);
            },
            f =>
            {
                LoadingScreen.instance.SetWaveletMLLoading(1 - f, condition, trial);
            }, "");
    }


    /// <summary>
    /// Replaces the trial's texture reference with the one produced by the wavelet calculation.
    /// </summary>
    public void SaveWaveletAP(Texture2D wavelet, int condition, int trial)
    {
        conditionOutput[condition].TrialsOutput[trial].WaveletAP = wavelet;
    }

    private void SaveWaveletML(Texture2D wavelet, int condition, int trial)
    {
        conditionOutput[condition].TrialsOutput[trial].WaveletML = wavelet;
    }

    #endregion

    #region Polar

    private void ProcessAllPolars()
    {
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < Variables.Instance.TrialNumber; j++)
            {
                ProcessPolar(i, j);
            }
        }
    }

    private void ProcessPolar(int condition, int trial)
    {
        // Passes all normalised samples of the zero-based trial; the finished texture is stored
        // and flagged on the loading screen.
        Polar.StartCalculation(this, GetPositions01(condition, trial), new Vector2Int(1024, 1024), PolarColors,
            tex =>
            {
                SavePolar(tex, condition, trial);
                LoadingScreen.instance.FlagPolar(condition, trial);
            }, "");
    }

    private void SavePolar(Texture2D polar, int condition, int trial)
    {
        conditionOutput[condition].TrialsOutput[trial].Polar = polar;
    }

    #endregion

    #region Strategy

    public void ProcessStrategy(RectTransform containerStrategy, List<RectTransform> templatesStrategy)
    {
        List<Vector2> minValues = new List<Vector2>();
        List<Vector2> maxValues = new List<Vector2>();
        List<float> equilibriumScore = new List<float>();

        for (int i = 0; i < 6; i++)
        {
            // j runs one-based because GetMinValues and GetMaxValues subtract 1, while
            // GetEquilibrium is zero-based and receives j - 1, so all three read the same trial.
            // Scores are divided by 100 to fall in [0, 1].
            for (int j = 1; j < Variables.Instance.TrialNumber + 1; j++)
            {
                minValues.Add(Normalize01(GetMinValues(i, j)));
                maxValues.Add(Normalize01(GetMaxValues(i, j)));
                equilibriumScore.Add(GetEquilibrium(i, j - 1) / 100f);
            }
        }

        StrategyAnalysis.StartCalculation(minValues, maxValues, equilibriumScore, containerStrategy, templatesStrategy);
    }

    #endregion

    #region CenterOfGravity

    public void ProcessCoG(RectTransform containerCoG, List<RectTransform> templatesCoG)
    {
        List<Vector2> averagePositions = new List<Vector2>();

        for (int i = 0; i < 6; i++)
        {
            // One averaged, normalised position per trial, in condition-major order; an empty
            // trial contributes NaN components.
            for (int j = 0; j < Variables.Instance.TrialNumber; j++)
            {
                averagePositions.Add(Normalize01(GetPositionsAverage(i, j)));
            }
        }

        CenterOfGravity.StartCalculation(averagePositions, containerCoG, templatesCoG);
    }

    #endregion

    /// <summary>
    /// Normalize from a value of [-1, 1] to [0, 1].
    /// </summary>
    public Vector2 Normalize01(Vector2 input)
    {
        // Maps [-1, 1] to [0, 1] per axis: (-1, 0.5) becomes (0, 0.75); values outside [-1, 1]
        // stay outside [0, 1].
        return (input + Vector2.one) / 2f;
    }

    /// <summary>
    /// Convert the provided distance into the angle between the normal axis and the sway axis.
    /// </summary>
    /// <param name="distance">The distance to convert.</param>
    /// <returns>The angle.</returns>
    public float DistanceToSwayAngle(float distance)
    {
        // Same formula as SwayAngleFromDistance; SetVelocity uses this one.
        return Mathf.Asin(distance / (Variables.Instance.Size * Constant.gravityCenterRatio)) * Mathf.Rad2Deg;
    }
}
