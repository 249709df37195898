/*
 * Opens panelPrefab through InterfaceManager when clicked, unless bypass is set. noTransition
 * chooses a 0-second rather than 0.5-second transition. payload is protected so subclasses can set
 * data passed to the screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomButton : MonoBehaviour, IPointerClickHandler
{
    public CustomPanel panelPrefab;
    public bool isReturn;

    public bool noTransition;

    public bool bypass = false;

    protected object payload;

    public virtual void LoadScreen()
    {
        Debug.Log(panelPrefab.name);
        if (noTransition)
        {
            InterfaceManager.Instance.ShowScreen(panelPrefab, payload, isReturn, 0f);
        }
        else
        {
            InterfaceManager.Instance.ShowScreen(panelPrefab, payload, isReturn, 0.5f);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (bypass)
            return;
        if (panelPrefab != null)
        {
            LoadScreen();
        }
    }
    private void Update()
    {

    }
}
