/*
 * Every frame that any of the three barcode inputs has focus, holds the scroll view at 0.15
 * vertical normalized position.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ProRegesterBarcodeUIController : RegisterBarcodeUIController {
	public ScrollRect scrollRect;

	void Update() {

		bool focused = barcode1.isFocused || barcode2.isFocused || barcode3.isFocused;

		if(focused) {
			this.scrollRect.verticalNormalizedPosition = 0.15f;
		}

	}

}
