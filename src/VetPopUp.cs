/*
 * Drives the veterinarian add/edit popup: Activate resets its inputs and picks edit or add mode
 * from whether a veterinarian is passed, Submit routes to the matching EditVeterinaire or
 * AddVeterinaire component on the same object, and the callbacks reload vet data, redraw the
 * lister and hide the popup.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VetPopUp : MonoBehaviour
{
    private Veterinary currentVeterinary;

    public TMP_Text windowTitleTextObject;
    public TMP_Text buttonTextObject;
    public List<TMP_InputField> fieldsToClean;
    public List<ImageDisplayer> imagesToClean;
    public GameObject cancelButton;
    public TMP_Text introText;

    /// <summary>
    /// When set, the popup is adding the first veterinarian: Close does nothing and the cancel
    /// button is hidden, so it cannot be dismissed.
    /// </summary>
    bool firstVet;

    public void Close()
    {
        if (!firstVet)
            gameObject.SetActive(false);
    }

    public void Submit()
    {
        // currentVeterinary is set only in Activate and is non-null only when existing data was
        // passed, so it selects edit versus add.
        if (currentVeterinary != null)
            GetComponent<EditVeterinaire>().PrepareRequest();
        else
            GetComponent<AddVeterinaire>().PrepareRequest();
    }

    public void EditCallback()
    {
        ClinicManager.Instance.LoadVetsData(() =>
        {
            FindObjectOfType<VeterinairesLister>().DisplayVets();
            gameObject.SetActive(false);
        });
    }

    public void AddCallback()
    {
        ClinicManager.Instance.LoadVetsData(() =>
        {
            // Unlike EditCallback, the popup still hides when no VeterinairesLister exists in the
            // scene.
            FindObjectOfType<VeterinairesLister>()?.DisplayVets();
            gameObject.SetActive(false);
        });
    }

    public void Activate(Veterinary veterinaryData, bool _firstVet = false)
    {
        firstVet = _firstVet;
        currentVeterinary = veterinaryData;

        // Inputs and images are cleared before edit mode refills them, so nothing from a previous
        // opening remains in add mode.
        foreach (var tmp_InputField in fieldsToClean)
        {
            tmp_InputField.text = "";
        }

        foreach (var imageDisplayer in imagesToClean)
        {
            imageDisplayer.Clear();
        }

        if (veterinaryData != null)
        {
            GetComponent<EditVeterinaire>().FeedFields(veterinaryData);

            windowTitleTextObject.text = "Modifier mon vétérinaire";
            buttonTextObject.text = "Enregistrer les modifications";
            cancelButton.SetActive(true);
            introText.enabled = false;
        }
        else
        {
            if (firstVet)
            {
                windowTitleTextObject.text = "Ajouter un premier vétérinaire";
                cancelButton.SetActive(false);
                introText.enabled = true;
            }
            else
            {
                windowTitleTextObject.text = "Ajouter un vétérinaire";
                cancelButton.SetActive(true);
                introText.enabled = false;
            }

            buttonTextObject.text = "Ajouter le vétérinaire";
        }

        gameObject.SetActive(true);
    }
}
