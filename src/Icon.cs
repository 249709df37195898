/*
 * Shows or hides a selection marker; Value is caller-set text.
 */
using UnityEngine;

public class Icon : MonoBehaviour
{
    public GameObject selectObject;
    public string Value;

    public void SelectedFeedback(bool selected)
    {
        selectObject.SetActive(selected);
    }
}
