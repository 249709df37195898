using System;
using UnityEngine;

/// <summary>
/// Attribute used on strings to mark the string content as an app secret
/// </summary>
[AttributeUsage(System.AttributeTargets.Field)]
public class AppSecretAttribute : PropertyAttribute
{
	/// <summary>
	/// Gets or sets the AppSecret target name or targetId string
	/// </summary>
	public string Name { get; set; }

	/// <summary>
	/// Initializes a new instance of the <see cref="AppSecretAttribute"/> class.
	/// </summary>
	public AppSecretAttribute()
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="AppSecretAttribute"/> class.
	/// </summary>
	/// <param name="name">The target name or targetId string</param>
	public AppSecretAttribute(string name)
	{
		Name = name;
	}
}
