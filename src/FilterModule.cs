/*
 * Builds a query string that filters consultations by finish date and by veterinarian. Start adds
 * one selectable entry per clinic vet, and GetCurrentFilter reads the two calendars and the
 * selected entries.
 */
using Paroxe.SuperCalendar;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class FilterModule : MonoBehaviour
{
	public VetoSelect selectPrefab;
	public Transform selectListTransform;
	public List<VetoSelect> selectInstances;

	public Calendar from;
	public Calendar to;


	public void Start()
	{
		selectInstances = new List<VetoSelect>();
		foreach (Veterinary vet in ClinicManager.Instance.GetVets())
		{
			var instance = Instantiate(selectPrefab, Vector3.zero, Quaternion.identity, selectListTransform);
			instance.FeedData(vet);
			selectInstances.Add(instance);
		}
	}

	public string GetCurrentFilter()
	{

		string dateMin = "";
		string dateMax = "";
		// The two dates may be picked in either order; the later one always becomes finishedAtMax.
		if(from.DateTime > to.DateTime)
		{
			// The format yyyy-MM-ddTHH:mm:sszzz appends the local UTC offset, such as +02:00.
			dateMax = "finishedAtMax=" + from.DateTime.ToString("yyyy-MM-ddTHH:mm:sszzz");
			dateMin = "finishedAtMin=" + to.DateTime.ToString("yyyy-MM-ddTHH:mm:sszzz");
		}
		else
		{
			dateMax = "finishedAtMax=" + to.DateTime.ToString("yyyy-MM-ddTHH:mm:sszzz");
			dateMin = "finishedAtMin=" + from.DateTime.ToString("yyyy-MM-ddTHH:mm:sszzz");
		}


		List<int> ids = new List<int>();
		foreach (VetoSelect sel in selectInstances)
		{
			if (sel.selected)
				ids.Add(sel.veterinaryData.id);
		}
		string selected = "";
		if (ids.Count > 0)
		{
			selected = "vets=";
			foreach (int id in ids)
			{
				selected += id.ToString() + ",";
			}
			// Drops the trailing comma, so ids 3 and 7 give vets=3,7.
			selected = selected.Substring(0, selected.Length - 1);
		}

		// With no vet selected, the string ends with a bare &.
		return dateMin + "&" + dateMax + "&" + selected;
	}
}
