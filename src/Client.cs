/*
 * Builds a Client from owner JSON. Owner.FromJSONObject parses the shared fields, which are copied
 * over, and then each element of an optional "animals" array is parsed into an Animal.
 */
using System.Collections.Generic;
using UnityEngine;

public class Client:Owner
{
    public List<Animal> animals;


    /// <summary>
    /// Hides Owner's static parser through new, so Client.FromJSONObject returns the richer type.
    /// </summary>
    public static new Client FromJSONObject(JSONObject owner)
    {
        Owner client = Owner.FromJSONObject(owner);
        Debug.Log("o ok");
        Client result = new Client();
		result.civility = client.civility;
		result.firstname = client.firstname;
		result.lastname = client.lastname;
		result.phone = client.phone;
        result.id = client.id;
        // Created before the lookup so a missing "animals" field leaves an empty list, not null.
        result.animals = new List<Animal>();
        owner.GetField("animals",
            (JSONObject animals) =>
            {
                foreach(JSONObject animalObject in animals.list){
                    result.animals.Add(Animal.FromJSONObject(animalObject));
                }
            },
            JSONUtilities.FailedOptionalField);
        
		return result;
    }
}
