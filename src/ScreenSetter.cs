/*
 * On Start, fixes the screen in portrait and turns off autorotation to both landscapes and to
 * upside-down portrait.
 */
using UnityEngine;

public class ScreenSetter : MonoBehaviour
{

    void Start()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortraitUpsideDown = false;
        

    }

}
