/*
 * Adds editing to the request interface: FeedDataFields copies the stored values in valueKeys into
 * text inputs, radio groups and image displays, and PrepareRequest sends back only the fields
 * whose new value differs from the stored one, once ValidateData accepts the JSON. The four
 * dictionaries are inherited and share string keys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.EventSystems;

public abstract class BasePatchInterface : BaseRequestInterface{

    protected void FeedDataFields()
    {
        if (valueKeys == null)
        {
            Debug.LogError("NO VALUE KEYS");
        }
        foreach (KeyValuePair<string, TMP_InputField> kv in inputsKeys)
        {
            if (valueKeys != null && valueKeys.ContainsKey(kv.Key) && valueKeys[kv.Key] != null)
            {
                inputsKeys[kv.Key].text = valueKeys[kv.Key];
                inputsKeys[kv.Key].textComponent.ForceMeshUpdate();
            }
            else
            {
                // Inputs without a stored value are cleared, so text from a previous edit does not
                // remain.
                inputsKeys[kv.Key].text = "";
            }
        }
        foreach (KeyValuePair<string, RadioButtonGroup> kv in buttonGroupKeys)
        {
            if (valueKeys != null && valueKeys.ContainsKey(kv.Key) && valueKeys[kv.Key] != null)
            {
                buttonGroupKeys[kv.Key].SetValue(valueKeys[kv.Key]);
            }
        }
        foreach (KeyValuePair<string, ImageDisplayer> kv in imageKeys)
        {
            // An image is replaced only when the stored string decodes to a texture; otherwise the
            // displayer keeps its current picture.
            if (valueKeys != null && valueKeys.ContainsKey(kv.Key) && valueKeys[kv.Key] != null && !String.IsNullOrEmpty(valueKeys[kv.Key]))
            {
                Texture2D tex = JSONUtilities.GetJsonAsPicture(valueKeys[kv.Key]);
                if (tex != null)
                {
                    imageKeys[kv.Key].Display(tex);
                }
            }
        }
    }

    public void PrepareRequest()
    {
        JSONObject json = JSONObject.Create();
        foreach (KeyValuePair<string, string> kv in valueKeys )
        {
            string val = "";
            // Only keys in valueKeys are considered. The source order is input field, then a radio
            // group with a non-empty value, then an image that has a sprite; if none applies, the
            // stored value is reused and so never sent.
            if (inputsKeys.ContainsKey(kv.Key) && inputsKeys[kv.Key] != null)
            {
                val = inputsKeys[kv.Key].text;
            }
            else if (buttonGroupKeys.ContainsKey(kv.Key) && buttonGroupKeys[kv.Key] != null && !String.IsNullOrEmpty(buttonGroupKeys[kv.Key].GetValue()))
            {
                val = buttonGroupKeys[kv.Key].GetValue();
            }
            else if (imageKeys.ContainsKey(kv.Key) && imageKeys[kv.Key] != null && imageKeys[kv.Key].image.sprite != null)
            {
                val = JSONUtilities.GetPictureAsJson(imageKeys[kv.Key].GetResizedTexture());
            } else
            {
                val = kv.Value;
            }
            // Unchanged values are skipped; for example, a stored "Rex" with input "Rex" adds
            // nothing.
            if (val != kv.Value)
                json.AddField(kv.Key, val);
        }
        Debug.Log(json.ToString(true));
        if (ValidateData(json))
        {
            SubmitData(json);
        }
    }
}
