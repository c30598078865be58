// The start: does the host's part for the assessment's scripts, as Unity and the scene would. It sets the
// settings from its arguments, builds and wires the scene's objects (no scene file is written: they are built
// here), runs the frames through the engine stand-in, feeds the recorded sway to the StaticVR platform or to
// the VR camera, and turns typed commands into the scene's clicks and keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using LorreNix.Menu;
using LorreNix.PlatformPackage;
using LorreNix.PlatformPackage.MotionVR;
using LorreNix.PlatformPackage.StaticVR;
using LorreNix.QLM;

/// <summary>
/// Drives the scene from outside. Start builds it once, then Execute is called for each typed line;
/// every command that moves time goes through Frame, so the recorded sway and any key reach the
/// scene in the same frame.
/// </summary>
public class Host
{
    /// <summary>
    /// The default case of Execute prints this list as help, so it should name each case of the
    /// switch there.
    /// </summary>
    public const string Commands = "next, fall, restart, release, stop, key C, amplitude N, licence, refresh, export, wait S, screen, quit";

    /// <summary>
    /// Build assigns these fields, and Execute, Frame and PrintScreen read them, so they stay null
    /// until Start has run Build.
    /// </summary>
    public GameObject Scene;
    public NotificationNextSequence Notification;
    public ApplicationManager ApplicationManager;
    public CommunicationManagerHandler GPOutput;
    public Button ExportButton;
    public Transform VRCamera;

    // The recorded sway, one sample a frame, from the top again at its end.
    readonly List<Vector2> samples = new List<Vector2>();
    /// <summary>
    /// Counts the frames that have taken a sample and is never reset; Frame takes it modulo the
    /// sample count, so the recording loops.
    /// </summary>
    int nextSample;

