using UnityEngine;

public class CallClinic : MonoBehaviour
{
    public void OpenPhoneCall()
    {
        string initialNumber = OwnerManager.Instance.GetClinicPhone();
        string finalNumber = "";

        // A number such as "+33-01..." becomes "01...", so the trunk zero is never doubled.
        if (initialNumber.Contains("+33-0"))
        {
            finalNumber = "tel://" + initialNumber.Replace("+33-0", "0");
        }
        else
        {
            // Any other "+33-" prefix is swapped for the national zero, e.g. "+33-6..." gives
            // "06...".
            finalNumber = "tel://" + initialNumber.Replace("+33-", "0");
        }
        Application.OpenURL(finalNumber);
        Debug.Log(finalNumber);
    }
}
