/*
 * While the phone input has focus, sets the scroll view to 0.3 vertical normalized position every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ProPhoneNumberUIController : RegisterPhoneUIController {
	public ScrollRect scrollRect;

	void Update() {
		if (this.inputField.isFocused) {
			this.scrollRect.verticalNormalizedPosition = 0.3f;
		}



	}

}
