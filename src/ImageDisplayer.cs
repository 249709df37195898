using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a texture in an Image; the forms upload a resized copy of what it shows.
/// </summary>
public class ImageDisplayer : MonoBehaviour
{
    public Image image;

    // Side of the square picture that is sent to the server.
    const int uploadSize = 256;

    public void Display(Texture2D texture)
    {
        image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    public Texture2D GetResizedTexture()
    {
        return image.sprite.texture.ResampleAndCrop(uploadSize, uploadSize);
    }

    public void Clear()
    {
        image.sprite = null;
    }
}
