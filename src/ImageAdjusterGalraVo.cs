/*
 * Scales this RectTransform to the other party's camera: normal when front-facing, flipped
 * vertically otherwise.
 */
using UnityEngine;
public class ImageAdjusterGalraVo : MonoBehaviour
{
    [SerializeField] private CallStateHandler stateHandler;
    void Start()
    {
        // Subscribed in Start, so changes raised before Start are not applied.
        stateHandler.changedOtherState += (state) =>
        {
            if (state.isFrontFacing)
            {
                (transform as RectTransform).localScale = new Vector3(1, 1, 1);
            }
            else
            {
                (transform as RectTransform).localScale = new Vector3(1, -1, 1);
            }
        };
    }

    void Update()
    {

    }
}
