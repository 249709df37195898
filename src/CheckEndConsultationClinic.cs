/*
 * Accepts payloads through IPayloadReceiver and takes no action on them.
 */
using UnityEngine;

public class CheckEndConsultationClinic : MonoBehaviour, IPayloadReceiver
{
    [SerializeField] private EndConsultPopUp popUp;

    public void ReceivedPayload(object payload)
    {
    }
}
