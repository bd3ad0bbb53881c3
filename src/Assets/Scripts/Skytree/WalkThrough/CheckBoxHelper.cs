/*
 * Runs a multiple-choice tick exercise. The helper subscribes to every checkbox while enabled and
 * re-evaluates each time one is clicked. Once the learner has ticked as many boxes as allowed, it
 * locks the buttons, shows a score line and an info panel for the result, and reports success
 * through the base class only on a perfect score. retryTest resets everything so the learner can
 * try again.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;

public class CheckBoxHelper : BaseInteraction {
	public CheckBoxObject[] checkBoxObjects;
	public int ticksAllowed = 4;
	public ShowInfoController showInfoController;

	public Text xOutOfXCorrectText;
	public Text correctAnswerText;

	// Use this for initialization
	void Start () {
		// Inserts the user's first name into the localized correct-answer text.
		correctAnswerText.text = string.Format(Singleton<LocalizationManager>.I.getVal("LESSON2_PAGE7_CONTENT3"), User.I.firstname);
	}
	
	void OnEnable() {
		foreach (CheckBoxObject item in checkBoxObjects) {
			item.userDidClicked += checkResult;
		}
	}

	void OnDisable() {
		foreach (CheckBoxObject item in checkBoxObjects) {
			item.userDidClicked -= checkResult;
		}
	}

	void checkResult() {
		int userTickCount = 0;
		int correctCount = 0;
		foreach (CheckBoxObject item in checkBoxObjects) {
			if (item.userChoice) {
				userTickCount++;
			}
			// Only boxes that are both ticked and marked correct count, so a wrong tick never adds
			// to the score.
			if (item.userChoice == item.correct && item.correct) {
				correctCount++;
			}
		}

		// Evaluation waits until the tick count reaches the limit. For example, with ticksAllowed
		// 4, ticking 4 boxes of which 3 are correct sets the text from 3 and 4, and
		// showResult(false) shows info panel 1.
		if (userTickCount >= ticksAllowed) {
			xOutOfXCorrectText.text = string.Format (Singleton<LocalizationManager>.I.getVal ("LESSON2_PAGE7_CONTENT2"),correctCount,ticksAllowed);
			showResult (ticksAllowed == correctCount);
		}
	}

	void showResult(bool allCorrect) {
		foreach (CheckBoxObject item in checkBoxObjects) {
			item.setButtonInteractable (false);
		}

		if (allCorrect) {
			// Index 2 is the success panel, 1 the failure panel, and retryTest returns to 0.
			showInfoController.showInfoExclusive (2);
			processAllCorrect ();
		} else {
			showInfoController.showInfoExclusive (1);
		}
	}

	public void retryTest() {
		foreach (CheckBoxObject item in checkBoxObjects) {
			item.untickAll ();
			item.setButtonInteractable (true);
		}
		showInfoController.showInfoExclusive (0);
	}
}
