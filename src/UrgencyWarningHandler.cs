/*
 * Keeps the scheduling payload handed in through IPayloadReceiver and passes it to a confirmation
 * screen on submit; it can also dial the clinic number after rewriting its international prefix to
 * a local leading zero.
 */
using UnityEngine;

public class UrgencyWarningHandler : MonoBehaviour, IPayloadReceiver
{
    private ScheduleConsultation.SchedulePayload payload = null;
    public CustomPanel confirmScreen;
    public void SubmitData()
    {
        InterfaceManager.Instance.ShowScreen(confirmScreen, payload);
    }

    public void OpenPhoneCall()
    {
        string countryCodeModdedPhone = OwnerManager.Instance.GetClinicPhone();
        string localisedPhoneToOpen = "";
        if (countryCodeModdedPhone.Contains("+33-0"))
        {
            localisedPhoneToOpen = "tel://" + countryCodeModdedPhone.Replace("+33-0", "0");
        }
        else
        {
            localisedPhoneToOpen = "tel://" + countryCodeModdedPhone.Replace("+33-", "0");
        }
        Application.OpenURL(localisedPhoneToOpen);

        Debug.Log(localisedPhoneToOpen);
    }

    void IPayloadReceiver.ReceivedPayload(object _payload)
    {
        // A payload of any other type leaves this null.
        payload = _payload as ScheduleConsultation.SchedulePayload;
    }
}
