/*
 * Invokes its UnityEvent when clicked, and on hover raises the alpha of its icon and label to
 * full, dropping it back to half on exit. Only alpha is written, so each graphic keeps its own
 * tint.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;

public class ScreenshotButton : MonoBehaviour,IPointerClickHandler,IPointerEnterHandler, IPointerExitHandler
{
    public Image icon;
    public TMP_Text text;
    public UnityEvent clickEvent;
	public void OnPointerClick(PointerEventData eventData)
	{
			clickEvent?.Invoke();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		Color c = icon.color;
		c.a = 1;
		icon.color = c;
		c = text.color;
		c.a = 1;
		text.color = c;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		Color c = icon.color;
		c.a = 0.5f;
		icon.color = c;
		c = text.color;
		c.a = 0.5f;
		text.color = c;
	}
}
