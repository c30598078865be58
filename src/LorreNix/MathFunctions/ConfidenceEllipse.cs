using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LorreNix.MathFunctions.MathUtilities;

namespace LorreNix.MathFunctions
{
    /// <summary>
    /// The 95 % confidence ellipse of a set of points.
    /// </summary>
    public static class ConfidenceEllipse
    {
        // Chi-square value for 2 degrees of freedom at 95 %.
        const float chiSquare95 = 5.991f;

        /// <summary>
        /// Computes the ellipse on the owner as a coroutine, then hands it to done: null for fewer than 3 points.
        /// </summary>
        public static void StartCalculation(MonoBehaviour owner, List<Vector2> points, Action<Ellipse> done)
        {
            owner.StartCoroutine(Calculate(points, done));
        }

        static IEnumerator Calculate(List<Vector2> points, Action<Ellipse> done)
        {
            yield return null;

            if (points.Count < 3)
            {
                done(null);
                yield break;
            }

            Vector2 mean = Vector2.zero;
            foreach (Vector2 point in points)
                mean += point;
            mean /= points.Count;

            // Covariance matrix [[xx, xy], [xy, yy]].
            float xx = 0f, xy = 0f, yy = 0f;
            foreach (Vector2 point in points)
            {
                Vector2 d = point - mean;
                xx += d.x * d.x;
                xy += d.x * d.y;
                yy += d.y * d.y;
            }
            xx /= points.Count - 1;
            xy /= points.Count - 1;
            yy /= points.Count - 1;

            // Its eigenvalues, and the eigenvector of the larger one: the direction of the major axis.
            float half = (xx + yy) / 2f;
            float spread = MathF.Sqrt((xx - yy) * (xx - yy) / 4f + xy * xy);
            float major = half + spread;
            float minor = MathF.Max(half - spread, 0f);
            float angle = MathF.Atan2(major - xx, xy);

            done(new Ellipse(mean, MathF.Sqrt(chiSquare95 * major), MathF.Sqrt(chiSquare95 * minor), angle));
        }
    }
}
