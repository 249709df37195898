// Stand-in for the Procedural UI Image plug-in (UnityEngine.UI.ProceduralImage); the plug-in is not available here.
// Nothing is drawn, so the image is a plain Image and modifiers only compute their radii.
using System;

namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image { }

    public abstract class ProceduralImageModifier : MonoBehaviour
    {
        public abstract Vector4 CalculateRadius(Rect imageRect);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ModifierIDAttribute : Attribute
    {
        public ModifierIDAttribute(string name) { }
    }
}
