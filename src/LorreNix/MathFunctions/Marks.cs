using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.MathFunctions
{
    static class Marks
    {
        /// <summary>
        /// Places a copy of each point's condition template in the container, at the point as fractions of the container's size.
        /// Trials per condition = points / templates.
        /// </summary>
        internal static void Place(List<Vector2> points, RectTransform container, List<RectTransform> templates)
        {
            int trialsPerCondition = points.Count / templates.Count;
            for (int i = 0; i < points.Count; i++)
            {
                RectTransform mark = Object.Instantiate(templates[i / trialsPerCondition], container);
                mark.gameObject.SetActive(true);
                mark.anchoredPosition = new Vector2(points[i].x * container.rect.width, points[i].y * container.rect.height);
            }
        }
    }
}
