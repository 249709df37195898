/*
 * Submits the form through the Connexion request; on success parses data.id from the response,
 * loads that clinic's data, then opens the dashboard, passing true to ShowScreen only when the
 * clinic has no vets.
 */
using UnityEngine;

public class Connexion : BaseRequestInterface
{
    public CustomPanel dashboardPanel, addVetPanel;
    void SuccessCallback(JSONObject response)
    {
        int id = int.Parse(response["data"]["id"].ToString());
        ClinicManager.Instance.LoadClinicData(id, () =>
        {
            if(ClinicManager.Instance.GetVets().Count != 0)
            {
                InterfaceManager.Instance.ShowScreen(dashboardPanel);
            }else{
                InterfaceManager.Instance.ShowScreen(dashboardPanel, true);
            }
        },null);
    }

    protected override void SubmitData(JSONObject data)
    {
        GalraVoRequests.Connexion(data, SuccessCallback, FailureCallback);
    }
}
