/*
 * Shows one veterinarian's name and photo, falling back to a default picture, and forwards edit
 * and delete clicks with its stored data to the scene's VeterinairesLister.
 */
using TMPro;
using UnityEngine;

public class VetoCard : MonoBehaviour
{
    public Veterinary veterinaryData;
    public TMP_Text nameTextObject;
    public ImageDisplayer displayer;

    public void FeedData(Veterinary vet)
    {
        veterinaryData = vet;
        nameTextObject.text = veterinaryData.GetFormattedName();

        if(vet.photoTexture != null)
        {
            displayer.Display(vet.photoTexture);
            // Returning here keeps the default picture from replacing the photo.
            return;
        }

        displayer.Display(AnimalPicturesManager.DefaultVeto);
    }

    public void EditVet()
    {
        FindObjectOfType<VeterinairesLister>().EditVet(veterinaryData);
    }

    public void DeleteVet()
    {
        FindObjectOfType<VeterinairesLister>().DeleteVet(veterinaryData);
    }
}
