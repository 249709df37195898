/*
 * Shows request errors with messages looked up per route. The errors map links a route key to an
 * ErrorsRoute holding a general title and per-error messages. ParseCSVFile, run from the context
 * menu, rebuilds that map from the CSV asset. Display builds the route key from the failed
 * request, picks the title and message, and passes them to DisplayCustom, which fills the texts.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using Object = System.Object;

public class ErrorPanel : SerializedMonoBehaviour
{
    public Dictionary<string, ErrorsRoute> errors = new Dictionary<string, ErrorsRoute>();

    public TMP_Text errorCodeTextObject;
    public TMP_Text[] errorTitlesTextObjects;
    public TMP_Text errorMessageTextObject;

    public TextAsset errorsCSVfile;

    [ContextMenu("Parse csv")]
    void ParseCSVFile()
    {
        errors = new Dictionary<string, ErrorsRoute>();
        string[] csvlines = errorsCSVfile.text.Split(new char[] { '\n' });
        string[][] csvvalues = new string[csvlines.Length][];
        ErrorsRoute currentRoute = null;
        for (int i = 0; i < csvlines.Length; i++)
        {
            // Each line splits on its first comma only, so a message may contain commas.
            csvvalues[i] = csvlines[i].Split(new char[] { ',' }, 2);
            // A line without a comma, such as a blank one, holds no entry.
            if (csvvalues[i].Length < 2) continue;

            Debug.Log(csvvalues[i].Length);
            // A key starting with 4 is an error entry added to the most recent route above it. Any
            // other line starts a new route, with its text as the general title.
            if (csvvalues[i][0].StartsWith("4"))
            {
                currentRoute.errors[csvvalues[i][0]] = csvvalues[i][1];
            }
            else
            {
                ErrorsRoute newRoute = new ErrorsRoute();
                newRoute.errors = new Dictionary<string, string>();
                newRoute.generalError = csvvalues[i][1];
                // Route keys are trimmed, while error entry keys are stored as written.
                errors[csvvalues[i][0].Trim()] = newRoute;
                currentRoute = newRoute;
            }
        }
    }

    public void DisplayCustom(string title, string errorCode, string detail)
    {
        gameObject.SetActive(true);

        foreach (TMP_Text tt in errorTitlesTextObjects)
        {
            tt.text = title;
        }

        errorCodeTextObject.text = errorCode;

        // An empty detail hides the message object entirely rather than showing a blank line.
        if (string.IsNullOrEmpty(detail))
        {
            errorMessageTextObject.gameObject.SetActive(false);
        }
        else
        {
            errorMessageTextObject.gameObject.SetActive(true);
            errorMessageTextObject.text = detail;
        }
    }

    public void Display(RequestError err)
    {
        gameObject.SetActive(true);
        
        // The route key is the HTTP method followed by the path after the domain, for example GET
        // followed by the part of the URI after GalraVoRequests.domain.
        var route = err.helper.Method + err.helper.Uri.Substring(GalraVoRequests.domain.Length);
        Debug.Log(route);
        
        string errorTitle = "Un problème est survenu";
        string errorCode = err.err.StatusCode.ToString();
        string msg = "";
        if (errors.ContainsKey(route))
        {
            ErrorsRoute currentRoute = errors[route];
            if (!string.IsNullOrEmpty(err.err.Response))
            {
                // Expects the body to hold an errors object with code and message. The key is the
                // code, " : ", then the message with its quotes removed, so a numeric code 404
                // with message "Not found" gives 404 : Not found.
                JSONObject data = new JSONObject(err.err.Response)["errors"];
                var errorKey = data["code"].ToString()+" : "+data["message"].ToString().Replace("\"", "");
                Debug.Log(errorKey);
                if (currentRoute.errors.ContainsKey(errorKey))
                {
                    msg = currentRoute.errors[errorKey];
                }
            }
            // The route's general error replaces the default title whenever it is set, even when
            // no message matched.
            if (!string.IsNullOrEmpty(currentRoute.generalError))
            {
                errorTitle = currentRoute.generalError;
            }
        }

        // With an empty response body the panel shows the title and the status code alone.
        DisplayCustom(errorTitle, errorCode, msg);
    }
}

/// <summary>
/// General title for one route plus its messages, keyed by the code-and-message text.
/// </summary>
[System.Serializable]
public class ErrorsRoute
{
    public string generalError;
    public Dictionary<string, string> errors;
}
