using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.MathFunctions
{
    /// <summary>
    /// The sway in the ground plane over time: time across, the direction of each position around
    /// the centre (0.5, 0.5) up, coloured through a gradient by its distance from the centre.
    /// </summary>
    public static class Polar
    {
        /// <summary>
        /// Draws the positions (from 0 to 1) on the owner as a coroutine, then hands the texture to done.
        /// </summary>
        public static void StartCalculation(MonoBehaviour owner, List<Vector2> positions01, Vector2Int size, Gradient colors, Action<Texture2D> done, string name)
        {
            owner.StartCoroutine(Calculate(positions01, size, colors, done));
        }

        static IEnumerator Calculate(List<Vector2> positions, Vector2Int size, Gradient colors, Action<Texture2D> done)
        {
            yield return null;

            Vector2 center = new Vector2(0.5f, 0.5f);
            Color[] pixels = new Color[size.x * size.y];
            for (int i = 0; i < positions.Count; i++)
            {
                Vector2 offset = positions[i] - center;
                int x = (int)((long)i * size.x / positions.Count);
                int y = (int)((MathF.Atan2(offset.y, offset.x) + MathF.PI) / (2f * MathF.PI) * (size.y - 1));
                // 0 at the centre, 1 at the edge of the plate.
                Color color = colors.Evaluate(Mathf.Clamp01(Vector2.Distance(positions[i], center) * 2f));

                // A dot of 3 by 3 pixels, so that each position shows.
                for (int dy = Math.Max(y - 1, 0); dy <= Math.Min(y + 1, size.y - 1); dy++)
                    for (int dx = Math.Max(x - 1, 0); dx <= Math.Min(x + 1, size.x - 1); dx++)
                        pixels[dy * size.x + dx] = color;
            }

            Texture2D texture = new Texture2D(size.x, size.y, TextureFormat.RGB24, false);
            texture.SetPixels(pixels);
            texture.Apply();
            done(texture);
        }
    }
}
