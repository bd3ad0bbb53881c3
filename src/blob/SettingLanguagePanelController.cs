/*
 * Shows one toggle cell per language in LocalizationManager.supportingLanguage, ticks the current
 * language, and switches language when a cell is tapped. Each time the panel opens, the cells are
 * cloned from a hidden template and slide in one after another. Choosing a language slides the
 * other cells out, reloads the localization file, and goes back once the reload reports.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreDex.Utils;
using DG.Tweening;
using System.Collections.Generic;
using System;

public class SettingLanguagePanelController : BasePanelController {
	private SettingsSceneManager _manager;

	public RectTransform languageContainer;

	public SettingLanguageToggleCell template;

	List<SettingLanguageToggleCell> createdCells = new List<SettingLanguageToggleCell>();

	public override void init (BaseSceneManager manager)
	{
		base.init (manager);

		_manager = (SettingsSceneManager)manager;

		// The template is hidden, so only its clones show in the list.
		template.gameObject.SetActive (false);
	}


	void recreatePanel ()
	{
		foreach (SettingLanguageToggleCell cell in createdCells) {
			// DestroyImmediate removes the old cells at once, so the container never holds the old
			// and new sets together.
			GameObject.DestroyImmediate(cell.gameObject);
		}
		createdCells.Clear ();

		Debug.Log ("supporting language: " + Singleton<LocalizationManager>.I.supportingLanguage.Count);
		foreach (AppLanguage lang in Singleton<LocalizationManager>.I.supportingLanguage) {
			Debug.Log ("creating cell for language: " + lang);
			SettingLanguageToggleCell instance = Instantiate (template);
			instance.transform.SetParent (languageContainer, false);

			var cell = instance.GetComponent<SettingLanguageToggleCell> ();
			createdCells.Add(cell);

			cell.language = lang;
			instance.gameObject.SetActive (true);

			cell.languageText.text = Singleton<LocalizationManager>.I.getAppLanguageDisplayName(lang);
			cell.cellDidSelect (cell.language == Singleton<LocalizationManager>.I.currentLanguage);

		}
	}

	void resetPanel ()
	{
		recreatePanel ();

		foreach (SettingLanguageToggleCell cell in createdCells) {
			// Parks every cell one canvas width to the left, ready for the staggered slide-in.
			setObjectX (cell.gameObject, -canvasWidth);
		}
	}

	public override Sequence showPanel (BasePanelController fromPanel)
	{
		resetPanel ();

		float duration = 0.5f;
		Sequence seq = DOTween.Sequence ();

		foreach (var cell in createdCells) {
			var cellTransform = cell.gameObject.GetComponent<RectTransform>();
			// Each cell starts at duration / count × its index; with four cells the starts are 0,
			// 0.125, 0.25 and 0.375 seconds. Each cell moves to half its own width.
			seq.Insert (duration / createdCells.Count * createdCells.IndexOf (cell), cellTransform.DOAnchorPosX (cellTransform.sizeDelta.x/2, duration));
		}
		seq.SetEase (Ease.OutQuint);
		return seq;
	}

	public override Sequence leavePanel (BasePanelController toPanel, bool isForward)
	{
		float duration = 0.5f;
		int seqCount = 0;
		Sequence seq = DOTween.Sequence ();


		var seqCell = DOTween.Sequence ();
		foreach (var cell in createdCells) {
			// The current language's cell stays put while the others slide out, staggered by their
			// order among the cells that move.
			if (cell.language == Singleton<LocalizationManager>.I.currentLanguage) {
				continue;
			}
			var cellTransform = cell.gameObject.GetComponent<RectTransform>();
			seqCell.Insert (duration / createdCells.Count * seqCount, cellTransform.DOAnchorPosX (-canvasWidth, duration));
			seqCount ++;
		}
		seqCell.SetEase (Ease.OutQuint);
		seq.Append (seqCell);

		return seq;
	}


	public void didClickSettingButton(CustomButton btn)
	{
		SettingLanguageToggleCell cell = btn.GetComponentInParent<SettingLanguageToggleCell> ();

		// The language is set before leavePanel runs, so the tapped cell is the one left on
		// screen.
		Singleton<LocalizationManager>.I.currentLanguage = cell.language;

		foreach (SettingToggleCell cell_ in createdCells) {
			cell_.cellDidSelect (cell_ == cell);
		}


		var seq = this.leavePanel(null, true);
		seq.Play ();

		Singleton<LocalizationManager>.I.updateLocalizationFile
			(
				(bool success) =>{
					// backClicked runs whether or not success is reported.
					_manager.backClicked ();
			}
			);


	}

}
