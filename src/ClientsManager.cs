using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

public class ClientsManager : SerializedMonoBehaviour
{
    public Dictionary<string, TMP_InputField> fields = new Dictionary<string, TMP_InputField>();
    public RowContact rowContactPrefab;
    public Transform listTransform;

    void OnEnable()
    {
        ClinicManager.Instance.GetClients(FeedClients);

        // The fields are cleared after the unfiltered request is made, so the request does not
        // depend on them.
        foreach (KeyValuePair<string, TMP_InputField> item in fields)
        {
            item.Value.text = "";
        }
    }
    /// <summary>
    /// Builds a query such as "?name=Rex&amp;phone=06" from the non-empty fields, then drops the
    /// trailing "&amp;"; with no filled fields the filter is empty. Values are URL-encoded.
    /// </summary>
    public void Filter()
    {
        string joinString = "?";
        foreach (KeyValuePair<string, TMP_InputField> item in fields)
        {
            if (!string.IsNullOrEmpty(item.Value.text))
            {
                joinString += item.Key + "=" + System.Uri.EscapeDataString(item.Value.text) + "&";
            }
        }

        if (joinString != "?")
        {
            joinString = joinString.Substring(0, joinString.Length - 1);
        }
        else
        {
            joinString = "";
        }

        ClinicManager.Instance.GetClients(FeedClients, joinString);
    }

    void FeedClients(List<Client> clients)
    {
        // Detruit toutes les lignes de contact
        for (int i = listTransform.childCount - 1; i >= 0; i--)
        {
            Destroy(listTransform.GetChild(i).gameObject);
        }

        //Genere une ligne de contact pour chaque animal
        foreach (Client client in clients)
        {
            // One row per animal, so a client with no animals gets no row and one with three gets
            // three.
            foreach (Animal animal in client.animals)
            {
                Debug.Log(client.GetFormattedName(true));

                RowContact row = Instantiate(rowContactPrefab, listTransform);
                row.FeedContact(client.GetFormattedName(true), client.phone, animal.name, animal.species == "DOG");
            }

        }
    }
}
