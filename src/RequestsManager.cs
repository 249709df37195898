/*
 * Runs calls to the web API one at a time. GetRequest, PostRequest, PatchRequest and DeleteRequest
 * build a RestClient request against baseUrl and pass it to Request, which starts it at once if
 * nothing is in flight and queues it otherwise. ExecuteRequest sets the JSON:API headers and adds
 * the stored token when auth is required. On success or failure it picks up any Authorization
 * header the server returns, hides the loading screen if it showed it, calls the caller's
 * callback, and then ProceedQueue starts the next queued request. WebpageRequest is separate: it
 * shows a web view and takes a new token from that page's "complete" message.
 */
using System.Collections.Generic;
using UnityEngine;
using Proyecto26;
using Priority_Queue;
using System;
using UnityEngine.Networking;

public static class RequestsManager
{
    /// <summary>
    /// Requests waiting while another is in flight; every entry is enqueued with the same priority,
    /// 0.
    /// </summary>
    static SimplePriorityQueue<RequestPayload> requestsQueue = new SimplePriorityQueue<RequestPayload>();
    /// <summary>
    /// Non-null while a request is in flight; Request checks it to choose between running and
    /// queuing, and ProceedQueue clears it.
    /// </summary>
    static RequestPayload currentRequest = null;

    static string _authToken = null;
    /// <summary>
    /// The path given to each helper is appended by plain concatenation, so this base must end with
    /// "/": a path "users" goes straight after the slash.
    /// </summary>
    public static string baseUrl = Environment.GetEnvironmentVariable("API_BASE_URL") ?? "https://api.service.example/api/";
    /// <summary>
    /// Reads PlayerPrefs only while the cached value is null, so a token saved in an earlier
    /// session is used after restart; the setter updates both the cache and PlayerPrefs.
    /// </summary>
    static string AuthToken
    {
        get
        {
            if (_authToken == null && PlayerPrefs.HasKey("AuthToken"))
            {
                _authToken = PlayerPrefs.GetString("AuthToken");
            }
            return _authToken;
        }


        set{
            _authToken = value;
            PlayerPrefs.SetString("AuthToken", _authToken);
        }
    }

    class RequestPayload
    {
        public RequestHelper requestHelper;
        public bool requireAuth;
        public System.Action<ResponseHelper> successCallback;
        public System.Action<RequestError> errorCallback;
        public bool showLoading;
    }



    /// <summary>
    /// Wraps the arguments in one payload so that a queued request keeps its callbacks and options
    /// until it is run.
    /// </summary>
    static void Request(RequestHelper requestHelper, bool requireAuth = true, System.Action<ResponseHelper> successCallback = null, System.Action<RequestError> errorCallback = null, bool showLoading = false)
    {
        RequestPayload payload = new RequestPayload();
        payload.requestHelper = requestHelper;
        payload.requireAuth = requireAuth;
        payload.successCallback = successCallback;
        payload.errorCallback = errorCallback;
        payload.showLoading = showLoading;
        if (currentRequest == null)
        {
            ExecuteRequest(payload);
        }
        else
        {
            requestsQueue.Enqueue(payload, 0);
        }
    }

    static void ExecuteRequest(RequestPayload payload)
    {
        // Marked as in flight before sending, so any Request made in the meantime, including from
        // this request's own callbacks, is queued rather than run alongside it.
        currentRequest = payload;

        RequestHelper requestHelper = payload.requestHelper;
        bool requireAuth = payload.requireAuth;
        System.Action<ResponseHelper> successCallback = payload.successCallback;
        System.Action<RequestError> errorCallback = payload.errorCallback;
        bool showLoading = payload.showLoading;

        if (showLoading)
        {
            InterfaceManager.Instance.ShowLoadingScreen(true);
        }

        // This dictionary replaces the helper's whole Headers collection, so headers set earlier
        // on the helper are dropped.
        Dictionary<string, string> header = new Dictionary<string, string>()
        {{ "content-type", "application/vnd.api+json" },
            { "accept", "application/vnd.api+json"}
        };

        if (requireAuth)
        {
            // The stored token is sent as the whole Authorization value, with nothing prefixed;
            // with no token stored the value is null.
            header["Authorization"] = AuthToken;
        }


        requestHelper.Headers = header;


        requestHelper.EnableDebug = true;
        RestClient.Request(requestHelper).Then(
            response =>
            {
                // The server can hand back a new token in any response; storing it here also
                // persists it through the AuthToken setter.
                if (response.Headers.ContainsKey("Authorization"))
                {
                    AuthToken = response.Headers["Authorization"];
                }

                Debug.Log("Finished Request");
                if (showLoading)
                {
                    InterfaceManager.Instance.ShowLoadingScreen(false);
                }
                successCallback?.Invoke(response);
                Debug.Log("SuccessCallback Get Request");
                // Called last, so the next queued request starts only after this request's
                // callback has run.
                ProceedQueue();
            }).Catch(err =>
            {
                Debug.Log((err as RequestException)?.StatusCode);
                // Response headers are read from the underlying web request, since a failed call
                // gives no response object here; a null result is skipped.
                Dictionary<string, string> headers = requestHelper.Request.GetResponseHeaders();
                if (headers != null && headers.ContainsKey("Authorization"))
                {
                    AuthToken = headers["Authorization"];
                }
                Debug.Log("ErrorCallback Get Request");

                if (showLoading)
                {
                    InterfaceManager.Instance.ShowLoadingScreen(false);
                }


                // Bundles the exception with the original helper so the error callback can see
                // which request failed.
                RequestError error = new RequestError();

                // An exception thrown by the success callback arrives here too, as an answer-less error.
                error.err = err as RequestException ?? new RequestException(err.Message);
                error.helper = requestHelper;
                errorCallback?.Invoke(error);
                Debug.Log(error.err.Message);
                Debug.Log(error.err.Response);
                ProceedQueue();
            });
    }

