/*
 * Fetches all consultations once on Start, with a query asking for refusedAt and canceledAt to be
 * empty, and splits them into past and future cards. A consultation counts as past once hungUpAt
 * is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConsultationsHistory : MonoBehaviour
{
    public Transform pastConsultations;
    public Transform futureConsultations;
    public RDVCard pastConsultationPrefab;
    public RDVCard futureConsultationPrefab;

    [SerializeField] private GameObject noRDVText;

    private void Start()
  {
        OwnerManager.Instance.consultationsManager.GetAllConsultations(DisplayConsultations,
            "refusedAt=%00&canceledAt=%00");
    }

    void DisplayConsultations(List<Consultation> consultations)
    {
        // Iterates from the last element, so cards appear in reverse list order within each
        // parent.
        for (int i = consultations.Count-1 ; i >= 0; i--)
        {
            Consultation consult = consultations[i];
            
            RDVCard prefabType;
            Transform parent;
            
            if (consult.hungUpAt != DateTime.MinValue)
            {
                prefabType = pastConsultationPrefab;
                parent = pastConsultations;
            }
            else
            {
                prefabType = futureConsultationPrefab;
                parent = futureConsultations;
            }
            
            RDVCard instance = Instantiate(prefabType, Vector3.zero,Quaternion.identity, parent);
            instance.FeedConsultation(consult);
        }

        // Only the future list decides whether the empty-state text shows; past cards alone don't
        // hide it.
        noRDVText.SetActive(futureConsultations.childCount == 0);
    }
}
