/*
 * Draws a sway path and its confidence ellipse into two LineRenderers, scaling input coordinates
 * by half the canvas size. DrawPoint appends a point only after it has moved far enough from the
 * last kept one. DrawEllipse hands one trial's values to ConfidenceEllipse.StartCalculation and,
 * in its callback, traces the ellipse and then tells SequenceManager to continue. ClearPoints
 * empties both lines before a new recording.
 */
using UnityEngine;
using LorreNix.MathFunctions;
using LorreNix.MathFunctions.MathUtilities;

public class StatokinesigramDrawer : MonoBehaviour
{
    readonly float canvasSize = 1000f;
    readonly float minDistToDraw = 0.005f;

    public LineRenderer PositionsLineRenderer;
    public LineRenderer EllipseLineRenderer;
    public RenderTexture StatokinesigramRenderer;
    Vector2 lastPoint;
    Ellipse ellipse;

    public static StatokinesigramDrawer instance;
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(this);
        }
    }

    public void DrawPoint(Vector2 newPoint) {
        // Points within 0.005 of the last kept point are dropped, which limits the vertex count
        // while the input barely moves; lastPoint starts at zero, so a first point near the origin
        // is skipped too.
        if (Vector2.Distance(newPoint, lastPoint) > minDistToDraw) {
            AddPosition(newPoint);
            lastPoint = newPoint;
        }

    }

    void AddPosition(Vector2 newPoint) {
        PositionsLineRenderer.positionCount++;
        // An input of (1, 0) is placed at (500, 0).
        PositionsLineRenderer.SetPosition(PositionsLineRenderer.positionCount - 1, newPoint * canvasSize / 2f);
    }

    public void ClearPoints() {
        PositionsLineRenderer.positionCount = 0;

        EllipseLineRenderer.positionCount = 0;
    }

    public void DrawEllipse(int condition, int trial) {
        LorreNix.MathFunctions.ConfidenceEllipse.StartCalculation(this, DataOutputManager.instance.GetValues(condition, trial - 1), (ellipse) => {
            if (ellipse != null) {
                // Draw the ellipse
                float precision = 3.6f;
                // Steps of 3.6 degrees give 100 points, from 0 up to 356.4.
                for (float angle = 0; angle < 360; angle += precision) {
                    AddEllipsePoint(ellipse.GetCoordinatesFromAngle(angle * Mathf.Deg2Rad));
                }
            }
            // Continue the sequence
            SequenceManager.instance.EllipseIsDone();
        });
    }

    void AddEllipsePoint(Vector2 newPoint) {
        EllipseLineRenderer.positionCount++;
        EllipseLineRenderer.SetPosition(EllipseLineRenderer.positionCount - 1, newPoint * canvasSize / 2f);
    }
}
