using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.MathFunctions
{
    /// <summary>
    /// The centre of gravity chart: each trial's mark at its average position.
    /// </summary>
    public static class CenterOfGravity
    {
        /// <summary>
        /// The positions are from 0 to 1, the trials of each condition in a row; one template per condition.
        /// </summary>
        public static void StartCalculation(List<Vector2> averagePositions, RectTransform container, List<RectTransform> templates)
        {
            Marks.Place(averagePositions, container, templates);
        }
    }
}
