// Stand-in for TextMesh Pro (namespace TMPro): a text graphic whose <link="id">text</link> tags
// are parsed into textInfo.linkInfo, and the hit tests that link handlers use (no glyphs are laid out).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        string value = "";
        TMP_TextInfo info = new TMP_TextInfo();

        /// <summary>The rich text; setting it parses its links, as TMP does when it regenerates the text.</summary>
        public virtual string text
        {
            get => value;
            set { this.value = value ?? ""; info = TMP_TextInfo.Parse(this.value); }
        }

        public TMP_TextInfo textInfo => info;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int linkCount;

        static readonly Regex Link = new Regex("<link=(?:\"([^\"]*)\"|'([^']*)'|([^>]*))>(.*?)</link>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        static readonly Regex Tag = new Regex("<[^>]*>");

        internal static TMP_TextInfo Parse(string text)
        {
            var links = new List<TMP_LinkInfo>();
            foreach (Match m in Link.Matches(text))
            {
                string id = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                links.Add(new TMP_LinkInfo(id, Tag.Replace(m.Groups[4].Value, "")));
            }
            return new TMP_TextInfo { linkInfo = links.ToArray(), linkCount = links.Count };
        }
    }

    public struct TMP_LinkInfo
    {
        readonly string id, linkText;
        internal TMP_LinkInfo(string id, string linkText) { this.id = id; this.linkText = linkText; }
        public string GetLinkID() => id ?? "";
        public string GetLinkText() => linkText ?? "";
    }

    /// <summary>
    /// Hit tests without glyph geometry. A rect transform covers its rect around its position (scale ignored).
    /// The links of a text share its rect in equal horizontal bands, the first link at the top, in the order
    /// they appear in the text; a point inside the rect hits the link of its band.
    /// </summary>
    public static class TMP_TextUtilities
    {
        static Rect WorldRect(RectTransform rt)
        {
            Rect r = rt.rect;
            Vector3 p = rt.position;
            return new Rect(p.x + r.x, p.y + r.y, r.width, r.height);
        }

        public static bool IsIntersectingRectTransform(RectTransform rectTransform, Vector3 position, Camera camera)
            => rectTransform != null && WorldRect(rectTransform).Contains(position);

        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            int n = text.textInfo.linkCount;
            if (n == 0 || !IsIntersectingRectTransform(text.rectTransform, position, camera)) return -1;
            Rect r = WorldRect(text.rectTransform);
            int band = r.height <= 0 ? 0 : (int)((r.yMax - position.y) / (r.height / n));
            return Mathf.Clamp(band, 0, n - 1);
        }

        /// <summary>Stand-in hook for the player: the screen point at the centre of a link's band.</summary>
        public static Vector3 LinkPosition(TMP_Text text, int linkIndex)
        {
            Rect r = WorldRect(text.rectTransform);
            int n = Mathf.Max(1, text.textInfo.linkCount);
            return new Vector3(r.center.x, r.yMax - (linkIndex + 0.5f) * r.height / n, 0);
        }
    }
}