    /// <summary>
    /// Sets the settings from Name=Value arguments, builds the scene and runs its first frame.
    /// </summary>
    public static Host Start(params string[] args)
    {
        // The engine loop and the settings object are replaced before any argument is read,
        // because Set writes into Variables.Instance. English is set first, so a Language argument
        // overrides it, and a zero reading means frames without a recording see no sway.
        EngineLoop.Reset();
        Variables.Instance = new Variables();
        LocalizationManager.CurrentLanguage = "English";
        StaticVR_Manager.Input.Reading = Vector2.zero;

        Host host = new Host();
        // Arguments apply in order, so a later value for the same setting wins, while each Input
        // argument appends its samples after those already loaded.
        foreach (string argument in args)
            host.Set(argument);
        // A desktop has a Pictures folder, where the results go.
        Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create);
        // Build comes after the settings because the camera's first height, EyeHeight, reads
        // Variables.Instance.Size.
        host.Build();
        // Runs one frame so that the freshly woken scene has had an update before the first
        // command.
        host.Frame();
        return host;
    }

    void Set(string argument)
    {
        // Splitting into at most two parts keeps any further '=' in the value: "Input=a=b.txt"
        // gives the name "Input" and the value "a=b.txt". An argument with no '=' throws.
        string[] pair = argument.Split('=', 2);
        if (pair.Length < 2)
            throw new ArgumentException("Expected Name=Value: " + argument);
        // Language and Input are handled by name. Every other name must match a public instance
        // field of Variables.
        if (pair[0] == "Language")
            LocalizationManager.CurrentLanguage = pair[1];
        else if (pair[0] == "Input")
            samples.AddRange(File.ReadAllLines(pair[1]).Where(line => line.Trim().Length > 0).Select(line =>
            {
                string[] xy = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
            }));
        else
        {
            // An unknown name throws here, before any value is converted.
            FieldInfo field = typeof(Variables).GetField(pair[0], BindingFlags.Public | BindingFlags.Instance) ?? throw new ArgumentException("Unknown setting: " + pair[0]);
            // Enum fields take the member's name, and Enum.Parse is case-sensitive. Other fields
            // are converted to the field's type with invariant culture, so "Size=175" stores 175
            // in whatever type Size has.
            field.SetValue(Variables.Instance, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, pair[1]) : Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
        }
    }

    #region Frames

    /// <summary>
    /// Scales Constant.averageEyeHeight by Size divided by 100. The 100f makes this float division,
    /// so a Size of 175 gives a factor of 1.75.
    /// </summary>
    float EyeHeight => Variables.Instance.Size / 100f * Constant.averageEyeHeight;

    // Feeds the next sample (platform reading, or head position in metres for hCTSIB), then runs a frame.
    void Frame(params KeyCode[] keys)
    {
        // With no recording loaded, nothing is fed, and the reading keeps its last value, which
        // Start set to zero.
        if (samples.Count > 0)
        {
            // With three samples, successive frames use indices 0, 1, 2, 0, 1 and so on.
            Vector2 sample = samples[nextSample++ % samples.Count];
            // For hCTSIB the sample moves the head over the ground: x stays x, y becomes z, and
            // the height stays at EyeHeight. The other exercises take it as the platform's
            // reading.
            if (Variables.Instance.CurrentExercise == Variables.Exercises.hCTSIB)
                VRCamera.position = new Vector3(sample.x, EyeHeight, sample.y);
            else
                StaticVR_Manager.Input.Reading = sample;
        }
        // The keys passed here count as pressed during this one frame only.
        EngineLoop.RunFrame(keys);
    }

    public void Wait(float seconds)
    {
        // Runs as many frames as the time holds, rounded. At a deltaTime of 0.02, "wait 2" runs
        // 100 frames, and each frame takes one sample. Zero or negative seconds run no frame.
        for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
            Frame();
    }

    #endregion

    #region Commands

    /// <summary>
    /// Does what one typed command asks; false for quit.
    /// </summary>
    public bool Execute(string line, TextWriter output)
    {
        // Only the first two words are used, and anything after them is ignored. An empty line
        // falls to the default case and prints the command list.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1] : "";
        switch (words.Length > 0 ? words[0] : "")
        {
            case "next":
                // Acts only when the button could be clicked. Otherwise Shown writes why, and the
                // scene is left as it was.
                if (Shown(Notification.NextButton, output))
                {
                    // The notification is hidden before the sequence starts the next trial.
                    Notification.gameObject.SetActive(false);
                    SequenceManager.instance.StartTrial();
                }
                break;
            case "fall":
                if (Shown(Notification.FallButton, output))
                    Notification.ToggleFall();
                break;
            case "restart":
                if (Shown(Notification.RestartButton, output))
                {
                    // The notification is hidden before the sequence restarts the previous trial.
                    Notification.gameObject.SetActive(false);
                    SequenceManager.instance.RestartPreviousTrial();
                }
                break;
            case "release":
                if (Shown(Notification.ReleaseMotionButton, output))
                    Notification.DisableReleaseButton();
                break;
            case "stop":
                // Checks the fall button that Build gave to UIManager, which starts inactive, so
                // "stop" reports it as not shown until something activates it.
                if (Shown(UIManager.instance.FallButton.GetComponent<Button>(), output))
                    SequenceManager.instance.InterruptTrial();
                break;
            case "key":
                // The argument must be a KeyCode member name, matched case-sensitively; an unknown
                // or missing name throws. The key is fed through one extra frame.
                Frame(Enum.Parse<KeyCode>(argument));
                break;
            case "amplitude":
                // Reads the factor with invariant culture, as in "amplitude 0.5". A missing or
                // malformed number throws.
                MotionVREventsManager.instance.SetFactorWhenEnabled(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "licence":
                ApplicationManager.OpenCurrentLicenseForm();
                break;
            case "refresh":
                ApplicationManager.RefreshInputFile();
                break;
            case "export":
                if (Shown(ExportButton, output))
                {
                    // Results are gathered into their handler first, so the parameters printed
                    // next are the new ones.
                    SaveManager.instance.AddAllResultToHandler();
                    PrintParameters(output);
                }
                break;
            case "wait":
                // Seconds use a dot as the decimal mark, as in "wait 1.5".
                Wait(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "screen":
                PrintScreen(output);
                break;
            case "quit":
                // The only case that returns false, which tells the caller to stop reading
                // commands.
                return false;
            default:
                output.WriteLine("Commands: " + Commands);
                break;
        }
        return true;
    }

    // A hidden or disabled button cannot be clicked.
    static bool Shown(Button button, TextWriter output)
    {
        // activeInHierarchy needs every ancestor to be active too, so a button inside an inactive
        // panel, such as Export while Results is hidden, counts as not shown even if its own
        // object is active.
        if (button.gameObject.activeInHierarchy && button.interactable)
            return true;
        output.WriteLine("The " + button.gameObject.name + " button is not shown.");
        return false;
    }

    // The result parameters as GP reads them.
    void PrintParameters(TextWriter output)
    {
        // Writes one line per module, followed by that module's parameters indented by two spaces.
        // Each parameter's name is looked up in the current language.
        foreach (CommunicationModule module in GPOutput.CommunicationModules)
        {
            output.WriteLine(module.Name);
            foreach (CommunicationParameter parameter in module.Parameters.Values)
                output.WriteLine("  " + parameter.Name[LocalizationManager.CurrentLanguage] + ": " + parameter.Value + parameter.Suffix);
        }
    }

    // What the screen would show: the active texts, sliders and images.
    void PrintScreen(TextWriter output)
    {
        // Without includeInactive, Unity returns only components on active objects, so anything
        // under a hidden panel is skipped.
        foreach (Behaviour element in Scene.transform.GetComponentsInChildren<Behaviour>())
        {
            // Kinds not listed give null and print nothing. An image with no sprite is shown by
            // its colour, with each channel times 255, truncated and written as two hex digits:
            // pure red gives #FF0000.
            string shown = element switch
            {
                Text text => text.text,
                Slider slider => slider.value.ToString("F2", CultureInfo.InvariantCulture),
                Image image => image.sprite != null ? image.sprite.name : $"#{(int)(image.color.r * 255):X2}{(int)(image.color.g * 255):X2}{(int)(image.color.b * 255):X2}",
                RawImage image => image.texture != null ? $"image {image.texture.width}x{image.texture.height}" : "no image",
                _ => null
            };
            // The position is appended only when it is off zero, rounded to whole units.
            Vector2 at = element.GetComponent<RectTransform>().anchoredPosition;
            if (shown != null)
                output.WriteLine(PathOf(element.transform) + ": " + shown + (at.x != 0f || at.y != 0f ? $" at ({at.x:F0}, {at.y:F0})" : ""));
        }
    }

    /// <summary>
    /// Climbs parents until it reaches a direct child of Scene, joining names with '/', as in
    /// "Canvas/Notification/Next/Label".
    /// </summary>
    string PathOf(Transform node) => node.parent == Scene.transform ? node.gameObject.name : PathOf(node.parent) + "/" + node.gameObject.name;

    #endregion

    #region Scene

    /// <summary>
    /// Parents the new object without moving it in the world. Every node built here starts at the
    /// origin, so nothing shifts.
    /// </summary>
    static GameObject Node(string name, Transform parent)
    {
        GameObject node = new GameObject(name);
        node.transform.SetParent(parent);
        return node;
    }

    /// <summary>
    /// One node per component: each call makes its own named child and returns only the new
    /// component.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component => Node(name, parent).AddComponent<T>();

    /// <summary>
    /// A slider whose fill is a child image named Fill, so the fill exists as soon as the bar is
    /// built.
    /// </summary>
    static Slider Bar(string name, Transform parent)
    {
        Slider bar = Add<Slider>(name, parent);
        bar.fillRect = Add<Image>("Fill", bar.transform).GetComponent<RectTransform>();
        return bar;
    }

    // One image a trial, three a condition, each in a cell of its own.
    static RawImage[] Grid(Transform container)
    {
        // 18 cells are six conditions of three trials each. Index i is condition i/3+1 and trial
        // i%3+1, so index 7 is condition 3, trial 2. The same indexing names the sway curves and
        // splits the polar images.
        RawImage[] images = new RawImage[18];
        for (int i = 0; i < 18; i++)
            images[i] = Add<RawImage>("Image", Node("Condition " + (i / 3 + 1) + " trial " + (i % 3 + 1), container).transform);
        return images;
    }

    // A chart of 1000 by 1000 with a hidden mark template per condition.
    static RectTransform Chart(GameObject container, List<RectTransform> templates, Color[] colors)
    {
        RectTransform chart = container.GetComponent<RectTransform>();
        // Marks.Place multiplies positions from 0 to 1 by the container's width and height, so on
        // this chart a mark at (0.5, 0.25) lands at (500, 250).
        chart.sizeDelta = new Vector2(1000f, 1000f);
        // Template i serves condition i+1, because Marks.Place picks templates by point index
        // divided by trials per condition. The templates stay hidden, and only the copies Place
        // makes are activated.
        for (int i = 0; i < 6; i++)
        {
            Image mark = Add<Image>("Mark " + (i + 1), chart);
            mark.color = colors[i];
            mark.gameObject.SetActive(false);
            templates.Add(mark.GetComponent<RectTransform>());
        }
        return chart;
    }

    static Gradient Colors(params Color[] keys)
    {
        // Spaces the keys evenly from 0 to 1: four colours sit at 0, 1/3, 2/3 and 1, and two
        // colours at 0 and 1.
        return new Gradient { colorKeys = keys.Select((color, i) => new GradientColorKey(color, i / (keys.Length - 1f))).ToArray() };
    }

    /// <summary>
    /// Builds the scene's objects under an inactive root, wires their fields, then wakes them all, as a loaded scene does.
    /// </summary>
    void Build()
    {
        Scene = new GameObject("Scene");
        // While the root is inactive, Unity calls no Awake or OnEnable on the components added
        // below, so their fields can all be wired before any of them runs.
        Scene.SetActive(false);
        Transform root = Scene.transform;

        // Devices and the GP link (stand-ins)
        Add<StaticVR_Manager>("StaticVR", root);
        Add<MotionVR_Manager>("MotionVR", root);
        Add<SubPlatformPanel_UIManager>("Sub-platform panel", root);
        // Kept in a field because PrintParameters reads it, and also handed to SaveManager further
        // down.
        GPOutput = Add<CommunicationManagerHandler>("GP output", root);

        // These colours are reused below for the polar gradient and the chart marks, so they must
        // be set before those lines.
        CustomColor colors = Add<CustomColor>("Colors", root);
        colors.BlueSolvira = new Color(0.11f, 0.45f, 0.8f);
        colors.OrangeSolvira = new Color(0.96f, 0.55f, 0.13f);
        colors.DarkGreySolvira = new Color(0.25f, 0.25f, 0.25f);
        colors.GreySolvira = new Color(0.5f, 0.5f, 0.5f);
        colors.LightGreySolvira = new Color(0.8f, 0.8f, 0.8f);
        colors.RedSolvira = new Color(0.85f, 0.15f, 0.15f);
        colors.WhiteBackgroundUI = new Color(1f, 1f, 1f);
        colors.BlueHighlightedUI = new Color(0.7f, 0.85f, 1f);
        colors.RedFallUI = new Color(1f, 0.6f, 0.6f);

        ConditionIconsManager icons = Add<ConditionIconsManager>("Condition icons", root);
        // The sprites carry only names, and these names are what PrintScreen shows for the icons.
        icons.VisionIcon = new[] { "Normal vision", "Closed eyes", "Sway referenced vision" }.Select(name => new Sprite { name = name }).ToArray();
        icons.SupportIcon = new[] { "Stable support", "Sway referenced support" }.Select(name => new Sprite { name = name }).ToArray();

        Add<SequenceManager>("Sequence", root);
        Add<EquilibriumScore>("Equilibrium score", root);
        Add<MotionVREventsManager>("MotionVR events", root);
        Add<InputManager>("Input", root);

        // The VR rig: the headset's camera, its black filter, and the environment.
        VRCamera = Node("VR camera", root).transform;
        // The head starts over the origin at eye height. For hCTSIB, each frame with samples moves
        // it from here.
        VRCamera.position = new Vector3(0f, EyeHeight, 0f);
        CameraEventsManager cameraEvents = Add<CameraEventsManager>("Camera events", root);
        cameraEvents.VRCamera = VRCamera;
        // A child of the camera, so it follows the head. It starts hidden.
        cameraEvents.BlackFiler = Node("Black filter", VRCamera);
        cameraEvents.BlackFiler.SetActive(false);
        cameraEvents.EnvironmentRoot = Node("Environment", root).transform;
        Add<DataInputManager>("Data input", root).MainCamera = VRCamera;

        DataOutputManager output = Add<DataOutputManager>("Data output", root);
        // Four keys, placed by Colors at 0, 1/3, 2/3 and 1.
        output.WaveletColors = Colors(new Color(0f, 0f, 0.3f), new Color(0f, 0.8f, 1f), new Color(1f, 1f, 0f), new Color(1f, 0f, 0f));
        output.PolarColors = Colors(colors.BlueSolvira, colors.OrangeSolvira);

        StatokinesigramDrawer drawer = Add<StatokinesigramDrawer>("Statokinesigram drawer", root);
        drawer.PositionsLineRenderer = Add<LineRenderer>("Positions", drawer.transform);
        drawer.EllipseLineRenderer = Add<LineRenderer>("Ellipse", drawer.transform);
        drawer.StatokinesigramRenderer = new RenderTexture(1024, 1024, 24);

        AudioManager audio = Add<AudioManager>("Audio", root);
        audio.VoiceAudioSource = audio.gameObject.AddComponent<AudioSource>();
        audio.FR_EyesOpenAudioClip = new AudioClip { name = "FR_EyesOpen" };
        audio.FR_EyesCloseAudioClip = new AudioClip { name = "FR_EyesClose" };
        audio.EN_EyesOpenAudioClip = new AudioClip { name = "EN_EyesOpen" };
        audio.EN_EyesCloseAudioClip = new AudioClip { name = "EN_EyesClose" };

        // The screen
        Transform canvas = Add<Canvas>("Canvas", root).transform;

        LeftPanelUIManager leftPanel = Add<LeftPanelUIManager>("Left panel", canvas);
        // Six condition panels. Each holds three trial feedbacks, made of an LED image and a chart
        // bar, plus a timer bar.
        leftPanel.ConditionPanels = new ConditionUI[6];
        for (int i = 0; i < 6; i++)
        {
            ConditionUI panel = Add<ConditionUI>("Condition " + (i + 1), leftPanel.transform);
            panel.BackgroundImage = panel.gameObject.AddComponent<Image>();
            panel.TrialFeedbacks = new GameObject[3];
            for (int j = 0; j < 3; j++)
            {
                panel.TrialFeedbacks[j] = Node("Trial " + (j + 1), panel.transform);
                Add<Image>("LED", panel.TrialFeedbacks[j].transform);
                Bar("Chart", panel.TrialFeedbacks[j].transform);
            }
            panel.TimerFeedbackSlider = Bar("Timer", panel.transform);
            leftPanel.ConditionPanels[i] = panel;
        }

        // Starts hidden, so "stop" reports the button as not shown until the fall button is
        // activated.
        GameObject fallButton = Add<Button>("Fall", canvas).gameObject;
        fallButton.SetActive(false);

        Notification = Add<NotificationNextSequence>("Notification", canvas);
        Transform notification = Notification.transform;
        Notification.VisionIcon = Add<Image>("Vision icon", notification);
        Notification.SupportIcon = Add<Image>("Support icon", notification);
        Notification.VisionDescription = Add<Text>("Vision", notification);
        Notification.SupportDescription = Add<Text>("Support", notification);
        Notification.WarningPanel = Node("Warning", notification);
        Notification.WarningText = Add<Text>("Text", Notification.WarningPanel.transform);
        Notification.ReleaseMotionButton = Add<Button>("Release motion", notification);
        Notification.FallButton = Add<Button>("Fall", notification);
        Notification.RestartButton = Add<Button>("Restart", notification);
        Notification.NextButton = Add<Button>("Next", notification);
        // The label gives PrintScreen a line such as "Notification/Next/Label: Next".
        Add<Text>("Label", Notification.NextButton.transform).text = "Next";

        GameObject loadingPanel = Node("Loading", canvas);
        LoadingScreen loading = loadingPanel.AddComponent<LoadingScreen>();
        loading.LoadingBar = Bar("Bar", loadingPanel.transform);
        loading.LoadingPercentageText = Add<Text>("Percentage", loadingPanel.transform);
        loadingPanel.SetActive(false);

        // The results: their panels' components stand on active objects, their elements in the results panel.
        GameObject resultsPanel = Node("Results", canvas);
        resultsPanel.AddComponent<RefreshLayout>();
        // While this panel stays inactive, Export reports as not shown and PrintScreen skips
        // everything under it.
        resultsPanel.SetActive(false);
        Transform results = resultsPanel.transform;
        ExportButton = Add<Button>("Export", results);

        GameObject equilibriums = Node("Equilibriums", results);
        GameObject analysis = Node("Sensory analysis", results);
        ResultsSensorialAnalysis sensorial = Add<ResultsSensorialAnalysis>("Sensorial analysis results", root);
        // Eleven rows. The first seven (the six conditions and Composite) go under Equilibriums,
        // and the last four under Sensory analysis.
        string[] scores = { "Condition 1", "Condition 2", "Condition 3", "Condition 4", "Condition 5", "Condition 6", "Composite",
            "Somatosensory", "Visual", "Vestibular", "Visual dependence" };
        // Three parallel arrays, all indexed in the order of scores.
        sensorial.ScoreBars = new Slider[scores.Length];
        sensorial.ScoreTexts = new Text[scores.Length];
        sensorial.NormTexts = new Text[scores.Length];
        for (int i = 0; i < scores.Length; i++)
        {
            Transform score = Node(scores[i], (i < 7 ? equilibriums : analysis).transform).transform;
            sensorial.ScoreBars[i] = Bar("Bar", score);
            sensorial.ScoreTexts[i] = Add<Text>("Score", score);
            sensorial.NormTexts[i] = Add<Text>("Norm", score);
        }

        GameObject statokinesigrams = Node("Statokinesigrams", results);
        Add<ResultsStatokinesigram>("Statokinesigram results", root).Statokinesigrams = Grid(statokinesigrams.transform);

        ResultSwayCurves swayCurves = Add<ResultSwayCurves>("Sway curves", root);
        // Eighteen curves, named as in Grid, placed under the sway curves object on the active
        // root rather than in the results panel.
        swayCurves.Curves = Enumerable.Range(0, 18).Select(i => Add<LineRenderer>("Condition " + (i / 3 + 1) + " trial " + (i % 3 + 1), swayCurves.transform)).ToArray();

        GameObject waveletsAP = Node("Wavelets AP", results);
        GameObject waveletsML = Node("Wavelets ML", results);
        ResultsWavelets wavelets = Add<ResultsWavelets>("Wavelet results", root);
        wavelets.WaveletsAP = Grid(waveletsAP.transform);
        wavelets.WaveletsML = Grid(waveletsML.transform);

        GameObject polarContainer = Node("Polars", results);
        ResultsPolars polars = Add<ResultsPolars>("Polar results", root);
        polars.Titles = new GameObject[3];
        for (int j = 0; j < 3; j++)
        {
            Text title = Add<Text>("Title " + (j + 1), polarContainer.transform);
            title.text = "Trial " + (j + 1);
            polars.Titles[j] = title.gameObject;
        }
        RawImage[] polarImages = Grid(polarContainer.transform);
        // An array range copies the elements into a new three-element array: 0..3 holds indices 0,
        // 1 and 2, which are condition 1, trials 1 to 3. The RawImage objects themselves are
        // shared with the grid.
        polars.PolarCond1 = polarImages[0..3];
        polars.PolarCond2 = polarImages[3..6];
        polars.PolarCond3 = polarImages[6..9];
        polars.PolarCond4 = polarImages[9..12];
        polars.PolarCond5 = polarImages[12..15];
        polars.PolarCond6 = polarImages[15..18];
        // One horizontal time scale with five empty tick texts.
        Transform timeScale = Node("Time scale", polarContainer.transform).transform;
        for (int i = 0; i < 5; i++)
            Add<Text>("Tick " + (i + 1), timeScale);
        polars.HorizontalTimeScales = new[] { timeScale };

        // Index i colours condition i+1, and both charts use the same order.
        Color[] markColors = { colors.BlueSolvira, colors.OrangeSolvira, colors.RedSolvira, colors.DarkGreySolvira, colors.GreySolvira, colors.LightGreySolvira };
        GameObject strategyContainer = Node("Strategy", results);
        ResultsStrategy strategy = Add<ResultsStrategy>("Strategy results", root);
        // The list is created before Chart is called, because Chart fills it with the six
        // templates.
        strategy.templatesStrategy = new List<RectTransform>();
        strategy.containerStrategy = Chart(strategyContainer, strategy.templatesStrategy, markColors);
        GameObject cogContainer = Node("Centre of gravity", results);
        ResultsCoG cog = Add<ResultsCoG>("Centre of gravity results", root);
        cog.templatesCoG = new List<RectTransform>();
        cog.containerCoG = Chart(cogContainer, cog.templatesCoG, markColors);

        SaveManager save = Add<SaveManager>("Save", root);
        save.SwayCurvesRenderTexture = new RenderTexture(2048, 512, 24);
        save.SquaredScreenshotCamera = Add<Camera>("Squared screenshot camera", root);
        save.SquaredScreenshotCanvas = Add<Canvas>("Squared screenshot canvas", root);
        save.SquaredScreenshotRenderTexture = new RenderTexture(1024, 1024, 24);
        save.WideScreenshotCamera = Add<Camera>("Wide screenshot camera", root);
        save.WideScreenshotCanvas = Add<Canvas>("Wide screenshot canvas", root);
        save.WideScreenshotRenderTexture = new RenderTexture(2048, 512, 24);
        // These are the nodes under the results panel built above, so SaveManager reaches the same
        // elements the result components draw into.
        save.EquilibriumsContainer = equilibriums;
        save.AnalysisContainer = analysis;
        save.StatokinesigramContainer = statokinesigrams;
        save.WaveletAPContainer = waveletsAP;
        save.WaveletMLContainer = waveletsML;
        save.PolarContainer = polarContainer;
        save.StrategyContainer = strategyContainer;
        save.COGContainer = cogContainer;
        save.communicationManagerOutput = GPOutput;

        // UIManager receives the fall button, the loading panel, the results panel and the
        // notification, all built earlier in this method.
        UIManager ui = Add<UIManager>("UI", root);
        ui.FallButton = fallButton;
        ui.LoadingPanel = loadingPanel;
        ui.ResultsPanel = resultsPanel;
        ui.NotificationEndTrial = Notification.gameObject;

        // The menu and the per-exercise managers
        ApplicationManager = Add<ApplicationManager>("Application", root);
        ApplicationManager.MainMenu = Add<MainMenu>("Main menu", canvas);
        ApplicationManager.UpdateNotifManager = Add<UpdateNotificationManager>("Update notification", canvas);
        Add<NewUpdateNotification>("Badge", ApplicationManager.UpdateNotifManager.transform);
        ApplicationManager.SOTCommunicationManager = Add<CommunicationManagerHandler>("SOT communication manager", root);
        ApplicationManager.CTSIBVRCommunicationManager = Add<CommunicationManagerHandler>("CTSIB_VR communication manager", root);
        ApplicationManager.hCTSIBCommunicationManager = Add<CommunicationManagerHandler>("hCTSIB communication manager", root);
        ApplicationManager.SOTSoftwareInformations = Add<SoftwareInformations>("SOT software informations", root);
        ApplicationManager.CTSIBVRSoftwareInformations = Add<SoftwareInformations>("CTSIB_VR software informations", root);
        ApplicationManager.HCTSIBSoftwareInformations = Add<SoftwareInformations>("hCTSIB software informations", root);
        ApplicationManager.SOTLicenseManager = Add<QLMLicenseManager>("SOT licence manager", root);
        ApplicationManager.CTSIBVRLicenseManager = Add<QLMLicenseManager>("CTSIB_VR licence manager", root);
        ApplicationManager.HCTSIBLicenseManager = Add<QLMLicenseManager>("hCTSIB licence manager", root);

        // Activating the root wakes every component at once. Start runs the first frame right
        // after this.
        Scene.SetActive(true);
    }

    #endregion
}
