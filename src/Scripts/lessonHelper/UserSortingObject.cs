/*
 * Sortable item tracking its current and target slot; moveToIndex locks it when the two match.
 */
using UnityEngine;

public class UserSortingObject : MonoBehaviour {

    public GameObject tick;
    public GameObject upButton;
    public GameObject downButton;
    public int targetIndex;
    public int currentIndex;
    public bool movable = true;
	// Use this for initialization
	void Start () {
        tick.SetActive(false);
    }
    public void moveToIndex(int index) {
        currentIndex = index;
        // Locking is one-way: movable stays false, both buttons are disabled and the tick is
        // shown.
        if (currentIndex == targetIndex) {
            movable = false;
            upButton.GetComponent<UnityEngine.UI.Button>().interactable = false;
            downButton.GetComponent<UnityEngine.UI.Button>().interactable = false;
            tick.SetActive(true);
        }
    }
}
