/*
 * Edits the owner's profile. Start fills the inputs from OwnerManager, SubmitData rewrites the
 * phone with its +33- prefix and sends the update, and SuccessCallback reloads the owner before
 * running the base step and a confirmation modal.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditInformations : BasePatchInterface
{
    void Start()
    {
        valueKeys = OwnerManager.Instance.GetInformationsDictionary();
        FeedDataFields();
        // Removes the four-character +33- prefix for display; SubmitData adds it back before
        // sending.
        inputsKeys["phone"].text = inputsKeys["phone"].text.Substring(4);
        inputsKeys["phone"].textComponent.ForceMeshUpdate();
    }

    protected override void SuccessCallback()
    {
        OwnerManager.Instance.ReloadOwner(
            () =>
            {
                base.SuccessCallback();
                InterfaceManager.Instance.RequestModal("Vos modifications ont bien été enregistrées.", null, null,
                    "OK", "Valider");
            });
    }

    protected override void SubmitData(JSONObject data)
    {
        data.GetField("phone",
            phone => data.SetField("phone", "+33-" + JSONUtilities.GetCleanString(phone)),
            JSONUtilities.FailedOptionalField);
        OwnerRequests.UpdateOwner(OwnerManager.Instance.GetOwnerID(), data, SuccessCallback, FailureCallback);
    }
}
