/*
 * Thumbnail of a taken picture. FeedPicture sets the image and the owner's callback; a click only
 * reports the tile to that callback, and the owner decides selection through ShowSelect. The
 * outline alpha is 1 when selected, 0 when not. While unselected, hovering sets it to 0.5 and
 * leaving sets it back to 0; hover does nothing while selected, so the full outline stays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using UnityEngine.EventSystems;
using System;

public class TakenPicture : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public RawImage rawImage;
    public ProceduralImage contourImage;
    bool isSelected = false;
    public GameObject tick;
    public string annotation;
    public int[] zones =null;

    Action<TakenPicture> callbackSelect;

    public void OnPointerClick(PointerEventData eventData)
    {

        callbackSelect?.Invoke(this);
    }

    public void ShowSelect(bool _selected)
    {
        isSelected = _selected;

        Color c = contourImage.color;
        c.a = isSelected ? 1 : 0;
        contourImage.color = c;


    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isSelected == false)
        {

            Color c = contourImage.color;
            c.a = 0.5f;
            contourImage.color = c;

        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (isSelected == false)
        {
            Color c = contourImage.color;
            c.a = 0f;
            contourImage.color = c;

        }
    }

    internal void FeedPicture(Texture2D picture, Action<TakenPicture> _callback)
    {

        rawImage.texture = picture;
        callbackSelect = _callback;
    }

    /// <summary>
    /// Toggles rather than shows: a second call hides the tick again.
    /// </summary>
    internal void ShowTick()
    {
        tick.SetActive(!tick.activeSelf);
    }
}
