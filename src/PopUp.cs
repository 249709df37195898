/*
 * Confirming invokes the event set by Feedback, if any, then destroys the pop-up's GameObject;
 * cancelling only destroys it.
 */
using UnityEngine;
using UnityEngine.Events;

public class PopUp : MonoBehaviour
{
    UnityEvent confirmation;
    public void PressedConfirmation()
    {
        if(confirmation != null)
        {
            confirmation.Invoke();
        }
        Destroy(gameObject);
    }
    public void PressedCancel()
    {   
        Destroy(gameObject);
    }
    internal void Feedback(UnityEvent _confirmation)
    {
        confirmation = _confirmation;
    }
}
