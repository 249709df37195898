/*
 * Pop-up for changing the clinic password. Confirm checks that the two new entries match before
 * calling ClinicManager, and the pop-up closes only through the success callback.
 */
using UnityEngine;
using TMPro;

public class EditPassword : MonoBehaviour
{
    public TMP_InputField oldPw;
    public TMP_InputField newPw1;
    public TMP_InputField newPw2;

    public void Display()
    {
        oldPw.text = "";
        newPw1.text = "";
        newPw2.text = "";
        gameObject.SetActive(true);
    }

    public void Confirm()
    {
        // On a mismatch a modal shows, nothing is sent, and the fields keep their text.
        if (newPw1.text != newPw2.text)
        {
            InterfaceManager.Instance.RequestModal("Les mots de passe ne sont pas identiques", null, null,
                "OK" , "Valider");
            return;
        }

        ClinicManager.Instance.ChangePassword(oldPw.text, newPw1.text, () => gameObject.SetActive(false));
    }
}
