/*
 * Holds a palette of colors set in the inspector and exposes them through a static instance
 * assigned in Awake, so other scripts can read shared UI colors.
 */
using UnityEngine;

public class CustomColor : MonoBehaviour
{
    [Header("Solvira")]
    public Color BlueSolvira;
    public Color OrangeSolvira;
    public Color DarkGreySolvira;
    public Color GreySolvira;
    public Color LightGreySolvira;
    public Color RedSolvira;

    [Header("Custom")]
    public Color WhiteBackgroundUI;
    public Color BlueHighlightedUI;
    public Color RedFallUI;
    public static CustomColor instance;
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(this);
        }
    }
}
