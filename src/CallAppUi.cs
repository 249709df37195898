using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The call's screen: the local and remote video images (CallApp puts the frames in them) and the join action.
/// </summary>
public class CallAppUi : MonoBehaviour
{
    public CallApp app;
    public RawImage uLocalVideoImage;
    public RawImage uRemoteVideoImage;

    public void JoinButtonPressed(string room)
    {
        app.Join(room);
    }
}
