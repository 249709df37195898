/*
 * Makes a TMP text act as a "Fermer X" close link. Hover underlines the word, leaving or clicking
 * restores it, and a click fires callback. Awake reads the TMP_Text from the same GameObject, so
 * that component must be present.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CloseLibrary : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    TMP_Text text;
    public UnityEvent callback;
    public void OnPointerClick(PointerEventData eventData)
    {
        text.text = "Fermer X";
        if (this.callback != null)
        {
            callback.Invoke();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        text.text = "<u>Fermer</u> X";
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        text.text = "Fermer X";
    }

    void Awake()
    {
        text = GetComponent<TMP_Text>();

    }


    // Update is called once per frame
    void Update()
    {

    }
}
