/*
 * Shows the prices warning when every tariff from ClinicManager is zero, or none were found, and
 * the partner warning when the clinic's partner is "DRVETO"; runs on Start and on demand.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheckTarifs : MonoBehaviour
{
    public GameObject tarifsWarning;
    public GameObject drVetoWarning;

    void Start()
    {
        Check();
    }

    public void Check()
    {
        Dictionary<string, float> tarifs = ClinicManager.Instance.GetTarifs();

        bool setTarifsWarning = true;

        foreach (KeyValuePair<string, float> item in tarifs)
        {
            if (item.Value != 0f) setTarifsWarning = false;
        }

        tarifsWarning.SetActive(setTarifsWarning);
        drVetoWarning.SetActive(ClinicManager.Instance.GetPartner() == "DRVETO");
    }
}
