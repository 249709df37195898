/*
 * Shows the owner's upcoming consultations as cards under this transform, and drives the
 * next-consultation card and the start button. Start registers DisplayConsultations through
 * SubscribeAndTriggerFutureConsultationsCallback, and each call to it rebuilds the list from
 * scratch. OnDestroy removes the same callback, so the manager stops calling into a destroyed
 * component. CancelAppointment asks for confirmation in a modal, then cancels the consultation by
 * id and removes its card.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ConsultationLister : MonoBehaviour
{
    public RDVCard prefab;

    /// <summary>
    /// Card reused for the earliest dated consultation; it is hidden when no consultation has a
    /// date.
    /// </summary>
    public RDVCard nextConsult;
    
    public Button startConsultButton;

    [SerializeField] private StartingSoonPopUp soonPopUp;
    [SerializeField] private StartingSoonPopUp reprisePopUp;
    [SerializeField] private GameObject endPopUp;

    [SerializeField] private GameObject noRDVText;

    private void Start()
    {
        OwnerManager.Instance.consultationsManager.SubscribeAndTriggerFutureConsultationsCallback(DisplayConsultations);
    }

    /// <summary>
    /// The card is destroyed only if the user confirms. The cancel action is null, so closing the
    /// modal leaves everything as it was.
    /// </summary>
    public void CancelAppointment(RDVCard consultationCard)
    {
        InterfaceManager.Instance.RequestModal("Confirmer l'annulation de la consultation ?",
            delegate
            {
                OwnerManager.Instance.consultationsManager.CancelAppointment(consultationCard.consultationData.id);
                Destroy(consultationCard.gameObject);
            },
            null, "Fermer", "Valider");
    }

    private void OnDestroy()
    {
        if (OwnerManager.Instance != null &&  OwnerManager.Instance.consultationsManager != null)
        {
            OwnerManager.Instance.consultationsManager.futureConsultationsCallback -= DisplayConsultations;
        }
    }

    void DisplayConsultations(List<Consultation> consultations)
    {
        // Old cards are only queued here: Destroy takes effect at the end of the frame, so the new
        // cards sit alongside them until then.
        if (transform.childCount > 0)
        {
            for (int i = transform.childCount-1; i >= 0; i--)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }

        Consultation nextConsultation = null;
        foreach (Consultation consult in consultations)
        {
            RDVCard instance = Instantiate(prefab, Vector3.zero,Quaternion.identity, transform);
            instance.FeedConsultation(consult);

            //Gets next consultation date
            if(consult.scheduledAt == DateTime.MinValue)
                continue;
            
            // A consultation without a date (MinValue) still gets a card but can't become the next
            // one. The earliest date wins: 10:00 then 09:30 keeps 09:30, and on a tie the first
            // one seen is kept.
            if ((nextConsultation == null ) || (consult.scheduledAt.CompareTo(nextConsultation.scheduledAt) < 0))
            {
                nextConsultation = consult;
            }
        }

        // Counts the new list: destroyed children are still counted until the end of the frame.
        noRDVText.SetActive(consultations.Count == 0);

        nextConsult.gameObject.SetActive(nextConsultation != null);
        startConsultButton.interactable = nextConsultation != null;
        if (nextConsultation != null)
        {
            Debug.Log("Consultation ID DeepLink " + ProcessDeepLinkMngr.Instance.consultID);
                nextConsult.FeedConsultation(nextConsultation);
                TimeSpan SoonOrRunning = nextConsultation.scheduledAt - System.DateTime.Now;
                // The button unlocks when the start is 15 minutes away or less, and past starts
                // give a negative span that also passes; 14 minutes ahead gives 0:14:00 ≤ 0:15:00.
                bool interactableButton = SoonOrRunning.CompareTo(new TimeSpan(0, 15, 0)) <= 0;
                startConsultButton.interactable = interactableButton;
                if (interactableButton)
                {
                    // No pop-up opens while the end pop-up is showing. A set startedAt means the
                    // consultation has already begun, so the button reads resume and the resume
                    // pop-up opens instead.
                    if (soonPopUp != null && endPopUp != null && !endPopUp.activeSelf)
                    {
                        if (nextConsultation.startedAt != DateTime.MinValue)
                        {
                            startConsultButton.GetComponentInChildren<TMP_Text>().text = "Reprendre la consultation";

                            reprisePopUp.DisplayPopUp(nextConsultation);
                        }
                        else
                            soonPopUp.DisplayPopUp(nextConsultation);
                    }
                }
        }
        
        
        // Marking both this transform and its parent lets the layout adapt to the new number of
        // cards.
        LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        LayoutRebuilder.MarkLayoutForRebuild(transform.parent as RectTransform);
    }
}
