using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rebuilds the appointment list as one card per consultation, with the last entry in the list
/// shown first.
/// </summary>
public class HistoriqueInformations : PortefeuilleInformations
{
    [SerializeField] private RDVCard rdvPrefab;
    [SerializeField] private Transform rdvListTransform;

    protected override void DisplayStatistics(List<Consultation> consultations)
    {
        // if rdvListTransform has children, destroy them
        if (rdvListTransform.childCount > 0)
        {
            // Counts down because Destroy is deferred to the end of the frame, so children stay
            // indexable while the loop runs.
            for (int i = rdvListTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(rdvListTransform.GetChild(i).gameObject);
            }
        }

        // Traverse the consultations in reverse order (last added to first added)
        for (int i = consultations.Count - 1; i >= 0; i--)
        {
            // Cards are appended in creation order, so an empty list leaves the container empty.
            Consultation consultation = consultations[i];
            // Instantiate the RDV card prefab
            RDVCard card = Instantiate(rdvPrefab, Vector3.zero, Quaternion.identity, parent: rdvListTransform);
            // Feed the consultation data to the RDV card
            card.FeedConsultation(consultation);
        }
    }
}
