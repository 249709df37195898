using System;
using UnityEngine;

[Serializable]
public class CustomUrlProperty
{
	/// <summary>
	/// Use this build type when generating patch.xml
	/// </summary>
	public bool UseCustomUrl;

	/// <summary>
	/// This urls build type (for example, if defining a customRelesaseUrl, this value should be 'prod')
	/// </summary>
	public string UrlName = string.Empty;

	/// <summary>
	/// Url used for this variant build type when generating patch.xml
	/// </summary>
	public string Url = string.Empty;

	/// <summary>
	/// Only the name is set here. UseCustomUrl stays false and Url stays empty until assigned.
	/// </summary>
	public CustomUrlProperty(string urlName)
	{
		UrlName = urlName;
	}
}
