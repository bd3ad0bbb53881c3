/*
 * Manages a field backed by option items found among the children of an external selector popup,
 * or of this object when there is no popup. Awake collects the items and subscribes to their
 * user-selection events. setValue marks the items whose value matches, and every change refreshes
 * the display label and the select/change prompt. In single-choice mode picking an item deselects
 * all others. getValue and getFormString serialize the selection differently for single and
 * multiple choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RegisterOptionsFieldController : RegisterBaseFieldController
{
    /// <summary>
    /// Filled in Awake, or by setValue if that runs first; the other methods assume it is already
    /// set.
    /// </summary>
    private RegisterOptionsItemController[] optionItems;
    public Text selectLabel;
    public bool canMultiple;

    [Space (20)]
    [Header ("Configuration using external selector")]
    public RegisterSelectorUIController selectionPopup;
    public Text displayLabel;

    public override void setValue (object val)
    {
        // setValue may run before Awake, so the items are looked up here too, using the same
        // popup-first rule.
        if (optionItems == null) {
            if (selectionPopup != null) {
                optionItems = selectionPopup.GetComponentsInChildren<RegisterOptionsItemController> ();
            } else {
                optionItems = this.GetComponentsInChildren<RegisterOptionsItemController> ();
            }
        }

        foreach (var item in optionItems) {
            // Each item decides equality itself, and more than one item can end up selected.
            item.isSelected = item.isValueEqual (val);
            Debug.Log(item.value + " == " + val +"? "+ item.isSelected);
        }
        updateLabels ();
    }

    private void updateLabels () {
        List<RegisterOptionsItemController> selectedItems = new List<RegisterOptionsItemController> ();
        // Selected items are localized from their displayKey and joined with ", " in item order,
        // so two selected items give "A, B".
        if (displayLabel != null) {
            foreach (var item in optionItems) {
                if (item.isSelected) {
                    selectedItems.Add (item);
                }
            }
            string[] selectedTexts = new string[selectedItems.Count];
            for (int i = 0; i < selectedItems.Count; ++i) {
                selectedTexts [i] = LocalizationManager.I.getVal (selectedItems [i].displayKey);
            }
            displayLabel.color = new Color(50/255f, 50/255f, 50/255f);
            displayLabel.text = string.Join (", ", selectedTexts);
        }
        if (selectLabel != null) {
            // The prompt reads "change" once anything is selected and "select" otherwise.
            selectLabel.text = LocalizationManager.I.getVal (isSelectedOption () ? "change" : "select");
        }
    }

    protected override void Awake ()
    {
        base.Awake ();

        if (selectionPopup != null) {
            optionItems = selectionPopup.GetComponentsInChildren<RegisterOptionsItemController> ();
        } else {
            optionItems = this.GetComponentsInChildren<RegisterOptionsItemController> ();
        }

        foreach (RegisterOptionsItemController item in optionItems) {
            item.onUserSelected += Item_onUserSelected;
        }

        if (selectLabel != null) {
            selectLabel.text = LocalizationManager.I.getVal ("select");
        }
    }

    public void Item_onUserSelected (RegisterOptionsItemController item) {
        List<RegisterOptionsItemController> selectedItems = new List<RegisterOptionsItemController>();

        if(!canMultiple){
            // In single-choice mode a tap never deselects the tapped item. In multiple-choice mode
            // the item's state is left as is.
            if ( !item.isSelected ) {
                item.isSelected = true;
            }

            foreach (var i in optionItems) {
                if (i != item) {
                    i.isSelected = false;
                }
            }
        }

        updateLabels();
        // Listeners are notified only after the labels have been refreshed.
        fireValueChangeEvent();
    }

    public override string getFormString () {
        if (canMultiple) {
            string ans = string.Empty;
            foreach (var item in optionItems) {
                if (item.isSelected && !string.IsNullOrEmpty (item.value)) {
                    // Each selected, non-empty value becomes "name[]=value", and these are joined
                    // by "&", e.g. "lang[]=en&lang[]=fr". With nothing selected the result is an
                    // empty string.
                    ans += string.Format ("{0}{1}[]={2}", (ans == string.Empty ? string.Empty : "&"), fieldName, item.value);
                }
            }
            return ans;
        } else {
            // Single choice returns the first selected item even when its value is empty; null
            // means nothing is selected.
            foreach (var item in optionItems) {
                if (item.isSelected) {
                    return string.Format ("{0}={1}", fieldName, item.value);
                }
            }
        }
        return null;
    }

    public override object getValue () {
        List<string> values = new List<string> ();
        foreach (RegisterOptionsItemController item in optionItems) {
            // Dummy items are skipped. Numeric values are reparsed as float and written back with
            // float.ToString. Unparsable ones become "0" unless isRemoveWhenNullValue drops them.
            if (item.isSelected && !item.isDummy) {
                if (item.isValueNumeric) {
                    float val = 0;
                    if (float.TryParse (item.value, out val)) {
                        values.Add (val.ToString ());
                    } else if (!item.isRemoveWhenNullValue) {
                        values.Add ("0");
                    }
                } else {
                    values.Add (item.value.ToString ());
                }

            }
        }
        if (canMultiple) {
            // Example: selected values 1 and 2 give "[1,2]", and nothing selected gives "[]".
            // Single choice returns the first value, or null when none is selected.
            return "[" + string.Join (",", values.ToArray ()) + "]";
        } else {
            if (values.Count > 0) {
                return values [0];
            }
        }
        return null;
    }

    public void showSelector () {
        if (selectionPopup != null) {
            selectionPopup.show ();
        }
    }

    [ContextMenu("fillParameter")]
    public void fillParameter () {
        // Wires fields from child objects named headline/wrongIndicator, underline and errMessage.
        // Find returns null for a missing name, so the chained calls then throw.
        fieldName = this.gameObject.name;
        wrongIndicator = this.gameObject.transform.Find ("headline").Find ("wrongIndicator").gameObject;
        underline = this.gameObject.transform.Find ("underline").GetComponent<Image> ();
        errorMessageLabel = this.gameObject.transform.Find ("errMessage").GetComponent<Text> ();
    }

    public bool isSelectedOption() {
        foreach (var item in optionItems) {
            if (item.isSelected){
                return true;
			}
		}
        return false;
    }

}
