/*
 * Adds to CallApp a method that sends a fixed pointer message over the call while one exists.
 */
using UnityEngine;


public class GalraVoCallApp : CallApp
	{

	public void SendPointer(Vector2 position)
		{
		if(mCall != null)
			mCall.Send("pointer|test");
		}
	}
