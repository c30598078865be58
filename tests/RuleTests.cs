/*
 * Checks the rules that scores, norms, sequencing and the result analyses rest on. FirstTrial runs
 * one half-second trial of condition 0 and returns its score, velocity and sample count for the
 * scoring tests. The ellipse, wavelet and polar calculations run as coroutines on a manager
 * instance. Each test therefore advances engine time with a "wait" command before reading what the
 * callback received. Several tests call Start only to bring up the managers and then call them
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.MathFunctions;
using LorreNix.MathFunctions.MathUtilities;
using Xunit;

/// <summary>
/// The rules that the assessment rests on.
/// </summary>
public class RuleTests : HostTest
{
    // One trial of the first condition on the recording.
    (float score, float velocity, int samples) FirstTrial(Vector2[] recording, string size = "Size=170")
    {
        // A 0.5 s condition with a chosen subject height, 170 by default, which the angle formula
        // below uses.
        Host host = Start(recording, "TrialNumber=1", "ConditionDuration=0.5", size);
        // One second covers the trial and its end.
        Run(host, "next", "wait 1");
        return (DataOutputManager.instance.GetEquilibrium(0, 0), DataOutputManager.instance.GetTrialVelocity(0, 0), DataOutputManager.instance.GetPositions(0, 0).Count);
    }

    [Fact]
    public void TheScoreAndVelocityFollowTheSwayAngle()
    {
        // A one-line recording gives the same reading on every sample: no movement scores 100 with
        // zero velocity.
        var still = FirstTrial(new[] { new Vector2(0.1f, -0.2f) });
        Assert.Equal(100f, still.score);
        Assert.Equal(0f, still.velocity);

        // From corner to corner each sample: the range's length, as an angle from the centre of gravity's height.
        Vector2[] corners = { new Vector2(-0.1f, -0.1f), new Vector2(0.1f, 0.1f) };
        var swaying = FirstTrial(corners);
        // A move of 0.2 of the range on each axis is scaled by the platform's half-sizes and times
        // 100.
        float width = 0.2f * DataInputManager.instance.StaticVRHalfWidth * 100f, length = 0.2f * DataInputManager.instance.StaticVRHalfLength * 100f;
        // The diagonal of that move, over the height of the centre of gravity, gives the sway
        // angle in degrees through asin.
        float angle = MathF.Asin(MathF.Sqrt(width * width + length * length) / (170f * Constant.gravityCenterRatio)) * 180f / MathF.PI;
        // The score falls linearly with the angle: for example, 2.5° gives (12.5 − 2.5) / 12.5 ×
        // 100 = 80.
        Assert.Equal((12.5f - angle) / 12.5f * 100f, swaying.score, 2);
        // Each step between samples covers the full angle, so velocity is samples − 1 times the
        // angle over the 0.5 s trial.
        Assert.Equal((swaying.samples - 1) * angle / 0.5f, swaying.velocity, 1);

        // The same sway on a taller subject is a smaller angle and so a higher score.
        Assert.True(FirstTrial(corners, "Size=190").score > swaying.score);
        // A sway five times larger gives exactly 0 rather than a negative score.
        Assert.Equal(0f, FirstTrial(new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, 0.5f) }).score);
    }

    [Fact]
    public void TheNormsFollowTheAge()
    {
        // Ages 59, 60, 69 and 70 check both sides of each band boundary in GetNormativeValues.
        Assert.Same(Constant.Normative2059, Constant.GetNormativeValues(59));
        Assert.Same(Constant.Normative6069, Constant.GetNormativeValues(60));
        Assert.Same(Constant.Normative6069, Constant.GetNormativeValues(69));
        Assert.Same(Constant.Normative7079, Constant.GetNormativeValues(70));

        // A score of 80 in the fourth condition: below the norm at 40, above it at 75.
        Assert.Equal(CustomColor.instance.OrangeSolvira, ColorOfScore80("Age=40"));
        Assert.Equal(CustomColor.instance.BlueSolvira, ColorOfScore80("Age=75"));
    }

    Color ColorOfScore80(string age)
    {
        Start(age);
        ConditionUI panel = LeftPanelUIManager.instance.ConditionPanels[3];
        // Condition index 3 with trial 1 writes to feedback row 0, so this call also counts trials
        // from 1.
        panel.SetScore(3, 1, 80f);
        return panel.TrialFeedbacks[0].transform.GetChild(1).GetComponent<Slider>().fillRect.GetComponent<Image>().color;
    }

    [Fact]
    public void TheSequenceNumbersConditionsAndTrials()
    {
        // 2 trials times 6 conditions gives 12 trials of 0.1 s each.
        Host host = Start("TrialNumber=2", "ConditionDuration=0.1");
        SequenceManager sequence = SequenceManager.instance;
        Assert.Equal(0, sequence.GetNextCondition());
        for (int done = 1; done <= 12; done++)
        {
            Run(host, "next", "wait 0.2");
            // For example, done = 3 gives condition 1 and trial 0, and the next condition is
            // min(1, 5) = 1 for its second trial. done = 12 gives condition 5 and trial 1, with
            // the next condition held at 5.
            int condition = (done - 1) / 2;
            Assert.Equal(condition, sequence.GetPreviousCondition());
            Assert.Equal((done - 1) % 2, sequence.GetPreviousTrialNumber(condition));
            Assert.Equal(Math.Min(done / 2, 5), sequence.GetNextCondition());
        }
        Assert.True(sequence.AssessmentIsOver());
    }

    static Ellipse EllipseOf(Host host, params Vector2[] points)
    {
        Ellipse result = null;
        bool done = false;
        // StatokinesigramDrawer owns the coroutine, and the callback stores the ellipse and
        // records that it ran.
        ConfidenceEllipse.StartCalculation(StatokinesigramDrawer.instance, points.ToList(), ellipse => { result = ellipse; done = true; });
        // One short wait must be enough for the calculation to report.
        Run(host, "wait 0.02");
        Assert.True(done);
        return result;
    }

    static void AssertNear(Vector2 expected, Vector2 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
    }

    [Fact]
    public void TheConfidenceEllipseHolds95PercentOfThePoints()
    {
        Host host = Start();
        // Variances 8/3 across and 2/3 up, around (1, 1).
        Ellipse aligned = EllipseOf(host, new Vector2(3f, 1f), new Vector2(-1f, 1f), new Vector2(1f, 2f), new Vector2(1f, 0f));
        // The means are (1, 1). The deviations are 2, −2, 0, 0 across and 0, 0, 1, −1 up, and the
        // sums of their squares divided by 3 give the variances.
        AssertNear(new Vector2(1f + MathF.Sqrt(5.991f * 8f / 3f), 1f), aligned.GetCoordinatesFromAngle(0f));
        AssertNear(new Vector2(1f, 1f + MathF.Sqrt(5.991f * 2f / 3f)), aligned.GetCoordinatesFromAngle(MathF.PI / 2f));

        // Variance 16/3 along the diagonal.
        Ellipse diagonal = EllipseOf(host, new Vector2(2f, 2f), new Vector2(-2f, -2f), new Vector2(0.5f, -0.5f), new Vector2(-0.5f, 0.5f));
        // Projected on the diagonal, the first two points each give 8, so 16 / 3. The point at
        // angle 0 lies on that axis, so each coordinate is its length over √2.
        AssertNear(new Vector2(1f, 1f) * MathF.Sqrt(5.991f * 16f / 3f / 2f), diagonal.GetCoordinatesFromAngle(0f));

        // Two points still call back, but with no ellipse.
        Assert.Null(EllipseOf(host, Vector2.zero, Vector2.one));
    }

    [Fact]
    public void TheScalogramAndPolarFollowTheirInput()
    {
        Host host = Start();
        MonoBehaviour owner = DataOutputManager.instance;

        byte[] Scalogram(float period)
        {
            Texture2D texture = null;
            List<float> progress = new List<float>();
            // 500 samples of a sine with the given period are drawn into a 128 × 64 texture, and
            // each progress report is collected.
            Wavelet.StartCalculation(owner, Enumerable.Range(0, 500).Select(i => MathF.Sin(2f * MathF.PI * i / period)).ToList(), new Vector2Int(128, 64),
                DataOutputManager.instance.WaveletColors, result => texture = result, progress.Add, "");
            Run(host, "wait 1");
            // Progress must start at 0, end at 1 and never fall back.
            Assert.Equal(0f, progress.First());
            Assert.Equal(1f, progress.Last());
            Assert.Equal(progress.OrderBy(p => p), progress);
            return texture.EncodeToPNG();
        }

        byte[] PolarOf(float direction, float distance)
        {
            Texture2D texture = null;
            // 100 points on an arc around (0.5, 0.5), at the given distance, start at the given
            // direction and sweep 0.99 rad.
            List<Vector2> positions = Enumerable.Range(0, 100).Select(i => new Vector2(0.5f + distance * MathF.Cos(direction + i * 0.01f), 0.5f + distance * MathF.Sin(direction + i * 0.01f))).ToList();
            Polar.StartCalculation(owner, positions, new Vector2Int(128, 64), DataOutputManager.instance.PolarColors, result => texture = result, "");
            Run(host, "wait 0.1");
            return texture.EncodeToPNG();
        }

        Assert.NotEqual(Scalogram(10f), Scalogram(40f));
        // A change of direction alone, and of distance alone, must each change the image.
        Assert.NotEqual(PolarOf(0f, 0.2f), PolarOf(2f, 0.2f));
        Assert.NotEqual(PolarOf(0f, 0.2f), PolarOf(0f, 0.4f));
    }

    [Fact]
    public void StrategyAndCentreOfGravityMarksStandAtTheirValues()
    {
        Start();
        List<RectTransform> templates = Enumerable.Range(0, 6).Select(i => new GameObject("Template " + i).GetComponent<RectTransform>()).ToList();
        templates.ForEach(template => template.gameObject.SetActive(false));

        RectTransform Chart()
        {
            RectTransform container = new GameObject("Chart").GetComponent<RectTransform>();
            // A 400 × 200 chart, so marks below are placed at fractions of these sizes.
            container.sizeDelta = new Vector2(400f, 200f);
            return container;
        }

        // Two trials a condition.
        List<Vector2> min = Enumerable.Range(0, 12).Select(i => new Vector2(0.3f, 0.4f - i * 0.02f)).ToList();
        // The lower y falls by 0.02 a trial while the upper y rises by 0.01, so the spread grows
        // by 0.03 each trial.
        List<Vector2> max = Enumerable.Range(0, 12).Select(i => new Vector2(0.6f, 0.5f + i * 0.01f)).ToList();
        List<float> scores = Enumerable.Range(0, 12).Select(i => i / 12f).ToList();
        RectTransform strategy = Chart();
        StrategyAnalysis.StartCalculation(min, max, scores, strategy, templates);
        RectTransform centreOfGravity = Chart();
        CenterOfGravity.StartCalculation(max, centreOfGravity, templates);

        Assert.Equal(12, strategy.childCount);
        Assert.Equal(12, centreOfGravity.childCount);
        for (int i = 0; i < 12; i++)
        {
            RectTransform mark = (RectTransform)strategy.GetChild(i);
            // Two trials per condition share one template, so trial i copies template i / 2.
            Assert.Equal("Template " + i / 2, mark.gameObject.name);
            Assert.True(mark.gameObject.activeSelf);
            // For example, at i = 2 the score is 1/6, giving x = 66.7. The spread is 0.52 − 0.36 =
            // 0.16, giving y = 0.84 × 200 = 168.
            AssertNear(new Vector2(scores[i] * 400f, (1f - (max[i].y - min[i].y)) * 200f), mark.anchoredPosition);
            // The centre-of-gravity mark sits at the upper point scaled to the chart: at i = 2 it
            // is (240, 104).
            AssertNear(new Vector2(max[i].x * 400f, max[i].y * 200f), ((RectTransform)centreOfGravity.GetChild(i)).anchoredPosition);
        }
    }

    [Fact]
    public void TheLoadingStopsWaitingAfterSixteenSeconds()
    {
        Host host = Start("TrialNumber=1", "ConditionDuration=0.5");
        // A processing that never reports.
        UIManager.instance.LoadingPanel.SetActive(true);
        Run(host, "wait 15");
        Assert.False(UIManager.instance.ResultsPanel.activeSelf);
        // By 17 s the timeout has passed: the abort is logged and the results open anyway.
        Run(host, "wait 2");
        Assert.Contains("Loading was automatically aborted after 16 seconds.", log.ToString());
        Assert.True(UIManager.instance.ResultsPanel.activeSelf);
    }

    [Fact]
    public void AnEmptyTrialHasNoVelocity()
    {
        Start();
        // Trial 1 of condition 0 has no samples yet, so setting its velocity throws.
        Exception error = Assert.Throws<Exception>(() => DataOutputManager.instance.SetVelocity(0, 1));
        Assert.Equal("Trying to set Velocity of an empty trial.", error.Message);
    }

    [Fact]
    public void TheHeadsetStandsInForThePlatformInHCTSIB()
    {
        Host host = Start("CurrentExercise=hCTSIB");
        DataInputManager input = DataInputManager.instance;
        host.VRCamera.position = new Vector3(0.1f, 1.6f, -0.05f);
        Vector2 reading = input.GetCurrentData();
        // The headset's horizontal offset, times gravityCenterRatio and over each half-size, is
        // the reading.
        Assert.Equal(0.1f * Constant.gravityCenterRatio / input.StaticVRHalfWidth, reading.x, 3);
        Assert.Equal(-0.05f * Constant.gravityCenterRatio / input.StaticVRHalfLength, reading.y, 3);

        host.VRCamera.position = new Vector3(1f, 1.6f, -1f);
        // An offset of a metre each way reads exactly (1, −1).
        AssertNear(new Vector2(1f, -1f), input.GetCurrentData());
    }
}
