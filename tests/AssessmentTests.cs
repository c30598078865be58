/*
 * Runs the whole program through text commands and checks what it shows and stores. Each test
 * calls Start from HostTest with settings and a written sway recording. It then steps the program
 * with commands such as "next", "wait", "fall", "restart", "stop" and "key C". Afterwards it reads
 * the shared manager instances, including the sequence, the data output, the left panel, the
 * results views and the notification, to check timing, samples, scores, stimuli, colours and
 * exports. The helpers Trial, Chart and ChartColor find one trial's feedback row in the left panel
 * and its score slider.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.PlatformPackage.MotionVR;
using Xunit;

/// <summary>
/// One test for each task of the program, driven through its commands.
/// </summary>
public class AssessmentTests : HostTest
{
    /// <summary>
    /// Child 0 of a trial's feedback row is an image whose colour marks the trial as done. Child 1
    /// is the score slider.
    /// </summary>
    static Transform Trial(int condition, int trial) => LeftPanelUIManager.instance.ConditionPanels[condition].TrialFeedbacks[trial].transform;
    static Slider Chart(int condition, int trial) => Trial(condition, trial).GetChild(1).GetComponent<Slider>();
    /// <summary>
    /// This is the slider's fill image colour, which the tests compare with the orange, blue and
    /// red of CustomColor.
    /// </summary>
    static Color ChartColor(int condition, int trial) => Chart(condition, trial).fillRect.GetComponent<Image>().color;

    [Fact]
    public void AnAssessmentTimesStoresAndScoresEachTrial()
    {
        // The same array is checked later: every stored sample must be one of these recorded
        // values.
        Vector2[] recording = Sway(0.1f);
        // One trial of one second for each condition keeps the run short.
        Host host = Start(recording, "TrialNumber=1", "ConditionDuration=1");
        // Before any trial starts, the notification already describes the first condition.
        Assert.Equal("Normal vision", host.Notification.VisionDescription.text);

        // "next" starts the first trial, and the wait stops halfway through its single second.
        Run(host, "next", "wait 0.5");
        // With a one-second condition, the timer slider reads 0.5 to one decimal at this point,
        // and the running condition's panel is highlighted.
        Assert.Equal(0.5f, LeftPanelUIManager.instance.ConditionPanels[0].TimerFeedbackSlider.value, 1);
        Assert.Equal(CustomColor.instance.BlueHighlightedUI, LeftPanelUIManager.instance.ConditionPanels[0].BackgroundImage.color);
        // This brings the total to 1.5 s: the trial has ended and the half second after it has
        // passed.
        Run(host, "wait 1");

        var positions = DataOutputManager.instance.GetPositions(0, 0);
        // One second gives 50 or 51 stored samples, so the count allows one sample either way at
        // the boundary.
        Assert.InRange(positions.Count, 50, 51);
        // Each stored position must match a line of the recording, so samples come from the input
        // file.
        Assert.All(positions, p => Assert.Contains(p.Value, recording));
        float score = DataOutputManager.instance.GetEquilibrium(0, 0);
        // A sway of 0.1 is neither still nor a fall, so the score lies strictly between the
        // extremes.
        Assert.InRange(score, 1f, 99f);
        Assert.Equal(score, Chart(0, 0).value, 3);
        // Orange here matches the results test, where a score of about 90 falls below the first
        // condition's norm.
        Assert.Equal(CustomColor.instance.OrangeSolvira, ChartColor(0, 0));
        Assert.Equal(CustomColor.instance.BlueSolvira, Trial(0, 0).GetChild(0).GetComponent<Image>().color);
        // After a trial, the notification opens and already describes the next condition.
        Assert.True(host.Notification.gameObject.activeSelf);
        Assert.Equal("Closed eyes", host.Notification.VisionDescription.text);
        Assert.Equal("Stable support", host.Notification.SupportDescription.text);
    }

    [Fact]
    public void EachConditionGetsItsStimuli()
    {
        // Three-second conditions leave time to check each stimulus at 2.5 s. French makes the
        // notification texts and audio cues French.
        Host host = Start("TrialNumber=1", "ConditionDuration=3", "Language=French");
        for (int condition = 0; condition < 6; condition++)
        {
            Run(host, "next", "wait 2.5");
            // The black filter is on only in conditions 1 and 4. The environment follows the VR
            // camera only in conditions 2 and 5. The right factor is 1 from condition 3 onward and
            // 0 before it.
            Assert.Equal(condition == 1 || condition == 4, CameraEventsManager.instance.BlackFiler.activeSelf);
            Assert.Equal(condition == 2 || condition == 5, CameraEventsManager.instance.EnvironmentRoot.parent == host.VRCamera);
            Assert.Equal(condition > 2 ? 1f : 0f, MotionVR_Manager.GetCurrentFactors().factor_Right, 1);
            // Each trial ends at 3 s, so this wait leaves half a second of notification before the
            // next "next".
            Run(host, "wait 1");
        }
        Assert.Equal("Vision asservie", host.Notification.VisionDescription.text);
        Assert.Equal("Support asservi", host.Notification.SupportDescription.text);
        // The log must hold exactly these four audio lines in this order: one close and one open
        // cue around each of the two closed-eye conditions.
        Assert.Equal(new[] { "Audio: FR_EyesClose", "Audio: FR_EyesOpen", "Audio: FR_EyesClose", "Audio: FR_EyesOpen" },
            log.ToString().Split('\n').Where(line => line.StartsWith("Audio")).Select(line => line.Trim()));

        // Two more seconds after the last trial, the front factor must be back at 0.
        Run(host, "wait 2");
        Assert.Equal(0f, MotionVR_Manager.GetCurrentFactors().factor_Front, 1);
    }

    [Fact]
    public void ARandomOrderStartsWithTheFirstTwoConditionsAndRunsEachTrialOnce()
    {
        // 3 trials times 6 conditions gives the 18 "next" commands below. Each 0.1 s trial ends
        // within its 0.2 s wait.
        Host host = Start("TrialNumber=3", "ConditionDuration=0.1", "RandomSequenceOrder=true");
        int[] order = new int[18];
        for (int i = 0; i < 18; i++)
        {
            Run(host, "next");
            // The condition is read right after "next", while that trial runs.
            order[i] = SequenceManager.instance.GetCurrentCondition();
            Run(host, "wait 0.2");
        }
        Assert.Equal(new[] { 0, 1 }, order.Take(2));
        // The shuffle must not repeat or drop a trial: each of the six conditions appears exactly
        // three times.
        Assert.All(Enumerable.Range(0, 6), condition => Assert.Equal(3, order.Count(c => c == condition)));
        Assert.True(SequenceManager.instance.AssessmentIsOver());
    }

    [Fact]
    public void AFallScoresZeroAndTurnsTheChartRed()
    {
        Host host = Start("TrialNumber=1", "ConditionDuration=1");
        // The fall is given 0.5 s after the trial ended, so it applies to the trial just finished.
        Run(host, "next", "wait 1.5", "fall", "wait 0.5");
        // In these calls, HasFallen names the first trial as 1, while GetEquilibrium and Chart
        // name it 0.
        Assert.True(DataOutputManager.instance.HasFallen(0, 1));
        Assert.Equal(0f, DataOutputManager.instance.GetEquilibrium(0, 0));
        Assert.Equal(0f, Chart(0, 0).value);
        Assert.Equal(CustomColor.instance.RedSolvira, ChartColor(0, 0));

        // A second "fall" on the same trial clears the mark, and the chart returns to the stored
        // score.
        Run(host, "fall", "wait 0.5");
        Assert.False(DataOutputManager.instance.HasFallen(0, 1));
        Assert.Equal(DataOutputManager.instance.GetEquilibrium(0, 0), Chart(0, 0).value, 3);

        // "stop" in the middle of a running trial marks that trial as fallen, just as "fall" does
        // afterwards.
        Run(host, "next", "wait 0.5", "stop", "wait 0.5");
        Assert.True(DataOutputManager.instance.HasFallen(1, 1));
        Assert.Equal(0f, DataOutputManager.instance.GetEquilibrium(1, 0));
        Assert.Equal(CustomColor.instance.RedSolvira, ChartColor(1, 0));
        Assert.True(host.Notification.gameObject.activeSelf);
        // After a stop, the notification shows without its Fall button.
        Assert.False(host.Notification.FallButton.gameObject.activeSelf);
    }

    [Fact]
    public void RestartingRunsThePreviousTrialAgain()
    {
        // Two trials per condition mean the notification after the first trial leads to condition
        // 0 again.
        Host host = Start("TrialNumber=2", "ConditionDuration=1");
        // The trial is marked as fallen and then restarted, and the wait covers half of the rerun.
        Run(host, "next", "wait 1.5", "fall", "restart", "wait 0.5");
        Assert.Equal(0, SequenceManager.instance.GetCurrentCondition());
        Assert.Equal(1, SequenceManager.instance.GetCurrentTrialNumber());
        Assert.False(DataOutputManager.instance.HasFallen(0, 1));
        // Half a second gives 25 or 26 samples, so the earlier 50 were cleared rather than added
        // to.
        Assert.InRange(DataOutputManager.instance.GetPositions(0, 0).Count, 25, 26);

        Run(host, "wait 1");
        // A full second gives 50 or 51 samples again, not 100.
        Assert.InRange(DataOutputManager.instance.GetPositions(0, 0).Count, 50, 51);
        Assert.Equal(CustomColor.instance.BlueSolvira, Trial(0, 0).GetChild(0).GetComponent<Image>().color);
        // The rerun is still condition 0, so the notification after it describes normal vision
        // again.
        Assert.Equal("Normal vision", host.Notification.VisionDescription.text);
    }

    [Fact]
    public void TheResultsAreComputedAndShown()
    {
        // A sway of 0.03 gives scores of about 90, which the colour checks below rely on.
        Host host = Start(Sway(0.03f), "TrialNumber=1", "ConditionDuration=1");
        for (int i = 0; i < 6; i++)
            Run(host, "next", "wait 1.5");
        // After the sixth trial, this "next" starts the results processing and its loading screen.
        Run(host, "next");
        // This samples the loading bar 30 times, 0.02 s apart, over the first 0.6 s.
        float[] loading = Enumerable.Range(0, 30).Select(i => { Run(host, "wait 0.02"); return LoadingScreen.instance.LoadingBar.value; }).ToArray();
        Run(host, "wait 5");

        Assert.True(loading[0] < 1f);
        // The bar must never go backwards: the samples must already be in sorted order.
        Assert.Equal(loading.OrderBy(v => v), loading);
        Assert.Equal("100%", LoadingScreen.instance.LoadingPercentageText.text);
        // A run that finishes reports no timeout. The 16-second timeout is tested on its own in
        // RuleTests.
        Assert.DoesNotContain("aborted", log.ToString());
        Assert.True(UIManager.instance.ResultsPanel.activeSelf);

        DataOutputManager data = DataOutputManager.instance;
        Text[] scores = ResultsSensorialAnalysis.instance.ScoreTexts;
        for (int i = 0; i < 6; i++)
        {
            Assert.Equal(data.GetAverage(i).ToString("F0"), scores[i].text);
            // The results views hold three slots per condition, at i * 3 + trial. With one trial,
            // slot i * 3 holds trial 0 and the other slots are hidden.
            Assert.Same(data.GetStatokinesigram(i, 0), ResultsStatokinesigram.instance.Statokinesigrams[i * 3].texture);
            Assert.False(ResultsStatokinesigram.instance.Statokinesigrams[i * 3 + 1].transform.parent.gameObject.activeSelf);
            // Each sway curve has one point per stored sample, with every height kept between 0
            // and 1.
            Assert.Equal(data.GetPositions(i, 0).Count, ResultSwayCurves.instance.Curves[i * 3].positionCount);
            LineRenderer curve = ResultSwayCurves.instance.Curves[i * 3];
            Assert.All(Enumerable.Range(0, curve.positionCount), k => Assert.InRange(curve.GetPosition(k).y, 0f, 1f));
            Assert.False(ResultSwayCurves.instance.Curves[i * 3 + 2].gameObject.activeSelf);
            Assert.Same(data.GetWaveletAP(i, 0), ResultsWavelets.instance.WaveletsAP[i * 3].texture);
            Assert.Same(data.GetWaveletML(i, 0), ResultsWavelets.instance.WaveletsML[i * 3].texture);
            // Polar images are indexed by condition and then by trial.
            Assert.Same(data.GetPolar(i, 0), ResultsPolars.instance.PolarContainer[i][0].texture);
        }
        // Slots 6 and 10 of the score texts hold the composite score and the visual dependence as
        // percentages.
        Assert.Equal(data.GetCompositeScore().ToString("F0"), scores[6].text);
        // A score of about 90: below the first condition's norm, above the fourth's.
        Assert.Equal(CustomColor.instance.OrangeSolvira, ResultsSensorialAnalysis.instance.ScoreBars[0].fillRect.GetComponent<Image>().color);
        Assert.Equal(CustomColor.instance.BlueSolvira, ResultsSensorialAnalysis.instance.ScoreBars[3].fillRect.GetComponent<Image>().color);
        Assert.Equal((data.GetVisualDependence() * 100f).ToString("F0"), scores[10].text);
        // Six marks, one for each condition's single trial.
        Assert.Equal(6, ResultsStrategy.instance.containerStrategy.GetComponentsInChildren<Image>().Length);
        Assert.Equal(6, ResultsCoG.instance.containerCoG.GetComponentsInChildren<Image>().Length);

        // An hCTSIB run still shows condition scores, but it adds no strategy or centre-of-gravity
        // marks.
        host = Start("CurrentExercise=hCTSIB", "TrialNumber=1", "ConditionDuration=1");
        RunAssessment(host);
        Assert.True(UIManager.instance.ResultsPanel.activeSelf);
        Assert.Equal(DataOutputManager.instance.GetAverage(5).ToString("F0"), ResultsSensorialAnalysis.instance.ScoreTexts[5].text);
        Assert.Empty(ResultsStrategy.instance.containerStrategy.GetComponentsInChildren<Image>());
        Assert.Empty(ResultsCoG.instance.containerCoG.GetComponentsInChildren<Image>());
    }

    [Fact]
    public void TheResultsAreExportedAsImages()
    {
        Host host = Start("TrialNumber=1", "ConditionDuration=0.5", "Language=French");
        RunAssessment(host);
        // HostTest sets HOME to the test folder, so the Pictures folder is created under it.
        string[] images = Directory.GetFiles(Path.Combine(folder, "Pictures", "Solvira", "Images SOT"));
        // File names split on '_' into at most three parts, and the third part names the image.
        // Nine French names are expected for the SOT run.
        Assert.Equal(new[] { "Courbes_Oscillation", "Image_COG", "Image_Essais", "Image_SOT", "Image_Strat", "Ondelettes_AnteroPosterieur", "Ondelettes_MedioLateral", "Polaires", "Statokinesigrammes" },
            images.Select(path => Path.GetFileNameWithoutExtension(path).Split('_', 3)[2]).OrderBy(name => name));
        // Every exported file must start with the same four bytes.
        Assert.All(images, path => Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(path).Take(4)));

        // An empty gp.lock file is written to the home folder before the hCTSIB run.
        File.WriteAllText(Path.Combine(folder, "gp.lock"), "");
        host = Start("CurrentExercise=hCTSIB", "TrialNumber=1", "ConditionDuration=0.5");
        RunAssessment(host);
        // The Windows-style path is joined under the test folder, so its images land inside the
        // temporary home.
        string gpFolder = Path.Combine(folder, "C:", "Users", System.Environment.UserName, "AppData", "LocalLow", "Solvira", "GPData", "Images");
        string[] gpImages = Directory.GetFiles(gpFolder).Select(Path.GetFileName).OrderBy(name => name).ToArray();
        Assert.Equal(new[] { "Equilibriums", "Sensory_Analysis", "Statokinesigrams", "Sway_Curves" }, gpImages.Select(name => Path.GetFileNameWithoutExtension(name).Split('_', 3)[2]));
        // The first communication module of the GP output lists the same file names as its
        // parameter values.
        Assert.Equal(gpImages, host.GPOutput.CommunicationModules[0].Parameters.Values.Select(p => p.Value).OrderBy(name => name));
        Assert.Equal("hCTSIB", host.GPOutput.CommunicationModules[0].Name);
        // hCTSIB images are not also written under Pictures.
        Assert.False(Directory.Exists(Path.Combine(folder, "Pictures", "Solvira", "Images hCTSIB")));
    }

    [Fact]
    public void TheResultsReachGP()
    {
        // A second of sway a trial, small then large: each condition's two trials differ.
        Host host = Start(Sway(0.05f).Select((v, i) => i / 50 % 2 == 0 ? v : v * 3f), "TrialNumber=2", "ConditionDuration=0.5");
        RunAssessment(host);
        // "export" returns the text sent out, and the lines below are searched in it.
        string output = Run(host, "export");

        DataOutputManager data = DataOutputManager.instance;
        for (int i = 0; i < 6; i++)
        {
            // Rounded to whole percents, the first trial differs from the condition's average. The
            // checks on the export therefore prove it uses the average.
            Assert.NotEqual(data.GetEquilibrium(i, 0).ToString("F0"), data.GetAverage(i).ToString("F0"));
            Assert.Contains($"Equilibrium {i + 1}: {data.GetAverage(i):F0} %", output);
            Assert.Contains($"Mean velocity {i + 1}: {data.GetConditionVelocity(i):F1} °/s", output);
        }
        Assert.Contains($"Composite score: {data.GetCompositeScore():F0} %", output);
        Assert.Contains($"Somesthesia: {data.GetSomatosensory() * 100f:F0} %", output);
        Assert.Contains($"Visual: {data.GetVisual() * 100f:F0} %", output);
        Assert.Contains($"Vestibular: {data.GetVestibular() * 100f:F0} %", output);
        Assert.Contains($"Visual dependence: {data.GetVisualDependence() * 100f:F0} %", output);
    }

    [Fact]
    public void TheApplicationManagerServesTheCurrentExercise()
    {
        Host host = Start("CurrentExercise=CTSIB_VR");
        ApplicationManager application = host.ApplicationManager;
        // With CTSIB_VR as the current exercise, only the middle object of each trio is active.
        Assert.Equal(new[] { false, true, false }, new Component[] { application.SOTCommunicationManager, application.CTSIBVRCommunicationManager, application.hCTSIBCommunicationManager }.Select(c => c.gameObject.activeSelf));
        Assert.Equal(new[] { false, true, false }, new Component[] { application.SOTLicenseManager, application.CTSIBVRLicenseManager, application.HCTSIBLicenseManager }.Select(c => c.gameObject.activeSelf));
        Assert.Equal(new[] { false, true, false }, new Component[] { application.SOTSoftwareInformations, application.CTSIBVRSoftwareInformations, application.HCTSIBSoftwareInformations }.Select(c => c.gameObject.activeSelf));
        Assert.Same(application.CTSIBVRSoftwareInformations, application.MainMenu.softwareInformations);
        Assert.Same(application.CTSIBVRSoftwareInformations, application.UpdateNotifManager.softwareInformations);

        // These log messages come from the active CTSIB_VR managers.
        Run(host, "licence", "refresh");
        Assert.Contains("CTSIB_VR licence manager: no licence can be activated here", log.ToString());
        Assert.Contains("CTSIB_VR communication manager: input file refreshed.", log.ToString());
    }

    [Fact]
    public void KeyCRecentresTheEnvironmentInSwayReferencedVision()
    {
        Host host = Start("TrialNumber=1", "ConditionDuration=1", "Size=180");
        Transform environment = CameraEventsManager.instance.EnvironmentRoot;
        // Condition 0 has normal vision, and here C leaves the environment at the origin.
        Run(host, "next", "wait 0.5", "key C");
        Assert.Equal(Vector3.zero, environment.localPosition);

        // This finishes the first two conditions and stops 0.5 s into the third, where the
        // environment follows the camera.
        Run(host, "wait 1", "next", "wait 1.5", "next", "wait 0.5");
        Assert.NotEqual(new Vector3(0f, -1.8f, 0f), environment.localPosition);
        Run(host, "key C");
        // With Size=180, the recentred environment sits 1.8 below the origin and has no rotation.
        Assert.Equal(new Vector3(0f, -1.8f, 0f), environment.localPosition);
        Assert.Equal(Vector3.zero, environment.localEulerAngles);
    }

    [Fact]
    public void TheMotionVRIsActivatedForSOTAndFollowsTheAmplitude()
    {
        // AP sway only should move the platform on the front–rear axis alone.
        Host host = Start("TrialNumber=1", "ConditionDuration=3", "APSwayOnly=true");
        Assert.True(MotionVR_Manager.instance.isActive);
        Assert.True(MotionVR_Manager.instance.FlexibleMode.isFlexibleModeEnable);
        // An amplitude of 40 is stored as 0.4.
        Run(host, "amplitude 40");
        Assert.Equal(0.4f, Variables.Instance.MotionVRAmplitude);

        // This runs three full conditions and stops 2.5 s into the fourth, where the platform
        // moves.
        Run(host, "next", "wait 3.5", "next", "wait 3.5", "next", "wait 3.5", "next", "wait 2.5");
        // The rear factor equals the amplitude, and the left factor stays at exactly 0.
        Assert.Equal(0.4f, MotionVR_Manager.GetCurrentFactors().factor_Rear, 1);
        Assert.Equal(0f, MotionVR_Manager.GetCurrentFactors().factor_Left);

        // Starting hCTSIB turns the platform and its flexible mode off.
        Start("CurrentExercise=hCTSIB");
        Assert.False(MotionVR_Manager.instance.isActive);
        Assert.False(MotionVR_Manager.instance.FlexibleMode.isFlexibleModeEnable);
    }

    [Fact]
    public void TheUpdateBadgePulses()
    {
        Host host = Start();
        Transform badge = host.ApplicationManager.UpdateNotifManager.transform.GetChild(0);
        // 70 samples, 0.02 s apart, cover 1.4 s of the badge's scale.
        float[] scales = Enumerable.Range(0, 70).Select(i => { Run(host, "wait 0.02"); return badge.localScale.x; }).ToArray();
        Assert.Equal(0.5f, scales.Min(), 1);
        Assert.Equal(1f, scales.Max(), 1);
    }
}
