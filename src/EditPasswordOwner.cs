/*
 * Same flow for the owner account: Display clears the three fields and shows the pop-up. Confirm
 * rejects mismatched new passwords with a modal, otherwise it calls OwnerManager.ChangePassword,
 * which hides the pop-up on success.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EditPasswordOwner : MonoBehaviour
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
        if (newPw1.text != newPw2.text)
        {
            InterfaceManager.Instance.RequestModal("Les mots de passe ne sont pas identiques", null, null,
                "OK" , "Valider");
            return;
        }

        OwnerManager.Instance.ChangePassword(oldPw.text, newPw1.text, () => gameObject.SetActive(false));
    }
}
