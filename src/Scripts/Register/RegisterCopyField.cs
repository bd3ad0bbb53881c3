/*
 * Forwards getValue and setValue to referencesField, so form strings use this field's name with
 * the other field's value.
 */
using UnityEngine;

public class RegisterCopyField : RegisterBaseFieldController
{
    public RegisterBaseFieldController referencesField;

    public override void setValue (object val)
    {
        this.referencesField.setValue (val);
    }

    public override object getValue ()
    {
        return referencesField.getValue ();
    }

}
