using System;
using UnityEngine;
using UnityEngine.UI;
using Byn.Awrtc;
using Byn.Awrtc.Unity;

/// <summary>
/// The consultation call: joins the room through the signaling relay, shows the frames in its CallAppUi, and turns the
/// "command|argument" messages of the other side into calls on this side. When the other side leaves, the call is
/// cleaned up and the room joined again, so that the other side can come back.
/// </summary>
public class CallApp : MonoBehaviour
{
    public CallAppUi ui;

    public Action callAccepted;
    public Action callCleanedUp;
    public Action<CallEndedEventArgs> callAborted;
    public Action callProperlyEnded;
    public Action callPausedByVet;
    public Action<string> stateReceivedAsStringCallback;

    protected ICall mCall;
    string room;
    // The owner's camera, opened once through CameraGalraVo.
    WebCamTexture ownerCamera;

    public void Join(string room)
    {
        this.room = room;
        // The relay is at the root of the API's host, e.g. http://127.0.0.1:5080/api/ -> ws://127.0.0.1:5080/signaling.
        Uri api = new Uri(RequestsManager.baseUrl);
        NetworkConfig netConfig = new NetworkConfig();
        netConfig.SignalingUrl = (api.Scheme == "https" ? "wss://" : "ws://") + api.Authority + "/signaling";
        mCall = UnityCallFactory.Instance.Create(netConfig);
        mCall.CallEvent += OnCallEvent;

        // Only the owner's scene has a CameraGalraVo; the clinic's default camera is landscape.
        MediaConfig mediaConfig = new MediaConfig();
        mediaConfig.IdealWidth = 640;
        mediaConfig.IdealHeight = 480;
        CameraGalraVo galraVoCam = FindObjectOfType<CameraGalraVo>();
        if (galraVoCam != null)
        {
            if (ownerCamera == null)
            {
                ownerCamera = galraVoCam.GetTexture();
            }
            mediaConfig.IdealWidth = ownerCamera.width;
            mediaConfig.IdealHeight = ownerCamera.height;
        }
        mCall.Configure(mediaConfig);
        mCall.Call(room);
    }

    public void Send(string message)
    {
        if (mCall != null)
            mCall.Send(message);
    }

    public void SetMute(bool mute)
    {
        if (mCall != null)
            mCall.SetMute(mute);
    }

    public void SetRemoteVolume(float volume)
    {
        if (mCall != null)
            mCall.SetVolume(volume);
    }

    public void SendStateMessageAsString(string state) { Send("state|" + state); }
    public void SendScreenshotOrder() { Send("screenshot|"); }
    public void SendScreenshotDisplay(int index) { Send("showPicture|" + index); }
    public void SendScreenshotStopDisplay() { Send("stopPicture|"); }
    public void SendVideoOrder(int index) { Send("video|" + index); }
    public void SendVideoStopOrder() { Send("stopVideo|"); }

    void OnCallEvent(object sender, CallEventArgs e)
    {
        switch (e.Type)
        {
            case CallEventType.CallAccepted:
                callAccepted?.Invoke();
                break;
            case CallEventType.CallEnded:
                callAborted?.Invoke((CallEndedEventArgs)e);
                CleanUp();
                callCleanedUp?.Invoke();
                Join(room);
                break;
            case CallEventType.Message:
                HandleMessage(((MessageEventArgs)e).Content);
                break;
            case CallEventType.FrameUpdate:
                FrameUpdateEventArgs frame = (FrameUpdateEventArgs)e;
                (frame.IsRemote ? ui.uRemoteVideoImage : ui.uLocalVideoImage).texture = frame.Frame;
                break;
        }
    }

    void HandleMessage(string message)
    {
        int separator = message.IndexOf('|');
        string command = separator < 0 ? message : message.Substring(0, separator);
        string argument = separator < 0 ? "" : message.Substring(separator + 1);
        switch (command)
        {
            case "pause":
                callPausedByVet?.Invoke();
                break;
            case "hangUp":
                callProperlyEnded?.Invoke();
                break;
            case "allowShow":
                FindObjectOfType<CallManager>().ShowOther();
                break;
            case "state":
                stateReceivedAsStringCallback?.Invoke(argument);
                break;
            case "screenshot":
                // A ScreenshotTaker sits on one of the video images; the one that is not local takes the picture.
                foreach (RawImage image in new RawImage[] { ui.uLocalVideoImage, ui.uRemoteVideoImage })
                {
                    ScreenshotTaker taker = image.GetComponent<ScreenshotTaker>();
                    if (taker != null && !taker.local)
                        taker.Screenshot();
                }
                break;
            case "showPicture":
                FindObjectOfType<PicturesRoaster>().ShowRemotePictureFromIndex(int.Parse(argument));
                break;
            case "stopPicture":
                FindObjectOfType<PicturesRoaster>().StopRemotePicture();
                break;
            case "video":
                FindObjectOfType<VideoLibrary>().PlayFromIndex(int.Parse(argument));
                break;
            case "stopVideo":
                FindObjectOfType<VideoLibrary>().RequestStopVideo();
                break;
            case "pointer":
                Debug.Log("Pointer: " + argument);
                break;
            default:
                Debug.LogWarning("Unknown call message: " + message);
                break;
        }
    }

    void Update()
    {
        if (mCall != null)
            mCall.Update();
    }

    void CleanUp()
    {
        if (mCall != null)
        {
            mCall.Dispose();
            mCall = null;
        }
    }

    void OnDestroy()
    {
        CleanUp();
    }
}
