/*
 * Lazily created singleton, kept across scenes, that holds the logged-in clinic's JSON and its
 * vets' JSON and answers lookups from them. LoadClinicData fetches the clinic by id, stores the id
 * in PlayerPrefs and adds a ConsultationsManager once. It then loads the vets before calling the
 * success and reload callbacks. Most getters read clinicObject, so they need a prior successful
 * load. Each getter walks nested fields through GetField callbacks and returns a local set inside
 * them, so when a field is missing the initial default ("", 0 or empty collection) comes back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ClinicManager : MonoBehaviour
{
    static ClinicManager instance;

    JSONObject clinicObject;
    JSONObject vetsObject;

    public ConsultationsManager consultationsManager;

    public Action reloadCallback;

    public void LogOut(Action success)
    {
        GalraVoRequests.Logout(
            // Success
            () =>
            {
                PlayerPrefs.DeleteKey("clinicId");
                // Destroying the object makes the next Instance access build a fresh, empty
                // manager, so no clinic data survives logout.
                Destroy(gameObject);
                success?.Invoke();
            },
            InterfaceManager.Instance.ShowError);
    }

    /// <summary>
    /// Collects each client stored under a key of data and hands the list to successCallback; a
    /// failed request goes to ShowError and the callback is not called.
    /// </summary>
    public void GetClients(
        // succès : callback de la liste de clients
        Action<List<Client>> successCallback,
        // string : fields=fieldValue&
        string filter = "" // Filtre des requêtes
        )
    {
        //CLIENTS
        List<Client> clientsList = new List<Client>();

        GalraVoRequests.GetClients(filter,
            clients =>
            {
                // Data
                clients.GetField("data",
                    data =>
                    {
                        if (data.list.Count != 0)
                        {
                            Debug.Log("is array");
                            foreach (string key in data.keys)
                            {
                                Debug.Log(key);
                                data.GetField(key,
                                    client =>
                                    {
                                        clientsList.Add(Client.FromJSONObject(client));
                                    }, JSONUtilities.FailedGetField);

                                Debug.Log(key + " done");
                            }
                        }

                        // Called even when data is empty, with an empty list.
                        successCallback?.Invoke(clientsList);

                    }, JSONUtilities.FailedGetField);
            }, InterfaceManager.Instance.ShowError);
    }

    public static ClinicManager Instance
    {
        get
        {
            // Uses Unity's object truth test, so a destroyed instance, for example after LogOut,
            // counts as missing and a new "VetManager" GameObject is created.
            if (!instance)
            {
                instance = new GameObject("VetManager").AddComponent<ClinicManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Reads data.user.&lt;fieldName&gt;, whereas GetClinicField reads data.&lt;fieldName&gt;
    /// directly.
    /// </summary>
    public string GetUserField(string fieldName)
    {
        string fieldValue = "";
        clinicObject.GetField("data",
            data =>
            {
                data.GetField("user",
                    user =>
                    {
                        user.GetField(fieldName,
                            field =>
                            {
                                fieldValue = JSONUtilities.GetCleanString(field);
                            }, JSONUtilities.FailedGetField);
                    }, JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);
        return fieldValue;
    }

    public string GetClinicField(string fieldName)
    {
        string fieldValue = "";
        clinicObject.GetField("data",
            data =>
            {
                data.GetField(fieldName,
                    field =>
                    {
                        fieldValue = JSONUtilities.GetCleanString(field);
                    }, JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);
        return fieldValue;
    }

    public string GetClinicCode()
    {
        string clinicCode = "";
        clinicObject.GetField("data",
            data =>
            {
                data.GetField("clinicCode",
                    code =>
                    {
                        clinicCode = JSONUtilities.GetCleanString(code);
                    }, JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);

        return clinicCode;
    }

    public void ReloadClinic(Action successCallback)
    {
        // Re-fetches with the user id from the current clinic data, so a clinic must already be
        // loaded; no failure callback is passed to LoadClinicData here.
        clinicObject.GetField("data",
            data =>
            {
                data.GetField("user",
                    user =>
                    {
                        user.GetField("id",
                            id =>
                            {
                                LoadClinicData(
                                    int.Parse(JSONUtilities.GetCleanString(id)),
                                    () => { successCallback?.Invoke(); });
                            },
                            JSONUtilities.FailedGetField);
                    }, JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);
    }

    public void ChangePassword(string oldPw, string newPw, Action successCallback = null, Action failureCallback = null)
    {
        JSONObject body = new JSONObject();
        body.AddField("oldPassword", oldPw);
        body.AddField("newPassword", newPw);
        // If the new password fails CheckPassword, no request is sent and neither callback runs.
        if (RequestsValidation.CheckPassword(newPw))
        {
            // The target id is GetClinicId's value, the id under data.user.
            GalraVoRequests.EditPassword(GetClinicId(), body,
                x => successCallback?.Invoke(),
                y =>
                {
                    InterfaceManager.Instance.ShowError(y);
                    failureCallback?.Invoke();
                });
        }
    }

    public Dictionary<string, string> GetInformationsDictionary()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        // Gathers the listed clinic fields under data plus data.user.email into one dictionary
        // through AddToDictionary.
        clinicObject.GetField("data", data =>
       {
           JSONUtilities.AddToDictionary(dict, data, "name");
           JSONUtilities.AddToDictionary(dict, data, "phone");
           JSONUtilities.AddToDictionary(dict, data, "bankName");
           JSONUtilities.AddToDictionary(dict, data, "bankAccountName");
           JSONUtilities.AddToDictionary(dict, data, "bankAccountIBAN");
           JSONUtilities.AddToDictionary(dict, data, "bankAccountBIC");
           JSONUtilities.AddToDictionary(dict, data, "address_1");
           JSONUtilities.AddToDictionary(dict, data, "address_2");
           JSONUtilities.AddToDictionary(dict, data, "zipCode");
           JSONUtilities.AddToDictionary(dict, data, "city");
           JSONUtilities.AddToDictionary(dict, data, "timezone");
           JSONUtilities.AddToDictionary(dict, data, "logo");
           JSONUtilities.AddToDictionary(dict, data, "registrationNumber");
           data.GetField("user", user =>
            {
                JSONUtilities.AddToDictionary(dict, user, "email");
            }, JSONUtilities.FailedGetField);

       }, JSONUtilities.FailedGetField);
        return dict;
    }

    internal Dictionary<string, float> GetTarifs()
    {
        Dictionary<string, float> tarifs = new Dictionary<string, float>();

        Debug.Log(clinicObject.ToString());

        clinicObject.GetField("data",
            data =>
            {
                string[] fields = new string[]
                {
                    "pricePostoperative",
                    "priceConsultation",
                    "pricePrevention",
                    "priceUrgency"
                };

                for (int i = 0; i < fields.Length; i++)
                {
                    string field = fields[i];

                    // field is a fresh local in each iteration, so each callback writes its own
                    // key; a missing field leaves its key absent.
                    data.GetField(field, price =>
                    {
                        // A null clean string counts as price 0; otherwise it is parsed with the
                        // invariant culture, so "12.5" gives 12.5 whatever the device locale.
                        if (JSONUtilities.GetCleanString(price) == null)
                        {
                            tarifs[field] = 0;
                        }
                        else
                        {
                            tarifs[field] = float.Parse(JSONUtilities.GetCleanString(price), CultureInfo.InvariantCulture);
                        }
                    }, JSONUtilities.FailedGetField);
                }
            }, JSONUtilities.FailedGetField);

        return tarifs;

    }

    public int GetClinicId()
    {
        // Stays 0 if the id path is missing; int.Parse throws on a non-numeric id.
        int clinicId = 0;
        clinicObject.GetField("data",
            data =>
            {
                data.GetField("user",
                    user =>
                    {
                        user.GetField("id",
                            id =>
                            {
                                clinicId = int.Parse(JSONUtilities.GetCleanString(id));
                            },
                            JSONUtilities.FailedGetField);
                    }, JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);
        return clinicId;
    }

    public string GetPartner()
    {
        string partnerId = "";
        clinicObject.GetField("data",
            data =>
            {
                data.GetField("partner",
                    partner =>
                    {
                        partnerId = JSONUtilities.GetCleanString(partner);
                    },
                    JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);
        return partnerId;
    }

    public string GetClinicName()
    {
        string clinicName = "";
        clinicObject.GetField("data",
            data =>
            {
                data.GetField("name",
                    name =>
                    {
                        clinicName = JSONUtilities.GetCleanString(name);
                    },
                    JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);
        return clinicName;
    }

    public List<Veterinary> GetVets()
    {
        List<Veterinary> vets = new List<Veterinary>();
        // Reads vetsObject, so LoadVetsData must have completed; each element of data.list becomes
        // one Veterinary.
        vetsObject.GetField("data",
        data =>
        {
            if (data.list.Count != 0)
            {
                foreach (JSONObject vet in data.list)
                {
                    vets.Add(Veterinary.FromJSONObject(vet));
                }
            }
        }, JSONUtilities.FailedGetField);
        Debug.Log("ok vetNames");
        return vets;
    }

    public void LoadVetsData(Action successCallback)
    {
        // Record JSON object
        GalraVoRequests.GetVets(int.Parse(clinicObject["data"]["user"]["id"].ToString()),
            x =>
            {
                vetsObject = x;
                successCallback?.Invoke();
            }, InterfaceManager.Instance.ShowError);
    }

    public void LoadClinicData(int id, Action successCallback, Action<RequestError> failureCallback = null)
    {
        GalraVoRequests.GetClinic(id,
            x =>
            {
                // The id is stored only after a successful fetch, so a failed lookup leaves any
                // previous clinicId in PlayerPrefs.
                PlayerPrefs.SetInt("clinicId", id);
                clinicObject = x;

                /* ConsultationsManager */
                InstantiateConsultationManager();

                // Both callbacks wait for the vets as well, so GetVets already has data inside
                // them.
                LoadVetsData(() =>
                {
                    successCallback?.Invoke();
                    reloadCallback?.Invoke();
                });
            },
            y =>
            {
                Debug.Log("Can't find clinic " + id);
                failureCallback?.Invoke(y);
            });
    }

    // InstantiateConsultationManager at LoadClinicData (After API Auth) because params from clinic Id for API
    void InstantiateConsultationManager()
    {
        // Added once per manager, so reloads reuse the same ConsultationsManager.
        if (consultationsManager == null)
        {
            consultationsManager = gameObject.AddComponent<ConsultationsManager>();
        }
    }

    void Awake()
    {
        // Survives scene loads; LogOut destroys it explicitly.
        DontDestroyOnLoad(gameObject);
    }
}
