/*
 * Library tile for one VideoData. FeedVideo sets its data, thumbnail, title and select callback. A
 * click only reports the tile to that callback, and the owner marks selection through ShowSelect.
 * A selected tile has a full outline and its obscur overlay hidden; an unselected one has the
 * overlay shown. While unselected, hovering sets the outline to half alpha and leaving clears it;
 * hover does nothing while selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class VideoThumbnail : MonoBehaviour,IPointerClickHandler,IPointerEnterHandler, IPointerExitHandler
{

    public RawImage rawImage;
    public TMPro.TMP_Text text;
    public ProceduralImage contourImage;


    public VideoData data;

    public GameObject obscur;

    System.Action<VideoThumbnail> callbackSelect;

    bool isSelected = false;
    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("click");
        callbackSelect?.Invoke(this);
    }

    public void ShowSelect(bool _selected)
    {
        isSelected = _selected;

        Color c = contourImage.color;
        c.a = isSelected ? 1 : 0;
        contourImage.color = c;
        obscur.SetActive(!isSelected);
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


    /// <summary>
    /// Must run before the tile is clicked; until then a click invokes nothing.
    /// </summary>
    internal void FeedVideo(VideoData v, System.Action<VideoThumbnail> _callback)
    {
        data = v;
        rawImage.texture = v.thumbnail;
        callbackSelect = _callback;
        text.text = v.title;
    }
}
