/*
 * Keeps one selected child RadioButton and maps it to the string at the same index in values,
 * returned by GetValue and sent to newSelectedString. Child buttons are looked up once and cached
 * on first use. Awake activates the defaultValue index; at -1 none is selected and GetValue gives
 * null until a click or SetValue.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class RadioButtonGroup : MonoBehaviour
{
    RadioButton[] _buttons;
    public int defaultValue = -1;
    public List<string> values;
    string currentValue;
    RadioButton[] Buttons{get {if(_buttons == null) _buttons = GetComponentsInChildren<RadioButton>(); return _buttons; }}
    bool disabled = false;
    public Action<string> newSelectedString;
    void Awake(){
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].Activate(i == defaultValue);
            if (i == defaultValue) currentValue = values[i];
        }
    }

    public void Disable(){
        disabled = true;
        foreach (RadioButton rb in Buttons)
        {
            Graphic[] gs = rb.GetComponentsInChildren<Graphic>();
            foreach( Graphic g in gs)
            {
                // Disable greys every child graphic and blocks later selection; the current
                // selection is kept.
                g.color = new Color(0.4078431f, 0.4784314f, 0.5372549f);
            }
        }
    }
    internal void SetActiveButton(RadioButton radioButton)
    {
        if(disabled){
            return;
        }
        for (int i = 0; i < Buttons.Length; i++)
        {
            bool isActive = Buttons[i] == radioButton;
            Buttons[i].Activate(isActive);
            if(isActive)
            {
                currentValue = values[i];
                newSelectedString?.Invoke(currentValue);
            }
        }
        foreach (RadioButton rb in Buttons)
        {
            rb.Activate(rb == radioButton); 
        }   
    }

    internal void SetValue(string v)
    {
        bool hasFoundValue = false;
        for (int i = 0; i < Buttons.Length; i++)
        {
            // values needs at least one entry per button; each matching index is selected in turn,
            // so with duplicates the last one wins.
            if(values[i].Equals(v))
            {
                SetActiveButton(Buttons[i]);
                hasFoundValue = true;
            }
        }
        if(!hasFoundValue){
            Debug.Log("Can't set " +v );
        }
    }
    public string GetValue()
    {
        return currentValue;
    }
}
