/*
 * Edits the clinic profile through the BasePatchInterface flow. OnEnable fills the inputs from
 * ClinicManager. SubmitData completes the patch and sends it after a password prompt.
 * SuccessCallback reloads the clinic before confirming to the user.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditClinic : BasePatchInterface
{
    public ConfirmPassword passwordConfirm;
    public EditPassword passwordEdit;

    protected override void SubmitData( JSONObject data)
    {
        // Email and timezone are always sent: if the data lacks them, the stored values from
        // valueKeys are added.
        data.GetField("email", null, _ => data.AddField("email", valueKeys["email"]));
        data.GetField("timezone", null, _ => data.AddField("timezone", valueKeys["timezone"]));
        data.GetField("phone",
            phone => data.SetField("phone", "+33-" + JSONUtilities.GetCleanString(phone)),
            JSONUtilities.FailedOptionalField);
        // The request goes out only after the password is confirmed, and the password is added to
        // the same data object.
        passwordConfirm.RequestConfirmation(
            password =>
            {
                data.AddField("password", password);
                GalraVoRequests.EditClinic(ClinicManager.Instance.GetClinicId(), data, SuccessCallback,
                    FailureCallback);
            });
    }

    protected override bool ValidateData(JSONObject data)
    {
        return RequestsValidation.Inscription(data);
    }

    public void EditPassword()
    {
        passwordEdit.Display();
    }

    private void OnEnable()
    {
        valueKeys = ClinicManager.Instance.GetInformationsDictionary();
        FeedDataFields();
        // Drops the first four characters, which are the +33- prefix that SubmitData puts back, so
        // this relies on the stored phone starting with that prefix.
        inputsKeys["phone"].text = inputsKeys["phone"].text.Substring(4);
        inputsKeys["phone"].textComponent.ForceMeshUpdate();
    }

    protected override void SuccessCallback()
    {
        ClinicManager.Instance.ReloadClinic(
            () =>
            {
                // The base success step and the modal wait until the reload finishes, so they see
                // the updated clinic data.
                base.SuccessCallback();
                InterfaceManager.Instance.RequestModal("Vos modifications ont bien été enregistrées.", null, null,
                    "OK", "Valider");
            });
    }
}
