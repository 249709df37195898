/*
 * On any non-null payload, shows the end-of-consultation pop-up and hides the start one; a null
 * payload changes nothing.
 */
using UnityEngine;

public class CheckEndConsultation : MonoBehaviour, IPayloadReceiver
{
    [SerializeField] private GameObject endConsultPopUp;
    [SerializeField] private GameObject startConsultPopUp;

    public void ReceivedPayload(object payload)
    {
        if (payload != null)
        {
            endConsultPopUp.SetActive(true);
            startConsultPopUp.SetActive(false);
        }
    }
}
