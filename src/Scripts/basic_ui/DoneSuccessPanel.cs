/*
 * Plays a success animation each time the panel is enabled, then hides itself: a dimming overlay
 * fades in while the background slides up, a success image fills, and a reverse tween slides it
 * away and deactivates the object. onPanelDidShow fires when the fill finishes, onPanelDidHide
 * after deactivation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.UI.Extensions;
public class DoneSuccessPanel : MonoBehaviour {

    public Image blockImg;
    public Image backgroundImg;
    public Image successImg;

    public event System.Action onPanelDidHide;
    public event System.Action onPanelDidShow;
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnEnable() {
        showPanel();
    }

    void showPanel() {

        Debug.Log("DoneSuccessPanel showpanel");

        // Resets the overlay, background position and fill to their start values so each enable
        // replays from the same state.
        Color tempColor = blockImg.color;
        tempColor.a = 0;
        blockImg.color = tempColor;

        Vector2 temp = backgroundImg.GetComponent<RectTransform>().anchoredPosition;
        temp.y = -1920;
        backgroundImg.GetComponent<RectTransform>().anchoredPosition = temp;


        successImg.fillAmount = 0;

        Sequence sequence = DOTween.Sequence();

        float hideTime = 0.3f;
        sequence.Insert(0, blockImg.DOFade(0.5f, hideTime));
        sequence.Insert(0, backgroundImg.GetComponent<RectTransform>().DOAnchorPosY(0, hideTime));

        // Starts at 0.5s, after the 0.3s slide, and runs 1s, so the show sequence lasts 1.5s.
        sequence.Insert(0.5f, successImg.DOFillAmount(1, 1f));

        sequence.OnComplete(() => {
            if (onPanelDidShow != null)
                onPanelDidShow();
            hidePanel();
        });
        sequence.Play();
        
    }

    void hidePanel() {
        Sequence sequence = DOTween.Sequence();
        float hideTime = 0.3f;
        sequence.Insert(0, blockImg.DOFade(0, hideTime));
        sequence.Insert(0, backgroundImg.GetComponent<RectTransform>().DOAnchorPosY(-1920, hideTime));
        sequence.OnComplete(() => {
            gameObject.SetActive(false);
           
            if(onPanelDidHide!=null)
                onPanelDidHide();
        });
        sequence.Play();
    }


}
