/*
 * Streams the first camera device into the attached RawImage, requesting 640×480 at 30 fps and
 * logging its available resolutions first, and stops and destroys the stream when the object is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestCameraiOS : MonoBehaviour 
{
    private WebCamTexture webCamera;
    private RawImage image;

    // Use this for initialization
    void Start () 
    {
        image = GetComponent<RawImage>();

        var devices = WebCamTexture.devices;
        Debug.Log(devices[0].availableResolutions);

        // availableResolutions can be null, so the list is only walked when it is present.
        if (devices[0].availableResolutions != null)
        {
            foreach (var item in devices[0].availableResolutions)
            {
                Debug.Log(item);
            }
        }

        webCamera = new WebCamTexture(640, 480, 30);
        webCamera.deviceName = devices[0].name;
        webCamera.Play();
        image.texture = webCamera;
    }

    void OnDestroy()
    {
        if (webCamera != null)
        {
            webCamera.Stop();
            Destroy(webCamera);
        }
    }
}
