/*
 * A serializable owner record built from a JSONObject. Each field is read through GetField, and a
 * missing one is logged and left at its default.
 */
using System;
using UnityEngine;

[Serializable]
public class Owner
	{
	public string firstname;
	public string lastname;
	public string phone;

	public int id;
	public int civility;

	public static Owner FromJSONObject(JSONObject owner)
		{
		Owner o = new Owner();
        owner.GetField("id", delegate(JSONObject id)
			{
			// Parsed from the raw serialized text, so id and civility must be unquoted JSON
			// numbers.
			o.id = Int32.Parse(id.ToString());
			}, JSONUtilities.FailedGetField);

		owner.GetField("civility", delegate(JSONObject civility)
			{
			o.civility = Int32.Parse(civility.ToString());
			}, JSONUtilities.FailedGetField);

		owner.GetField("firstname", delegate(JSONObject firstname)
			{
			o.firstname = JSONUtilities.GetCleanString(firstname);
			}, JSONUtilities.FailedGetField);
		owner.GetField("lastname", delegate(JSONObject lastname)
			{
			o.lastname = JSONUtilities.GetCleanString(lastname);
			}, JSONUtilities.FailedGetField);

		owner.GetField("phone", delegate(JSONObject phone)
			{
			o.phone = JSONUtilities.GetCleanString(phone);
			}, JSONUtilities.FailedGetField);

		Debug.Log("owner ok");
		return o;
		}


	public string GetFormattedName(bool includeFirstname=true)
		{
		// Civility 1 gives "Mr" and any other value gives "Mme". Lastname L and firstname F give
		// "Mr L F", or "Mr L" without the first name.
		return (civility == 1 ? "Mr" : "Mme") + " " + lastname + (includeFirstname ? " "+ firstname: "");
		}
	}
