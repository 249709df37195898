/*
 * Submits the form through OwnerRequests.Connexion; on success the response's data.id loads that
 * owner, then the add-animal panel opens when the owner has no animals, otherwise the dashboard.
 * Load errors go to ShowError.
 */
using UnityEngine;

public class ConnexionOwner : BaseRequestInterface
{
    public CustomPanel dashboardPanel, addAnimalPanel;
    void SuccessCallback(JSONObject response)
    {
        int id = int.Parse(response["data"]["id"].ToString());
        OwnerManager.Instance.LoadOwnerData(id, () =>
        {
            CustomPanel nextPanel = OwnerManager.Instance.GetAnimals().Count == 0 ? addAnimalPanel : dashboardPanel;
            InterfaceManager.Instance.ShowScreen(nextPanel);
        }, InterfaceManager.Instance.ShowError);
    }

    protected override void SubmitData(JSONObject data)
    {
        OwnerRequests.Connexion(data, SuccessCallback, FailureCallback);
    }
}
