/*
 * Password-confirmation panel. RequestConfirmation clears both fields, stores the callback and
 * shows the panel. On a mismatch, Confirm warns in a modal and keeps the panel open; otherwise it
 * hides the panel and passes the password on.
 */
using System;
using TMPro;
using UnityEngine;

public class ConfirmPassword : MonoBehaviour
{
    private Action<string> validationCallback;

    public TMP_InputField pw1;
    public TMP_InputField pw2;

    public void RequestConfirmation(Action<string> callback)
    {
        pw1.text = "";
        pw2.text = "";
        validationCallback = callback;
        gameObject.SetActive(true);
    }

    public void Confirm()
    {
        if (pw1.text != pw2.text)
        {
            InterfaceManager.Instance.RequestModal("Les mots de passe ne sont pas identiques", null, null, "OK", "Valider");
        }
        else
        {
            gameObject.SetActive(false);
            validationCallback?.Invoke(pw1.text);
        }
    }

    void Update()
    {

    }
}
