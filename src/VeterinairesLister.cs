/*
 * Rebuilds the vet cards under this object from ClinicManager's data and routes add, edit and
 * delete requests: add and edit open the shared VetPopUp, while delete asks for confirmation,
 * calls the server, reloads the clinic and then redraws.
 */
using UnityEngine;
using UnityEngine.UI;

public class VeterinairesLister : MonoBehaviour
{
    public GameObject vetoCardPrefab;
    public VetPopUp editVeterinairePanel;
    private void Start()
    {
        DisplayVets();
    }

    public void DisplayVets()
    {
        var cards = GetComponentsInChildren<VetoCard>();

        if (cards.Length > 0)
            for (int i = cards.Length - 1; i >= 0; i--)
                Destroy(cards[i].gameObject);

        foreach (var veterinaryData in ClinicManager.Instance.GetVets())
        {
            var vetoCard = Instantiate(vetoCardPrefab, this.transform).GetComponent<VetoCard>();
            vetoCard.FeedData(veterinaryData);
            // The new card starts as the last child; moving it to childCount-2 keeps the child
            // that was last before it at the end.
            vetoCard.transform.SetSiblingIndex(transform.childCount - 2);
        }
    }

    public void AddVet()
    {
        editVeterinairePanel.Activate(null);
    }

    public void DeleteVet(Veterinary veterinaryData)
    {
        InterfaceManager.Instance.RequestModal("Valider la suppression de ce vétérinaire ?", onAccept: () =>
        {
            GalraVoRequests.DeleteVet(veterinaryData.id, () =>
            {
                // The list is redrawn only after the clinic reload completes, so the cards match
                // the reloaded data; a failed delete goes to ShowError instead.
                ClinicManager.Instance.ReloadClinic(() =>
                {
                    InterfaceManager.Instance.RequestModal("Vos modifications ont bien été enregistrées.", 
                    cancelText: "OK", acceptText: "Valider");
                    
                    DisplayVets();
                });
            }, InterfaceManager.Instance.ShowError);
        }, cancelText: "Annuler", acceptText: "Valider");
    }

    public void EditVet(Veterinary veterinaryData)
    {
        editVeterinairePanel.Activate(veterinaryData);
    }
}
