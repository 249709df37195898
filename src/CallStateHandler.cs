/*
 * Keeps this device's call state (Android platform, front-facing camera, showing) and the peer's,
 * and exchanges them with CallApp as colon-separated strings. Awake builds the state for the local
 * side only, mobile or PC as set by isMobile. It wires camera switches and call start to update
 * that state, then starts a coroutine that sends it every 0.1 s. Incoming strings are parsed and
 * replace the stored state of the other side. Until the first message arrives, GetOtherState
 * returns null.
 */
using System.Collections;
using System.Text;
using UnityEngine;

public class CallStateHandler : MonoBehaviour
{
    [SerializeField] private bool isMobile;
    [SerializeField] private CameraGalraVo galraVoCam;
    [SerializeField] private CallApp callApp;
    [SerializeField] private CallManager callManager;

    private CallState mobState;

    private CallState pcState;

    StateSender sender;

    public System.Action<CallState> changedSelfState;
    public System.Action<CallState> changedOtherState;

    private void Awake()
    {
        sender = new StateSender();

        if (isMobile)
        {
            sender.isMobileState = true;
            mobState = new CallState();
            mobState.isAndroid = Application.platform == RuntimePlatform.Android;

            mobState.isFrontFacing = true;
            mobState.isShowing = false;
            // Only the mobile side listens for camera switches, and changedSelfState is raised
            // only here, not when the call starts.
            galraVoCam.switchedCamera += (x) =>
            {
                mobState.isFrontFacing = x.isFrontFacing;
                changedSelfState?.Invoke(mobState);
            };

            StartCoroutine(SendUpdate());
        }
        else
        {
            pcState = new CallState();
            pcState.isAndroid = false;
            pcState.isFrontFacing = false;
            pcState.isShowing = false;

            StartCoroutine(SendUpdate());
        }

        // Mutates the shared state object, so the next periodic send carries isShowing as True to
        // the peer.
        callManager.callStarted += () =>
        {
            GetSelfState().isShowing = true;
        };

        callApp.stateReceivedAsStringCallback += ReceiveStateAsString;
    }

    private IEnumerator SendUpdate()
    {
        while (true)
        {
            // CallState is a class, so sender keeps a reference to the live state and picks up
            // changes made elsewhere on the next tick.
            sender.state = GetSelfState();
            callApp.SendStateMessageAsString(SerializeState());
            // Sends about ten times a second whether or not anything changed, until OnDestroy
            // stops the coroutine.
            yield return new WaitForSeconds(0.1f);
        }
    }

    public CallState GetSelfState()
    {
        if (isMobile)
        {
            return mobState;
        }
        else
        {
            return pcState;
        }
    }

    public CallState GetOtherState()
    {
        if (isMobile)
        {
            return pcState;
        }
        else
        {
            return mobState;
        }
    }

    public CallState GetMobileState()
    {
        return mobState;
    }

    public CallState GetPCState()
    {
        return pcState;
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Mutable flags, shared by reference between this handler, the sender and event listeners.
    /// </summary>
    public class CallState
    {
        public bool isAndroid;
        public bool isFrontFacing;
        public bool isShowing;
    }

    /// <summary>
    /// Pairs a state with the side it belongs to; isMobileState is the first field of the wire
    /// format.
    /// </summary>
    public class StateSender
    {
        public bool isMobileState;
        public CallState state;
    }


    /// <summary>
    /// Serializes the current state (mandatory for network call)
    /// </summary>
    /// <returns>Serialized state</returns>
    StringBuilder sb;
    public string SerializeState()
    {
        if (sb == null)
        {
            sb = new StringBuilder();
        }
        sb.Clear();
        // Format is "isMobile:isAndroid:isFrontFacing:isShowing" using bool.ToString, e.g.
        // "True:True:True:False" for a mobile Android front camera not yet showing; the builder is
        // allocated once and cleared on each call.
        return sb.Append(sender.isMobileState.ToString()).Append(':').Append(sender.state.isAndroid.ToString()).Append(":").Append(sender.state.isFrontFacing.ToString()).Append(":").Append(sender.state.isShowing.ToString()).ToString();
    }

    /// <summary>
    /// Parses a received state (mandatory for network call)
    /// </summary>
    /// <param name="stateString">State to parse as string</param>
    /// <returns>Parsed state as StateSender</returns>
    public StateSender ParseState(string stateString)
    {
        // Any part other than exactly "True" (as bool.ToString writes it) reads as false; a string
        // with fewer than four parts throws IndexOutOfRangeException.
        string[] data = stateString.Split(':');
        StateSender res = new StateSender();
        res.isMobileState = data[0].Equals("True");
        res.state = new CallState();
        res.state.isAndroid = data[1].Equals("True");
        res.state.isFrontFacing = data[2].Equals("True");
        res.state.isShowing = data[3].Equals("True");
        return res;
    }

    public void ReceiveStateAsString(string stateString)
    {
        StateSender stateSender = ParseState(stateString);

        // A message tagged with the same side as this device is only logged; otherwise the
        // received object replaces the stored peer state.
        if (stateSender.isMobileState && !isMobile)
        {
            mobState = stateSender.state;
            changedOtherState?.Invoke(mobState);
        }
        else if (!stateSender.isMobileState && isMobile)
        {
            pcState = stateSender.state;
            changedOtherState?.Invoke(pcState);
        }
        else
        {
            Debug.Log("SHOULDN'T RECEIVE SAME AS SELF");
        }
    }
}
