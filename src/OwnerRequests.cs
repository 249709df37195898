/*
 * Turns owner-side actions (login and sign-up, animals, owner profile, consultations, payment,
 * clinic prices, app version) into RequestsManager calls through the GalraVoRead alias. Writes
 * wrap the caller's JSON under a "data" field. Reads parse the body into a JSONObject before the
 * success callback, except GetVersion, which passes plain text. GetAllConsultations and
 * GetFutureConsultations go through the local GetRequest helper, which fixes the second
 * RequestsManager argument to true and only exposes showLoading. Failures are forwarded as
 * RequestError, except in GetPrices, whose failure callback takes no argument.
 */
using System;
using GalraVoRead = RequestsManager;
using UnityEngine;
using UnityEngine.Networking;
using Proyecto26;
using TMPro;

/// <summary>
/// Static wrappers for the pet owner side. GalraVoRead is only an alias for
/// RequestsManager.
/// </summary>
public class OwnerRequests 
{
    //  * ----------------------------------------------------------------------
    //  * CONNEXION
    //  * ----------------------------------------------------------------------

    /// <summary>
    /// Requête pour déconnecter l'utilisateur
    /// </summary>
    public static void Logout(Action callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // Same endpoint, null body and callback handling as GalraVoRequests.Logout.
        GalraVoRead.PostRequest("auth/logout", null, true, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    //  * ----------------------------------------------------------------------
    //  * INSCRIPTION
    //  * ----------------------------------------------------------------------

    /// <summary>
    /// Requête pour inscrire un propriétaire dans le système.
    /// </summary>
    public static void Inscription(JSONObject data, Action callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);

        // Owner sign-up posts to owners with the second argument false. The reply is dropped and
        // only completion is reported.
        GalraVoRead.PostRequest("owners", postData.ToString(), false, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    //  * ----------------------------------------------------------------------
    //  * MODIFIER UN COMPTE
    //  * ----------------------------------------------------------------------

    /// <summary>
    /// Requête pour supprimer un animal du système.
    /// </summary>
    internal static void DeleteAnimal(int id, Action callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // An id of 3 deletes "animals/3"; the reply body is ignored.
        GalraVoRead.DeleteRequest("animals/" + id, true, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    //  * ----------------------------------------------------------------------
    //  * OWNERS
    //  * ----------------------------------------------------------------------

    /// <summary>
    /// Requête pour récupérer la photo d'un animal.
    /// </summary>
    internal static void GetAnimalPicture(int id, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        UnityEngine.Debug.Log("REQUEST ANIMAL PHOTO " + id);
        // The photo comes back inside a JSON body that is parsed whole. The two Debug.Log calls
        // bracket the request with the same id for tracing.
        GalraVoRead.GetRequest($"animals/{id}/photo", true, x =>
        {
            UnityEngine.Debug.Log("RECEIVED ANIMAL PHOTO " + id);
            JSONObject data = new JSONObject(x.Text);
            callbackSuccess?.Invoke(data);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    internal static void RequestPaymentURL(int id, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        Debug.Log("New GetOwner");
        // A GET on consultations/{id}/newPayment with the loading indicator off. The parsed reply
        // is handed over as is, so the caller reads the payment fields from it.
        GalraVoRead.GetRequest($"consultations/{id}/newPayment", true, x => {
            JSONObject data = new JSONObject(x.Text);
            Debug.Log("Calling success");
            callbackSuccess?.Invoke(data);
        }, y => {
            callbackFailure?.Invoke(y);
        },false);
    }

    internal static void UpdateAnimal(int id, JSONObject data, Action callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);

        // The reply is discarded; success only confirms that the PATCH completed.
        GalraVoRead.PatchRequest("animals/" + id, postData.ToString(), true, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    internal static void UpdateOwner(int id, JSONObject data, Action callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);

        // Same shape as UpdateAnimal, sent to owners/{id}.
        GalraVoRead.PatchRequest("owners/" + id, postData.ToString(), true, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    public static void GetAllConsultations(string filter = "", Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        Debug.Log("consultations?" + filter);
        // "consultations?" is always prefixed, so filter holds only the query. An empty filter
        // requests "consultations?", and "page=2" requests "consultations?page=2". Unlike
        // GetFutureConsultations, this call turns the loading indicator on.
        GetRequest("consultations?" + filter, callbackSuccess, callbackFailure, true);
    }


    /// <summary>
    /// Requête pour ajouter un animal dans le système.
    /// </summary>
    public static void AddAnimal(JSONObject data, Action callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);
        
        // Unlike ScheduleConsultation, the POST reply is dropped and success carries no data.
        GalraVoRead.PostRequest("animals", postData.ToString(), true, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    //  * ----------------------------------------------------------------------
    //  * GET VERSION
    //  * ----------------------------------------------------------------------
    public static void GetVersion(Action<string> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // Reads version.txt, where GalraVoRequests.GetVersionOSX reads versionOSX.txt. The raw
        // text is passed without trimming.
        GalraVoRead.GetRequest("../version.txt", false, x =>
        {
            callbackSuccess?.Invoke(x.Text);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }

    public static void CancelConsultation(int id, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // A DELETE whose reply is still parsed and passed on, unlike DeleteAnimal, which ignores
        // it.
        GalraVoRead.DeleteRequest("consultations/" + id, true, x => {
            callbackSuccess?.Invoke(new JSONObject(x.Text));
        }
        , y => {
            callbackFailure?.Invoke(y);
        }
        );
    }

    /// <summary>
    /// Requête pour connecter l'utilisateur au système.
    /// </summary>
    public static void Connexion(JSONObject data, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);
        
        // Same request and parsed reply as GalraVoRequests.Connexion.
        GalraVoRead.PostRequest("auth/login", postData.ToString(), false, x =>
        {
            JSONObject reply = new JSONObject(x.Text);

            callbackSuccess?.Invoke(reply);

        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    public static void ResetPassword(JSONObject data, Action callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);
        
        // Same request as GalraVoRequests.ResetPassword.
        GalraVoRead.PostRequest("auth/resetPassword", postData.ToString(), false, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }


    public static void ScheduleConsultation(JSONObject data, Action<JSONObject > callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        JSONObject postData = JSONObject.Create();
        postData.AddField("data", data);
        
        // Posts a new consultation and returns the parsed reply to the caller.
        GalraVoRead.PostRequest("consultations", postData.ToString(), true, x => {
            JSONObject reply = new JSONObject(x.Text);
            callbackSuccess?.Invoke(reply);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        });
    }

    public static void GetOwner(int id, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        Debug.Log("New GetOwner");
        // The trailing false keeps the loading indicator off.
        GalraVoRead.GetRequest("owners/" + id, true, x => {
            JSONObject data = new JSONObject(x.Text);
            Debug.Log("Calling success");
            callbackSuccess?.Invoke(data);
        }, y => {
            // On failure, the exception's response and message are logged before the error is
            // forwarded.
            Debug.Log("Calling failure");
            Debug.Log(y.err.Response);
            Debug.Log(y.err.Message);
            callbackFailure?.Invoke(y);
        }, false);
    }

    public static void GetPrices(int id, Action<JSONObject> callbackSuccess = null, Action callbackFailure = null)
    {
        // The RequestError is dropped here. The failure callback takes no argument, so callers
        // only learn that the prices could not be loaded.
        GalraVoRead.GetRequest($"clinics/{id}/prices", true, x => {
            JSONObject data = new JSONObject(x.Text);
            callbackSuccess?.Invoke(data);
        }, y => {
            callbackFailure?.Invoke();
        }, false); 
    }

    public static void GetFutureConsultations(Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null)
    {
        // Every filter value is "%00" in URL encoding. No showLoading is passed, so GetRequest's
        // default of false applies.
        GetRequest($"consultations?finishedAt=%00&refusedAt=%00&canceledAt=%00",
            callbackSuccess,
            callbackFailure);
    }

    public static void GetRequest(string url, Action<JSONObject> callbackSuccess = null, Action<RequestError> callbackFailure = null, bool showLoading = false)
    {
        // Only showLoading varies between callers. The second RequestsManager argument is fixed to
        // true, and the body is always parsed as JSON.
        GalraVoRead.GetRequest(url, true, x =>
        {
            JSONObject data = new JSONObject(x.Text);
            callbackSuccess?.Invoke(data);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, showLoading);
    }
}
