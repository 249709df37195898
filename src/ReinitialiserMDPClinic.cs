/*
 * Sends a clinic password reset request through GalraVoRequests and, on success, shows a
 * confirmation modal whose confirming action runs the base success handling.
 */
using Proyecto26;

public class ReinitialiserMDPClinic : BaseRequestInterface
{
    protected override void SubmitData(JSONObject data)
    {
        GalraVoRequests.ResetPassword(data, SuccessCallback, FailureCallback);
    }

	protected override void SuccessCallback()
	{
		InterfaceManager.Instance.RequestModal("Email de réinitialisation envoyé", () => { base.SuccessCallback(); }, null, "Annuler", "Valider");
	}
}
