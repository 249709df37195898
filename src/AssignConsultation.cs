/*
 * Drives the pop-up that assigns a pending consultation to a vet at a chosen date and time, or
 * cancels it. FeedConsult must run first: it stores the consultation, fills the card and contact
 * labels, and shows the pop-up, whose OnEnable rebuilds the vet dropdown. AssignConsult combines
 * the calendar's day with the hour and minute dropdowns and hands the result to the clinic
 * consultation lister.
 */
using System.Collections.Generic;
using System.Globalization;
using Paroxe.SuperCalendar;
using UnityEngine;
using TMPro;

public class AssignConsultation : MonoBehaviour {

    public RDVCard card;

    public TMP_Dropdown hours;
    public TMP_Dropdown minutes;
    public TMP_Dropdown vets;

    public Calendar calendar;

    public TMP_Text contactNameTextObject;
    public TMP_Text contactPhoneTextObject;

    private Dictionary<string, int> veterinariesDico;
    private Consultation curConsult;
    private string contactNameTemplate, contactPhoneTemplate;

    /// <summary>
    /// Dropdown order follows GetVets, and each option's text is the key used to look up the vet
    /// id. Filled each time the pop-up opens, so vets added or deleted meanwhile are in step.
    /// </summary>
    void OnEnable() {
        veterinariesDico = new Dictionary<string, int>();
        List<Veterinary> vetList = ClinicManager.Instance.GetVets();
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        foreach(Veterinary vet in vetList) {
            string key = vet.firstname + " " + vet.lastname;
            // Two vets with identical full names share one key, and the later id replaces the
            // earlier one.
            veterinariesDico[key] = vet.id;
            options.Add(new TMP_Dropdown.OptionData(key));
        }
        vets.options = options;
    }

    public void FeedConsult(Consultation consultation) {
        curConsult = consultation;
        card.FeedConsultation(consultation);

        // Activating the object here runs OnEnable, so the vet list is rebuilt before the labels
        // are filled.
        gameObject.SetActive(true);

        // The label text must contain the "{0}" placeholder. Its first text is kept as the template.
        contactNameTemplate = contactNameTemplate ?? contactNameTextObject.text;
        contactPhoneTemplate = contactPhoneTemplate ?? contactPhoneTextObject.text;
        contactNameTextObject.text = contactNameTemplate.Replace("{0}", consultation.owner.GetFormattedName());
        contactPhoneTextObject.text = contactPhoneTemplate.Replace("{0}", consultation.owner.phone);
    }

    public void AssignConsult() {
        System.DateTime calendarDateTime = calendar.DateTime;
        // Hour and minute option texts must parse as integers; for example, options "14" and "30"
        // give 14:30:00 on the calendar's selected day.
        System.DateTime assignDate = new System.DateTime(calendarDateTime.Year, calendarDateTime.Month, calendarDateTime.Day, int.Parse(hours.options[hours.value].text), int.Parse(minutes.options[minutes.value].text), 0);
        Debug.Log(assignDate.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.CreateSpecificCulture("fr-FR")));
        int vetId = veterinariesDico[vets.options[vets.value].text];
        // The zzz part appends the device's UTC offset, such as +01:00.
        string date = assignDate.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.CreateSpecificCulture("fr-FR"));

        FindObjectOfType<ClinicConsultationLister>().AssignConsultation(curConsult.id, date, vetId);
        gameObject.SetActive(false);
    }

    public void DeleteConsult() {
        // Cancellation runs only from the modal's confirm action, and the pop-up is hidden first.
        InterfaceManager.Instance.RequestModal("Confirmer l'annulation de la consultation ?", () => {
            gameObject.SetActive(false);
            ClinicManager.Instance.consultationsManager.CancelAppointment(curConsult.id);
        }, null, "Fermer", "Valider");
    }
}
