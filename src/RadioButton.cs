/*
 * Radio button that, on click, asks the nearest parent RadioButtonGroup to make it the active
 * button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class RadioButton : MonoBehaviour, IPointerClickHandler
{
    public abstract void Activate(bool v);
    public void OnPointerClick(PointerEventData eventData){
        GetComponentInParent<RadioButtonGroup>().SetActiveButton(this);
    }
}
