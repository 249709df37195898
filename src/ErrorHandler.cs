/*
 * Forwards error display requests to the attached ErrorPanel, either from a request error or from
 * a custom title, code and detail.
 */
using UnityEngine;

public class ErrorHandler : MonoBehaviour
{
    public ErrorPanel errorPanel;

    public void DisplayError(RequestError err)
    {
        errorPanel.Display(err);
    }

    public void DisplayCustomError(string title, string errorCode, string detail)
    {
        errorPanel.DisplayCustom(title, errorCode, detail);
    }
}
