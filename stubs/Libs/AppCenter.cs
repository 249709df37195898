// Stand-in for the Microsoft App Center SDK's Unity components (crash reporting is not done here).
using UnityEngine;

public class AppCenterBehavior : MonoBehaviour { }

public class AppCenterSettingsAdvanced { }
