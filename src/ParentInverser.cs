/*
 * Each frame sets sizeDelta to the parent rect's size swapped: a 300×100 parent gives (100, 300).
 */
using UnityEngine;

public class ParentInverser : MonoBehaviour
{
    RectTransform thisRT, parentRT;
    void Awake()
    {
        thisRT = GetComponent<RectTransform>();
        parentRT = transform.parent.GetComponent<RectTransform>();
    }
    private void Update()
    {
        thisRT.sizeDelta = new Vector2(parentRT.rect.height, parentRT.rect.width);
    }
}
