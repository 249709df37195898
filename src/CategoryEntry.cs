/*
 * Shows one autocomplete category whose sub-choices appear in a scrolling list on hover. Initiate
 * builds a child entry for each comma-separated item in the second value. Picking a child calls
 * back with this category's value, " : " and the child's label. Hovering opens the list and tells
 * the owning Autocomplete, and leaving closes it unless the pointer moved onto the scrollbar.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;
using System;

public class CategoryEntry : AutoCompleteEntry
{
	public GameObject viewport;
	public Transform listTransform;
	public GameObject prefabEntry;

	private Autocomplete autocomplete;

	/// <summary>
	/// _value[1] must exist, for example {"Peau", "Prurit,Plaie"} gives two sub-entries. The base
	/// gets a null autocomplete, and the real one is kept in this.autocomplete.
	/// </summary>
	public override void Initiate(Action<string> _callback, string[] _value, Autocomplete _autocomplete)
	{
		base.Initiate(_callback, _value, null);

		// Removes children from an earlier Initiate so repeated calls don't pile up lists.
		for(int j = listTransform.childCount - 1; j >= 0; j--)
		{
			Destroy(listTransform.GetChild(j).gameObject);
		}

		string[] splitString = _value[1].Split(',');

		for (int i = 0; i < splitString.Length; i++)
		{
			AddEntry(new string[1] { splitString[i] });
		}
		this.autocomplete = _autocomplete;

		(viewport.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Math.Min(splitString.Length, 8) * 45 - 2);
		this.Invoke("SetSize", 5f);
	}

	void SetSize()
	{
	}

	void AddEntry(string[] label)
	{
		var entry = SimplePool.Spawn(this.prefabEntry, Vector3.zero, Quaternion.identity);
		entry.transform.SetParent(this.listTransform);
		entry.transform.localScale = Vector3.one;
		// Each child reports through Concatenate instead of straight to the caller, so the
		// category prefix is added.
		entry.GetComponent<AutoCompleteEntry>().Initiate(Concatenate, label, null);
	}

	void Concatenate(string sub)
	{
		this.callback?.Invoke(this.value + " : " + sub);
	}

	/// <summary>
	/// Empty on purpose so a click on the category row itself selects nothing. Choices come only
	/// from the sub-entries.
	/// </summary>
	public override void OnPointerClick(PointerEventData eventData)
	{
		
	}

	/// <summary>
	/// Needs Initiate to have run first, since this.autocomplete is only set there.
	/// </summary>
	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		viewport.SetActive(true);
		this.autocomplete.Displaying(this);
	}
	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		Debug.Log(eventData.pointerCurrentRaycast.gameObject?.name);
		// Leaving onto the scrollbar keeps the list open so it can be scrolled; leaving onto
		// nothing closes it.
		if ((eventData.pointerCurrentRaycast.gameObject?.name != "Handle") && (eventData.pointerCurrentRaycast.gameObject?.name != "Scrollbar Vertical"))
		{
			DisableViewport();
		}
	}
	public void DisableViewport()
	{
		viewport.SetActive(false);
	}

	
}
