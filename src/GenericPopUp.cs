/*
 * Reusable confirmation modal. DisplayModal sets the texts and stores the callbacks, CloseModal
 * hides it and runs the cancel callback, and ValidModal hides it and runs the valid callback.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;

public class GenericPopUp : MonoBehaviour
{
	public TMP_Text titleTextObject;
	public TMP_Text validButtonTextObject;
	public TMP_Text cancelButtonTextObject;

	private System.Action validCallback;
	private System.Action cancelCallback;

	public void DisplayModal(string title, System.Action validAction, System.Action cancelAction, string cancelButton, string validButton)
	{
		gameObject.SetActive(true);
		titleTextObject.text = title;
		cancelButtonTextObject.text = cancelButton;
		cancelCallback = cancelAction;
		bool showValid = validAction != null;
		// With no valid action, the valid button's parent is hidden and only the cancel button
		// remains.
		validButtonTextObject.transform.parent.gameObject.SetActive(showValid);
		if (showValid)
		{
			validButtonTextObject.text = validButton;
			// validCallback is replaced only when a valid action is given, so an earlier one stays
			// stored while the button is hidden.
			validCallback = validAction;
		}
	}

	public void CloseModal()
	{
		gameObject.SetActive(false);
		cancelCallback?.Invoke();
	}

	/// <summary>
	/// Closes without the cancel callback, then runs the valid one.
	/// </summary>
	public void ValidModal()
	{
		gameObject.SetActive(false);
		validCallback?.Invoke();
	}
}
