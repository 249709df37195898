/*
 * Turns one consultation JSON object into a Consultation, with its animal, vet, owner, clinic
 * name, price and tokens. The status is not read from the server. It is derived afterwards from
 * which timestamps parsed. GetTTCPrice converts a stored price into a price that includes tax,
 * rounded to cents.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Plain data record for one consultation, filled by FromJSONObject from a server JSON object.
/// </summary>
[Serializable]
public class Consultation
{
    /// <summary>
    /// Follows the lifecycle order, but each value is set only by the timestamp checks in
    /// FromJSONObject.
    /// </summary>
    public enum STATUS
    {
        REQUESTED,
        SCHEDULED,
        STARTED,
        HANGED,
        FINISHED
    }
    public int id;
    public string type;
    public Animal animal;
    /// <summary>
    /// Left as DateTime.MinValue when absent or unparsable, and the status logic reads that value
    /// as "not reached".
    /// </summary>
    public DateTime scheduledAt;
    public DateTime startedAt;
    public DateTime hungUpAt;
    public DateTime finishedAt;
    public string vetFirstname;
    public string vetLastname;

    public string clinicName;
    public Veterinary veterinary;
    public Owner owner;
    public float price;
    /// <summary>
    /// Not filled by FromJSONObject.
    /// </summary>
    public float paymentAmount;
    public float refundAmount;
    public string token;
    public string reference;
    public STATUS status;

    public static Consultation FromJSONObject(JSONObject consult, int id)
    {
        Consultation consultation = new Consultation();
        // The id comes from the caller (the key of the object in the response's "data" map), not
        // from the JSON body.
        consultation.id = id;

        consult.GetField("type", delegate (JSONObject type)
        {
            consultation.type = JSONUtilities.GetCleanString(type);
        }, JSONUtilities.FailedGetField);

        consult.GetField("animal", delegate (JSONObject animal)
        {
            consultation.animal = Animal.FromJSONObject(animal);
        }, JSONUtilities.FailedGetField);

        consult.GetField("scheduldedAt", delegate (JSONObject date)
        {
            // The vet is read only when the scheduled date parses. A requested but unscheduled
            // consultation therefore has no veterinary or vet names.
            if (DateTime.TryParse(JSONUtilities.GetCleanString(date), out consultation.scheduledAt))
            {
                consult.GetField("vet", delegate (JSONObject vet)
                {
                    consultation.veterinary = Veterinary.FromJSONObject(vet);

                    vet.GetField("firstname", delegate (JSONObject firstname)
                    {
                        consultation.vetFirstname = JSONUtilities.GetCleanString(firstname);
                    }, JSONUtilities.FailedGetField);
                    vet.GetField("lastname", delegate (JSONObject lastname)
                    {
                        consultation.vetLastname = JSONUtilities.GetCleanString(lastname);
                    }, JSONUtilities.FailedGetField);
                }, JSONUtilities.FailedGetField);
            }
        }, JSONUtilities.FailedGetField);

        consult.GetField("startedAt", delegate (JSONObject startedAt)
        {
            // A failed TryParse writes DateTime.MinValue, so a malformed date counts the same as a
            // missing one.
            DateTime.TryParse(JSONUtilities.GetCleanString(startedAt), out consultation.startedAt);
        }, JSONUtilities.FailedOptionalField);
        consult.GetField("hungUpAt", delegate (JSONObject hungUpAt)
        {
            DateTime.TryParse(JSONUtilities.GetCleanString(hungUpAt), out consultation.hungUpAt);
        }, JSONUtilities.FailedOptionalField);
        consult.GetField("finishedAt", delegate (JSONObject finishedAt)
        {
            DateTime.TryParse(JSONUtilities.GetCleanString(finishedAt), out consultation.finishedAt);
        }, JSONUtilities.FailedOptionalField);

        // The latest stage wins. For example, a consultation with both startedAt and finishedAt
        // set becomes FINISHED, and one with no parsable dates becomes REQUESTED.
        if (consultation.finishedAt > DateTime.MinValue)
        {
            consultation.status = STATUS.FINISHED;
        }
        else if (consultation.hungUpAt > DateTime.MinValue)
        {
            consultation.status = STATUS.HANGED;
        }
        else if (consultation.startedAt > DateTime.MinValue)
        {
            consultation.status = STATUS.STARTED;
        }
        else if (consultation.scheduledAt > DateTime.MinValue)
        {
            consultation.status = STATUS.SCHEDULED;
        }
        else
        {
            consultation.status = STATUS.REQUESTED;
        }

        consult.GetField("owner", delegate (JSONObject owner)
        {
            consultation.owner = Owner.FromJSONObject(owner);
        }, JSONUtilities.FailedGetField);

        consult.GetField("price", delegate (JSONObject price)
        {
            // A JSON null price becomes 0 instead of failing the parse.
            if (!price.IsNull)
            {
                // The invariant culture makes "12.50" parse the same on devices whose locale uses
                // a comma separator.
                consultation.price = float.Parse(JSONUtilities.GetCleanString(price), CultureInfo.InvariantCulture);
            }
            else
            {
                Debug.Log("consult price = 0f");
                consultation.price = 0f;
            }
        }, JSONUtilities.FailedGetField);
        Debug.Log("Price ok");

        consult.GetField("clinic", delegate (JSONObject clinic)
        {
           clinic.GetField("name", delegate (JSONObject clinicName)
           {
               consultation.clinicName = JSONUtilities.GetCleanString(clinicName);
           }, JSONUtilities.FailedGetField);

        }, JSONUtilities.FailedGetField);

        Debug.Log("Clinic ok");

        consult.GetField("token", delegate (JSONObject token)
        {
            consultation.token = JSONUtilities.GetCleanString(token);
        }, JSONUtilities.FailedOptionalField);

        Debug.Log("Token ok");

        if (consult.HasField("paymentRefundAmount"))
        {
            consult.GetField("paymentRefundAmount", delegate (JSONObject refund)
            {
                // An unparsable amount is ignored, leaving refundAmount at 0.
                if (float.TryParse(JSONUtilities.GetCleanString(refund), NumberStyles.Float, CultureInfo.InvariantCulture, out float amount))
                {
                    consultation.refundAmount = amount;
                }
            }, JSONUtilities.FailedOptionalField);
        }
        Debug.Log("Payment Refund ok");

        consult.GetField("reference", delegate (JSONObject reference)
        {
            consultation.reference = JSONUtilities.GetCleanString(reference);
        }, JSONUtilities.FailedOptionalField);

        Debug.Log("Reference ok");
        return consultation;
    }

    /// <summary>
    /// Multiplies by 1.20 and rounds to two decimals. For example, 10.99 becomes 13.188, then
    /// 1318.8 becomes 1319, which gives 13.19. Zero or negative values are returned unchanged.
    /// </summary>
    public static float GetTTCPrice(float value)
    {
        if (value > 0)
        {
            value *= 1.20f;

            value = (float)Math.Round(value * 100f) / 100f;
        }
        return value;
    }
    public float GetTTCPrice()
    {
        return GetTTCPrice(price);
    }
}
