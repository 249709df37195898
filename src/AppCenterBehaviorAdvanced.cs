using UnityEngine;

/// <summary>
/// Implements advanced options for the App Center SDK controlling crash and error reporting and user metrics.
/// </summary>
[HelpURL("https://docs.microsoft.com/en-us/appcenter/sdk/crashes/unity")]
public class AppCenterBehaviorAdvanced : MonoBehaviour
{
    /// <summary>
    /// The Settings object containing advanced SDK options.
    /// </summary>
    public AppCenterSettingsAdvanced SettingsAdvanced;

    /// <summary>
    /// Unity's Awake function.
    /// </summary>
    void Awake()
    {
        // A missing AppCenterBehavior is only logged. This component stays enabled.
        var centerBehavior = gameObject.GetComponent<AppCenterBehavior>();

        if (centerBehavior == null){
            Debug.LogError("App Center Behavior Advanced should have the App Center Behavior instance attached to the same game object.");
        }
    }
}
