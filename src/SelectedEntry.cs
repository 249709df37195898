/*
 * Keeps a label, writes it into the TMP_Text on its second child, and reports itself to the
 * owner's remove callback from RemoveEntry. Before Initiate, RemoveEntry does nothing.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class SelectedEntry : MonoBehaviour
{
    public Action<SelectedEntry> removeFeedback;
    public string label;

    public void RemoveEntry()
    {
        removeFeedback?.Invoke(this);
    }

    internal void Initiate(Action<SelectedEntry> onRemove, string entryText)
    {
        removeFeedback = onRemove;
        label = entryText;
        transform.GetChild(1).GetComponent<TMP_Text>().text = entryText;
    }
}
