/*
 * A numeric keypad that builds a digit string and mirrors it into a bound InputField, sliding
 * itself in and out with DOTween tweens on its RectTransform. Each show variant binds either a
 * Text or an InputField, seeds numberString from that control's current text and activates the
 * pad. The key methods then edit numberString, push it to the InputField when one is bound, and
 * raise the string-updated event. okPressed starts the slide-out and raises the OK event, and the
 * hide tween's completion raises the hide event and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CustomNumberPad : MonoBehaviour
{

    public Text updatingText;
    public InputField updatingInputField;

    public delegate void OnCustomNumberNumberStringUpdated(string theString);
    public event OnCustomNumberNumberStringUpdated onCustomNumberNumberStringUpdated;

    public delegate void OnCustomNumberPadOkPressed();
    public event OnCustomNumberPadOkPressed onCustomNumberPadOkPressed;

    /// <summary>
    /// Compared against the int Length, so the cap counts every character including the dot: with
    /// 5, "12.34" is full.
    /// </summary>
    public float stringMaxLength = 5;
    [HideInInspector]
    public string numberString = string.Empty;

    public event System.Action<CustomNumberPad> onCustomNumberPadHide;

    public void resetString()
    {
        numberString = string.Empty;
        if (updatingInputField != null)
        {
            updatingInputField.text = string.Empty;
        }
    }

    /// <summary>
    /// A digit is appended only while below the cap; e.g. "12.3" (length 4) with a cap of 5 accepts
    /// one more digit, then further presses are ignored with no event.
    /// </summary>
    public void numberPressed(int number)
    {
        if (numberString.Length < stringMaxLength)
        {
            numberString += number.ToString();
            if (updatingInputField != null)
            {
                updatingInputField.text = numberString;
            }
            if (onCustomNumberNumberStringUpdated != null)
            {
                onCustomNumberNumberStringUpdated(numberString);
            }
        }
    }

    /// <summary>
    /// On an empty string nothing changes and no event is raised.
    /// </summary>
    public void backSpacePressed()
    {
        if (!string.IsNullOrEmpty(numberString))
        {
            numberString = numberString.Substring(0, numberString.Length - 1);
            if (updatingInputField != null)
            {
                updatingInputField.text = numberString;
            }
            if (onCustomNumberNumberStringUpdated != null)
            {
                onCustomNumberNumberStringUpdated(numberString);
            }
        }
    }

    public void dotPressed()
    {
        // Allows at most one dot anywhere, including a leading one, so an empty string becomes
        // ".".
        if (numberString.Length < stringMaxLength && !numberString.Contains("."))
        {
            numberString = numberString + ".";
            if (updatingInputField != null)
            {
                updatingInputField.text = numberString;
            }
            if (onCustomNumberNumberStringUpdated != null)
            {
                onCustomNumberNumberStringUpdated(numberString);
            }
        }
    }

    /// <summary>
    /// hide only starts the slide-out tween, so the OK event fires while the pad is still animating
    /// away.
    /// </summary>
    public void okPressed()
    {
        hide();
        if (onCustomNumberPadOkPressed != null)
        {
            onCustomNumberPadOkPressed();
        }
    }

    /// <summary>
    /// Binding a Text clears any bound InputField, and the key methods write only to the
    /// InputField, so afterwards the label's text is not changed by key presses.
    /// </summary>
    public void show(Text label)
    {
        updatingInputField = null;
        updatingText = label;

        numberString = updatingText.text;

        // Snaps straight to the on-screen position y = 0 with no animation.
        var r = GetComponent<RectTransform>();
        var pos = r.anchoredPosition;
        pos.y = 0;
        r.anchoredPosition = pos;

        gameObject.SetActive(true);
    }

    public void Show(InputField updatingInputField)
    {
        this.updatingInputField = updatingInputField;
        updatingText = null;

        numberString = updatingInputField.text;

        var r = GetComponent<RectTransform>();
        var pos = r.anchoredPosition;
        pos.y = 0;
        r.anchoredPosition = pos;

        gameObject.SetActive(true);
    }

    public Tweener ShowWithAimation(Text label)
    {
        updatingInputField = null;
        updatingText = label;

        numberString = updatingText.text;

        var r = GetComponent<RectTransform>();
        var pos = r.anchoredPosition;
        // Starts one full rect height below its resting place and tweens up to y = 0 over 0.35 s;
        // the tweener is returned so callers can chain on it.
        pos.y = -r.rect.size.y;
        r.anchoredPosition = pos;

        gameObject.SetActive(true);
        return r.DOAnchorPosY(0, 0.35f);
    }

    public Tweener ShowWithAnimation(InputField updatingInputField)
    {
        this.updatingInputField = updatingInputField;
        updatingText = null;

        numberString = updatingInputField.text;

        var r = GetComponent<RectTransform>();
        var pos = r.anchoredPosition;
        pos.y = -r.rect.size.y;
        r.anchoredPosition = pos;

        gameObject.SetActive(true);
        return r.DOAnchorPosY(0, 0.35f);
    }

    public void hide()
    {
        var r = GetComponent<RectTransform>();
       // After the 0.35 s slide-out, the hide event fires only if an InputField is bound, so a pad
       // shown with a Text never raises it; the object is deactivated either way.
       r.DOAnchorPosY(-1920, 0.35f).OnComplete(() =>
       {
           if (onCustomNumberPadHide != null && updatingInputField != null)
           {
               onCustomNumberPadHide(this);
           }
           gameObject.SetActive(false);
       });
    }
}
