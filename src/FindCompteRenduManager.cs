/*
 * Shows the billing summary after a call and lets the user set a discount. Awake finds the
 * CompteRenduManager and its CallManager to read the consultation and the call times. The slider
 * and the text field keep each other in sync, and each one writes the discount fraction into
 * crm.discountValue.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FindCompteRenduManager : MonoBehaviour
{
    private CompteRenduManager crm;

    private Consultation consultation;

    public TMP_Text typeTextObject;
    public TMP_Text durationTextObject;
    public TMP_Text priceTextObject;
    public TMP_Text factureTextObject;
    public TMP_InputField field;
    public Slider slider;

    private void Awake()
    {
        crm = FindObjectOfType<CompteRenduManager>();
        var cm = crm.GetComponent<CallManager>();
        consultation = cm.consultation;

        if (consultation != null)
        {
            
            // A free consultation locks both discount controls.
            if (consultation.price == 0f)
            {
                field.interactable = false;
                slider.interactable = false;
            }

            typeTextObject.text = ConsultationType.GetLabelFromTypeString(consultation.type);
            priceTextObject.text = string.Format("{0}€", consultation.GetTTCPrice());
        }

        var ts = cm.hangUpCallTime - cm.startCallTime;
        // Total minutes are truncated, so a 65-minute call shows 65min, not 5min.
        durationTextObject.text = string.Format("{0}min {1}sec", (int)ts.TotalMinutes, ts.Seconds);

        field.text = "0";
        if (consultation != null)
            SetDiscountValue(0);
    }


    public void ReportPreview()
    {
        crm.PreviewCR();
    }

    public void PrescriptionPreview()
    {
        crm.PreviewOrdonnance();
    }

    private void SetDiscountValue(float value)
    {
        crm.discountValue = value;
        float ttc = consultation.GetTTCPrice();
        // The value is a fraction: a TTC of 50 with 0.1 gives 45, rounded to cents on the next
        // step.
        float amountToPay = ttc - ttc * value;
        amountToPay = Mathf.Round(amountToPay * 100) / 100;
        factureTextObject.text = string.Format("Montant facturé : {0}€", amountToPay);
    }

    public void SliderChanged(float value)
    {
        // The slider moves in steps of 5 percent: position 3 writes 15 in the field and sets a
        // 0.15 discount.
        field.text = (value * 5).ToString();
        Debug.Log("Changed slider " + value);
        SetDiscountValue((value * 5) / 100);
    }

    public void TextFieldChanged(string value)
    {
        // Text that doesn't parse leaves the discount unchanged; float.TryParse uses the current
        // culture.
        if (!float.TryParse(value, out float discount))
            return;
        // SetValueWithoutNotify keeps SliderChanged from firing and overwriting the typed value;
        // typing 12 sets the slider to 2.4.
        slider.SetValueWithoutNotify(discount / 5);
        Debug.Log("Changed field " + value);
        SetDiscountValue(discount / 100);
    }
}
