/*
 * Radio button whose Activate shows or hides a single GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ToggleRadioButton : RadioButton
{

    public GameObject activeObject;
    public override void Activate(bool v)
    {
        activeObject.SetActive(v);
    }
}
