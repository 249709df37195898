/*
 * Keeps a cached list of the owner's future consultations and pushes it to subscribers through
 * futureConsultationsCallback. Awake starts a coroutine that refetches the list every 30 seconds.
 * Each fetch rebuilds the list and notifies subscribers only when the response JSON differs from
 * the previous one. Cancelling or assigning an appointment triggers the same refresh.
 * GetAllConsultations is a separate one-off query that does not touch the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ConsultationsManager : MonoBehaviour
{
    /// <summary>
    /// Raw last response, compared as a string to detect changes.
    /// </summary>
    JSONObject futureConsultationsJSONObject;
    /// <summary>
    /// Null until the first successful fetch. Subscribers receive this same list instance rather
    /// than a copy.
    /// </summary>
    List<Consultation> futureConsultations;

    public Action<List<Consultation>> futureConsultationsCallback;

    private void OnDestroy()
    {
        // Drops all subscribers so no handler is called after this object is gone.
        futureConsultationsCallback = null;
    }

    public void SubscribeAndTriggerFutureConsultationsCallback(Action<List<Consultation>> callback)
    {
        Debug.Log("TRY SUBSCRIBE");
        // Removing before adding keeps a callback from being registered twice when it subscribes
        // again.
        futureConsultationsCallback -= callback;
        futureConsultationsCallback += callback;
        if (futureConsultations != null)
        {
            // Invokes the whole delegate, so every existing subscriber is also called again with
            // the cached list.
            futureConsultationsCallback.Invoke(futureConsultations);
            return;
        }
        else
        {
            UpdateFutureConsultations();
            return;
        }
    }

    internal void CancelAppointment(int id)
    {
        OwnerRequests.CancelConsultation(id, delegate (JSONObject response)
        {
            UpdateFutureConsultations();

        }, InterfaceManager.Instance.ShowError);
    }

    bool shouldCheck = false;
    private void Awake()
    {
        shouldCheck = true;
        // Only Awake starts the loop. Once OnDisable clears shouldCheck, the loop exits after its
        // current wait and polling does not resume on re-enable.
        StartCoroutine(RegularCheck());
    }
    private void OnDisable()
    {
        shouldCheck = false;
    }
    IEnumerator RegularCheck()
    {
        while(shouldCheck)
        {
            UpdateFutureConsultations();
            yield return new WaitForSeconds(30f);
        }
    }

    public void GetAllConsultations(Action<List<Consultation>> allConsultations, string filter = null)
    {
        if (filter == null)
            filter = "finishedAtMin=" + DateTime.MinValue.ToString("yyyy-MM-ddTHH:mm:sszzz");
        // The plus sign and colons are percent-encoded for the query string. For example,
        // "0001-01-01T00:00:00+01:00" becomes "0001-01-01T00%3A00%3A00%2B01%3A00".
        filter = filter.Replace("+", "%2B");
        filter = filter.Replace(":", "%3A");
        
        List<Consultation> consults = new List<Consultation>();
        OwnerRequests.GetAllConsultations(filter,
            delegate (JSONObject consultations)
            {
                
                consultations.GetField("data", delegate (JSONObject data)
                {
                    // An empty "data" still reaches the callback with an empty list. If "data" is
                    // missing, the callback is never called.
                    if (data.list.Count > 0) 
                    {
                        Debug.Log("is array");
                        foreach (string consultID in data.keys)
                        {
                            Debug.Log(consultID);
                            data.GetField(consultID, delegate (JSONObject consult)
                            {
                                // Each key of "data" is a consultation id and must parse as an
                                // integer, or int.Parse throws.
                                consults.Add(Consultation.FromJSONObject(consult, int.Parse(consultID)));
                            }, JSONUtilities.FailedGetField);
                            Debug.Log(consultID+" done");
                        }
                    }
                    allConsultations?.Invoke(consults);
                    
                }, JSONUtilities.FailedGetField);
            }, delegate (RequestError y) 
            {
                Debug.Log(y.err.Message);
                InterfaceManager.Instance.ShowError(y);
            }
        );
    }

    public void UpdateFutureConsultations()
    {
        Debug.Log("oui");
        OwnerRequests.GetFutureConsultations(
            delegate (JSONObject future)
            {
                // An identical response returns early, so subscribers are not notified on
                // unchanged polls.
                if (futureConsultationsJSONObject != null && futureConsultationsJSONObject.ToString().CompareTo(future.ToString()) == 0)
                {
                    Debug.Log("Similar objects "+futureConsultationsJSONObject.ToString()+" - "+ future.ToString());
                    return;
                }
                else if (futureConsultationsJSONObject != null)
                {
                    Debug.Log("Different objects"+futureConsultationsJSONObject.ToString()+" - "+ future.ToString());
                }
                else
                {
                    Debug.Log("new object");
                }
                futureConsultationsJSONObject = future;
                // The cache is replaced before parsing. Subscribers therefore always get a fresh
                // list when the data changed.
                futureConsultations = new List<Consultation>();                
                if (futureConsultationsJSONObject.HasField("data"))
                {
                    Debug.Log("Has field data");
                }
                futureConsultationsJSONObject.GetField("data", delegate (JSONObject data)
                {
                    if (data.list.Count > 0)
                    {
                        Debug.Log("is array");
                        foreach (string consultID in data.keys)
                        {
                            Debug.Log(consultID);
                            data.GetField(consultID, delegate (JSONObject consult)
                            {
                                futureConsultations.Add(Consultation.FromJSONObject(consult, int.Parse(consultID)));
                            }, JSONUtilities.FailedGetField);
                        }
                    }
                }, JSONUtilities.FailedGetField);

                Debug.Log("done");
                futureConsultationsCallback?.Invoke(futureConsultations);


            }, delegate (RequestError y)
            {
                // Fetch errors are only logged, and the cache and subscribers are left as they
                // were.
                Debug.Log(y.err.Message);
            }
        );
    }

    internal void AssignAppointment(int consultId, string date, int vetId)
    {
        JSONObject request = JSONObject.Create();
        // Sent under the same key that Consultation.FromJSONObject reads the scheduled date from.
        request.AddField("scheduldedAt", date);
        request.AddField("vetId", vetId);
        GalraVoRequests.AssignConsultation(consultId, 
            request, 
            delegate (JSONObject response)
            {
                UpdateFutureConsultations();
            }, 
            InterfaceManager.Instance.ShowError
        );
    }

    
}
