/*
 * Form for scheduling a consultation for a given owner. Awake fills the vet dropdown from
 * ClinicManager and keeps a map from each displayed full name to the vet id. FeedOwner shows the
 * form and fills the contact labels. CreateConsult combines the calendar day with the hour and
 * minute dropdowns, then hands the date and vet id to ClinicConsultationLister. Select keeps one
 * ConsultIcon highlighted at a time.
 */
using Paroxe.SuperCalendar;
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreateConsultation : MonoBehaviour
{
    public TMP_Dropdown hours;
    public TMP_Dropdown minutes;

    public TMP_Dropdown vets;

    public Calendar calendar;

    /// <summary>
    /// Keyed by "firstname lastname". Two vets with the same full name share a key, and the later
    /// id is kept.
    /// </summary>
    Dictionary<string, int> veterinariesDico;

    public TMP_Text contactNameTextObject;
    public TMP_Text contactPhoneTextObject;
    private string contactNameTemplate, contactPhoneTemplate;

    ConsultIcon currentlySelected;
    Owner curOwner;
    [SerializeField]
    List<ConsultIcon> consultIcons;
    private void Awake()
    {
        veterinariesDico = new Dictionary<string, int>();

        List<Veterinary> vets = ClinicManager.Instance.GetVets();

        List<TMP_Dropdown.OptionData> vetNames = new List<TMP_Dropdown.OptionData>();

        foreach(Veterinary v in vets)
        {
            string key = v.firstname + " " + v.lastname;
            veterinariesDico[key] =  v.id;

            vetNames.Add(new TMP_Dropdown.OptionData(key));
        }

        this.vets.options = vetNames;        
        

        foreach (ConsultIcon i in consultIcons)
        {
            i.Init(this);
            i.SelectedFeedback(false);
        }
    }

    public void FeedOwner(Owner owner)
    {
        curOwner = owner;
        this.gameObject.SetActive(true);
        // Replaces the "{0}" placeholder of the label's first text, kept as the template.
        contactNameTemplate = contactNameTemplate ?? contactNameTextObject.text;
        contactPhoneTemplate = contactPhoneTemplate ?? contactPhoneTextObject.text;
        contactNameTextObject.text = contactNameTemplate.Replace("{0}", owner.GetFormattedName(false));
        contactPhoneTextObject.text = contactPhoneTemplate.Replace("{0}", owner.phone);
    }
    public void CreateConsult()
    {
        DateTime date = calendar.DateTime;

        // The hour and minute option texts must be plain integers for int.Parse. Seconds are
        // always 0.
        DateTime dateComplet = new DateTime(date.Year, date.Month, date.Day, int.Parse(hours.options[hours.value].text), int.Parse(minutes.options[minutes.value].text), 0);
        Debug.Log(dateComplet.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.CreateSpecificCulture("fr-FR")));

        int vetId = veterinariesDico[vets.options[vets.value].text];

        string dateString = dateComplet.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.CreateSpecificCulture("fr-FR"));
        // Passes 0 as the first argument and uses the first ClinicConsultationLister found in the
        // scene.
        FindObjectOfType<ClinicConsultationLister>().CreateConsultation(0, dateString, vetId);
        this.gameObject.SetActive(false);
    }
       
    public void Select(ConsultIcon i)
    {
        if (currentlySelected != null)
        {
            currentlySelected.SelectedFeedback(false);
        }
        currentlySelected = i;
        // The previous icon is cleared first, so at most one icon shows as selected.
        currentlySelected.SelectedFeedback(true);
    }

}
