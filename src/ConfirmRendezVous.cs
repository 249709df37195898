/*
 * Confirmation screen for an owner's appointment: a SchedulePayload fills the labels, and
 * SubmitConsultation sends its data. A free consultation (price 0) refreshes future consultations
 * and shows the OK panel at once. A paid one reads the new consultation id and requests a payment
 * URL. It then opens the payment page through GalraVoPayment and shows the OK panel only after
 * payment succeeds. A failed submission re-enables the button and shows the error.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CommonEnums;

public class ConfirmRendezVous : MonoBehaviour, IPayloadReceiver
{
    public CustomPanel consultOKPanel;

    public TMP_Text button;


    public TMP_Text animalTextObject;
    public TMP_Text consultationTypeTextObject;
    public TMP_Text clinicTextObject;
    public TMP_Text priceTextObject;

    ScheduleConsultation.SchedulePayload consultation;

    string consultationURL;

    public void ReceivedPayload(object payload)
    {
        // A payload of any other type gives null here, and UpdateView then reads it.
        consultation = payload as ScheduleConsultation.SchedulePayload;
        UpdateView();
    }
    public void SubmitConsultation()
    {
        // ReceivedPayload must have run first, since consultation is read here and in the
        // callbacks.
        OwnerRequests.ScheduleConsultation(
            // DATA
            consultation.data,

            // SUCCESS
            (x) =>
            {
                // Branches on the locally known price, not on anything in the server response.
                if (consultation.price == 0)
                {
                    // Consultation gratuite
                    Debug.Log("Free consultation");

                    OwnerManager.Instance.consultationsManager.UpdateFutureConsultations();
                    InterfaceManager.Instance.ShowScreen(consultOKPanel, null, false, 0.5f);
                }
                else
                {
                    // Consultation payante
                    Debug.Log("Paid consultation");

                    x.GetField("data",
                        data =>
                        {
                            data.GetField("consultationId",
                                consultationID =>
                                {
                                    Debug.Log("invoke");
                                    // Chain: data.consultationId is parsed as an int, sent to
                                    // RequestPaymentURL, and data.href is read from the answer.
                                    OwnerRequests.RequestPaymentURL(int.Parse(JSONUtilities.GetCleanString(consultationID)), urlResponse =>
                                    {
                                        urlResponse.GetField("data", urlData =>
                                        {
                                            urlData.GetField("href", href =>
                                            {
                                                // Kept in a field because Invoke by method name
                                                // cannot pass arguments to ServePage.
                                                consultationURL = JSONUtilities.GetCleanString(href);
                                                // Deferred by half a second through Invoke.
                                                Invoke(nameof(ServePage), 0.5f);
                                            }, JSONUtilities.FailedGetField);

                                        }, JSONUtilities.FailedGetField);
                                    }, InterfaceManager.Instance.ShowError);
                                }, JSONUtilities.FailedGetField);
                        }, JSONUtilities.FailedGetField);
                }
            },
            // ERREUR
            (error) =>
            {
                // Makes the submit button clickable again so the user can retry.
                button.GetComponentInParent<Button>().interactable = true;
                InterfaceManager.Instance.ShowError(error);
            });
    }

    public void ServePage()
    {
        Debug.Log("invoked");
        // Needs a GalraVoPayment on the same GameObject; a failed payment only shows a modal with
        // its code and message and stays on this screen.
        GetComponent<GalraVoPayment>().ServePaymentWebpage(
            consultationURL,
            // succès : on averti les consultations qu'une consultation a été payée à confirmer
            () =>
            {
                OwnerManager.Instance.consultationsManager.UpdateFutureConsultations();
                InterfaceManager.Instance.ShowScreen(consultOKPanel, null, false, 0.5f);
            },
            (string code, string message) =>
            {
                InterfaceManager.Instance.RequestModal("Paiement échoué pour raison : " + code + " - " + message, null, null, "Annuler", "Valider");
            });
    }

    public void UpdateView()
    {
        // Price 0 gives the request label; any other price gives the payment label.
        button.text = consultation.price == 0 ? "Envoyer ma demande de rendez-vous" : "Procéder au paiement";

        animalTextObject.text = "<b>Animal concerné :</b> " + consultation.animalLabel + ".";
        consultationTypeTextObject.text = "<b>Type de consultation :</b> " + consultation.consultationTypeLabel + ".";
        clinicTextObject.text = "<b>Votre clinique :</b> " + consultation.clinicLabel + ".";
        priceTextObject.text = "<b>Tarif :</b> " + consultation.priceLabel + ".";
    }
}
