using System;
using UnityEngine;

/// <summary>
/// Until assigned, UseCustomMaxStorageSize is false and Size is 0.
/// </summary>
[Serializable]
public class MaxStorageSizeProperty
{
	/// <summary>
	/// Use this storage size when generating sentry properties
	/// </summary>
	public bool UseCustomMaxStorageSize;

	/// <summary>
	/// Custom size value
	/// </summary>
	public long Size;
}
