/*
 * Reordering exercise: up and down buttons swap an item with the nearest still-movable item above
 * or below it, tweening their heights. Locked items are skipped, and once every item is locked the
 * message is shown and processAllCorrect is called.
 */
using UnityEngine;
using DG.Tweening;
public class UserSortingHelper : BaseInteraction {
    public UserSortingObject[] userSortingObjects;

    public CanvasGroup canvasGroup;

    public bool allCorrect;

    public GameObject allCorrectMessage;
	// Use this for initialization
	void Start () {
        allCorrectMessage.SetActive(false);
	}
	
    public void moveUp(UserSortingObject currentObj)
    {
        // Scans upward from the slot above; e.g. at index 3 with index 2 locked and index 1
        // movable, the item swaps with index 1.
        for (int i = currentObj.currentIndex - 1; i >= 0; i--)
        {

            foreach (UserSortingObject so in userSortingObjects)
            {
                if (so.currentIndex == i && so.movable)
                {
                    swopObj(currentObj, so);
                    return;
                }
            }
        }
    }
    public void moveDown(UserSortingObject currentObj) {
        for (int i = currentObj.currentIndex + 1; i <= userSortingObjects.Length; i++)
        {

            foreach (UserSortingObject so in userSortingObjects)
            {
                if (so.currentIndex == i && so.movable)
                {
                    swopObj(currentObj, so);
                    return;
                }
            }
        }
    }

    void swopObj(UserSortingObject currentObj, UserSortingObject targetObj) {

        // Blocks further input until the moving item's tween completes, so a new swap is not
        // started mid-animation.
        canvasGroup.interactable = false;

        int temp = currentObj.currentIndex;

        int targetIndex = targetObj.currentIndex;
        // moveToIndex may lock either item if it lands on its target slot.
        currentObj.moveToIndex(targetIndex);
        targetObj.moveToIndex(temp);

        float fromY = currentObj.transform.localPosition.y;

        currentObj.transform.DOLocalMoveY(targetObj.transform.localPosition.y, 0.3f).OnComplete(() => {
            canvasGroup.interactable = true;

        });
        targetObj.transform.DOLocalMoveY(fromY, 0.3f);

        bool tempCorrect = true;
        // allCorrect holds only when no item is movable.
        foreach (UserSortingObject so in userSortingObjects) {

            tempCorrect = tempCorrect && (!so.movable);
        }
        allCorrect = tempCorrect;
        if (allCorrect) {

            allCorrectMessage.SetActive(true);
            processAllCorrect();
        }
    }

}
