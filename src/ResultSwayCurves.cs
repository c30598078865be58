using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the antero-posterior sway angle of each trial over time, for the camera of SaveManager.SwayCurvesRenderTexture.
/// </summary>
public class ResultSwayCurves : MonoBehaviour
{
    // Three per condition: [condition * 3 + trial]. Each curve fills the unit square: time across, sway angle up.
    public LineRenderer[] Curves;

    // The sway angle at the top and bottom of the chart: the limit of the equilibrium score.
    readonly float maxSwayAngle = 12.5f;

    public static ResultSwayCurves instance;
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            // A later copy removes only its own component, so instance keeps pointing at the first
            // one.
            Destroy(this);
        }
    }

    public void DrawCurves() {
        // Six conditions of three trials each. Slots past TrialNumber are hidden and keep whatever
        // positions they had.
        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 3; j++) {
                LineRenderer curve = Curves[i * 3 + j];
                curve.gameObject.SetActive(j < Variables.Instance.TrialNumber);
                if (j >= Variables.Instance.TrialNumber) {
                    continue;
                }

                List<DataOutputManager.Position> positions = DataOutputManager.instance.GetPositions(i, j);
                curve.positionCount = positions.Count;
                for (int k = 0; k < positions.Count; k++) {
                    float swayAngle = DataOutputManager.instance.SwayAngleFromDistance(DataOutputManager.instance.ValueToPosition(positions[k].Value).y);
                    // Maps [-12.5°, 12.5°] onto [0, 1]. For example, 6.25° gives (0.5 + 1) / 2 =
                    // 0.75 and 0° gives the middle; larger angles leave the square.
                    curve.SetPosition(k, new Vector2(positions[k].Time / Variables.Instance.ConditionDuration, (swayAngle / maxSwayAngle + 1f) / 2f));
                }
            }
        }
    }
}
