/*
 * Base for form components that turn inspector-set keys into one JSON request. PrepareRequest
 * walks valueKeys and, per key, takes the first usable source: non-empty input text, a non-empty
 * radio group value, then an image with a sprite, otherwise the key's own default string. The
 * object reaches SubmitData only if ValidateData, true by default, accepts it; subclasses send it
 * with SuccessCallback and FailureCallback as handlers.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.Events;
public abstract class BaseRequestInterface : SerializedMonoBehaviour
{
    public UnityEvent success, failure;
    public Dictionary<string, TMP_InputField> inputsKeys = new Dictionary<string, TMP_InputField>();
    public Dictionary<string, RadioButtonGroup> buttonGroupKeys = new Dictionary<string, RadioButtonGroup>();
    public Dictionary<string, string> valueKeys = new Dictionary<string, string>();
    public Dictionary<string, ImageDisplayer> imageKeys = new Dictionary<string, ImageDisplayer>();
    
    protected abstract void SubmitData(JSONObject data);
    public void PrepareRequest(){
        JSONObject data = JSONObject.Create();
        // Only keys in valueKeys are sent; an entry in inputsKeys, buttonGroupKeys or imageKeys
        // without a matching valueKeys key is never read.
        foreach (var field in valueKeys)
        {
            string value = "";
            if(inputsKeys != null && inputsKeys.ContainsKey(field.Key) && inputsKeys[field.Key] != null && !string.IsNullOrEmpty( inputsKeys[field.Key].text)){
                value = inputsKeys[field.Key].text;
                }else if(buttonGroupKeys != null && buttonGroupKeys.ContainsKey(field.Key) && buttonGroupKeys[field.Key] != null && !string.IsNullOrEmpty( buttonGroupKeys[field.Key].GetValue())){
                value = buttonGroupKeys[field.Key].GetValue();
            }else if(imageKeys != null && imageKeys.ContainsKey(field.Key) && imageKeys[field.Key] != null && imageKeys[field.Key].image.sprite != null){
                // The image goes in as JSON made from its resized texture.
                value = JSONUtilities.GetPictureAsJson(imageKeys[field.Key].GetResizedTexture());
            }else{
                value = field.Value;
            }
            data.AddField(field.Key, value);
        }
        if(ValidateData(data))
        {
            SubmitData(data);
        }
    }
    protected virtual bool ValidateData(JSONObject data)
    {
        return true;
    }
    protected virtual void SuccessCallback()
    {
        success?.Invoke();
    }
    protected virtual void FailureCallback(RequestError err)
    {
        InterfaceManager.Instance.ShowError(err);
        failure?.Invoke();
    }
}
