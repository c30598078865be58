/*
 * Keeps one ConditionUI panel per condition and makes sure only one is highlighted. Start
 * initialises every panel's feedbacks and timer slider. HighlightPanel dims all panels before
 * lighting the requested index.
 */
using UnityEngine;

public class LeftPanelUIManager : MonoBehaviour
{
    public ConditionUI[] ConditionPanels;
    public static LeftPanelUIManager instance;
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(this);
        }
    }

    // Start is called before the first frame update
    void Start() {
        InitPanels();
    }

    public void InitPanels() {
        foreach (ConditionUI p in ConditionPanels) {
            p.InitializeFeedbacks();
            p.ResetTimerFeedBackSlider();
        }
    }

    public void HighlightPanel(int conditionNumber) {
        if (conditionNumber < 0 || conditionNumber >= ConditionPanels.Length) {
            Debug.LogError("Condition number is not valid.");
            return;
        }
        // Dimming every panel first turns off the one highlighted before; an out-of-range index is
        // logged and leaves all panels unchanged.
        LowLightAllPanel();
        ConditionPanels[conditionNumber].HighlightPanel();
    }

    private void LowLightAllPanel() {
        foreach (ConditionUI p in ConditionPanels) {
            p.LowLightPanel();
        }
    }
}
