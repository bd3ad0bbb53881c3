/*
 * Re-wraps the child Text label, putting each word on a new line once the summed glyph advances
 * pass maxWidth. It runs on demand from the context menu.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Image))]
public class FitLabelSizeWithBGImage : MonoBehaviour {
    public float maxWidth;
    [UnityEngine.ContextMenu("updateTextToFitMaxWidth")]
    public void updateTextToFitMaxWidth() {

        Image theImage = this.GetComponent<Image>();

        Text textLabel = theImage.GetComponentInChildren<Text>();
        if (textLabel == null) {
            Debug.LogError("Text not found in children");
            return;
        }

        Font font = textLabel.font;
        // Glyphs must be in the font texture before GetCharacterInfo can report their advances.
        font.RequestCharactersInTexture(textLabel.text, textLabel.fontSize, textLabel.fontStyle);

        string[] split = textLabel.text.Split(' ');
        CharacterInfo characterInfo;
        int totalWidth = 0;
        string result = string.Empty;

        for (int i = 0; i < split.Length; ++i) {

            char[] chars = split[i].ToCharArray();
            int wordWidth = 0;
            foreach (char c in chars) {
                font.GetCharacterInfo(c, out characterInfo, textLabel.fontSize, textLabel.fontStyle);
                wordWidth += characterInfo.advance;
            }
            totalWidth += wordWidth;
            // Spaces add no width. For example, with maxWidth 100 and words 60 and 50 wide, the
            // total reaches 110, so the second word breaks.
            bool isNewLine = totalWidth > maxWidth;
            if (isNewLine) {
                // the word starts the next line, which holds its width
                totalWidth = wordWidth;
            }

            // The first word never gets a break, even when it alone exceeds maxWidth.
            result += ((i == 0 ? string.Empty : isNewLine ? "\n" : " ") + split[i]);

        }

        textLabel.text = result;

    }
}
