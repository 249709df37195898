// Stand-in for the FreeDraw asset's Drawable (a canvas to draw on): its texture is shown by the RawImage on the
// same GameObject; ResetCanvas clears it to white.
using UnityEngine;
using UnityEngine.UI;

namespace FreeDraw
{
    public class Drawable : MonoBehaviour
    {
        Texture2D drawable_texture;

        public void ResetCanvas()
        {
            if (drawable_texture == null) drawable_texture = GetComponent<RawImage>().texture as Texture2D;
            if (drawable_texture == null)
            {
                Rect rect = transform is RectTransform rt ? rt.rect : new Rect(0, 0, 0, 0);
                drawable_texture = new Texture2D(rect.width >= 1 ? (int)rect.width : 512, rect.height >= 1 ? (int)rect.height : 256);
                GetComponent<RawImage>().texture = drawable_texture;
            }
            Color32[] white = new Color32[drawable_texture.width * drawable_texture.height];
            for (int i = 0; i < white.Length; i++) white[i] = new Color32(255, 255, 255, 255);
            drawable_texture.SetPixels32(white);
            drawable_texture.Apply();
        }
    }
}
