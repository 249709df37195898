// Stand-in for Odin Inspector's Sirenix.OdinInspector; the plug-in is not available here.
// Odin's serializer only matters to the editor: here a SerializedMonoBehaviour is a plain MonoBehaviour.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour { }
}
