/*
 * Animated on/off switch whose dot slides and whose track changes color. A click calls
 * didClickToggleButton, which disables the button, flips isSelected, moves the dot partway and
 * stretches it, then invokes the caller's action. The caller must then call didFinishAction to
 * settle the dot, apply the final color and re-enable the button. updateButton sets a state
 * instantly.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(RectTransform))]
public class ToggleButton : MonoBehaviour {
	public Button toggleBtn;
	public Image dotImg;

	[Header("Config")]
	public bool isSelected = true;
	public Color activeColor = new Color(0.13725491f, 0.68235296f, 0.62352943f);
	public Color inactiveColor = new Color(0.85882354f, 0.85882354f, 0.85882354f);
	public float toggleAnimationDuration = 0.2f;

	/// <summary>
	/// Holds the running click animation so didFinishAction can kill it before settling.
	/// </summary>
	Sequence toggleSeq;

	void Start() {
		updateButton(isSelected);
	}

	public void updateButton(bool _isSelected) {
		this.isSelected = _isSelected;

		// Zero-duration tweens snap the dot to 30 when selected and -30 otherwise.
		dotImg.GetComponent<RectTransform>().DOAnchorPosX(this.isSelected ? 30 : -30, 0);
		toggleBtn.GetComponent<Image>().DOColor(this.isSelected ? this.activeColor : this.inactiveColor, 0);
	}

	public void didClickToggleButton(UnityEngine.Events.UnityAction<ToggleButton> action) {
		this.toggleBtn.interactable = false;
		this.isSelected = !this.isSelected;
		Sequence seq = toggleSeq = DOTween.Sequence ();
		// The dot goes only partway, to -20 when turning on and 20 when turning off, and stretches
		// to 1.2 while the action runs.
		seq.Insert (0, dotImg.GetComponent<RectTransform> ().DOAnchorPosX (this.isSelected ? -20 : 20, this.toggleAnimationDuration));
		seq.Insert (0, dotImg.GetComponent<RectTransform> ().DOScaleX (1.2f, this.toggleAnimationDuration));
		seq.SetEase (Ease.InCubic);
		seq.OnComplete (() => {
			action(this);

		});
		seq.Play ();
	}

	public void didFinishAction() {
		toggleSeq.Kill (false);
		Sequence seq = DOTween.Sequence ();
		seq.Insert (0, dotImg.GetComponent<RectTransform>().DOAnchorPosX(this.isSelected ? 30 : -30, this.toggleAnimationDuration));
		seq.Insert (0, toggleBtn.GetComponent<Image>().DOColor(this.isSelected ? this.activeColor : this.inactiveColor, this.toggleAnimationDuration));
		seq.Insert (0, dotImg.GetComponent<RectTransform> ().DOScaleX (1, this.toggleAnimationDuration));
		seq.SetEase (Ease.InCubic);
		seq.OnComplete (() => {
			this.toggleBtn.interactable = true;

		});
		seq.Play ();
	}
}
