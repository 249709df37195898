/*
 * Selectable consultation-type icon. Init links it to a CreateConsultation and must run before
 * clicks, which are forwarded as Select(this). SelectedFeedback toggles the highlight and sets
 * full or half opacity.
 */
using UnityEngine;
using UnityEngine.UI;
using static CommonEnums;

public class ConsultIcon : MonoBehaviour
{
    public ConsultationType.TYPE consultationType;
    public GameObject selectObject;
    public Image displayer;
    CreateConsultation lister;

    public void Init(CreateConsultation _lister)
    {
        lister = _lister;
    }

    public void OnSelected()
    {
        lister.Select(this);
    }

    public void SelectedFeedback(bool selected)
    {
        Color c = displayer.color;
        c.a = selected ? 1 : 0.5f;
        displayer.color = c;
        selectObject.SetActive(selected);
    }
}
