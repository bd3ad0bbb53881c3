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
