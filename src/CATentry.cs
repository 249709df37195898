/*
 * Displays one entry's text and asks its owner to delete it through the callback handed over in
 * FeedInstantiate, which must run before RequestDelete.
 */
using TMPro;
using UnityEngine;

public class CATentry : MonoBehaviour
{
    public TMP_Text text;
    
    private System.Action<CATentry> deleteCallback;

    public void FeedInstantiate(string entryText, System.Action<CATentry> _deleteCallback)
    {
        text.text = entryText;
        deleteCallback = _deleteCallback;
    }

    public void RequestDelete()
    {
        deleteCallback.Invoke(this);
    }
}
