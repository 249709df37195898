/*
 * Sends a live-connection request for the attached card's consultation id; without a card nothing
 * is sent, and on success it only invokes the base success action.
 */
using UnityEngine;

public class Connect : BaseRequestInterface
{
    public RDVCard consultCard;

    public void SuccessCallback(JSONObject obj)
    {
        success?.Invoke();

    }

    protected override void SubmitData(JSONObject data)
    {
        if (consultCard != null)
        {
            GalraVoRequests.LiveConnect(consultCard.consultationData.id, SuccessCallback, FailureCallback);
        }
    }
}
