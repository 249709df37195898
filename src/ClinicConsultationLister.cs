/*
 * Shows the clinic's consultations in two lists: requests with no scheduled date, and future
 * appointments. Start subscribes DisplayConsultations to ConsultationsManager, which rebuilds both
 * lists on each update, and OnDestroy unsubscribes. Cancel and assign actions are forwarded to
 * ConsultationsManager. Detail requests go to the AssignConsultation screen.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using static CommonEnums;

public class ClinicConsultationLister : MonoBehaviour
{
    public RDVCard futureRDVPrefab;
    public RDVCard RDVrequestPrefab;

    public Transform futureRDVTransform;
    public Transform RDVrequestTransform;

    public AssignConsultation assignConsultation;

    private void OnDestroy()
    {
        // Both checks are needed at teardown, because reading Instance when no manager exists
        // would create a new ClinicManager.
        if (ClinicManager.Instance != null 
            && ClinicManager.Instance.consultationsManager != null)
        {
            ClinicManager.Instance.consultationsManager
                .futureConsultationsCallback -= DisplayConsultations;
        }
    }

    private void DisplayConsultations(List<Consultation> consultations)
    {
        if (futureRDVTransform.childCount > 0)
        {
            for (int i = futureRDVTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(futureRDVTransform.GetChild(i).gameObject);
            }
        }

        if (RDVrequestTransform.childCount > 0)
        {
            for (int i = RDVrequestTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(RDVrequestTransform.GetChild(i).gameObject);
            }
        }
        // Walks the list backwards, so cards are added in reverse order; a scheduledAt of
        // DateTime.MinValue marks an unscheduled request and picks the request prefab and parent.
        for (int i = consultations.Count - 1; i >= 0; i--)
        {
            Consultation consult = consultations[i];
            Transform attachTo = consult.scheduledAt == DateTime.MinValue ? RDVrequestTransform : futureRDVTransform;
            RDVCard instantiated = Instantiate(consult.scheduledAt == DateTime.MinValue ? RDVrequestPrefab : futureRDVPrefab, Vector3.zero, Quaternion.identity, attachTo);
            instantiated.FeedConsultation(consult);
        }
    }

    public void CancelAppointment(RDVCard consultationCard)
    {
        // The cancellation is passed to the modal as its callback, and the card's consultation id
        // is read only when that callback runs.
        InterfaceManager.Instance.RequestModal("Confirmer l'annulation de la consultation ?",
            () => { ClinicManager.Instance.consultationsManager.CancelAppointment(consultationCard.consultationData.id); },
            null, "Fermer", "Valider");
    }

    internal void RequestScreen(Consultation consultationData)
    {
        assignConsultation.FeedConsult(consultationData);
    }

    public void AssignConsultation(int consultId, string date, int vetId)
    {
        ClinicManager.Instance.consultationsManager.AssignAppointment(consultId, date, vetId);
    }

    public void CreateConsultation(int animalId, string date, int vetId)
    {
    }

    private void Start()
    {
        // Souscrit quand il y a des changements
        ClinicManager.Instance.consultationsManager.SubscribeAndTriggerFutureConsultationsCallback(DisplayConsultations);
    }
}
