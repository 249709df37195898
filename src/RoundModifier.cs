/*
 * Rounds every corner by half the shorter side, so a 100 by 40 rect gets radius 20 and its short
 * ends become semicircles.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Round")]
public class RoundModifier : ProceduralImageModifier
{
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        var r = Mathf.Min(imageRect.width, imageRect.height) * 0.5f;
        return new Vector4(r, r, r, r);
    }
}
