/*
 * Builds an Animal from a server JSON object and can flatten it back into a string dictionary.
 * FromJSONObject fills each field through JSONObject.GetField callbacks: missing id or name go to
 * FailedGetField, other fields to FailedOptionalField. It also starts loading the photo, either
 * from an inline "photo" string or through AnimalPicturesManager. Callers can add to
 * doneLoadingPhoto to learn when that request delivers a texture.
 */
using System;
using UnityEngine;

[Serializable]
public class Animal
{
    /// <summary>
    /// Taken from the raw JSON text of the "id" field. It is also the key used to request the
    /// picture when no "photo" field is present.
    /// </summary>
    public int id;
    public string name;
    public float weight;
    public string breed;
    public string coatColour;
    public string species;
    /// <summary>
    /// Kept as the cleaned JSON string, not parsed into a bool.
    /// </summary>
    public string isSterilized;
    public string photo;
    public string sex;
    public DateTime birthDate;

    /// <summary>
    /// Set either from the inline photo string or later by the AnimalPicturesManager callback. It
    /// stays null until one of them succeeds.
    /// </summary>
    public Texture2D photoTexture;

    public static Animal FromJSONObject (JSONObject j)
    {
        Animal animal = new Animal();

        j.GetField("name", delegate(JSONObject name) {
            animal.name = JSONUtilities.GetCleanString(name);
        }, JSONUtilities.FailedGetField);

        j.GetField("id", delegate (JSONObject id) {
            animal.id = int.Parse(id.ToString());
        }, JSONUtilities.FailedGetField);

        j.GetField("weight", delegate (JSONObject weight) {
            // Parsed with the device's current culture, unlike the invariant parsing of prices in
            // Consultation.
            animal.weight = float.Parse(JSONUtilities.GetCleanString(weight));
        }, JSONUtilities.FailedOptionalField);

        j.GetField("breed", delegate (JSONObject breed) {
            animal.breed = JSONUtilities.GetCleanString(breed);
        }, JSONUtilities.FailedOptionalField);

        j.GetField("coatColour", delegate (JSONObject coatColour) {
            animal.coatColour = JSONUtilities.GetCleanString(coatColour);
        }, JSONUtilities.FailedOptionalField);

        j.GetField("species", delegate (JSONObject species) {
            animal.species = JSONUtilities.GetCleanString(species);
        }, JSONUtilities.FailedOptionalField);

        j.GetField("isSterilized", delegate (JSONObject isSterilized) {
            animal.isSterilized = JSONUtilities.GetCleanString(isSterilized);
        }, JSONUtilities.FailedOptionalField);

        j.GetField("sex", delegate (JSONObject sex) {
            animal.sex = JSONUtilities.GetCleanString(sex);
        }, JSONUtilities.FailedOptionalField);

        // When "birthDate" is absent the date is read from the nested "date" field of the fallback
        // key below. If neither field is present, birthDate stays DateTime.MinValue.
        if (j.HasField("birthDate"))
        {
        j.GetField("birthDate", delegate (JSONObject birthDate) {
            Debug.Log(birthDate.ToString());
            Debug.Log(JSONUtilities.GetCleanString(birthDate));
            animal.birthDate = DateTime.Parse(JSONUtilities.GetCleanString(birthDate));
            Debug.Log(animal.birthDate);
        }, JSONUtilities.FailedOptionalField);
        }
        else
        {
            j.GetField("birtDate", delegate (JSONObject birthDate) {
            birthDate.GetField("date", delegate (JSONObject date)
            {
                Debug.Log(date.ToString());
                Debug.Log(JSONUtilities.GetCleanString(date));
                animal.birthDate = DateTime.Parse(JSONUtilities.GetCleanString(date));
                Debug.Log(animal.birthDate);
            }, JSONUtilities.FailedOptionalField);
        }, JSONUtilities.FailedOptionalField);
        }
        if (j.HasField("photo"))
        {
            j.GetField("photo", delegate (JSONObject photo) {
                animal.photo = JSONUtilities.GetCleanString(photo);
            }, JSONUtilities.FailedOptionalField);
            if (!string.IsNullOrEmpty(animal.photo))
            {
                animal.photoTexture = JSONUtilities.GetJsonAsPicture(animal.photo);
            }
        }
        else
        {
            // The request is asynchronous from this method's point of view, so handlers added to
            // doneLoadingPhoto after FromJSONObject returns still run. The handler fires once,
            // only for a non-null texture, and is then cleared.
            AnimalPicturesManager.Instance.RequestAnimalPicture(animal.id, delegate(Texture2D photo)
            {
                animal.photoTexture = photo;
                if (photo != null)
                {
                    animal.doneLoadingPhoto?.Invoke();
                    animal.doneLoadingPhoto = null;
                }
            }, false);
        }
        return animal;
    }

    /// <summary>
    /// Invoked and reset to null by the picture callback in FromJSONObject.
    /// </summary>
    public Action doneLoadingPhoto;

    public bool IsDog()
    {
        // Needs species to be set, since it is an optional field. The comparison ignores case, so
        // "Dog" matches.
        return species.ToLower() == "dog";
    }

    public System.Collections.Generic.Dictionary<string, string> GetDictionary()
    {
        System.Collections.Generic.Dictionary<string, string> dic = new System.Collections.Generic.Dictionary<string, string>();

        dic.Add("name", name);
        dic.Add("id", id.ToString());
        // Formatted with the current culture, so the decimal separator depends on the device.
        dic.Add("weight", weight.ToString());
        dic.Add("breed", breed);
        dic.Add("coatColour", coatColour);
        dic.Add("species", species);
        dic.Add("isSterilized", isSterilized);
        dic.Add("sex", sex);
        // Only the month and year of the birth date are sent, without the day. For example,
        // 2019-03-15 gives "mois"="3" and "annee"="2019".
        dic.Add("mois", birthDate.Month.ToString());
        dic.Add("annee", birthDate.Year.ToString());
        // Null when the picture came through AnimalPicturesManager rather than an inline string.
        dic.Add("photo", photo);
        return dic;
    }
}
