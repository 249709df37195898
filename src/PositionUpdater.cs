using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The crop widget of PictureEditor: shows the picture to crop in its RawImage.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class PositionUpdater : MonoBehaviour
{
    public void ShowImage(Texture2D texture)
    {
        GetComponent<RawImage>().texture = texture;
    }
}
