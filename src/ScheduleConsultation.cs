/*
 * Shows a summary of an owner's consultation choice and passes it on to the next screen.
 * UpdateView refreshes the four labels and enables nextButton only when an animal and a type are
 * chosen. CheckConsultationTypeAndPrepareRequest then packs the request data and those labels into
 * a SchedulePayload for the next screen.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScheduleConsultation : MonoBehaviour
{
    public RDVTypeLister typeLister;

    public AnimalsLister animalsLister;

    public CustomPanel urgencyWarningScreen;
    public CustomPanel confirmScreen;

    [SerializeField] private ScrollRect scrollrect;

    public TMP_Text animalTextObject;
    public TMP_Text consultationTypeTextObject;
    public TMP_Text clinicTextObject;
    public TMP_Text priceTextObject;

    public Button nextButton;

    private string animalLabel;
    private string consultationTypeLabel;
    private string clinicLabel;
    private string priceLabel;

    private void Start()
    {
        UpdateView();
    }

    public void CheckConsultationTypeAndPrepareRequest()
    {
        SchedulePayload payload = new SchedulePayload();
        payload.data = CreateData();
        payload.animalLabel = animalLabel;
        payload.clinicLabel = clinicLabel;
        payload.consultationTypeLabel = consultationTypeLabel;
        payload.priceLabel = priceLabel;
        // price holds the float from GetPriceAsFloat, while priceLabel holds the TTC amount
        // computed in UpdateView.
        payload.price = OwnerManager.Instance.GetPriceAsFloat(typeLister.Value);

        // Only the "URGNCY" type goes through the warning screen; every other value goes straight
        // to confirmation.
        if (typeLister.Value == "URGNCY")
            InterfaceManager.Instance.ShowScreen(urgencyWarningScreen, payload);
        else
            InterfaceManager.Instance.ShowScreen(confirmScreen, payload);
        
        nextButton.interactable = true;
    }

    private JSONObject CreateData()
    {
        JSONObject data = JSONObject.Create();
        data.AddField("type", typeLister.Value);
        // Assumes an animal is selected; UpdateView disables nextButton when GetCurrentAnimal
        // returns null.
        data.AddField("animalId", animalsLister.GetCurrentAnimal().id);
        data.AddField("price", OwnerManager.Instance.GetPriceAsFloat(typeLister.Value));

        return data;
    }

    public void UpdateView()
    {
        bool allGood = true;

        Animal animal = animalsLister.GetCurrentAnimal();
        if (animal != null)
            animalLabel = animal.name;
        else
        {
            animalLabel = "Aucun";
            allGood = false;
        }

        if (!string.IsNullOrEmpty(typeLister.Value))
            consultationTypeLabel = ConsultationType.GetLabelFromTypeString( typeLister.Value );
        else
        {
            consultationTypeLabel = "Aucun";
            allGood = false;
        }

        clinicLabel = OwnerManager.Instance.GetClinicName();

        // Formatted to two decimals in the current culture with "€" appended, so a TTC price of 24
        // gives "24.00€" or "24,00€".
        priceLabel = $"{Consultation.GetTTCPrice(OwnerManager.Instance.GetPrice(typeLister.Value)):0.00}" + "€";

        animalTextObject.text = $"<b>Animal concerné :</b> {animalLabel}.";
        consultationTypeTextObject.text = $"<b>Type de consultation :</b> {consultationTypeLabel}.";
        clinicTextObject.text = $"<b>Votre clinique :</b> {clinicLabel}.";
        priceTextObject.text = $"<b>Tarif :</b> {priceLabel}.";

        // Both checks run before this line, so a missing animal or a missing type keeps the button
        // disabled.
        nextButton.interactable = allGood;
    }

    /// <summary>
    /// Carries the request body together with the labels and the numeric price already shown, so
    /// the next screen need not recompute them.
    /// </summary>
    public class SchedulePayload
    {
        public JSONObject data;

        public string animalLabel;
        public string consultationTypeLabel;
        public string clinicLabel;
        public string priceLabel;
        public float price;
    }
}
