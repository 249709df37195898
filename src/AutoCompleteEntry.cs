/*
 * Shows one autocomplete suggestion as a clickable row and reports its value back when it is
 * chosen. Pointer events switch the row's Image between three configured colours. A click passes
 * the stored value to the callback given in Initiate, then clears the event system's selection.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

public class AutoCompleteEntry : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    protected Action<string> callback;
    public TMP_Text text;

    private Image image;

    public Color defaultColor;
    public Color highlightedColor;
    public Color pressedColor;

    protected string value;

    /// <summary>
    /// Must run before any pointer event, because it caches the Image that those handlers recolour.
    /// Only the first element of the label array is kept and shown, so an empty array throws here.
    /// </summary>
    public virtual void Initiate(Action<string> _callback, string[] _value, Autocomplete _autocomplete = null)
    {
        image = GetComponent<Image>();
        callback = _callback;
        
        value = _value[0];
        text.text = value;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        Selected();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        image.color = pressedColor;
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        image.color = highlightedColor;
    }


    public virtual void OnPointerExit(PointerEventData eventData)
    {
        image.color = defaultColor;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        image.color = defaultColor;
    }

    public void Selected()
    {
		Debug.Log("oui");
        callback?.Invoke(value);
        EventSystem.current.SetSelectedGameObject(null);
    }
}
