/*
 * Edits one veterinarian. FeedFields stores the vet and fills the inputs from its dictionary, and
 * SubmitData patches that vet by id, so FeedFields must run before any submit.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditVeterinaire : BasePatchInterface
{
    private Veterinary currentVet;

    /// <summary>
    /// Overload that takes the response object to match EditVet's success signature; it only
    /// invokes success.
    /// </summary>
    protected virtual void SuccessCallback(JSONObject s)
    {
        success?.Invoke();
    }

    protected override void SubmitData(JSONObject data)
    {
        GalraVoRequests.EditVet(currentVet.id, data, SuccessCallback, FailureCallback);
    }

    public void FeedFields(Veterinary veterinaryData)
    {
        currentVet = veterinaryData;
        valueKeys = veterinaryData.GetDictionary();
        FeedDataFields();
    }
}
