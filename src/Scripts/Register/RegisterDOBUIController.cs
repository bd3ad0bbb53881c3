/*
 * Holds a date-of-birth field whose value comes from a date picker, chosen either by the user or
 * in code. The date is shown as "dd MMM yyyy" and submitted as "yyyy-MM-dd", both in the current
 * culture. An unset date (DateTime.MinValue) yields an empty value, and an optional hint appears
 * when the picked date is under 18.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RegisterDOBUIController : RegisterBaseFieldController
{
    public DateSelectorUIController datepicker;
    public DateTime selectedDate;
    public Text displayLabel;
    public Color displayLabelColor = new Color(50/255f, 50/255f, 50/255f);
    /// <summary>
    /// When true, picking a date later than today minus 18 years shows the under-18 hint instead of
    /// hiding the message label.
    /// </summary>
    public bool checkUnder18;

    public override void setValue (object val)
    {

        // A boxed nullable DateTime arrives as a plain DateTime or as null, so only DateTime
        // values change the field and anything else, including null, is ignored.
        if ( val is Nullable<DateTime> && val != null ) {
            val = (DateTime)val;
        }
        if (val is DateTime) {
            selectedDate = (DateTime) val;
            datepicker.selectedDate = selectedDate;
            displayLabel.text = selectedDate.ToString ("dd MMM yyyy",LocalizationManager.I.currentCulture);
        }
    }

    protected override void Start ()
    {
        base.Start ();

        // Copies a date already set on the picker, so the label shows it from the start.
        if (datepicker.selectedDate.HasValue) {
            this.selectedDate = datepicker.selectedDate.Value;
            displayLabel.text = selectedDate.ToString ("dd MMM yyyy",LocalizationManager.I.currentCulture);
        }

    }
    protected override void Awake ()
    {
        base.Awake ();

        // Only the first selected object is used, and it must be a DateTime or the cast throws.
        datepicker.userDidSelected += (objs) => {
            if (objs.Count > 0) {
                DateTime date = (DateTime) objs [0];
                selectedDate = date;
                datepicker.hide ();
                displayLabel.text = selectedDate.ToString ("dd MMM yyyy",LocalizationManager.I.currentCulture);
                displayLabel.color = displayLabelColor;
                //check under 18
                DateTime compare = DateTime.Today.AddYears(-18);
                // A date strictly after the cutoff means the person is not yet 18; a birth date
                // exactly on the cutoff counts as 18.
                if (date.CompareTo(compare) > 0 && checkUnder18){
                    errorMessageLabel.text = LocalizationManager.I.getVal ("under18InstructionForDOB");
                    errorMessageLabel.color = new Color(0.5f, 0.5f, 0.5f, 1);
                    errorMessageLabel.gameObject.SetActive(true);
                }else{
                    errorMessageLabel.gameObject.SetActive(false);
                }
            }
        };
    }

    public void showDatePicker () {
		datepicker.show ();
    }
    public override object getValue () {
		// MinValue marks "not chosen", so with no date getValue is empty and getFormString yields
		// "fieldName=".
		return selectedDate == DateTime.MinValue ? string.Empty : selectedDate.ToString ("yyyy-MM-dd",LocalizationManager.I.currentCulture);
    }

    public override string getFormString () {
        return string.Format ("{0}={1}", fieldName, getValue());
    }
}
