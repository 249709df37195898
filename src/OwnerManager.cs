/*
 * Holds the signed-in owner's data for the whole app. LoadOwnerData fetches the owner JSON,
 * remembers the id in PlayerPrefs, adds a ConsultationsManager and then loads the clinic's prices
 * before reporting success. The getters read that cached JSON and the prices, so they need a
 * completed load first. Account changes and logout go through OwnerRequests or GalraVoRequests,
 * and failures are reported through InterfaceManager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class OwnerManager : MonoBehaviour
{
	private static OwnerManager instance;
	public static OwnerManager Instance
		{
		get
			{
			// A destroyed manager also counts as missing, so after Logout the next access builds a
			// fresh, empty manager.
			if(!instance)
				{
				instance = new GameObject("OwnerManager").AddComponent<OwnerManager>();
				}
			return instance;
			}
		}

	public ConsultationsManager consultationsManager;

	/// <summary>
	/// The raw owner response, with everything under "data"; it is null until LoadOwnerData
	/// succeeds.
	/// </summary>
	private JSONObject ownerObject = null;
	/// <summary>
	/// Clinic prices, set only when the owner data names a clinic id and the price request
	/// succeeds.
	/// </summary>
	private JSONObject pricesObject = null;

	public int GetOwnerID()
		{
		// Stays -1 when any level of data.user.id is missing, and each miss is logged. The result
		// is only set if GetField runs its callback before returning.
		int id = -1;
		ownerObject.GetField("data", delegate(JSONObject data)
			{
			data.GetField("user", delegate(JSONObject user)
				{
				user.GetField("id", delegate(JSONObject idObject)
					{
					id = Int32.Parse(idObject.ToString());
					}, JSONUtilities.FailedGetField);
				}, JSONUtilities.FailedGetField);
			}, JSONUtilities.FailedGetField);

		return id;
		}

    public void ChangePassword(string oldPw, string newPw, Action successCallback = null, Action failureCallback = null)
		{
		JSONObject data = new JSONObject();
		data.AddField("oldPassword", oldPw);
		data.AddField("newPassword", newPw);
		// Sends the user id from the cached data. On failure the error is shown before
		// failureCallback runs.
		GalraVoRequests.EditPassword(GetOwnerID(), data, x => 
		{
            successCallback?.Invoke();
		}, y => 
		{
            InterfaceManager.Instance.ShowError(y);
            failureCallback?.Invoke();

		});
		}

	public void ChangeEmail(string email, string pw, Action successCallback = null, Action failureCallback = null)
		{
		JSONObject data = new JSONObject();
		data.AddField("email", email);
		data.AddField("password", pw);
		OwnerRequests.UpdateOwner(GetOwnerID(), data, successCallback, y => 
			{

                InterfaceManager.Instance.ShowError(y);
                failureCallback?.Invoke();
			});
		}

	public void Logout(Action success)
		{
		OwnerRequests.Logout(delegate 
			{
				// Clearing ownerId stops AllClear from logging back in at the next start, and
				// destroying the GameObject also drops the cached data. On a failed logout only
				// the error is shown and nothing is cleared.
				PlayerPrefs.DeleteKey("ownerId");
				Destroy(this.gameObject);
				success?.Invoke();
			}, InterfaceManager.Instance.ShowError);
		}

	void InstantiateConsultationManager()
		{
		// Adds the component only once, so reloading the owner keeps the same
		// ConsultationsManager.
		if (consultationsManager == null)
			consultationsManager = gameObject.AddComponent<ConsultationsManager>();
		}

	public Dictionary<string, string> GetInformationsDictionary()
		{
		// Each key is added only if its field exists, so callers must expect missing keys;
		// civility is kept as text.
		Dictionary<string, string> infos = new Dictionary<string, string>();
		ownerObject.GetField("data", delegate(JSONObject data)
			{
			data.GetField("lastname", delegate(JSONObject lastname)
				{
					infos["lastname"] = JSONUtilities.GetCleanString(lastname);
				}, JSONUtilities.FailedGetField);

			data.GetField("firstname", delegate(JSONObject firstname)
				{
					infos["firstname"] = JSONUtilities.GetCleanString(firstname);
				}, JSONUtilities.FailedGetField);

			data.GetField("phone", delegate(JSONObject phone)
				{
					infos["phone"] = JSONUtilities.GetCleanString(phone);
				}, JSONUtilities.FailedGetField);

			data.GetField("clinicCode", delegate(JSONObject clinicCode)
				{
					infos["clinicCode"] = JSONUtilities.GetCleanString(clinicCode);
				}, JSONUtilities.FailedGetField);

			data.GetField("civility", delegate(JSONObject civility)
				{
					infos["civility"] = JSONUtilities.GetCleanString(civility);
				}, JSONUtilities.FailedGetField);

			data.GetField("user", delegate(JSONObject user)
				{
					user.GetField("email", delegate(JSONObject email)
						{
							infos["email"] = JSONUtilities.GetCleanString(email);
						}, JSONUtilities.FailedGetField);
				}, JSONUtilities.FailedGetField);

			}, JSONUtilities.FailedGetField);
		return infos;
		}

	public string GetOwnerEmail()
		{
		return JSONUtilities.GetCleanString(ownerObject["data"]["user"]["email"]);
		}

	public string GetOwnerName()
		{
		string firstnameString = JSONUtilities.GetCleanString(ownerObject["data"]["firstname"]);
		string lastnameString = JSONUtilities.GetCleanString(ownerObject["data"]["lastname"]);
		// Civility 1 gives "Monsieur" and anything else "Madame", followed by the last name and
		// then the first name, as in "Monsieur L F".
		string genderString = Int32.Parse(ownerObject["data"]["civility"].ToString()) == 1 ? "Monsieur" : "Madame";
		return genderString + " " + lastnameString + " " + firstnameString;
		}

	public bool HasClinic()
		{
		int clinicCount = 0;
		ownerObject.GetField("data", delegate(JSONObject data)
			{
			data.GetField("clinic", delegate(JSONObject clinicObject)
				{
					// A clinic counts as present only when its object has at least one entry. An
					// absent clinic is logged as optional and gives false.
					clinicCount = clinicObject.Count;
				}, JSONUtilities.FailedOptionalField);
			}, JSONUtilities.FailedOptionalField);

		return clinicCount != 0;
		}

	public string GetOwnerPhone()
		{
		return JSONUtilities.GetCleanString(ownerObject["data"]["phone"]);
		}

	public string GetClinicName()
		{
		string name = null;
		ownerObject.GetField("data", delegate(JSONObject data)
			{
			// An owner without a clinic only logs a warning and gets null, while a clinic without
			// a name logs an error.
			data.GetField("clinic", delegate(JSONObject clinic)
				{
				Debug.Log(clinic.Count);
				clinic.GetField("name", delegate(JSONObject nameObject)
					{
					name = JSONUtilities.GetCleanString(nameObject);
					}, JSONUtilities.FailedGetField);
				}, JSONUtilities.FailedOptionalField);
			}, JSONUtilities.FailedGetField);

		return name;
		}

	public string GetClinicPhone()
		{
		string phone = null;
		ownerObject.GetField("data", delegate(JSONObject data)
			{
			data.GetField("clinic", delegate(JSONObject clinic)
				{
					Debug.Log(clinic.Count);
				clinic.GetField("phone", delegate(JSONObject phoneObject)
					{
					phone = JSONUtilities.GetCleanString(phoneObject);
					}, JSONUtilities.FailedGetField);
				}, JSONUtilities.FailedOptionalField);
			}, JSONUtilities.FailedGetField);

		return phone;
		}

	public string GetClinicPartner()
		{
		string partner = null;
		ownerObject.GetField("data", delegate(JSONObject data)
			{
			data.GetField("clinic", delegate(JSONObject clinic)
				{
				clinic.GetField("partner", delegate(JSONObject partnerObject)
					{
					partner = JSONUtilities.GetCleanString(partnerObject);
					}, JSONUtilities.FailedGetField);
				}, JSONUtilities.FailedOptionalField);
			}, JSONUtilities.FailedGetField);

		return partner;
		}

	public List<Animal> GetAnimals()
		{
		List<Animal> petsList = new List<Animal>();
		// One Animal per entry of data.animals, in the same order.
		foreach(JSONObject animalObject in ownerObject["data"]["animals"].list)
			{
			petsList.Add(Animal.FromJSONObject(animalObject));
			}
		return petsList;
		}

	public float GetPriceAsFloat(string value)
		{
		string priceString;
		switch(value)
			{
			case "CONSLT":
				priceString = pricesObject["data"]["priceConsultation"].ToString();
				break;
			case "POSTOP":
				priceString = pricesObject["data"]["pricePostoperative"].ToString();
				break;
			case "PREVNT":
				priceString = pricesObject["data"]["pricePrevention"].ToString();
				break;
			case "URGNCY":
				priceString = pricesObject["data"]["priceUrgency"].ToString();
				break;
			default:
				priceString = "0.00";
				break;
			}
		// Quotes are stripped before parsing with the current culture, which InterfaceManager sets
		// to invariant, so "\"35.50\"" gives 35.5. An unknown code parses "0.00" as 0.
		return float.Parse(priceString.Replace("\"", ""));
		}

	void Awake()
		{
		DontDestroyOnLoad(this.gameObject);
		}

    /// <summary>
    /// Reloads with the id from data.user.id, which LoadOwnerData also saves as ownerId. No failure
    /// callback is passed, so a failed reload does not call successCallback.
    /// </summary>
    public void ReloadOwner(Action successCallback)
		{
		// recharger les donnees "owner"
		ownerObject.GetField("data", delegate(JSONObject data)
			{
				data.GetField("user", delegate(JSONObject user)
					{
						user.GetField("id", delegate(JSONObject id)
							{
							LoadOwnerData(Int32.Parse(JSONUtilities.GetCleanString(id)), successCallback);
							}, JSONUtilities.FailedGetField);
					}, JSONUtilities.FailedGetField);
			}, JSONUtilities.FailedGetField);
		}

    /// <summary>
    /// Without a clinic or a clinic id it only warns and still calls successCallback, so an owner
    /// without a clinic can log in with pricesObject left unchanged. A missing "data" calls
    /// nothing.
    /// </summary>
    void LoadPricesData(Action successCallback = null)
		{
		ownerObject.GetField("data", delegate(JSONObject data)
			{
				data.GetField("clinic", delegate(JSONObject clinic)
					{
						clinic.GetField("id", delegate(JSONObject id)
							{
								OwnerRequests.GetPrices(Int32.Parse(JSONUtilities.GetCleanString(id)), delegate(JSONObject x) 
									{
										pricesObject = x;
										successCallback?.Invoke();
									});
							}, delegate(string str)
								{
								JSONUtilities.FailedOptionalField(str);
								successCallback?.Invoke();
								});
					}, delegate(string str)
						{
						JSONUtilities.FailedOptionalField(str);
						successCallback?.Invoke();
						});
			}, JSONUtilities.FailedGetField);
		}

	/// <summary>
	/// The id is saved, the JSON cached and the manager added before the prices load.
	/// successCallback runs only once LoadPricesData calls back, so the caller sees both owner data
	/// and prices.
	/// </summary>
	public void LoadOwnerData(int id, Action successCallback, Action<RequestError> failureCallback = null)
		{
		Debug.Log("New LoadOwnerData");
		// get owner informations from GET owners/:ownerId
		OwnerRequests.GetOwner(id, delegate(JSONObject x)
			{
				Debug.Log("OK");
				// Save id to reconnect
				PlayerPrefs.SetInt("ownerId", id);

				// Load owner data
				ownerObject = x;

				// Manager
				InstantiateConsultationManager();

				// Get the prices 
				LoadPricesData(() => successCallback?.Invoke());

			}, y => 
			{
				Debug.Log("Not OK");
                failureCallback?.Invoke(y);
			});
		}

	/// <summary>
	/// GetCleanString removes the quotes and the invariant culture is given explicitly, so "35.50"
	/// gives 35.5 whatever the current culture; an unknown code returns 0.
	/// </summary>
	public float GetPrice(string value)
		{
		float p;
		switch(value)
			{
			case "CONSLT":
				p = float.Parse(JSONUtilities.GetCleanString(pricesObject["data"]["priceConsultation"]), CultureInfo.InvariantCulture);
				break;
			case "POSTOP":
				p = float.Parse(JSONUtilities.GetCleanString(pricesObject["data"]["pricePostoperative"]), CultureInfo.InvariantCulture);
				break;
			case "PREVNT":
				p = float.Parse(JSONUtilities.GetCleanString(pricesObject["data"]["pricePrevention"]), CultureInfo.InvariantCulture);
				break;
			case "URGNCY":
				p = float.Parse(JSONUtilities.GetCleanString(pricesObject["data"]["priceUrgency"]), CultureInfo.InvariantCulture);
				break;
			default:
				p = 0.00f;
				break;
			}
		return p;
		}
	public string GetPriceAsString(string value)
		{
		string priceString;
		switch(value)
			{
			case "CONSLT":
				priceString = pricesObject["data"]["priceConsultation"].ToString();
				break;
			case "POSTOP":
				priceString = pricesObject["data"]["pricePostoperative"].ToString();
				break;
			case "PREVNT":
				priceString = pricesObject["data"]["pricePrevention"].ToString();
				break;
			case "URGNCY":
				priceString = pricesObject["data"]["priceUrgency"].ToString();
				break;
			default:
				priceString = "0.00";
				break;
			}
		// The server text is kept as it is, so "\"35.50\"" becomes "35.50€" and an unknown code
		// gives "0.00€".
		priceString += "€";
		return priceString.Replace("\"", "");
		}
}
