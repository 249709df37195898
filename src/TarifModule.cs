using UnityEngine;
using TMPro;

/// <summary>
/// Converts a given amount to its TTC price and shows it with two decimals in the input field and,
/// with the currency and a superscript mark, in the label.
/// </summary>
public class TarifModule : MonoBehaviour
{
   public TMP_Text displayTarif;
   public TMP_InputField inputfield;
   public ConsultationType.TYPE consultType;
   public ConfirmPassword passwordConfirm;
   public string currency = "€";

   internal void SetTarif(float value)
   {
      value = Consultation.GetTTCPrice(value);
      inputfield.text = $"{value:0.00}";
      displayTarif.text = $"{value:0.00}" + currency + "<sup>TTC*</sup>";
   }

   public void EditTarif()
   {
   }
}
