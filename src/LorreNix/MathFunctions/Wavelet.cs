using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using UnityEngine;

namespace LorreNix.MathFunctions
{
    /// <summary>
    /// The continuous wavelet transform (Morlet) of a signal, drawn as a scalogram: time across, scale up,
    /// the magnitude normalised and coloured through a gradient.
    /// </summary>
    public static class Wavelet
    {
        const double omega0 = 6.0;          // Central frequency of the Morlet wavelet
        const int scaleCount = 64;          // Rows of the transform, stretched to the texture's height
        const int scalesPerFrame = 8;

        /// <summary>
        /// Computes the scalogram on the owner as a coroutine, reporting progress from 0 to 1, then hands the texture to done.
        /// </summary>
        public static void StartCalculation(MonoBehaviour owner, List<float> signal, Vector2Int size, Gradient colors, Action<Texture2D> done, Action<float> progress, string name)
        {
            owner.StartCoroutine(Calculate(signal, size, colors, done, progress));
        }

        static IEnumerator Calculate(List<float> signal, Vector2Int size, Gradient colors, Action<Texture2D> done, Action<float> progress)
        {
            progress(0f);

            // Spectrum of the centred signal, padded with zeros to a power of two.
            int samples = Math.Max(signal.Count, 1);
            int length = 1;
            while (length < samples)
                length *= 2;
            double mean = signal.Count > 0 ? signal.Average() : 0.0;
            Complex[] spectrum = new Complex[length];
            for (int i = 0; i < signal.Count; i++)
                spectrum[i] = signal[i] - mean;
            FFT(spectrum, false);

            // Each scale: the signal's spectrum times the wavelet's, back to time.
            float[,] magnitude = new float[scaleCount, samples];
            float max = 0f;
            Complex[] transform = new Complex[length];
            for (int s = 0; s < scaleCount; s++)
            {
                // From 2 samples to an eighth of the signal, spaced geometrically.
                double scale = 2.0 * Math.Pow(Math.Max(samples / 16.0, 1.0), s / (scaleCount - 1.0));
                for (int k = 0; k < length; k++)
                {
                    double omega = 2.0 * Math.PI * (k <= length / 2 ? k : k - length) / length;
                    transform[k] = omega > 0 ? spectrum[k] * Math.Sqrt(scale) * Math.Exp(-0.5 * (scale * omega - omega0) * (scale * omega - omega0)) : Complex.Zero;
                }
                FFT(transform, true);
                for (int t = 0; t < samples; t++)
                {
                    magnitude[s, t] = (float)transform[t].Magnitude;
                    max = Math.Max(max, magnitude[s, t]);
                }

                if (s % scalesPerFrame == scalesPerFrame - 1)
                {
                    progress((s + 1f) / scaleCount);
                    yield return null;
                }
            }

            Color[] palette = Enumerable.Range(0, 256).Select(i => colors.Evaluate(i / 255f)).ToArray();
            Color[] pixels = new Color[size.x * size.y];
            for (int y = 0; y < size.y; y++)
            {
                for (int x = 0; x < size.x; x++)
                {
                    float value = max > 0f ? magnitude[y * scaleCount / size.y, (int)((long)x * samples / size.x)] / max : 0f;
                    pixels[y * size.x + x] = palette[(int)(value * 255f)];
                }
            }
            Texture2D texture = new Texture2D(size.x, size.y, TextureFormat.RGB24, false);
            texture.SetPixels(pixels);
            texture.Apply();
            done(texture);
        }

        // Radix-2 fast Fourier transform, in place; the inverse is scaled by 1/n.
        static void FFT(Complex[] data, bool inverse)
        {
            int n = data.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                    j ^= bit;
                j ^= bit;
                if (i < j)
                    (data[i], data[j]) = (data[j], data[i]);
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                Complex step = Complex.FromPolarCoordinates(1.0, (inverse ? 2.0 : -2.0) * Math.PI / len);
                for (int i = 0; i < n; i += len)
                {
                    Complex w = Complex.One;
                    for (int k = 0; k < len / 2; k++)
                    {
                        Complex a = data[i + k], b = data[i + k + len / 2] * w;
                        data[i + k] = a + b;
                        data[i + k + len / 2] = a - b;
                        w *= step;
                    }
                }
            }
            if (inverse)
                for (int i = 0; i < n; i++)
                    data[i] /= n;
        }
    }
}
