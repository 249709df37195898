/*
 * Fills the end-of-consultation pop-up with the owner, animal, type, price and duration taken from
 * one Consultation.
 */
using System;
using TMPro;
using UnityEngine;

public class EndConsultPopUp : MonoBehaviour
{
    [SerializeField] private TMP_Text typeTextObject;
    [SerializeField] private TMP_Text priceTextObject;
    [SerializeField] private TMP_Text durationTextObject;

    [SerializeField] private TMP_Text clientLastname, clientFirstname, clientPhone;
    [SerializeField] private TMP_Text animalName, animalBreed, animalSex, animalAge, animalPoids, animalSterilized;

    public void DisplayPopUp(Consultation consultation)
    {
        gameObject.SetActive(true);

        clientLastname.text = consultation.owner.lastname;
        clientFirstname.text = consultation.owner.firstname;
        // Shows the phone in national form by swapping the +33- prefix for 0.
        clientPhone.text = consultation.owner.phone.Replace("+33-", "0");

        animalName.text = consultation.animal.name;
        animalBreed.text = consultation.animal.breed + " - " + consultation.animal.coatColour;
        // The sex and sterilized flags are strings compared to "1"; any other value shows Femelle
        // or Non.
        animalSex.text = consultation.animal.sex == "1" ? "Mâle" : "Femelle";
        // Age is the difference in calendar years only, so an animal born in December of last year
        // shows 1 ans.
        animalAge.text = string.Format("{0} ans",(DateTime.Now.Year - consultation.animal.birthDate.Year));
        animalPoids.text = consultation.animal.weight + "kg"; 
        animalSterilized.text = consultation.animal.isSterilized == "1" ? "Oui" : "Non";

        if (consultation != null)
        {
            typeTextObject.text = ConsultationType.GetLabelFromTypeString(consultation.type);
            // Up to two decimals with no trailing zeros: 25.5 shows 25.5€ and 20 shows 20€.
            priceTextObject.text = String.Format("{0:0.##}", consultation.paymentAmount) + "€";                
        }

        var ts = consultation.hungUpAt - consultation.startedAt;
        // Uses the minutes component only, so a call of 1 h 5 min shows 5min.
        durationTextObject.text = string.Format("{0}min {1}sec", ts.Minutes, ts.Seconds);
    }
}
