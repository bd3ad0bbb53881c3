/*
 * One day cell of the calendar grid. KCalendar sets its dateTime, flags and colors, then calls
 * Init, then inserts the sequence from ShowDate into its own animation. Init zeroes the alpha of
 * the line and text, so it must run before ShowDate, or the fade has nothing to reveal.
 * didSelectDate and didDeselectDate mark the selection by animating the circle's scale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.UI.Extensions;

[RequireComponent(typeof(RectTransform))]
public class KCalendarDate : MonoBehaviour
{
    public System.DateTime dateTime;
    public Image upperLine;
    public Text dateText;
    public UICircle selectedCircle;
    public CustomButton button;
    public bool isAvailable;
    /// <summary>
    /// Marks a cell outside the displayed month; it defaults to true, so a cell that is never set
    /// up stays blank.
    /// </summary>
    public bool isDummy = true;

    [HideInInspector] public Color dateUpperLineColor = Color.white;
    [HideInInspector] public Color availableDateColor = Color.white;
    [HideInInspector] public Color notAvailableDateColor = Color.white;
    [HideInInspector] public Color selectedDateTextColor = Color.white;
    [HideInInspector] public Color selectedDateCircleColor = Color.white;


    // Start is called before the first frame update
    void Start()
    {
    }

    public void Init() {
        // Only in-month, available days get an active button, so dummy or unavailable cells cannot
        // be tapped to select them.
        button.gameObject.SetActive(!isDummy && isAvailable);

        upperLine.gameObject.SetActive(!isDummy);
        dateText.gameObject.SetActive(!isDummy);
        // The circle is active on every cell; selection is shown by its scale, not by whether it
        // is visible.
        selectedCircle.gameObject.SetActive(true);

        upperLine.color = dateUpperLineColor;
        dateText.color = !isAvailable ? notAvailableDateColor : availableDateColor;



        // Alpha is zeroed but RGB is kept, so ShowDate fades in to the color chosen above.
        Color tempColor = upperLine.color;
        tempColor.a = 0f;
        upperLine.color = tempColor;
        tempColor = dateText.color;
        tempColor.a = 0f;
        dateText.color = tempColor;

        selectedCircle.color = selectedDateCircleColor;

    }

    // animation
    public Sequence ShowDate() {
        Sequence mySequence = DOTween.Sequence();
        float fadeTime = 0.1f;
        // DOColor restores the full line color, alpha included, while DOFade only raises the text
        // alpha to 1 and keeps the available or unavailable tint set in Init.
        mySequence.Insert(0f, upperLine.DOColor(dateUpperLineColor, fadeTime));
        mySequence.Insert(0f, dateText.DOFade(1f, fadeTime));
        return mySequence;
    }

    public void didSelectDate()
    {
        dateText.color = selectedDateTextColor;
        Sequence mySequence = DOTween.Sequence();
        float scaleTime = 0.3f;
        mySequence.Insert(0f, selectedCircle.GetComponent<RectTransform>().DOScale(Vector3.one, scaleTime));
        mySequence.SetEase(Ease.OutBounce);
        mySequence.Play();
    }

    public void didDeselectDate()
    {
        dateText.color = !isAvailable ? notAvailableDateColor : availableDateColor;
        Sequence mySequence = DOTween.Sequence();

        float scaleTime = 0.3f;
        Sequence growSequence, shrinkSequence;
        growSequence = DOTween.Sequence();
        // Grows to 1.2, then shrinks to zero, each half taking 0.15 s, so the circle pops out
        // before it vanishes.
        growSequence.Insert(0, selectedCircle.GetComponent<RectTransform>().DOScale(new Vector3(1.2f, 1.2f, 1.2f), scaleTime / 2.0f));

        shrinkSequence = DOTween.Sequence();
        shrinkSequence.Insert(0, selectedCircle.GetComponent<RectTransform>().DOScale(Vector3.zero, scaleTime / 2.0f));
        mySequence.Append(growSequence);
        mySequence.Append(shrinkSequence);
        mySequence.SetEase(Ease.InOutCubic);
        mySequence.Play();
    }
}
