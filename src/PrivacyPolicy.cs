using UnityEngine;

/// <summary>
/// The privacy policy panel; InterfaceManager only holds its prefab.
/// </summary>
public class PrivacyPolicy : MonoBehaviour
{
}
