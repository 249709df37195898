/*
 * Edits or deletes the Animal handed in by ReceivedPayload, which must run before Start, as Start
 * fills valueKeys from that animal and then calls FeedDataFields. After an update or a deletion
 * the owner is reloaded, the animal's picture is requested, and only then do success listeners
 * fire.
 */
using UnityEngine;

internal class EditAnimal : BasePatchInterface, IPayloadReceiver
{
    Animal animal;
    public void ReceivedPayload(object payload)
    {
        animal = payload as Animal;
    }
    public void DeleteAnimal()
    {
        OwnerRequests.DeleteAnimal(animal.id, SuccessCallback, FailureCallback);
    }
    private void Start()
    {
        valueKeys = animal.GetDictionary();
        FeedDataFields();        
    }

    protected override void SuccessCallback()
    {
        OwnerManager.Instance.ReloadOwner(()=>{
            AnimalPicturesManager.Instance.RequestAnimalPicture(animal.id, x =>
            {
                base.SuccessCallback();
            }, true);
        });
    }

    protected override void SubmitData(JSONObject data)
    {
        // mois and annee leave the payload and become one birthDate, year-month-01, read from the
        // inputs.
        if(data.HasField("mois") || data.HasField("annee"))
        {
            data.RemoveField("mois");
            data.RemoveField("annee");
            data.SetField("birthDate", inputsKeys["annee"].text + "-" + inputsKeys["mois"].text + "-01");
        }
        OwnerRequests.UpdateAnimal(animal.id, data, SuccessCallback, FailureCallback);
    }
}
