using UnityEngine;
using System;
using System.Collections.Generic;
using AlreDex;
using AlreDex.Utils;
using AlreDex.Model;

public class RegisterSelectorUIController : MonoBehaviour
{
public event Action<List<System.Object>> userDidSelected;
public event Action userDidCancel;
public bool canMultipleSelect;
[HideInInspector]
private RegisterOptionsItemController[] options;
private bool isInited;
[HideInInspector]
public List<System.Object> selectedValue = new List<System.Object>();
public virtual void show()
{
gameObject.SetActive(true);
}
public virtual void hide()
{
gameObject.SetActive(false);
}
public virtual void selectOptions()
{
selectedValue.Clear();
for (int i = 0; i < options.Length; ++i)
{
if (options[i].isSelected)
{
selectedValue.Add(options[i].value);
}
}
fireUserDidSelectEvent(selectedValue);
}
protected void fireUserDidSelectEvent(List<System.Object> objs)
{
if (userDidSelected != null)
{
userDidSelected(objs);
}
}
}
