// Stand-in for Unity's UnityEngine.UI graphics, layout and raycaster components; the engine is not
// available here. Nothing is drawn: graphics keep their colour and content, layout calls do nothing.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Texture mainTexture { get { return null; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public override Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }
    }

    public class RawImage : Graphic
    {
        public Texture texture;

        public override Texture mainTexture { get { return texture; } }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class GraphicRaycaster : MonoBehaviour { }

    public class ContentSizeFitter : MonoBehaviour
    {
        public void SetLayoutHorizontal() { }
    }

    public class AspectRatioFitter : MonoBehaviour
    {
        public float aspectRatio = 1f;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
