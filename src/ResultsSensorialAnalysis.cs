using UnityEngine;
using UnityEngine.UI;

public class ResultsSensorialAnalysis : MonoBehaviour
{
    // In order: the six conditions, the composite score, then the somatosensory, visual, vestibular and visual dependence ratios.
    public Slider[] ScoreBars;
    public Text[] ScoreTexts;
    public Text[] NormTexts;

    public static ResultsSensorialAnalysis instance;
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(this);
        }
    }

    public void ProcessSensorialAnalysis() {
        NormativeValues normativeValues = Constant.GetNormativeValues();

        for (int i = 0; i < 6; i++) {
            SetScore(i, DataOutputManager.instance.GetAverage(i), normativeValues.GetConditionScore(i) * 100f);
        }
        SetScore(6, DataOutputManager.instance.GetCompositeScore(), normativeValues.GetAverage());
        SetScore(7, DataOutputManager.instance.GetSomatosensory() * 100f, normativeValues.GetSomatosensory() * 100f);
        SetScore(8, DataOutputManager.instance.GetVisual() * 100f, normativeValues.GetVisual() * 100f);
        SetScore(9, DataOutputManager.instance.GetVestibular() * 100f, normativeValues.GetVestibular() * 100f);
        SetScore(10, DataOutputManager.instance.GetVisualDependence() * 100f, normativeValues.GetVisualDependance() * 100f);
    }

    /// <summary>
    /// Shows a score beside its norm, coloured as ConditionUI.SetScore colours a score below its norm.
    /// </summary>
    void SetScore(int index, float score, float norm) {
        ScoreBars[index].value = score;
        ScoreBars[index].fillRect.GetComponent<Image>().color = score < norm ? CustomColor.instance.OrangeSolvira : CustomColor.instance.BlueSolvira;
        ScoreTexts[index].text = score.ToString("F0");
        NormTexts[index].text = norm.ToString("F0");
    }
}
