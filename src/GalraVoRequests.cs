/*
 * Turns each server action used here (auth, clinic and vet accounts, clients, animals, documents,
 * live consultation steps, partners) into a single RequestsManager call and adapts the reply for
 * the caller. Write calls wrap the caller's JSON under a "data" field and send it serialized.
 * Reads either parse the body into a JSONObject, hand back the raw ResponseHelper, or pass plain
 * text. Every failure is forwarded as the same RequestError object, and every callback is invoked
 * with ?., so a null callback is skipped. Nothing is stored between calls; domain reads
 * RequestsManager.baseUrl on each access.
 */
using System;
using Proyecto26;
using UnityEngine;

public class GalraVoRequests
{
    /// <summary>
    /// Expression-bodied, so it reflects RequestsManager.baseUrl at the moment of reading; there is
    /// no setter here.
    /// </summary>
    public static string domain => RequestsManager.baseUrl;

    public static void Logout(Action callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // Posts with a null body. The reply text is ignored, so success only tells the caller that
        // the request completed without error.
        RequestsManager.PostRequest("auth/logout", null, true, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    public static void ResetPassword(JSONObject data, Action callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // Wraps the caller's fields one level down: data {"email":"x"} is sent as
        // {"data":{"email":"x"}}. Every write method below builds the same envelope.
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);
        
        // Passes false as the second argument, as Inscription, Connexion, GetVersionOSX and
        // GetPartners do; every other method here passes true.
        RequestsManager.PostRequest("auth/resetPassword", postData.ToString(), false, x =>
        {
            callbackSuccess?.Invoke();
        }, y => 
        {
            callbackFailure?.Invoke(y);
        });
    }

    public static void Inscription(JSONObject data, Action callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);

        // Creating a clinic account is a POST to the clinics collection. Only success or failure
        // is reported, and the reply body is dropped.
        RequestsManager.PostRequest("clinics", postData.ToString(), false, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    public static void GetClients(string filter = "", Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // filter is appended with no separator, so it must carry its own "?". An empty filter
        // requests "clients", and "?page=2" requests "clients?page=2".
        RequestsManager.GetRequest("clients" + filter, true, x =>
        {
            JSONObject data = new JSONObject(x.Text);
            callbackSuccess?.Invoke(data);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    public static void Connexion(JSONObject data, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);
        
        RequestsManager.PostRequest("auth/login", postData.ToString(), false, x =>
        {
            // The whole login reply is parsed and handed over; picking out tokens or user fields
            // is left to the caller.
            JSONObject reply = new JSONObject(x.Text);
            
            callbackSuccess?.Invoke(reply);
        }, y => 
        {
            callbackFailure?.Invoke(y);
        });
    }

    /// <summary>
    /// Returns the raw ResponseHelper instead of parsed JSON, so the caller can use the body as it
    /// arrived. The trailing false is passed for the loading indicator flag, in the same place
    /// RequestsManager.GetRequest uses showLoading.
    /// </summary>
    public static void GetOrdonnance(int id, Action<ResponseHelper> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        RequestsManager.GetRequest($"prescriptions/{id}", true, x =>
        {
            callbackSuccess?.Invoke(x);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }
    /// <summary>
    /// Same shape as GetOrdonnance, but for invoices/{id}: the true flag, no loading indicator, and
    /// an unparsed ResponseHelper for the caller.
    /// </summary>
    public static void GetFacture(int id, Action<ResponseHelper> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        RequestsManager.GetRequest($"invoices/{id}", true, x =>
        {
            callbackSuccess?.Invoke(x);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }

    public static void GetReport(int id, Action<ResponseHelper> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // Third copy of the GetOrdonnance pattern, for reports/{id}.
        RequestsManager.GetRequest($"reports/{id}", true, x =>
        {
            callbackSuccess?.Invoke(x);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }

    public static void GetVersionOSX(Action<string> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // The path starts with "../" and the second argument is false. The body text goes to the
        // callback without parsing or trimming.
        RequestsManager.GetRequest("../versionOSX.txt", false, x =>
        {
            callbackSuccess?.Invoke(x.Text);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }

    public static void EditClinic(int id, JSONObject data, Action callbackSuccess, Action<RequestError> callbackFailure)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);

        // The id is joined by concatenation, so 12 gives "clinics/12". The reply body is
        // discarded.
        RequestsManager.PatchRequest("clinics/" + id, postData.ToString(), true, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
     }

    public static void GetClinic(int id, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // Reads the account sub-resource clinics/{id}/account rather than clinics/{id} itself,
        // which EditClinic and EditTarif patch.
        RequestsManager.GetRequest($"clinics/{id}/account", true, x =>
        {
            JSONObject reply = new JSONObject(x.Text);
            callbackSuccess?.Invoke(reply);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    public static void EditPassword(int id, JSONObject data, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);

        // Keyed by a user id, not a clinic id. Unlike EditClinic, it returns the parsed reply.
        RequestsManager.PatchRequest($"users/{id}/password", postData.ToString(), true, x =>
        {
            JSONObject reply = new JSONObject(x.Text);
            callbackSuccess?.Invoke(reply);
        }, y =>
        {
                    
            callbackFailure?.Invoke(y);
            
        });
    }

    public static void GetAnimal(int id, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // Concatenation gives the same path as interpolation would, so id 7 becomes "animals/7".
        // The trailing false keeps the loading indicator off.
        RequestsManager.GetRequest("animals/" + id, true, x => 
        {
            JSONObject data = new JSONObject(x.Text);
            callbackSuccess?.Invoke(data);
        }, y => 
        {
            callbackFailure?.Invoke(y);
        }, false);
    }

    public static void GetVets(int id, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // Lists the vets of one clinic. The parsed body goes to the caller as a single JSONObject,
        // whatever its top-level shape.
        RequestsManager.GetRequest($"clinics/{id}/vets", true, x =>
        {
            JSONObject data = new JSONObject(x.Text);
            callbackSuccess?.Invoke(data);
        }, y => 
        {
            callbackFailure?.Invoke(y);
        }, false);
    }

    public static void AddVet(JSONObject data, Action<JSONObject> callbackSuccess, Action<RequestError> callbackFailure)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);
        
        // The POST reply is parsed and returned, so the caller can read what the server sent back
        // for the created vet.
        RequestsManager.PostRequest("vets", postData.ToString(), true, x =>
        {
            JSONObject reply = new JSONObject(x.Text);
            
            callbackSuccess?.Invoke(reply);
        }, y => 
        {
            callbackFailure?.Invoke(y);
        });
    }

    /// <summary>
    /// A delete has no body.
    /// </summary>
    public static void DeleteVet(int vetId, Action callbackSuccess, Action<RequestError> callbackFailure)
    {
        RequestsManager.DeleteRequest($"vets/{vetId}", true, x =>
        {
            // Success carries no data; the reply body is ignored.
            callbackSuccess?.Invoke();
        }, y => 
        {
            callbackFailure?.Invoke(y);
        });
    }


    public static void EditVet(int vetId, JSONObject data, Action<JSONObject> callbackSuccess, Action<RequestError> callbackFailure)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);

        // Patches one vet by id. Both callbacks are required parameters, yet they are still
        // invoked with ?., so null is tolerated.
        RequestsManager.PatchRequest("vets/" + vetId, postData.ToString(), true, x =>
        {
            JSONObject reply = new JSONObject(x.Text);
            
            callbackSuccess?.Invoke(reply);
        }, y => 
        {
            callbackFailure?.Invoke(y);
        });
    }

    public static void EditTarif(int clinicId, JSONObject data, Action<JSONObject> callbackSuccess, Action<RequestError> callbackFailure)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);

        // Sends the same verb to the same clinics/{id} path as EditClinic. The only difference is
        // that this one parses and returns the reply.
        RequestsManager.PatchRequest("clinics/" + clinicId, postData.ToString(), true, x =>
        {
            JSONObject reply = new JSONObject(x.Text); ;
            callbackSuccess?.Invoke(reply);
        }, y => 
        {
            callbackFailure?.Invoke(y);
        });
    }

    public static void AssignConsultation(int consultId, JSONObject data, Action<JSONObject> callbackSuccess, Action<RequestError> callbackFailure)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);
        
        // A PATCH on consultations/{id} with the wrapped data. Which consultation fields change
        // depends entirely on what the caller puts in data.
        RequestsManager.PatchRequest("consultations/" + consultId, postData.ToString(), true, x =>
        {
            JSONObject reply = new JSONObject(x.Text);
            callbackSuccess?.Invoke(reply);
        }, y => 
        {
            callbackFailure?.Invoke(y);
        });
    }

    /// <summary>
    /// Requête utilisée sur la page de Compte-Rendu. Permet au client CR de communiquer à GalraVo les informations nécessaires
    /// à la génération du PDF.
    /// </summary>
    internal static void RequestPreviewCR(int consultId, JSONObject data, Action<ResponseHelper> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);

        // As in GetOrdonnance, the success callback gets the unparsed ResponseHelper, so the
        // caller decides how to read the preview body.
        RequestsManager.PostRequest($"live/reportPreview/{consultId}", postData.ToString(), true, x => 
        {
            callbackSuccess?.Invoke(x);
        }, y => {
            callbackFailure?.Invoke(y);
        });
    }

    internal static void RequestPreviewOrdo(int consultId, JSONObject data, Action<ResponseHelper> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);

        // Prescription counterpart of RequestPreviewCR: the same envelope and flags, with a
        // different live/ path.
        RequestsManager.PostRequest($"live/prescriptionPreview/{consultId}", postData.ToString(), true, x => {
            callbackSuccess?.Invoke(x);
        }, y => {
            callbackFailure?.Invoke(y);
        });
    }

    internal static void FinishCall(int consultId, JSONObject data, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();

        postData.AddField("data", data);

        // Sends the caller's data in the usual "data" envelope to live/finish/{consultId} and
        // returns the parsed reply.
        RequestsManager.PatchRequest($"live/finish/{consultId}", postData.ToString(), true, x => { 
            JSONObject reply = new JSONObject(x.Text);
            callbackSuccess?.Invoke(reply);
        }, y => {
            callbackFailure?.Invoke(y);
        });
    }

    public static void LiveConnect(int consultId, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        // Sends a new JSONObject with no fields added rather than a null body as Logout does, so a
        // serialized object is always present.
        RequestsManager.PatchRequest($"live/connect/{consultId}", postData.ToString(), true, x => {
            JSONObject reply = new JSONObject(x.Text);
            callbackSuccess?.Invoke(reply);
        }, y => {
            callbackFailure?.Invoke(y);
        });
    }

    public static void LiveCall(int consultId, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        // Same body as LiveConnect. The trailing false keeps the loading indicator off;
        // LiveConnect does not pass that argument.
        RequestsManager.PatchRequest($"live/call/{consultId}", postData.ToString(), true, x => {
            JSONObject reply = new JSONObject(x.Text);
            callbackSuccess?.Invoke(reply);
        }, y => {
            callbackFailure?.Invoke(y);
        }, false);
    }

    public static void LiveHangUp(int consultId, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();

        // Same request shape as LiveCall, sent to live/hangup/{consultId}.
        RequestsManager.PatchRequest($"live/hangup/{consultId}", postData.ToString(), true, x => { 
            JSONObject reply = new JSONObject(x.Text);
            callbackSuccess?.Invoke(reply);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }

    public static void GetPartners(Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // Second argument false and no loading indicator. The body is then parsed the same way as
        // in GetClients.
        RequestsManager.GetRequest("partners", false, x =>
        {
            JSONObject data = new JSONObject(x.Text);
            callbackSuccess?.Invoke(data);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }
}
