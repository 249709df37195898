/*
 * Adds a selection toggle to a vet card, dimming its image and name to half opacity when
 * deselected.
 */
using UnityEngine;

public class VetoSelect : VetoCard
{
    public bool selected = true;

    public void ToggleSelection()
    {
        selected = !selected;
        displayer.image.color = selected ? Color.white : new Color(1, 1, 1, 0.5f);
        var color = nameTextObject.color;
        color.a = selected ? 1f : 0.5f;
        nameTextObject.color = color;
    }
}
