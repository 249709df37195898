/*
 * Opens a PopUp under the "Panels" object and hands it the confirmation event.
 */
using UnityEngine;
using UnityEngine.Events;

public class Confirmation : MonoBehaviour
{
    public Transform parentTransform;
    public PopUp prefabPopUp;
    public UnityEvent confirmation;


    public void DisplayPopUp()
    {
        // Looked up by name on every call, replacing any value set in the inspector.
        parentTransform = GameObject.Find("Panels").transform;
        PopUp popup = Instantiate(prefabPopUp, parentTransform);
        popup.Feedback(confirmation);
    }

}
