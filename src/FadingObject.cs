/*
 * Fades each Graphic found on this object and its direct children in or out with DOTween, and
 * starts hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG;
using DG.Tweening;
using System;

public class FadingObject : MonoBehaviour
{
	[SerializeField]
	public float duration;
	[SerializeField]
	public List<Graphic> graphics;

	private void Awake()
	{
		// Replaces any list set in the inspector; grandchildren are not collected.
		graphics = new List<Graphic>();
		graphics.AddRange(GetComponents<Graphic>());
		foreach (Transform child in transform)
		{
			graphics.AddRange(child.GetComponents<Graphic>());
		}

		Debug.Log(graphics.Count);

		// A zero duration hides everything at startup.
		Activate(false, 0f);
	}

	public void Activate(bool shouldActivate, float overrideDuration = -1f)
	{
		foreach (Graphic g in graphics)
		{
			// Objects are switched on before a fade in so it can be seen, and switched off only
			// when a fade out completes.
			if (shouldActivate)
				g.gameObject.SetActive(true);

			// A fade still running is stopped, so its completion cannot undo this one.
			g.DOKill();

			// An override of -1 means the serialized duration is used.
			g.DOFade(shouldActivate ? 1f : 0f, overrideDuration != -1f ? overrideDuration : duration)
				.onComplete += delegate
				{
					if (!shouldActivate)
						g.gameObject.SetActive(false);
				};
		}
	}
}
