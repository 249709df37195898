/*
 * Toggles a pointer mode on click, firing clickEvent and rewriting its label to show the on or off
 * state, and fades the icon and label on hover.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ButtonPointer : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Image icon;
    public TMP_Text text;

    private bool active = false;

    public UnityEvent clickEvent;

    public void OnPointerClick(PointerEventData eventData)
    {
        active = !active;

        if (clickEvent != null)
        {
            clickEvent.Invoke();
        }
        
        // The on label uses rich-text tags for bold and red, while the off label is plain.
        if (active)
        {
            text.text = "<b>Pointeur : <color=red>ON</color></b>";
        }
        else
        {
            text.text = "Pointeur : OFF";
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        var color = icon.color;
        color.a = 1;
        icon.color = color;
        
        color = text.color;
        color.a = 1;
        text.color = color;
    }

    /// <summary>
    /// Leaving fades the icon to half opacity, but the label fades only while the toggle is off, so
    /// an active label stays fully visible.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        var color = icon.color;
        color.a = 0.5f;
        icon.color = color;
        
        if (!active)
        {
            color = text.color;
            color.a = 0.5f;
            text.color = color;
        }
    }
}
