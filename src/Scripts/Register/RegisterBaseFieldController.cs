/*
 * Abstract form field: subclasses supply getValue and setValue, and the base builds "name=value"
 * strings, toggles the error styling and checks required fields for emptiness. Validation reports
 * through ValidationCallback with the controller, a flag and a localized message, so subclasses
 * can wrap base.validate and refine its verdict. Start calls reset, so each field begins with its
 * error UI hidden. Subclasses raise onValueChanged through fireValueChangeEvent.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public abstract class RegisterBaseFieldController : MonoBehaviour
{
    public string fieldName;
    public GameObject editIcon;
    public GameObject wrongIndicator;
    public abstract object getValue ();
    public abstract void setValue(object val);
    public Text errorMessageLabel;
    public Image underline;
    public Color defaultLineColor = new Color (0.9f, 0.9f, 0.9f, 1);
    public Color ErrorLineColor = new Color (1f, 0.3f, 0.3f, 1);
    public bool isRequired;

    public event Action onValueChanged;
    public virtual string getFormString () {
        // For example, fieldName "age" with value 30 gives "age=30"; a null value gives "age=".
        return fieldName + "=" + getValue ();
    }

    protected virtual void Awake () {

    }
    protected virtual void Start () {
        reset ();
    }
    protected void fireValueChangeEvent () {
        if (this.onValueChanged != null) {
            this.onValueChanged ();
        }
    }
    /// <summary>
    /// Every UI reference is optional and a null one is skipped.
    /// </summary>
    public virtual void reset() {
        if (wrongIndicator != null) {
            wrongIndicator.SetActive (false);
        }
        if (editIcon != null) {
            editIcon.SetActive (true);
        }
        if (errorMessageLabel != null)
        {
            errorMessageLabel.text = string.Empty;
            errorMessageLabel.gameObject.SetActive(false);
        }
        if (underline != null) {
            underline.color = defaultLineColor;
        }
    }
    /// <summary>
    /// Empty means a null or empty string. Any other non-null object counts as filled, so a boxed
    /// float 0 passes.
    /// </summary>
    public virtual bool localValidationSuccess () {
        object obj = getValue ();
        bool valueIsNotEmpty = true;
        if (obj is string) {
            if (string.IsNullOrEmpty (obj as string)) {
                valueIsNotEmpty = false;
            }
        } else {
            valueIsNotEmpty = (obj != null);
        }


        if (!valueIsNotEmpty) {
            return false;
        }
        return true;
    }
    public delegate void ValidationCallback (RegisterBaseFieldController controller, bool isValid, string errMsg);
    /// <summary>
    /// Optional fields always pass here. Required ones fail with the "cannotBeEmpty" text. The
    /// callback runs synchronously, once.
    /// </summary>
    public virtual void validate(ValidationCallback callback) {
        if (isRequired) {
            object obj = getValue ();
            bool valueIsNotEmpty = localValidationSuccess ();
            if (!valueIsNotEmpty){
                callback (this, false, LocalizationManager.I.getVal ("cannotBeEmpty"));
                return;
            }
        }
        callback (this, true, null);
    }

    public void showErrorFlag(bool show, string errMesage) {
        if (errorMessageLabel != null) {
            errorMessageLabel.text = errMesage;
            // The label is shown only when show is true and the message is non-empty.
            errorMessageLabel.gameObject.SetActive ( string.IsNullOrEmpty(errMesage)? false: show );
            errorMessageLabel.color = ErrorLineColor;
        }
        if (editIcon != null)
        {
            // The edit icon is hidden while the error is shown and comes back when the error is
            // cleared.
            editIcon.gameObject.SetActive(!show);
        }
        if ( underline != null ) {
            underline.color = (show ? ErrorLineColor: defaultLineColor);
        }
    }
}
