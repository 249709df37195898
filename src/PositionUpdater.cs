using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The crop widget of PictureEditor: shows the picture to crop in its RawImage, and its child
/// handles (the zone's corners) are dragged over it: the handle nearest the pointer follows it,
/// kept inside the picture.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class PositionUpdater : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    private Transform handle;

    public void ShowImage(Texture2D texture)
    {
        GetComponent<RawImage>().texture = texture;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector3 pointer = transform.InverseTransformPoint(eventData.position);
        handle = null;
        foreach (Transform child in transform)
        {
            if (handle == null || (child.localPosition - pointer).sqrMagnitude < (handle.localPosition - pointer).sqrMagnitude)
                handle = child;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (handle == null)
            return;
        Rect rect = (transform as RectTransform).rect;
        Vector3 pointer = transform.InverseTransformPoint(eventData.position);
        handle.localPosition = new Vector3(Mathf.Clamp(pointer.x, rect.x, rect.x + rect.width), Mathf.Clamp(pointer.y, rect.y, rect.y + rect.height), handle.localPosition.z);
    }
}
