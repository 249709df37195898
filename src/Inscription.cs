/*
 * Sign-up form that loads partner names into a dropdown at Start. ValidateData stops at the first
 * failed check with a custom error: the confirmation password must equal the password input, then
 * ten listed fields must be non-empty, and finally RequestsValidation.Inscription decides.
 * SubmitData adds a +33- prefix to the phone and sends the selected dropdown text as
 * howYouFoundUs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Inscription : BaseRequestInterface
{
    public CustomPanel secondInscriptionScreen;
    public TMP_Dropdown partnersDropdown;
    public TMP_InputField secondPassword;
    void Start()
    {
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        GalraVoRequests.GetPartners(x =>
        {
            x.GetField("data", data =>
            {
                // Each partner entry's cleaned string becomes one dropdown option, in response
                // order.
                foreach (JSONObject partner in data.list)
                {
                    options.Add(new TMP_Dropdown.OptionData(JSONUtilities.GetCleanString(partner)));                    
                }
            }, JSONUtilities.FailedGetField);
            partnersDropdown.options = options;
        }, InterfaceManager.Instance.ShowError);
    }
    protected override bool ValidateData(JSONObject data)
    {
        if(secondPassword.text != inputsKeys["password"].text)
        {
            InterfaceManager.Instance.ShowCustomError("Erreur", "400", "La confirmation n'est pas identique à votre mot de passe.");
            return false;
        }

        string[] fieldsToCheck = new string[]{"address_1", "bankAccountBIC", "bankAccountIBAN", "bankAccountName", "bankName","city", "email", "name", "password", "phone"};

        foreach (string field in fieldsToCheck)
        {
            // A field counts as missing when its cleaned JSON value is null or empty.
            if(string.IsNullOrEmpty( JSONUtilities.GetCleanString( data.GetField(field))))
            {
                InterfaceManager.Instance.ShowCustomError("Erreur", "400", "Vous devez remplir tous les champs obligatoires.");
                return false;
            }
        }

        return RequestsValidation.Inscription(data);
    }

    protected override void SubmitData(JSONObject data)
    {
        data.GetField("phone", phone =>
        {
            data.SetField("phone", "+33-" + JSONUtilities.GetCleanString(phone));
        }, JSONUtilities.FailedGetField);

        // partnersDropdown.value indexes its options, so a partner list has to be loaded before
        // submitting.
        data.SetField("howYouFoundUs", partnersDropdown.options[partnersDropdown.value].text);
        GalraVoRequests.Inscription(data, SuccessCallback, FailureCallback);
    }
}
