// Stand-in for the FreeDraw asset's Drawable (a canvas to draw on): its texture is shown by the RawImage on the
// same GameObject; ResetCanvas clears it to white, and the pointer pressed and dragged over it draws black strokes.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FreeDraw
{
    public class Drawable : MonoBehaviour, IPointerDownHandler, IDragHandler
    {
        const int PenRadius = 2;
        Texture2D drawable_texture;
        Vector2 last;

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

        public void OnPointerDown(PointerEventData eventData)
        {
            if (drawable_texture == null) ResetCanvas();
            last = Pixel(eventData.position);
            Stroke(last, last);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector2 next = Pixel(eventData.position);
            Stroke(last, next);
            last = next;
        }

        // The texture pixel under a pointer position: the texture covers the object's rect.
        Vector2 Pixel(Vector2 position)
        {
            Rect rect = ((RectTransform)transform).rect;
            Vector3 local = transform.InverseTransformPoint(position);
            return new Vector2((local.x - rect.x) / rect.width * drawable_texture.width, (local.y - rect.y) / rect.height * drawable_texture.height);
        }

        // A line of round pen dots from one pixel to the other, one dot per pixel of length.
        void Stroke(Vector2 from, Vector2 to)
        {
            Vector2 d = to - from;
            int steps = (int)System.Math.Ceiling(System.Math.Max(1f, System.Math.Max(System.Math.Abs(d.x), System.Math.Abs(d.y))));
            for (int i = 0; i <= steps; i++)
            {
                Vector2 p = from + d * ((float)i / steps);
                for (int y = (int)p.y - PenRadius; y <= (int)p.y + PenRadius; y++)
                    for (int x = (int)p.x - PenRadius; x <= (int)p.x + PenRadius; x++)
                        if (x >= 0 && y >= 0 && x < drawable_texture.width && y < drawable_texture.height
                            && (x - p.x) * (x - p.x) + (y - p.y) * (y - p.y) <= PenRadius * PenRadius)
                            drawable_texture.SetPixel(x, y, Color.black);
            }
            drawable_texture.Apply();
        }
    }
}
