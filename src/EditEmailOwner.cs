/*
 * Pop-up for changing the owner's email. Display clears both inputs and shows it, and Confirm
 * hands the email and password to OwnerManager, which hides the pop-up through the success
 * callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditEmailOwner : MonoBehaviour
{
    public TMP_InputField email;
    public TMP_InputField password;

    public void Display()
    {
        email.text = "";
        password.text = "";
        gameObject.SetActive(true);
    }

    public void Confirm()
    {
        
        OwnerManager.Instance.ChangeEmail(email.text,password.text,()=>gameObject.SetActive(false));
        
    }
}
