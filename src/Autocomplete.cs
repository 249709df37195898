/*
 * Loads a newline-separated word list into a suffix trie and fills a scrollable list of pooled
 * rows with the words that match the input field. TextChanged picks the candidates, and SetEntries
 * rebuilds the rows and sizes the viewport. Choosing a row or submitting the field hands the text
 * to a DisplayedList on the same object and empties the field. Displaying remembers which row
 * currently shows its own viewport, so a newly shown one closes the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gma.DataStructures.StringSearch;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Autocomplete : MonoBehaviour
{
    public GameObject prefabEntry;
    public GameObject prefabCategory;
    public Transform listTransform;
    public RectTransform viewport;
    private ScrollRect scrollRect;

    public int maxChildrenCount;
    
    public TextAsset textAsset;
    public string[] liste;
    private UkkonenTrie<string> trieList;

    public TMP_InputField inputField;

    public int minLength;

    public bool showAll;

    private AutoCompleteEntry current;

    protected virtual void Awake()
    {
        scrollRect = viewport.GetComponent<ScrollRect>();
        
        // Each line is stored under its trimmed lower-case form, so lookups ignore case and stray
        // carriage returns, while the untrimmed line is the value returned.
        liste = textAsset.text.Split('\n');
        trieList = new UkkonenTrie<string>();

        foreach (var item in liste)
        {
            trieList.Add(item.Trim().ToLower(), item);
        }

        inputField.onSubmit.AddListener(Submit);
    }

    private void Start()
    {
    }

    public void EnableViewport(bool enabled)
    {
        if (enabled)
        {
            TextChanged(inputField.text);
            scrollRect.CalculateLayoutInputVertical();
            scrollRect.verticalNormalizedPosition = 0;
        }
        viewport.gameObject.SetActive(enabled);
    }

    public void Submit(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            inputField.text = "";
            if (!EventSystem.current.alreadySelecting)
                EventSystem.current.SetSelectedGameObject(null);
            
            GetComponent<DisplayedList>().AddEntry(text);
        }
    }

    public void TextChanged(string text)
    {
        // Empty text, or text shorter than minLength, falls back to the whole list when showAll is
        // set and to no rows otherwise.
        if (!string.IsNullOrEmpty(text) && text.Length >= minLength)
        {
            SetEntries(trieList.Retrieve(text.Trim().ToLower()));
        }
        else
        {
            if (showAll)
            {
                SetEntries(liste);
            }
            else
            {
                SetEntries(null);
            }
        }
    }

    public void SetEntries(IEnumerable<string> entries)
    {
        // All existing rows go back to the pool before the new ones are spawned.
        foreach (Transform child in listTransform)
        {
            SimplePool.Despawn(child.gameObject);
        }

        int nbChild = 0;

        if (entries != null)
        {
            foreach (var item in entries)
            {
                // Splitting on ':' decides the row type in AddEntry: one part gives a plain entry,
                // and more parts give a category entry.
                AddEntry(item.Split(':'));
                nbChild++;
            }
        }

        // Each row counts as 45 units tall, and the height is capped at maxChildrenCount rows.
        // With a cap of 5, eight matches give 225 and the list scrolls, while three matches give
        // 135.
        if (nbChild < maxChildrenCount)
        {
            viewport.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 45 * nbChild);
        }
        else
        {
            viewport.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 45 * maxChildrenCount);
        }
    }

    private void SelectValue(string value)
    {
        GetComponent<DisplayedList>().AddEntry(value);
        inputField.text = "";
        EventSystem.current.SetSelectedGameObject(null);
    }

    void AddEntry(string[] label)
    {
        var entry = SimplePool.Spawn(label.Length == 1 ? prefabEntry : prefabCategory, Vector3.zero, Quaternion.identity);
        entry.transform.SetParent(listTransform);
        entry.transform.localScale = Vector3.one;
        entry.GetComponent<AutoCompleteEntry>().Initiate(SelectValue, label, this);
    }

    public void Displaying(AutoCompleteEntry displayer)
    {
        if(current != null) 
        {
            if (current != displayer)
            {
                (current as CategoryEntry).DisableViewport();
            }
        }
        current = displayer;
    }
}
