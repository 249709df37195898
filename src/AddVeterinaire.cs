/*
 * Submits new vet data to the server, then reloads the clinic's vet list before logging the reply
 * and firing success; failures go to FailureCallback.
 */
using UnityEngine;
using TMPro;
using EasyMobile;

public class AddVeterinaire : BaseRequestInterface {

    public void SuccessCallback(JSONObject obj) {
        Debug.Log(obj.ToString(true));
        success?.Invoke();
    }

    protected override void SubmitData(JSONObject data)
    {
        GalraVoRequests.AddVet(data, (x) =>
        {
            ClinicManager.Instance.LoadVetsData(() =>
            {
                SuccessCallback(x);
            });
        }, FailureCallback);
    }
}
