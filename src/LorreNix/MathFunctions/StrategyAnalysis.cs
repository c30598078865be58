using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.MathFunctions
{
    /// <summary>
    /// The motor strategy chart: each trial's mark across at its equilibrium score, up at 1 minus its antero-posterior range.
    /// </summary>
    public static class StrategyAnalysis
    {
        /// <summary>
        /// The values are from 0 to 1, the trials of each condition in a row; one template per condition.
        /// </summary>
        public static void StartCalculation(List<Vector2> minValues, List<Vector2> maxValues, List<float> equilibriumScores, RectTransform container, List<RectTransform> templates)
        {
            List<Vector2> points = new List<Vector2>();
            for (int i = 0; i < equilibriumScores.Count; i++)
            {
                points.Add(new Vector2(equilibriumScores[i], 1f - (maxValues[i].y - minValues[i].y)));
            }
            Marks.Place(points, container, templates);
        }
    }
}
