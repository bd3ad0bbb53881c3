/*
 * Shows and hides this object with DOTween scale animations on animateObjs, while
 * showhideImmediate objects switch at once. showObj activates the object, collapses the animated
 * objects to zero and grows them over 0.3 s after a 0.3 s delay. hideObj cancels that pending
 * grow, shrinks them over 0.3 s and deactivates the object when a shrink completes.
 */
using UnityEngine;
using DG.Tweening;
public class ShowInfoObject : MonoBehaviour {
    
    public enum AnimationType {
        SimpleScale
    }
    public GameObject[] animateObjs;
    public GameObject[] showhideImmediate;
    public AnimationType animationType;
	public void showObj () {
        foreach (GameObject anObj in animateObjs)
        {
            // Killing with complete set to true jumps any running scale tween to its end value
            // first.
            anObj.transform.DOKill(true);
        }
        // On an already active object, showObj does nothing beyond that kill.
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
            switch (animationType)
            {
                case AnimationType.SimpleScale:
                    foreach (GameObject anObj in animateObjs)
                    {
                        anObj.transform.DOScale(Vector3.zero, 0);
                    }
                    break;
            }
            Invoke("showOnEnableAnimation", 0.3f);
            foreach (GameObject showHideObj in showhideImmediate)
            {
                showHideObj.SetActive(true);
            }
         
        }
	}

    void showOnEnableAnimation() {
        switch (animationType)
        {
            case AnimationType.SimpleScale:
                foreach (GameObject anObj in animateObjs)
                {
                    anObj.transform.DOScale(Vector3.one, 0.3f);
                }
                break;
        }
    }
    public void hideObj()
    {

        if (this.gameObject.activeSelf)
        {
            CancelInvoke("showOnEnableAnimation");
            switch (animationType)
            {
                case AnimationType.SimpleScale:
                    foreach (GameObject anObj in animateObjs)
                    {

                        // Scale snaps to full before shrinking, so a hide during the show delay
                        // starts from full size rather than zero.
                        anObj.transform.DOScale(Vector3.one, 0);
                        anObj.transform.DOScale(Vector3.zero, 0.3f).OnComplete(() =>
                        {
                            // Deactivation comes only from this callback, so with an empty
                            // animateObjs the object stays active.
                            this.gameObject.SetActive(false);
                        });

                    }
                    break;
            }
            foreach (GameObject showHideObj in showhideImmediate)
            {
                showHideObj.SetActive(false);
            }
        }
    }
}
