/*
 * Keeps a set of unique text entries, each shown by an instantiated CATentry under
 * entriesTransform and keyed by its text. Entries come from a dropdown pick or a raw string. Each
 * entry removes itself through the RemoveEntry callback it is given.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CATManager : MonoBehaviour
{
    public Transform entriesTransform;
    public TMP_Dropdown dropdown;

    public CATentry entryPrefab;
    
    private Dictionary<string, CATentry> currentEntries;

    private void Awake()
    {
        currentEntries = new Dictionary<string, CATentry>();
    }

    public List<string> GetEntriesList()
    {
        var output = new List<string>();
        foreach (var item in currentEntries)
        {
            output.Add(item.Key);
        }
        return output;
    }

    public void AddEntry(int index)
    {
        var entryText = dropdown.options[index].text;
        // The dropdown returns to its first option without raising its change event, ready for
        // another pick.
        dropdown.SetValueWithoutNotify(0);
        
        AddEntryFromString(entryText);
    }

    public void AddEntryFromString(string entryText)
    {
        if (!currentEntries.ContainsKey(entryText))
        {
            var item = Instantiate(entryPrefab, entriesTransform);
            item.FeedInstantiate(entryText, RemoveEntry);
            currentEntries.Add(entryText, item);
        }
    }
    
    public void RemoveEntry(CATentry entry)
    {
        // The key is looked up from the entry's displayed text, so it matches only while that text
        // still equals the text the entry was added with.
        currentEntries.Remove(entry.text.text);
        Destroy(entry.gameObject);
    }
}
