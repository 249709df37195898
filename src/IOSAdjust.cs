/*
 * Mirrors this RectTransform for the local camera: flipped on both axes when front-facing,
 * horizontally only otherwise, and updated whenever the handler reports a self state change.
 */
using UnityEngine;

public class IOSAdjust : MonoBehaviour
{
    [SerializeField] private CallStateHandler stateHandler;

    private void Awake()
    {
        stateHandler.changedSelfState += (state) =>
        {
            FixCamera(state.isFrontFacing);
        };
        // Applies the front-facing mirror before any state change arrives.
        FixCamera(true);
    }

    private void FixCamera(bool isFrontFacing)
    {
        if (isFrontFacing)
        {
            (transform as RectTransform).localScale = new Vector3(-1, -1, 1);
        }
        else
        {
            (transform as RectTransform).localScale = new Vector3(-1, 1, 1);
        }
    }
}
