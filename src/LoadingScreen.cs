using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Track the loading process of processing thread (i.e. wavelets and polars) to allow results display when it is finished.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    public Slider LoadingBar;
    public Text LoadingPercentageText;
    /// <summary>
    /// Track the percentage achieved for wavelet analysis (one entry per trial) for an anterio-posterior sway (COP sway from the back of the platform to the front of the platform)
    /// </summary>
    float[][] WaveletsAPLoading;
    /// <summary>
    /// Same but for a médio-lateral sway (COP sway from the center-left of the platform to the center-right of the platform)
    /// </summary>
    float[][] WaveletsMLLoading;
    /// <summary>
    /// Same but for a polar sway (COM sway in the ground plane)
    /// </summary>
    float[][] PolarLoading;

    /// <summary>
    /// Track if the loading has started for wavelet analysis (one entry per trial) for an anterio-posterior sway (COP sway from the back of the platform to the front of the platform)
    /// </summary>
    bool[][] WaveletsAPFlags;
    /// <summary>
    /// Same but for a médio-lateral sway (COP sway from the center-left of the platform to the center-right of the platform)
    /// </summary>
    bool[][] WaveletsMLFlags;
    /// <summary>
    /// Same but for a polar sway (COM sway in the ground plane)
    /// </summary>
    bool[][] PolarFlags;

    int loadingCount;
    float loadingPercentage;

    public static LoadingScreen instance;
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(this);
        }

        LoadingBar.value = 0f;

        WaveletsAPLoading = new float[6][];
        WaveletsMLLoading = new float[6][];
        PolarLoading = new float[6][];
        WaveletsAPFlags = new bool[6][];
        WaveletsMLFlags = new bool[6][];
        PolarFlags = new bool[6][];
        LoadingPercentageText.text = "0%";

        for (int i = 0; i < 6; i++) {
            WaveletsAPLoading[i] = new float[Variables.Instance.TrialNumber];
            WaveletsMLLoading[i] = new float[Variables.Instance.TrialNumber];
            PolarLoading[i] = new float[Variables.Instance.TrialNumber];
            WaveletsAPFlags[i] = new bool[Variables.Instance.TrialNumber];
            WaveletsMLFlags[i] = new bool[Variables.Instance.TrialNumber];
            PolarFlags[i] = new bool[Variables.Instance.TrialNumber];
        }
    }

    Coroutine exportCoroutine;
    float safety_timer;
    /// <summary>
    /// Safety for loading that have a max time
    /// </summary>
    float maxLoadingTime = 16f;

    private void Update() {
        if (this.isActiveAndEnabled) {
            LoadingBar.value = 1f - LoadingAverage();
            LoadingPercentageText.text = (LoadingBar.value * 100f).ToString("F0") + "%";
            if (isProcessingDone()) {
                if (exportCoroutine == null) {
                    Debug.Log("Loading is done, exporting images.");
                    exportCoroutine = StartCoroutine(DisplayAndExportResults());
                }
            }
        }
    }

    IEnumerator DisplayAndExportResults() {
        yield return new WaitForEndOfFrame();
        ResultsPolars.instance.DisplayPolars();
        ResultsWavelets.instance.DisplayWavelets();
        yield return new WaitForEndOfFrame();
        UIManager.instance.ResultsPanel.SetActive(true);
        yield return new WaitForEndOfFrame();
        SaveManager.instance.ExportAllTextures();
        this.gameObject.SetActive(false);
    }

    public void FlagWaveletAP(int condition, int trial) {
        WaveletsAPFlags[condition][trial] = true;
    }

    public void FlagWaveletML(int condition, int trial) {
        WaveletsMLFlags[condition][trial] = true;
    }

    public void FlagPolar(int condition, int trial) {
        PolarFlags[condition][trial] = true;
    }

    /// <summary>
    /// Check if the loading of the processing thread (i.e. wavelets and polars) is finished on all conditions and trials
    /// </summary>
    /// <returns>True if the processing thread is done</returns>
    private bool isProcessingDone() {
        if (Variables.Instance.CurrentExercise == Variables.Exercises.hCTSIB) {
            // No processing to do : return true
            return true;
        }

        safety_timer += Time.deltaTime;
        if (safety_timer > maxLoadingTime) {
            Debug.LogError("Loading was automatically aborted after " + maxLoadingTime + " seconds.");
            return true;
        }
        for (int i = 0; i < 6; i++) {
            for(int j = 0; j < Variables.Instance.TrialNumber; j++) {
                if (!WaveletsAPFlags[i][j] || !WaveletsMLFlags[i][j] || !PolarFlags[i][j]) {
                    return false;
                }
            }
        }
        return true;
    }

    public void SetWaveletAPLoading(float value, int condition, int trial) {
        WaveletsAPLoading[condition][trial] = Mathf.Clamp01(value);
    }

    public void SetWaveletMLLoading(float value, int condition, int trial) {
        WaveletsMLLoading[condition][trial] = Mathf.Clamp01(value);
    }

    public void SetPolarLoading(float value, int condition, int trial) {
        PolarLoading[condition][trial] = Mathf.Clamp01(value);
    }

    private float LoadingAverage() {
        loadingCount = 0;
        loadingPercentage = 0;
        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < Variables.Instance.TrialNumber; j++) {
                loadingPercentage += WaveletsAPLoading[i][j];
                loadingPercentage += WaveletsMLLoading[i][j];
                loadingPercentage += PolarLoading[i][j];
                loadingCount += 3;
            }
        }

        return loadingPercentage / loadingCount;
    }
}
