/*
 * Implements a toggle button: each click flips isSelected and raises onUserSelected, and Update
 * repaints the visuals only when the selection has changed or a refresh is forced. Visuals swap
 * sprites when both sprites are assigned; otherwise the image and text are tinted. Values compare
 * as floats when isValueNumeric is set, else as strings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[ExecuteInEditMode]
public class RegisterOptionsItemController : MonoBehaviour
{
	public bool isDummy;
	public bool isSelected;
	public bool isValueNumeric;
	public bool isRemoveWhenNullValue;
	public string value;
	public string displayKey;

	[Space (20)]
	[Header ("Image to config")]
	public Image image;
	public Text text;

	[Space (20)]
	[Header ("Configuration of Image Tween")]
	public Sprite inactiveImage;
	public Sprite activeImage;

	private bool lastSelected;
	/// <summary>
	/// Starts true so the first Update paints the initial state, even though lastSelected and
	/// isSelected both default to false.
	/// </summary>
	private bool forceUpdate = true;

	[Space (20)]
	[Header ("Configuration of Color Tween")]
	public Color selectedImageColor = new Color (0.9f, 0.9f, 0.9f, 255/255f);
	public Color selectedTextColor = Color.white;
	public Color notSelectedTextColor = new Color (0.5f, 0.5f, 0.5f, 255/255f);

    public event Action<RegisterOptionsItemController> onUserSelected;

	void Start ()
	{
		Button button = this.GetComponent<Button> ();
		button.onClick.AddListener (() => {
			// The flip happens before listeners run, so handlers already see the new state.
			this.isSelected = !this.isSelected;
			if (this.onUserSelected != null) {
				this.onUserSelected (this);
			}
		});
		forceUpdate = true;
	}

  
	void Update () {
		if ( this.lastSelected != isSelected || forceUpdate ) {
			this.lastSelected = isSelected;
			forceUpdate = false;
			// Tinting applies only when either sprite is missing; with both sprites set, only the
			// sprite changes and colors stay as they are.
			if (this.inactiveImage == null || this.activeImage == null) {
				this.image.color = (isSelected ? selectedImageColor : Color.white);
				this.text.color = (isSelected ? selectedTextColor : notSelectedTextColor);
			} else {
				image.sprite = (isSelected ? activeImage : inactiveImage);
			}
		}
	}

	public bool isValueEqual (object v) {
        if ( this.isValueNumeric ) {
            // value must parse as a float here, or float.Parse throws.
            float _value = float.Parse(value);
            if ( v is float ) {
                return _value == (float)v;
            } else if ( v is double ) {
                return _value == (double)v;
            } else if ( v is long ) {
                // long and int comparisons truncate the parsed float, so value "2.7" equals int 2.
                return (long)_value == (long)v;
            } else if ( v is int ) {
                return (int)_value == (int)v;
            }

        } else {
            // A non-numeric value matches only a string with the same text; a boxed number never
            // matches.
            return this.value.Equals ( v );
        }

        // Reached when numeric but v is of another type, such as a string or decimal.
        return false;
    }

	/// <summary>
	/// Two numeric items compare as parsed floats, so "1.0" equals "1". A numeric item never equals
	/// a non-numeric one.
	/// </summary>
	public override bool Equals (object other) {
		if ( other is RegisterOptionsItemController ) {
			RegisterOptionsItemController otherController = other as RegisterOptionsItemController;
			if ( otherController.isValueNumeric && this.isValueNumeric ) {
				float otherVal = float.Parse (otherController.value);
				float val = float.Parse (this.value);
				return otherVal == val;
			}  else {
				if ( otherController.isValueNumeric == false && this.isValueNumeric == false ) {
					return otherController.value.Equals (this.value);
				}
			}


		}
		return false;
	}
}
