/*
 * Represents one step marker in the DNA sample tracking view. Start matches its configured state
 * against User.I.dnaSampleStatus and sets the success icon and formatted time when a matching
 * entry exists. It shows "InProgress" when the state value is exactly one past the number of
 * entries; otherwise the step stays not-yet. showAnimation pops the icon, colours the title
 * according to the chosen sprite, and then fills the connecting line if one is assigned.
 */
using System;
using DG.Tweening;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ResultsTrackingStatusController : MonoBehaviour
{

    public Sprite notYetTexture, inProgressTexture, successTexture;

    public DNASampleStatus.State state;
    public Text time;

    public Text title;

    public Image line, image;

    DNASampleStatus _stat;

    void Start()
    {
        // The icon starts at zero scale, so it only becomes visible once showAnimation runs.
        image.rectTransform.localScale = Vector2.zero;
        image.sprite = notYetTexture;
        time.gameObject.SetActive(false);
        time.text = String.Empty;
        if (line != null)
        {
            line.fillAmount = 0;
        }

        // The loop visits every entry, and if several entries match, the last one wins. Because
        // actionsCount runs from 1, maxState ends equal to the entry count: with 3 entries it is
        // 3, so the step whose state value is 4 becomes in-progress.
        int maxState = 0;
        int actionsCount = 0;
        var culture = Singleton<LocalizationManager>.I.currentCulture;
        for (actionsCount = 1; actionsCount <= User.I.dnaSampleStatus.Count; actionsCount++)
        {
            var stat = User.I.dnaSampleStatus[actionsCount - 1];

            if (stat.state == this.state)
            {
                this._stat = stat;
                // The time is formatted in the current localisation culture as a 12-hour clock
                // with an AM/PM designator.
                this.time.text = stat.statusTime.ToString("dd MMM yyyy, hh:mmtt", culture);
                this.image.sprite = this.successTexture;
            }

            if (actionsCount > maxState)
            {
                maxState = actionsCount;
            }
        }

        Debug.Log(gameObject.name + " with stat: " + (int)state + " have max state: " + maxState);

        if ((int)this.state == maxState + 1)
        {
            this.time.text = Singleton<LocalizationManager>.I.getVal("InProgress");
            this.image.sprite = this.inProgressTexture;
        }

    }

    public Sequence showAnimation()
    {
        var seq = DOTween.Sequence();
        var seq1 = DOTween.Sequence();
        // The icon grows to 1.4 scale over 0.3s, the title colour is applied at that peak, and
        // then the icon settles back to scale 1 over 0.1s.
        var zoomSeq = seq1.Append(this.image.rectTransform.DOScale(new Vector3(1.4f, 1.4f, 1.4f), .3f).OnComplete(() =>
        {

            // In-progress steps get an orange title and show their time, not-yet steps get grey
            // and keep the time hidden, and success steps get black and show the time.
            if (this.image.sprite.Equals(this.inProgressTexture))
            {
                this.title.color = new Color(247.0f / 255.0f, 148.0f / 255.0f, 30.0f / 255.0f);
                this.time.gameObject.SetActive(true);
            }
            else if (this.image.sprite.Equals(this.notYetTexture))
            {
                this.title.color = new Color(0.8f, 0.8f, 0.8f);
            }
            else
            {
                this.title.color = Color.black;
                this.time.gameObject.SetActive(true);
            }
        }));
        seq1.Append(this.image.rectTransform.DOScale(Vector3.one, .1f));
        seq1.SetEase(Ease.InOutCubic);



        seq.Append(seq1);

        if (line != null)
        {
            // After the icon pop, the line's fill is tweened from 0 to 1 over 0.2s.
            seq.Append(DOTween.To(() =>
            {
                return 0f;
            }, (v) =>
            {
                this.line.fillAmount = v;
            }, 1f, .2f));
        }

        seq.SetEase(Ease.Linear);
        return seq;
    }
}
