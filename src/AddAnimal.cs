/*
 * Submits a new-animal form: when both mois and annee inputs exist, their texts become a
 * year-month-01 birthDate field, and on success the owner is reloaded before success listeners
 * fire.
 */
using UnityEngine;

public class AddAnimal : BaseRequestInterface
{
    public Texture2D defaultCat, defaultDog;
    protected override void SuccessCallback()
    {
        OwnerManager.Instance.ReloadOwner(()=>{
            base.SuccessCallback();
        });
    }
    protected override void SubmitData(JSONObject data)
    {
        if(inputsKeys.ContainsKey("mois") && inputsKeys.ContainsKey("annee"))
        {
            data.SetField("birthDate", inputsKeys["annee"].text + "-" + inputsKeys["mois"].text +"-01");
        }
        OwnerRequests.AddAnimal(data, SuccessCallback, FailureCallback);
    }
}