    /// <summary>
    /// Clearing currentRequest first matters: ExecuteRequest sets it again for the dequeued
    /// payload, and with an empty queue the next Request call runs at once.
    /// </summary>
    static void ProceedQueue()
    {
        currentRequest = null;
        if (requestsQueue.Count > 0)
        {
            ExecuteRequest(requestsQueue.Dequeue());
        }
    }

    /// <summary>
    /// Opens a web page for a login or payment flow. Results come back through navigations to the
    /// "galravo" URL scheme.
    /// </summary>
    public static void WebpageRequest(string url, UniWebView webView, System.Action loadedCallback, System.Action successCallback, System.Action<string, string> errorCallback, System.Action closedCallback)
    {

        UniWebViewLogger.Instance.LogLevel = UniWebViewLogger.Level.Verbose;
        // Navigations to this URL scheme are delivered to OnMessageReceived below instead of being
        // loaded as pages.
        webView.AddUrlScheme("galravo");

        webView.OnPageStarted += delegate (UniWebView view, string url2)
        {
            Debug.Log(view);
            Debug.Log(url2);
        };

        // When the web content process is killed the page is reloaded, so the flow is not left on
        // a blank view.
        webView.OnWebContentProcessTerminated += delegate (UniWebView view)
        {
            Debug.Log("FREE MEMORY");
            webView.Reload();

        };

        webView.OnPageFinished += delegate
        (UniWebView view, int statusCode, string url2)
        {
            webView.GetHTMLContent(delegate (string content)
            {
                Debug.Log(content);
            });
            loadedCallback?.Invoke();
        };

        webView.OnMessageReceived += delegate (
            UniWebView view, UniWebViewMessage message)
        {
            // The view is destroyed on the first message whatever its path; a path other than
            // "complete" or "error" only closes it.
            UnityEngine.Object.Destroy(webView);
            webView = null;
            switch (message.Path)
            {
                case "complete":
                    // The "message" argument becomes the new token and is persisted, so later API
                    // calls with requireAuth send it.
                    AuthToken = message.Args["message"];

                        successCallback?.Invoke();
                    break;
                case "error":
                    errorCallback?.Invoke(message.Args["code"], message.Args["message"]);
                    break;
            }
        };
        webView.OnShouldClose += delegate (UniWebView view)
        {
            closedCallback?.Invoke();
            // Returning true lets the view close after the closed callback has run.
            return true;
        };

        webView.Load(url);
        webView.Show(false, 0, 0.4f);
    }

    /// <summary>
    /// Unlike the POST, PATCH and DELETE helpers, GET defaults to no loading screen.
    /// </summary>
    public static void GetRequest(string url, bool requireAuth = true, System.Action<ResponseHelper> successCallback = null, System.Action<RequestError> errorCallback = null, bool showLoading = false)
    {
        RequestHelper helper = new RequestHelper
        {
            Uri = baseUrl + url,
            Method = "GET",
            EnableDebug = true
        };

        Request(helper, requireAuth, successCallback, errorCallback, showLoading);
    }
    /// <summary>
    /// Wraps raw JSON in a "data" envelope, so "[1]" becomes {"data":[1]}; the input is inserted
    /// without any check or escaping.
    /// </summary>
    public static string ValnotixFormat(string jsonData)
    {
        return "{\"data\":" + jsonData + "}";
    }

    /// <summary>
    /// The body string is sent unchanged, so any envelope such as the one from ValnotixFormat must
    /// already be applied.
    /// </summary>
    public static void PostRequest(string url, string jsonData, bool requireAuth = true, System.Action<ResponseHelper> successCallback = null, System.Action<RequestError> errorCallback = null, bool showLoading = true)
    {
        RequestHelper helper = new RequestHelper
        {
            Uri = baseUrl + url,
            Method = "POST",
            BodyString = jsonData
        };
        Request(helper, requireAuth, successCallback, errorCallback, showLoading);

    }

    public static void PatchRequest(string url, string jsonData, bool requireAuth = true, System.Action<ResponseHelper> successCallback = null, System.Action<RequestError> errorCallback = null, bool showLoading = true)
    {
        RequestHelper helper = new RequestHelper
        {
            Uri = baseUrl + url,
            Method = "PATCH",
            BodyString = jsonData
        };
        Request(helper, requireAuth, successCallback, errorCallback, showLoading);

    }
    public static void DeleteRequest(string url, bool requireAuth = true, System.Action<ResponseHelper> successCallback = null, System.Action<RequestError> errorCallback = null, bool showLoading = true)
    {
        RequestHelper helper = new RequestHelper
        {
            Uri = baseUrl + url,
            Method = "DELETE",

        };
        Request(helper, requireAuth, successCallback, errorCallback, showLoading);

    }
}
