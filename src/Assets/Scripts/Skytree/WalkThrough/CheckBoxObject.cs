/*
 * One toggleable answer box. Each click flips the user's choice, shows or hides the tick mark, and
 * raises userDidClicked so a listener can re-check the whole set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckBoxObject : MonoBehaviour {
	public delegate void UserDidClicked();
	public event UserDidClicked userDidClicked;
	public bool correct;
	[HideInInspector]
	public bool userChoice;

	public Button thisButton;
	public GameObject tick;

	// Use this for initialization
	void Start () {
		tick.SetActive (false);
	}
	
	public void tickSelf() {
		// Toggles rather than sets, so a second click removes the tick.
		userChoice = !userChoice;
		tick.SetActive (userChoice);

		if (userDidClicked != null) {
			userDidClicked ();
		}
	}
		
	public void setButtonInteractable(bool interactable) {
		thisButton.interactable = interactable;
	}

	/// <summary>
	/// Clears the choice without raising the click event, so a reset is not scored.
	/// </summary>
	public void untickAll() {
		userChoice = false;
		tick.SetActive (false);
	}
}
