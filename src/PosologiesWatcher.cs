/*
 * Appends each entry added to the DisplayedList into a text field, followed by its text from the
 * asset when one is mapped.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

public class PosologiesWatcher : MonoBehaviour
{
    public TextAsset textList;
    Dictionary<string, string> posologiesDico;
    public DisplayedList list;
    public Autocomplete autocomplete;
    public TMP_InputField textObject;
    
    private void Start()
    {
        list.addedEntry += Add;
       
        posologiesDico = new Dictionary<string, string>();
        string[] lines = textList.text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            // Line i pairs with autocomplete.liste[i], so liste needs at least as many entries as
            // the asset has lines; a repeated entry keeps the later line.
            posologiesDico[autocomplete.liste[i]] = lines[i].Trim();
        }
    }
    
    void Add(string s)
    {
        // Trimmed text gets a blank line, a dash and the entry, then the caret moves to the end.
        StringBuilder stringBuilder = new StringBuilder(textObject.text.Trim());
        stringBuilder.Append("\n\n-");
        stringBuilder.Append(s);
        
        if (posologiesDico.ContainsKey(s))
        {
            Debug.Log("added " + s + " : " + posologiesDico[s]);
            stringBuilder.Append("\n\n");
            stringBuilder.Append(posologiesDico[s]);
            stringBuilder.Append("\n\n");
        }
        textObject.text = stringBuilder.ToString();
        textObject.textComponent.ForceMeshUpdate();
        textObject.MoveToEndOfLine(false,false);
    }
}
