/*
 * Routes an incoming payload: a Consultation opens the end-of-consultation pop-up, any other
 * non-null value opens the vet pop-up, and null does nothing.
 */
using UnityEngine;

public class AddFirstVet : MonoBehaviour, IPayloadReceiver {

    public VetPopUp vetPopUp;
    public EndConsultPopUp endPopUp;

    public void ReceivedPayload(object payload) {
        if(payload != null) {
            if(payload is Consultation) {
                endPopUp.DisplayPopUp(payload as Consultation);
            } else {
                vetPopUp.Activate(null, true);
            }
        }
    }
}
