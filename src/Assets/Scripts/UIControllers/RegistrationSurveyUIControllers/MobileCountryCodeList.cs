/*
 * Fills the attached Dropdown with a fixed list of phone country codes and maps the selected
 * dropdown index back to its entry. The list is built lazily, so the option order and the indexing
 * in selectedCode come from the same list.
 */
using System.Collections.Generic;
using AlreDex.Utils;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Dropdown))]
public class MobileCountryCodeList : MonoBehaviour {

	
	public class MobileCountryCode  {
		public string code;
		public string value;
		public string displayStr;

		public MobileCountryCode(string code, string value, string displayStr) {
			this.code = code;
			this.value = value;
			this.displayStr = displayStr;
		}
	}

	private List<MobileCountryCode> _codes;

	/// <summary>
	/// The list is built on first access and reused after that. The "OTH" label is read from
	/// localization at that moment, and the last entry's display text is empty.
	/// </summary>
	public List<MobileCountryCode> codes { 
		get {
			if (_codes == null) {
				_codes = new List<MobileCountryCode> ();
				_codes.Add(new MobileCountryCode("HK", "852", "+852"));
				_codes.Add(new MobileCountryCode("CN", "86", "+86"));
				_codes.Add(new MobileCountryCode("OTH", "-", Singleton<LocalizationManager>.I.getVal ("other")));
				_codes.Add(new MobileCountryCode("-", string.Empty, string.Empty));
			}
			return _codes;
		} 
	}

	public MobileCountryCode selectedCode { 
		get {
			Dropdown dropdown = GetComponent<Dropdown>();

			// Returns null when the dropdown index falls outside the list.
			if (dropdown.value >= 0 && dropdown.value < codes.Count) {
				return codes [dropdown.value];
			}

			return null;
		} 
	}

	void Awake() {
		Dropdown dropdown = GetComponent<Dropdown> ();
		List<string> optionStrs = new List<string>();

		foreach (MobileCountryCode m in codes) {
			optionStrs.Add (m.displayStr);
		}

		// After this, dropdown option i corresponds to codes[i].
		dropdown.ClearOptions ();
		dropdown.AddOptions (optionStrs);
	}
}
