/*
 * Builds a vet record from a JSONObject. Missing id, firstname or lastname go to
 * JSONUtilities.FailedGetField; councilNumber, photo and signature go to FailedOptionalField and
 * stay null. A non-empty photo string is also turned into photoTexture. GetDictionary returns only
 * the string fields, leaving out id and photoTexture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Veterinary
{

    public int id;
    public string firstname;
    public string lastname;
    public string councilNumber;
    public string photo;
    public string signature;
    public Texture2D photoTexture;

    public static Veterinary FromJSONObject(JSONObject vet)
    {

        Veterinary veto = new Veterinary();
        vet.GetField("id", id =>
        {
            // Int32.Parse throws unless the cleaned string is a whole number: "42" gives 42.
            veto.id = System.Int32.Parse(id.GetCleanString());
        }, JSONUtilities.FailedGetField);
        vet.GetField("firstname", firstname =>
        {
            veto.firstname = firstname.GetCleanString();
        }, JSONUtilities.FailedGetField);
        vet.GetField("lastname", lastname =>
        {
            veto.lastname = lastname.GetCleanString();
        }, JSONUtilities.FailedGetField);
        vet.GetField("councilNumber", councilNumber =>
        {
            veto.councilNumber = councilNumber.GetCleanString();
        }, JSONUtilities.FailedOptionalField);
        vet.GetField("photo", photo =>
        {
            veto.photo = photo.GetCleanString();
        }, JSONUtilities.FailedOptionalField);
        vet.GetField("signature", signature =>
        {
            veto.signature = signature.GetCleanString();
        }, JSONUtilities.FailedOptionalField);

        // photoTexture stays null when no photo was sent or it was empty.
        if (!string.IsNullOrEmpty(veto.photo))
        {
            veto.photoTexture = JSONUtilities.GetJsonAsPicture(veto.photo);
        }

        return veto;
    }

    public string GetFormattedName()
    {
        // Firstname "A" and lastname "B" give "Dr. A B"; a missing name leaves an empty gap
        // between the spaces.
        return "Dr. " + this.firstname + " " + this.lastname;
    }

    /// <summary>
    /// Optional fields missing from the JSON appear here with null values.
    /// </summary>
    public Dictionary<string, string> GetDictionary()
    {
        return new Dictionary<string, string>() {
        {"firstname",firstname},
        {"lastname",lastname},
         {"councilNumber",councilNumber },
         {"photo",photo },
         {"signature",signature }
        };
    }
}
