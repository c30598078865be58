using System;
using UnityEngine;

namespace LorreNix.MathFunctions.MathUtilities
{
    /// <summary>
    /// An ellipse from its centre, its semi-axes and the direction of its major axis.
    /// </summary>
    public class Ellipse
    {
        readonly Vector2 center;
        readonly float semiMajorAxis;
        readonly float semiMinorAxis;
        readonly float angle;       // Radians, from the x axis to the major axis

        public Ellipse(Vector2 center, float semiMajorAxis, float semiMinorAxis, float angle)
        {
            this.center = center;
            this.semiMajorAxis = semiMajorAxis;
            this.semiMinorAxis = semiMinorAxis;
            this.angle = angle;
        }

        /// <summary>
        /// The point of the ellipse at the given parametric angle, in radians: 0 is the end of the major axis.
        /// </summary>
        public Vector2 GetCoordinatesFromAngle(float radians)
        {
            float x = semiMajorAxis * MathF.Cos(radians);
            float y = semiMinorAxis * MathF.Sin(radians);
            return center + new Vector2(x * MathF.Cos(angle) - y * MathF.Sin(angle), x * MathF.Sin(angle) + y * MathF.Cos(angle));
        }
    }
}
