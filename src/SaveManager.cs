using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class SaveManager : MonoBehaviour
{
    #region Variables

    // Renders the angular sway curves of each trial
    public RenderTexture SwayCurvesRenderTexture;
    // 1:1 ratio objects
    public Camera SquaredScreenshotCamera;
    public Canvas SquaredScreenshotCanvas;
    public RenderTexture SquaredScreenshotRenderTexture;
    // 4:1 ratio objects
    public Camera WideScreenshotCamera;
    public Canvas WideScreenshotCanvas;
    public RenderTexture WideScreenshotRenderTexture;

    public GameObject EquilibriumsContainer;        // All 6 equilibrium
    public GameObject AnalysisContainer;            // Translational sway analysis elements
    public GameObject StatokinesigramContainer;     // All 6 statokinesigrams
    public GameObject WaveletAPContainer;           // All 6 wavelets Anterior-Posterior
    public GameObject WaveletMLContainer;           // All 6 wavelets mediolateral
    public GameObject PolarContainer;               // All 6 polars
    public GameObject StrategyContainer;            // Motor strategy indexes
    public GameObject COGContainer;                 // Center of gravity


    [Header("Communication Manager Handler - Output")]
    public CommunicationManagerHandler communicationManagerOutput;

    // Instance
    public static SaveManager instance = null;

    // Path
    private readonly string GP_Images_Path = "C:/Users/" + Environment.UserName + "/AppData/LocalLow/Solvira/GPData/Images/";
    private readonly string userSavesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "/Solvira/Images " + Variables.Instance.CurrentExercise + "/";

    // Image name
    private string ImagePrefixe;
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
            Destroy(this);
        }
    }

    private void Start()
    {
        CommunicationModule IQS_Results = new CommunicationModule(Variables.Instance.CurrentExercise.ToString().Replace("_", " "));
        communicationManagerOutput.AddCommunicationModule(IQS_Results);
    }

    // Scores
    public string GetEquilibrium1() => DataOutputManager.instance.GetAverage(0).ToString("F0");
    public string GetEquilibrium2() => DataOutputManager.instance.GetAverage(1).ToString("F0");
    public string GetEquilibrium3() => DataOutputManager.instance.GetAverage(2).ToString("F0");
    public string GetEquilibrium4() => DataOutputManager.instance.GetAverage(3).ToString("F0");
    public string GetEquilibrium5() => DataOutputManager.instance.GetAverage(4).ToString("F0");
    public string GetEquilibrium6() => DataOutputManager.instance.GetAverage(5).ToString("F0");
    public string GetCompositeScore() => DataOutputManager.instance.GetCompositeScore().ToString("F0");
    public string GetSomatosensory() => (DataOutputManager.instance.GetSomatosensory() * 100f).ToString("F0");
    public string GetVisual() => (DataOutputManager.instance.GetVisual() * 100f).ToString("F0");
    public string GetVestibular() => (DataOutputManager.instance.GetVestibular() * 100f).ToString("F0");
    public string GetVisualDependence() => (DataOutputManager.instance.GetVisualDependence() * 100f).ToString("F0");

    /// <summary>
    /// Exports all the assessment results as PNG
    /// </summary>
    IEnumerator ExportResultsTabsToPNG()
    {
        // 1. ========== Equilibriums ========== //
        #region Equilibriums PNG

        // 1.1 Clear the squared and wide canvases
        ClearSquaredScreenshotCanvas();
        ClearWideScreenshotCanvas();

        // Instantiate the object to take a screenshot of
        GameObject equilibriumsContainer = Instantiate(EquilibriumsContainer, SquaredScreenshotCanvas.transform);

        // Render the camera's image
        yield return new WaitForEndOfFrame();

        // Saves the result as PNG
        TextureToPNG(RenderTextureToTexture2D(SquaredScreenshotRenderTexture), "Equilibriums", "Image_Essais");

        // 1.2 Clear the squared canvas
        ClearSquaredScreenshotCanvas();


        #endregion

        // 2. ========== Statokinesigrams ========== //
        #region Statokinesigramms PNG

        // Instantiate the object to take a screenshot of
        GameObject statokinesigramContainer = Instantiate(StatokinesigramContainer, WideScreenshotCanvas.transform);

        // Render the camera's image
        yield return new WaitForEndOfFrame();

        // Saves the result as PNG
        TextureToPNG(RenderTextureToTexture2D(WideScreenshotRenderTexture), "Statokinesigrams", "Statokinesigrammes");

        // 2.1 Clear the wide canvas
        ClearWideScreenshotCanvas();

        #endregion

        // 3. ========== Analaysis ========== //
        #region Analysis PNG

        // Instantiate the object to take a screenshot of
        GameObject analysisContainer = Instantiate(AnalysisContainer, SquaredScreenshotCanvas.transform);

        // Render the camera's image
        yield return new WaitForEndOfFrame();


        // Saves the result as PNG
        TextureToPNG(RenderTextureToTexture2D(SquaredScreenshotRenderTexture), "Sensory_Analysis", "Image_SOT");

        // 3.1 Clear the squared canvas
        ClearSquaredScreenshotCanvas();

        // 3.2 Saves the result as PNG
        TextureToPNG(RenderTextureToTexture2D(SwayCurvesRenderTexture), "Sway_Curves", "Courbes_Oscillation");

        #endregion

        if (Variables.Instance.CurrentExercise != Variables.Exercises.hCTSIB)
        {
            // 4. ========== Wavelets anterior-posterior  ========== //
            #region WaveletAP PNG

            // Instantiate the object to take a screenshot of
            GameObject waveletAPContainer = Instantiate(WaveletAPContainer, WideScreenshotCanvas.transform);

            // Render the camera's image
            yield return new WaitForEndOfFrame();

            // Saves the result as PNG
            TextureToPNG(RenderTextureToTexture2D(WideScreenshotRenderTexture), "Wavelet_AnteriorPosterior", "Ondelettes_AnteroPosterieur");

            // 4.1 Clear the wide canvas
            ClearWideScreenshotCanvas();

            #endregion

            // 5. ========== Wavelets medio lateral  ========== //
            #region WaveletML PNG

            // Instantiate the object to take a screenshot of
            GameObject waveletMLContainer = Instantiate(WaveletMLContainer, WideScreenshotCanvas.transform);

            // Render the camera's image
            yield return new WaitForEndOfFrame();

            // Saves the result as PNG
            TextureToPNG(RenderTextureToTexture2D(WideScreenshotRenderTexture), "Wavelet_MedioLateral", "Ondelettes_MedioLateral");

            // 5.1 Clear the wide canvas
            ClearWideScreenshotCanvas();

            #endregion

            // 6. ========== Polar Graphs ========== //
            #region Polar PNG

            // Instantiate the object to take a screenshot of
            GameObject polarContainer = Instantiate(PolarContainer, WideScreenshotCanvas.transform);

            // Render the camera's image
            yield return new WaitForEndOfFrame();

            // Saves the result as PNG
            TextureToPNG(RenderTextureToTexture2D(WideScreenshotRenderTexture), "Polars", "Polaires");

            // 6.1 Clear the wide canvas
            ClearWideScreenshotCanvas();

            #endregion

            // 7. ========== Strategy  ========== //
            #region Strategy PNG

            // Instantiate the object to take a screenshot of
            GameObject strategyContainer = Instantiate(StrategyContainer, SquaredScreenshotCanvas.transform);

            // Render the camera's image
            yield return new WaitForEndOfFrame();

            // Saves the result as PNG
            TextureToPNG(RenderTextureToTexture2D(SquaredScreenshotRenderTexture), "Strategy", "Image_Strat");

            // 7.1 Clear the squared canvas
            ClearSquaredScreenshotCanvas();

            #endregion

            // 8. ========== Center of Gravity ========== //
            #region COG PNG

            // Instantiate the object to take a screenshot of
            GameObject cogContainer = Instantiate(COGContainer, SquaredScreenshotCanvas.transform);

            // Render the camera's image
            yield return new WaitForEndOfFrame();


            // Saves the result as PNG
            TextureToPNG(RenderTextureToTexture2D(SquaredScreenshotRenderTexture), "CoG", "Image_COG");

            // 8.1 Clear the squared canvas
            ClearSquaredScreenshotCanvas();

            #endregion

        }


    }

    /// <summary>
    /// Converts the image contained on a render texture onto a Texture2D.
    /// </summary>
    /// <param name="renderTexture"> The render texture to convert to Texture2D </param>
    private Texture2D RenderTextureToTexture2D(RenderTexture renderTexture)
    {
        RenderTexture.active = renderTexture;
        Texture2D texture2D = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture2D.Apply();
        return texture2D;
    }


    /// <summary>
    /// Clears all the objects on the squared canvas.
    /// </summary>
    private void ClearSquaredScreenshotCanvas()
    {
        foreach (Transform child in SquaredScreenshotCanvas.transform)
            Destroy(child.gameObject);
    }

    /// <summary>
    /// Clears all the objects on the wide canvas.
    /// </summary>
    private void ClearWideScreenshotCanvas()
    {
        foreach (Transform child in WideScreenshotCanvas.transform)
            Destroy(child.gameObject);
    }
    #endregion

    #region Public

    /// <summary>
    /// Exports all the results to PNG.
    /// </summary>
    public void ExportAllTextures()
    {
        StartCoroutine(ExportResultsTabsToPNG());
    }

    #region PNG to Computer/Server
    /// <summary>
    /// Converts a 2D texture into a PNG file and saves it in the user's images folder.
    /// The DateTime library is used to time-stamp the exports with a suffix containing the date and time.
    /// </summary>
    /// <param name="texture"> The texture to export </param>
    public void TextureToPNG(Texture2D texture, string nameEnglish, string nameFrench)
    {
        // Check if the texture exists
        if (texture == null)
        {
            Debug.LogError("Trying to export an empty texture as PNG.");
            return;
        }

        // Create file name
        ImagePrefixe = DateTime.Now.ToString("_yyyy-MM-dd-HH-mm_");

        // Save PNG
        if (File.Exists(Application.dataPath + "/../gp.lock"))
        {
            try
            {
                if (!Directory.Exists(GP_Images_Path))
                {
                    Directory.CreateDirectory(GP_Images_Path);
                }
            }
            catch (IOException ex)
            {
                Debug.LogError(ex.Message);
            }
            string fileName = Variables.Instance.CurrentExercise.ToString() + ImagePrefixe + nameEnglish + ".png";

            File.WriteAllBytes(GP_Images_Path + fileName, texture.EncodeToPNG());
            AddResultToHandler(communicationManagerOutput.CommunicationModules[0], nameFrench, nameEnglish, fileName, "", false);
        }
        else
        {
            try
            {
                if (!Directory.Exists(userSavesDirectory))
                {
                    Directory.CreateDirectory(userSavesDirectory);
                }
            }
            catch (IOException ex)
            {
                Debug.LogError("Could not save PNG image to the path " + userSavesDirectory);
                Debug.LogError(ex.Message);
            }

            File.WriteAllBytes(userSavesDirectory + Variables.Instance.CurrentExercise.ToString() + ImagePrefixe + (LocalizationManager.CurrentLanguage == "English" ? nameEnglish : nameFrench) + ".png", texture.EncodeToPNG());
        }
    }

    #endregion

    //Add result with the following parameters to the handler then to the export list
    private void AddResultToHandler(CommunicationModule communicationModule, string nameFR, string nameEN, string result, string suffix = "", bool visible = true)
    {
        GameObject parameterObject = new GameObject();
        Text parameterInfo = parameterObject.AddComponent<Text>();
        parameterInfo.text = result;

        DictionaryStringString descriptionClone = new DictionaryStringString();
        GameObject planeClone = null;
        ParameterStatusType parameterStatus = ParameterStatusType.NOT_TESTED;
        ParameterUIComponentType parameterUIComponentType = ParameterUIComponentType.TEXT;
        string treatment = "none";
        string category = "";
        string defaultValue = "";
        List<UnityEngine.Object> uiObjectGO = new List<UnityEngine.Object>();
        uiObjectGO.Add(null);
        uiObjectGO.Add(parameterInfo);
        uiObjectGO.Add(null);
        uiObjectGO.Add(null);
        uiObjectGO.Add(null);
        uiObjectGO.Add(null);
        uiObjectGO.Add(null);		//End TEXT
        LorreNix.Parameters.SliderBlock sliderBlockClone = null;

        CommunicationParameter resultParameter = new CommunicationParameter(descriptionClone, parameterStatus, parameterUIComponentType, treatment, null, category, defaultValue, uiObjectGO, sliderBlockClone, 
            visible, AParameter.Type.RESULTPARAMETER, "", suffix,
             false);
        resultParameter.Name["French"] = nameFR;
        resultParameter.Name["English"] = nameEN;

        communicationModule.Parameters[resultParameter.Id] = resultParameter;
    }

    //Sets parameters required by the export
    public void AddAllResultToHandler()
    {
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Equilibre 1", "Equilibrium 1", GetEquilibrium1(), " %");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Equilibre 2", "Equilibrium 2", GetEquilibrium2(), " %");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Equilibre 3", "Equilibrium 3", GetEquilibrium3(), " %");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Equilibre 4", "Equilibrium 4", GetEquilibrium4(), " %");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Equilibre 5", "Equilibrium 5", GetEquilibrium5(), " %");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Equilibre 6", "Equilibrium 6", GetEquilibrium6(), " %");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Score composite", "Composite score", GetCompositeScore(), " %");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Somesthésie", "Somesthesia", GetSomatosensory(), " %");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Visuel", "Visual", GetVisual(), " %");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Vestibulaire", "Vestibular", GetVestibular(), " %");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Dépendance visuelle", "Visual dependence", GetVisualDependence(), " %");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Vélocité moyenne 1", "Mean velocity 1", DataOutputManager.instance.GetConditionVelocity(0).ToString("F1"), " °/s");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Vélocité moyenne 2", "Mean velocity 2", DataOutputManager.instance.GetConditionVelocity(1).ToString("F1"), " °/s");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Vélocité moyenne 3", "Mean velocity 3", DataOutputManager.instance.GetConditionVelocity(2).ToString("F1"), " °/s");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Vélocité moyenne 4", "Mean velocity 4", DataOutputManager.instance.GetConditionVelocity(3).ToString("F1"), " °/s");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Vélocité moyenne 5", "Mean velocity 5", DataOutputManager.instance.GetConditionVelocity(4).ToString("F1"), " °/s");
        AddResultToHandler(communicationManagerOutput.CommunicationModules[0], "Vélocité moyenne 6", "Mean velocity 6", DataOutputManager.instance.GetConditionVelocity(5).ToString("F1"), " °/s");
    }

    #endregion
    #endregion
}
