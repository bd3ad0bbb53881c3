// Stand-in for the rest of UnityEngine that the app touches: fonts' glyph metrics, gradients,
// quality settings, render modes, random numbers, asset bundles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum ShadowQuality { Disable, HardOnly, All }

    public struct CharacterInfo
    {
        public int advance;
    }

    public partial class Font
    {
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        /// <summary>Glyph metrics of a plain font: each character advances about half its size.</summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            info = new CharacterInfo { advance = Math.Max(1, size / 2) };
            return true;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[0];
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; }
        public static ShadowQuality shadows { get; set; }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }
}

namespace UnityEngine
{
    /// <summary>An asset bundle: its assets are the prefabs of the player's table, found by name.</summary>
    public class AssetBundle : Object
    {
        /// <summary>The player's prefabs: asset name and type to object (null when it has none).</summary>
        public static Func<string, Type, Object> assets;

        public static AssetBundle LoadFromMemory(byte[] binary) => binary == null || binary.Length == 0 ? null : new AssetBundle();
        public T LoadAsset<T>(string name) where T : Object => assets?.Invoke(name, typeof(T)) as T;
    }

    /// <summary>The device camera: its picture is the file that the setting DEVICE_CAMERA_PICTURE names.</summary>
    public class WebCamTexture : Texture
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Color32[], byte[]> frames = new System.Runtime.CompilerServices.ConditionalWeakTable<Color32[], byte[]>();
        byte[] picture = new byte[0];
        public bool isPlaying { get; private set; }

        public void Play()
        {
            var path = Environment.GetEnvironmentVariable("DEVICE_CAMERA_PICTURE");
            picture = !string.IsNullOrEmpty(path) && System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : Texture2D.BlankPng;
            var t = new Texture2D(1, 1);
            t.LoadImage(picture);
            width = t.width; height = t.height;
            isPlaying = true;
        }
        public void Stop() { isPlaying = false; }

        /// <summary>The current frame; a Texture2D given it by SetPixels32 holds the camera's picture.</summary>
        public Color32[] GetPixels32()
        {
            var pixels = new Color32[Math.Max(1, width * height)];
            frames.AddOrUpdate(pixels, picture);
            return pixels;
        }
        internal static byte[] PictureOf(Color32[] pixels) => frames.TryGetValue(pixels, out var p) ? p : null;
    }
}
