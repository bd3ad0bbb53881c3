/*
 * Two-page tutorial overlay: enabling shows the background and left page, toSweepRight slides the
 * right page in, and skipTutorial or doneTutorial shrinks the current page before hiding the
 * background.
 */
using UnityEngine;
using DG.Tweening;
public class TutorialPageController : MonoBehaviour {

    public CanvasGroup sweepLeftGroup;
    public CanvasGroup sweepRightGroup;

    public GameObject Bg;
    void OnEnable() {
        Bg.SetActive(true);
        sweepLeftGroup.gameObject.SetActive(true);
        sweepRightGroup.gameObject.SetActive(false);
    }
    public void skipTutorial() {
        sweepLeftGroup.interactable = false;
        sweepLeftGroup.transform.DOScale(Vector3.zero,0.3f).OnComplete(() => {
            Bg.SetActive(false);
        
        });
    }
    public void toSweepRight() {
        sweepLeftGroup.interactable = false;
        sweepLeftGroup.transform.DOLocalMoveX(-1000, 0.3f);
        // Places the page at -1000 before it is shown so it slides in from there to 0.
        sweepRightGroup.transform.DOLocalMoveX(-1000, 0);
        sweepRightGroup.gameObject.SetActive(true);
        sweepRightGroup.transform.DOLocalMoveX(0, 0.3f);
    }

    public void doneTutorial() {
        sweepRightGroup.interactable = false;
        sweepRightGroup.transform.DOScale(Vector3.zero, 0.3f).OnComplete(() =>
        {
            Bg.SetActive(false);
        });
    
    }





}
