/*
 * Adds a language value and a UI text field to SettingToggleCell.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AlreDex.Utils;

public class SettingLanguageToggleCell : SettingToggleCell {

	public AppLanguage language;
	public Text languageText;
}
