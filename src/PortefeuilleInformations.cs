using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the clinic's consultations and hands them to DisplayStatistics: at Start with the
/// default filter, then with the filter module's choice each time it is applied.
/// </summary>
public abstract class PortefeuilleInformations : MonoBehaviour
{
    public FilterModule filterModule;

    void Start()
    {
        ClinicManager.Instance.consultationsManager.GetAllConsultations(DisplayStatistics);
    }

    public void ApplyFilter()
    {
        ClinicManager.Instance.consultationsManager.GetAllConsultations(DisplayStatistics, filterModule.GetCurrentFilter());
    }

    protected abstract void DisplayStatistics(List<Consultation> consultations);
}
