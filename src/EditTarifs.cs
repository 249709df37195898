/*
 * Shows and edits the clinic's consultation prices. Start fills each TarifModule whose key matches
 * a price from ClinicManager. UpdateTarifs builds one JSON request from the filled inputs, asks
 * for the password and sends it. It then reloads the clinic and refreshes the modules and
 * CheckTarifs.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class EditTarifs : SerializedMonoBehaviour
{
    public Dictionary<string, TarifModule> modulesDictionary;
    public ConfirmPassword passwordConfirm;

    void Start()
    {
        SetTarifs();
    }


    public void SetTarifs()
    {
        // Prices whose key has no module are ignored.
        foreach (KeyValuePair<string, float> kp in ClinicManager.Instance.GetTarifs())
        {
            if (modulesDictionary.ContainsKey(kp.Key))
            {
                modulesDictionary[kp.Key].SetTarif(kp.Value);
            }
        }
    }

    public void UpdateTarifs()
    {
        var request = JSONObject.Create();
        foreach (KeyValuePair<string, TarifModule> kvp in modulesDictionary)
        {
            string keyString = "";
            // The server field name comes from the module's consultation type, not from its
            // dictionary key.
            switch (kvp.Value.consultType)
            {
                case ConsultationType.TYPE.CONSLT:
                    keyString = "priceConsultation";
                    break;
                case ConsultationType.TYPE.POSTOP:
                    keyString = "pricePostoperative";
                    break;
                case ConsultationType.TYPE.PREVNT:
                    keyString = "pricePrevention";
                    break;
                case ConsultationType.TYPE.URGNCY:
                    keyString = "priceUrgency";
                    break;
            }


            // An empty input is left out of the request, so that price is not sent.
            if (!string.IsNullOrEmpty(kvp.Value.inputfield.text))
            {
                // Commas become dots, so "12,5" and "12.5" both parse. One invalid entry stops the
                // whole update before anything is sent.
                if (!float.TryParse(kvp.Value.inputfield.text.Replace(',', '.'), NumberStyles.Any,
                        CultureInfo.InvariantCulture, out float price))
                {
                    InterfaceManager.Instance.RequestModal("Valeur non valide", null, null, 
                        "Annuler", "Valider");
                    return;
                }

                // The typed price is divided by 1.2 and rounded to cents: 30 gives 25, and 25
                // gives 20.83.
                price = (Mathf.Round(price / 1.2f * 100f)) / 100;

                // Invariant culture keeps the decimal separator a dot whatever the device locale.
                request.AddField(keyString, price.ToString("G", CultureInfo.InvariantCulture));
            }
        }
        // Email and timezone go once with the prices.
        request.AddField("email", ClinicManager.Instance.GetUserField("email"));
        request.AddField("timezone", ClinicManager.Instance.GetClinicField("timezone"));

        passwordConfirm.RequestConfirmation(password =>
        {
            request.AddField("password", password);
            GalraVoRequests.EditTarif(ClinicManager.Instance.GetClinicId(), request,
                x => ClinicManager.Instance.LoadClinicData(ClinicManager.Instance.GetClinicId(), 
                    () =>
                    {
                        // Once the reload completes, both components are found again by type
                        // instead of going through this instance.
                        FindObjectOfType<EditTarifs>().SetTarifs(); 
                        FindObjectOfType<CheckTarifs>().Check();
                    }, InterfaceManager.Instance.ShowError),
                InterfaceManager.Instance.ShowError);
        });
    }
}
