// Stand-in for the Unity engine (UnityEngine): textures, cameras, canvases, lines, audio and gizmos.
// No renderer: cameras draw nothing and render textures stay blank, so what is read from them is black.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture2D : Texture
    {
        // RGB, 3 bytes a pixel, bottom row first; allocated on the first write (black until then).
        byte[] pixels;

        /// <summary>
        /// The format and mipChain arguments are ignored and pixels are always kept as RGB bytes,
        /// while Unity honours both.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixels(Color[] colors)
        {
            pixels ??= new byte[width * height * 3];
            for (int i = 0; i < colors.Length; i++)
            {
                pixels[i * 3] = (byte)MathF.Round(Mathf.Clamp01(colors[i].r) * 255f);
                pixels[i * 3 + 1] = (byte)MathF.Round(Mathf.Clamp01(colors[i].g) * 255f);
                pixels[i * 3 + 2] = (byte)MathF.Round(Mathf.Clamp01(colors[i].b) * 255f);
            }
        }

        // Reads the active render texture, which is blank: the region turns black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            if (pixels == null)
                return;
            for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
                Array.Clear(pixels, (y * width + destX) * 3, (Math.Min(width, destX + (int)source.width) - destX) * 3);
        }

        /// <summary>
        /// Empty here, since SetPixels already stores the bytes; Unity's Apply uploads the pixel
        /// changes to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            byte[] image = new byte[width * height * 3];
            if (pixels != null)
                for (int y = 0; y < height; y++)
                    Array.Copy(pixels, y * width * 3, image, (height - 1 - y) * width * 3, width * 3);
            using MemoryStream stream = new MemoryStream();
            new ImageWriter().WritePng(image, width, height, ColorComponents.RedGreenBlue, stream);
            return stream.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// Does nothing here; Unity lays out every canvas at once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public class LineRenderer : Component
    {
        readonly List<Vector3> positions = new List<Vector3>();

        public int positionCount
        {
            get => positions.Count;
            set
            {
                if (value < positions.Count)
                    positions.RemoveRange(value, positions.Count - value);
                while (positions.Count < value)
                    positions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("Audio: " + clip.name);
    }

    public class Sprite : Object { }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
