/*
 * A collapsible list of SelectedEntry items created from a template prefab. Each state change only
 * sets shouldSwitch, and the next Update flips expanded, sets the "+"/"-" indicator, shows or
 * hides the list and forces the layout to rebuild. Because Update inverts the flag, callers set
 * expanded to the opposite of the state they want.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class DisplayedList : MonoBehaviour
{
    public GameObject expandedList;
    public TMP_Text expansionStatusIndicator;
    public RectTransform layoutToRefresh;
    public GameObject templatePrefab;
    public List<SelectedEntry> entries;
    public Action<string> addedEntry;
    public Action<string> removedEntry;
    private void Awake()
    {
        entries = new List<SelectedEntry>();
        // With shouldSwitch set, the first Update turns this false into true, so the list starts
        // expanded.
        expanded = false;
        shouldSwitch = true;
    }

    private bool expanded = true;

    void RemoveEntry(SelectedEntry entry)
    {
        removedEntry?.Invoke(entry.label);
        entries.Remove(entry);
        Destroy(entry.gameObject);
        // Together with the flip in Refresh this cancels out. The list keeps its state, but Update
        // rebuilds the layout now and again in the next frame, after Destroy has removed the
        // entry.
        expanded = !expanded;
        shouldSwitch = true;
        StartCoroutine(Refresh());
    }

    private bool shouldSwitch = false;
    
    IEnumerator Refresh()
    {
        yield return new WaitForEndOfFrame();
        expanded = !expanded;
        shouldSwitch = true;
    }

    public void AddEntry(string entryText)
    {
        addedEntry?.Invoke(entryText);
        var newEntry = Instantiate(templatePrefab, expandedList.transform).GetComponent<SelectedEntry>();
        newEntry.Initiate(RemoveEntry, entryText);
        entries.Add(newEntry);
        // Forcing false means the next Update always shows the expanded list after an add.
        expanded = false;
        shouldSwitch = true;
    }

    public void ToggleList()
    {
        shouldSwitch = true;
    }

    void Update()
    {
        if (shouldSwitch)
        {
            expanded = !expanded;
            expansionStatusIndicator.text = expanded ? "-" : "+";
            expandedList.SetActive(expanded);
            Canvas.ForceUpdateCanvases();
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(layoutToRefresh);
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(layoutToRefresh);
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(expandedList.GetComponent<RectTransform>());
            UnityEngine.UI.LayoutRebuilder.MarkLayoutForRebuild(layoutToRefresh);
            shouldSwitch = false;
        }
    }
}
