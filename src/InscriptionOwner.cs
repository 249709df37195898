/*
 * Owner sign-up: RequestsValidation.InscriptionOwner alone decides whether to send, then the phone
 * value gets a +33- prefix before OwnerRequests.Inscription is called.
 */
using UnityEngine;

public class InscriptionOwner : BaseRequestInterface
{
    protected override bool ValidateData(JSONObject data)
    {
        return RequestsValidation.InscriptionOwner(data);
    }

    protected override void SubmitData(JSONObject data)
    {
         data.GetField("phone", phone =>
        {
            data.SetField("phone", "+33-" + JSONUtilities.GetCleanString(phone));
        }, JSONUtilities.FailedGetField);
        OwnerRequests.Inscription(data, SuccessCallback, FailureCallback);
    }
}
