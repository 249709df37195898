/*
 * Extension and static helpers that turn JSONObject values into plain strings and convert textures
 * to and from base64 PNG. They also supply the logging callbacks passed to GetField when a field
 * is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class JSONUtilities
{
    public static String GetCleanString(this JSONObject obj)
		{
       if (obj == null || obj.IsNull)
			return null;
        return DecodeEncodedNonAsciiCharacters(obj.ToString().Replace("\"", ""));

		}

    public static string EncodeNonAsciiCharacters(string value)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char c in value)
        {
            if (c > 127)
            {
                // This character is too big for ASCII
                string encodedValue = "\\u" + ((int)c).ToString("x4");
                sb.Append(encodedValue);
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

	public static void AddToDictionary(Dictionary<string, string> dic, JSONObject obj, string key)
		{
		obj.GetField(key, delegate(JSONObject value)
			{
			// The value is cleaned and stored under the same key; a missing field is logged and
			// leaves the dictionary unchanged.
			dic[key] = JSONUtilities.GetCleanString(value);
			}, JSONUtilities.FailedGetField);
		}


	public static void FailedOptionalField(string name)
    {
        Debug.LogWarning("Optionnal field " + name + " not found! - Might be normal");
    }

	public static Texture2D GetJsonAsPicture(string picture)
		{
		if(!string.IsNullOrEmpty(picture))
			{
			Texture2D photo = new Texture2D(64, 64);
			// Backslashes are removed first, so an escaped "\/" in the base64 becomes "/".
			// LoadImage then resizes the 64x64 texture to the image's own size.
			byte[] imageByteArray = Convert.FromBase64String(picture.Replace(@"\", ""));
			photo.LoadImage(imageByteArray);
			return photo;
			}
		return null;
		}

    public static String DecodeEncodedNonAsciiCharacters(string value)
    {
        return Regex.Replace(
            value,
            @"\\u(?<Value>[a-zA-Z0-9]{4})",
            m =>
            {
                // The pattern accepts any four letters or digits, but only hex ones parse; a
                // non-hex sequence makes int.Parse throw.
                return ((char)int.Parse(m.Groups["Value"].Value, System.Globalization.NumberStyles.HexNumber)).ToString();
            });
    }


    public static void FailedGetField(string name)
        {
        Debug.LogError(name + " not found!");
        }

	public static string GetPictureAsJson(Texture2D tex)
		{
		var bytes = tex.EncodeToPNG();
		return Convert.ToBase64String(bytes);
		}


}
