// Stand-in for the Proyecto26 RestClient plug-in (REST calls over UnityWebRequest returning RSG promises):
// real HTTP through HttpClient on the thread pool; the promise settles on the engine thread during a Tick.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using RSG;
using UnityEngine;
using UnityEngine.Networking;

namespace RSG
{
    public interface IPromise
    {
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<T> : IPromise
    {
        IPromise Then(Action<T> onResolved);
    }

    public class Promise : IPromise
    {
        protected bool settled;
        protected Exception error;
        readonly List<Action> waiting = new List<Action>();

        public void Resolve() => Settle(null);

        public void Reject(Exception e)
        {
            // A rejection nobody handles is reported, as Unity's console would show it.
            if (waiting.Count == 0) Debug.LogError("Unhandled promise rejection: " + e);
            Settle(e);
        }

        protected void Settle(Exception e)
        {
            error = e;
            settled = true;
            foreach (Action action in waiting) action();
            waiting.Clear();
        }

        protected void OnSettled(Action action)
        {
            if (settled) action();
            else waiting.Add(action);
        }

        // Runs handler on this promise's outcome; the returned promise is rejected when the handler throws.
        protected IPromise Chain(Action handler)
        {
            Promise next = new Promise();
            OnSettled(() =>
            {
                // A handler's exception is also written to the log here before the next promise is
                // rejected, whereas RSG's Promise only turns it into that rejection.
                try { handler(); }
                // A rejection that Then passes on is not logged, only a handler's own exception.
                catch (Exception e) { if (e != error) UnityEngine.Debug.LogException(e); next.Reject(e); return; }
                next.Resolve();
            });
            return next;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            return Chain(() => { if (error != null) onRejected(error); });
        }
    }

    public class Promise<T> : Promise, IPromise<T>
    {
        T value;

        public void Resolve(T result)
        {
            value = result;
            Settle(null);
        }

        public IPromise Then(Action<T> onResolved)
        {
            return Chain(() =>
            {
                if (error != null) throw error;
                onResolved(value);
            });
        }
    }
}

namespace UnityEngine.Networking
{
    // What RestClient keeps of the underlying web request: its error and the headers of its response.
    public class UnityWebRequest
    {
        public string error;
        // null until an answer comes, as when the device is offline.
        internal Dictionary<string, string> responseHeaders;

        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;
    }
}

namespace Proyecto26
{
    public class RequestHelper
    {
        public string Uri;
        public string Method;
        public string BodyString;
        public Dictionary<string, string> Headers;
        public bool EnableDebug;
        public UnityWebRequest Request { get; internal set; }
    }

    public class ResponseHelper
    {
        public long StatusCode;
        public byte[] Data;
        public string Text;
        public Dictionary<string, string> Headers;
    }

    public class RequestException : Exception
    {
        public long StatusCode { get; }
        public string Response { get; }

        public RequestException(string message) : base(message) { }

        public RequestException(string message, long statusCode, string response) : base(message)
        {
            StatusCode = statusCode;
            Response = response;
        }
    }

    public static class RestClient
    {
        static readonly HttpClient client = new HttpClient();

        public static IPromise<ResponseHelper> Post(RequestHelper options)
        {
            options.Method = "POST";
            return Request(options);
        }

        public static IPromise<ResponseHelper> Request(RequestHelper options)
        {
            Promise<ResponseHelper> promise = new Promise<ResponseHelper>();
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(options.Method ?? "GET"), options.Uri);
            if (options.BodyString != null)
            {
                message.Content = new StringContent(options.BodyString, Encoding.UTF8);
                message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }
            if (options.Headers != null)
            {
                foreach (KeyValuePair<string, string> header in options.Headers)
                {
                    if (header.Value == null) continue;
                    if (header.Key.Equals("content-type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (message.Content != null) message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                    }
                    else message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            if (options.EnableDebug) Debug.Log("RestClient: " + message.Method + " " + options.Uri);

            UnityWebRequest request = new UnityWebRequest();
            EngineLoop.Background(() => Send(message, request), response =>
            {
                options.Request = request;
                if (request.error != null) promise.Reject(new RequestException(request.error, response.StatusCode, response.Text));
                else promise.Resolve(response);
            });
            return promise;
        }

        // request.error is set for an HTTP status of 400 or more, or when no answer came (StatusCode 0).
        static async Task<ResponseHelper> Send(HttpRequestMessage message, UnityWebRequest request)
        {
            ResponseHelper response = new ResponseHelper();
            try
            {
                using (HttpResponseMessage answer = await client.SendAsync(message))
                {
                    response.Headers = request.responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    response.StatusCode = (long)answer.StatusCode;
                    response.Data = await answer.Content.ReadAsByteArrayAsync();
                    response.Text = Encoding.UTF8.GetString(response.Data);
                    foreach (KeyValuePair<string, IEnumerable<string>> header in answer.Headers.Concat(answer.Content.Headers))
                        request.responseHeaders[header.Key] = string.Join(", ", header.Value);
                    if (response.StatusCode >= 400) request.error = "HTTP/1.1 " + response.StatusCode + " " + answer.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                request.error = e.GetBaseException().Message;
            }
            finally
            {
                message.Dispose();
            }
            return response;
        }
    }
}
