// Stand-in for Unity's Texture2D: pixels in memory, ReadPixels from a blank (black) screen, JPEG through StbImageWriteSharp.
using System;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine {
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Object {
        readonly Color[] _pixels;
        public int width { get; }
        public int height { get; }
        public TextureFormat format { get; }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) {
            this.width = width;
            this.height = height;
            this.format = format;
            _pixels = new Color[width * height];
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) {
            for (int y = 0; y < (int)source.height && y + destY < height; y++)
                for (int x = 0; x < (int)source.width && x + destX < width; x++)
                    SetPixel(x + destX, y + destY, Color.black);
        }

        public void Apply() { }

        public Color GetPixel(int x, int y) {
            return _pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color) { _pixels[y * width + x] = color; }

        public Color GetPixelBilinear(float u, float v) {
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x = (int)Math.Floor(fx), y = (int)Math.Floor(fy);
            Color bottom = Color.Lerp(GetPixel(x, y), GetPixel(x + 1, y), fx - x);
            Color top = Color.Lerp(GetPixel(x, y + 1), GetPixel(x + 1, y + 1), fx - x);
            return Color.Lerp(bottom, top, fy - y);
        }

        public byte[] EncodeToJPG(int quality) {
            byte[] rgb = new byte[width * height * 3];
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    // Rows are stored bottom-up, as the engine does; images are written top-down.
                    Color c = _pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 3;
                    rgb[i] = (byte)(Math.Clamp(c.r, 0, 1) * 255);
                    rgb[i + 1] = (byte)(Math.Clamp(c.g, 0, 1) * 255);
                    rgb[i + 2] = (byte)(Math.Clamp(c.b, 0, 1) * 255);
                }
            }
            MemoryStream stream = new MemoryStream();
            new ImageWriter().WriteJpg(rgb, width, height, ColorComponents.RedGreenBlue, stream, quality);
            return stream.ToArray();
        }
    }
}
