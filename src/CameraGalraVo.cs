/*
 * Owns one WebCamTexture. GetTexture reads the device list, picks the first front-facing camera or
 * else device 0, and starts playback. NextCamera cycles to the next device and reports the switch,
 * and RequestNewResolution rebuilds the texture on the current device. GetTexture must run first,
 * because the other two use the texture and device list it sets.
 */
using UnityEngine;

public class CameraGalraVo : MonoBehaviour
{
    WebCamTexture webCamTexture;
    WebCamDevice[] devices;
    int currentDevice;

    public System.Action<WebCamDevice> switchedCamera;

    [ContextMenu("Switch")]
    public void NextCamera()
    {
        // Wraps around: with 3 devices, index 2 goes back to 0.
        if (currentDevice + 1 < devices.Length)
        {
            currentDevice++;
        }
        else
        {
            currentDevice = 0;
        }
        webCamTexture.Stop();
        webCamTexture.deviceName = devices[currentDevice].name;
        // Listeners are told of the new device while the texture is stopped, before Play restarts
        // it.
        switchedCamera?.Invoke(devices[currentDevice]);
        webCamTexture.Play();
    }

    public WebCamTexture GetTexture()
    {
        devices = WebCamTexture.devices;
        webCamTexture = new WebCamTexture(480, 640, 30);

        for (int i = 0; i < devices.Length; i++)
        {
            var camera = devices[i];
            if (camera.isFrontFacing)
            {
                webCamTexture.deviceName = camera.name;
                currentDevice = i;
                break;
            }
        }

        // Reached when no camera reports front-facing; with an empty device list, devices[0]
        // throws.
        if (string.IsNullOrEmpty(webCamTexture.deviceName))
        {
            webCamTexture.deviceName = devices[0].name;
        }

        webCamTexture.Play();
        return webCamTexture;
    }

    public WebCamTexture RequestNewResolution(int width, int height)
    {
        webCamTexture.Stop();
        // The previous texture is destroyed, so callers must use the returned one.
        Destroy(webCamTexture);
        webCamTexture = new WebCamTexture(width, height, 30);
        webCamTexture.deviceName = devices[currentDevice].name;
        webCamTexture.Play();
        return webCamTexture;
    }
}
