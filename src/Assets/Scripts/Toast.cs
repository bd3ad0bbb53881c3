/*
 * Fades a CanvasGroup in to show a message, holds it, then fades it out and deactivates the
 * object; each new call kills the running sequence first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A short message that fades in, stays for a moment and fades out.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class Toast : MonoBehaviour
{
	public Text text;
	public float fadeDuration = 0.3f;
	public float showDuration = 2f;

	private Sequence sequence;

	public void showText(string msg)
	{
		if (sequence != null)
		{
			sequence.Kill();
		}

		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		text.text = msg;
		canvasGroup.alpha = 0f;
		gameObject.SetActive(true);

		sequence = DOTween.Sequence();
		sequence.Insert(0f, canvasGroup.DOFade(1f, fadeDuration));
		// With the defaults, the fade-out starts at 0.3 + 2 = 2.3 s, so the toast is gone at 2.6
		// s.
		sequence.Insert(fadeDuration + showDuration, canvasGroup.DOFade(0f, fadeDuration));
		sequence.OnComplete(() =>
		{
			gameObject.SetActive(false);
			sequence = null;
		});
		sequence.Play();
	}
}
