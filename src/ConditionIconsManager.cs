/*
 * Maps a condition number onto two factors, vision and support, and returns either an icon sprite
 * or a localized label for each. For conditions 0–5, vision is condition mod 3 and support is
 * whether the condition is below 3 or not. The Next variants ask SequenceManager.instance for the
 * upcoming condition and reuse the same mapping.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConditionIconsManager : MonoBehaviour
{
    public Sprite[] VisionIcon;
    public Sprite[] SupportIcon;

    public static ConditionIconsManager instance;
    /// <summary>
    /// Keeps the first instance in the static field; a later copy destroys only this component, not
    /// its GameObject.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(this);
        }
    }

    public Sprite GetVisionIconFromCondition(int condition) {
        // Condition 4 gives 4 % 3 = 1, the same vision icon as condition 1; a negative condition
        // gives a negative remainder, which is an out-of-range index.
        return VisionIcon[condition % 3];
    }

    public Sprite GetVisionIconFromNextCondition() {
        return VisionIcon[SequenceManager.instance.GetNextCondition() % 3];
    }

    public Sprite GetSupportIconFromCondition(int condition) {
        return condition < 3 ? SupportIcon[0] : SupportIcon[1];
    }

    public Sprite GetSupportIconFromNextCondition() {
        return SequenceManager.instance.GetNextCondition() < 3 ? SupportIcon[0] : SupportIcon[1];
    }

    public string GetVisionTextFromNextCondition() {
        return GetVisionTextFromCondition(SequenceManager.instance.GetNextCondition());
    }

    public string GetVisionTextFromCondition(int condition) {
        switch (condition) {
            case 0:
            case 3:
                return I2.Loc.LocalizationManager.GetTranslation("Normal vision");
            case 1:
            case 4:
                return I2.Loc.LocalizationManager.GetTranslation("Closed eyes");
            case 2:
            case 5:
                return I2.Loc.LocalizationManager.GetTranslation("Sway referenced vision");
            default:
                break;
        }
        // Conditions outside 0–5 fall through to an empty string rather than a translation.
        return "";
    }

    public string GetSupportTextFromNextCondition() {
        return GetSupportTextFromCondition(SequenceManager.instance.GetNextCondition());
    }

    public string GetSupportTextFromCondition(int condition) {
        switch (condition) {
            case 0:
            case 1:
            case 2:
                return I2.Loc.LocalizationManager.GetTranslation("Stable support");
            case 3:
            case 4:
            case 5:
                return I2.Loc.LocalizationManager.GetTranslation("Sway referenced support");
            default:
                break;
        }
        return "";
    }
}
