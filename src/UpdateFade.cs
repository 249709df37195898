/*
 * Resizes four masking rectangles around a selection rectangle every frame so they cover the
 * parent area outside it: top and bottom take the remaining heights, while left and right take the
 * widths beside the selection at its height.
 */
using UnityEngine;

public class UpdateFade : MonoBehaviour
{
    public RectTransform selection;

    public RectTransform top;
    public RectTransform bottom;
    public RectTransform left;
    public RectTransform right;

    Rect lastRect;

    void Update()
    {
        Vector2 selectionPos = selection.anchoredPosition;
        Vector2 selectionSize = selection.sizeDelta;

        // Treats the selection's anchored position as an offset from the parent's bottom-left;
        // e.g. parent height 1000 with selection y 200 and height 300 leaves a 500 top band.
        float topSize = (transform as RectTransform).sizeDelta.y - (selectionPos.y + selectionSize.y);
        float bottomSize = selectionPos.y;
        float height = selectionSize.y;

        float leftSize = selectionPos.x;
        float rightSize = (transform as RectTransform).sizeDelta.x - (selectionPos.x + selectionSize.x);

        var temp = top.sizeDelta;
        temp.y = topSize;
        top.sizeDelta = temp;

        temp = bottom.sizeDelta;
        temp.y = bottomSize;
        bottom.sizeDelta = temp;

        left.sizeDelta = new Vector2(leftSize, height);
        left.anchoredPosition = new Vector2(0f, selectionPos.y);
        right.anchoredPosition = new Vector2(0f, selectionPos.y);
        right.sizeDelta = new Vector2(rightSize, height);
    }
}
