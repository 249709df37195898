/*
 * Toggles a details panel on each click, starting expanded, and swaps which of the collapse and
 * expand icons is visible.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ExpandBandeau : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private GameObject details;
    [SerializeField] private GameObject collapse;
    [SerializeField] private GameObject expand;

    private bool collapsed = false;
    
    public void OnPointerClick(PointerEventData eventData)
    {
        collapsed = !collapsed;
        details.SetActive(!collapsed);
        collapse.SetActive(!collapsed);
        expand.SetActive(collapsed);
    }
}
