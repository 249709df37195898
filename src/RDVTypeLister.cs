/*
 * Keeps a single selected Icon. Selecting another one clears the previous icon's feedback, copies
 * the new icon's Value and fires selectCallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class RDVTypeLister : MonoBehaviour
{
    private Icon currentlySelected;

    public UnityEngine.Events.UnityEvent selectCallback;

    private string _value = "";

    public string Value
    {
        get
        {
            return _value;
        }

        set
        {
            _value = value;
        }
    }

    public void Select(Icon i)
    {
        // On the first selection there is no previous icon, hence the null check.
        currentlySelected?.SelectedFeedback(false);
        currentlySelected = i;
        currentlySelected.SelectedFeedback(true);
        Value = currentlySelected.Value;
        selectCallback?.Invoke();
    }
}
