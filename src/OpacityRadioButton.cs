/*
 * Shows a radio button's state through transparency: every listed graphic gets alpha 1 when active
 * and 0.5 otherwise, keeping its colour.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public class OpacityRadioButton : RadioButton
    {

    public List<Graphic> images;

	public override void Activate(bool v)
		{
		foreach(Graphic graphic in images)
			{
			var temp = graphic.color;
			temp.a = v ? 1f : 0.5f;
			graphic.color = temp;
			}
		}
	}
