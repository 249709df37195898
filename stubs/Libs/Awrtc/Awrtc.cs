// Stand-in for the WebRTC call plug-in (Byn.Awrtc): the call API the app uses. The call itself is RelayCall.
using System;
using UnityEngine;

namespace Byn.Awrtc
{
    public interface ICall : IDisposable
    {
        event CallEventHandler CallEvent;
        void Configure(MediaConfig config);
        void Call(string address);
        void Send(string message);
        void SetMute(bool mute);
        void SetVolume(double volume);
        void Update();
    }

    public delegate void CallEventHandler(object sender, CallEventArgs e);

    public enum CallEventType { CallAccepted, CallEnded, Message, FrameUpdate }

    public class CallEventArgs : EventArgs
    {
        public CallEventType Type { get; private set; }
        public CallEventArgs(CallEventType type) { Type = type; }
    }

    public class CallEndedEventArgs : CallEventArgs
    {
        public CallEndedEventArgs() : base(CallEventType.CallEnded) { }
    }

    public class MessageEventArgs : CallEventArgs
    {
        public string Content { get; private set; }
        public MessageEventArgs(string content) : base(CallEventType.Message) { Content = content; }
    }

    // Frames are blank textures of the camera's size.
    public class FrameUpdateEventArgs : CallEventArgs
    {
        public Texture2D Frame { get; private set; }
        public bool IsRemote { get; private set; }
        public FrameUpdateEventArgs(Texture2D frame, bool isRemote) : base(CallEventType.FrameUpdate) { Frame = frame; IsRemote = isRemote; }
    }

    public class NetworkConfig
    {
        public string SignalingUrl;
    }

    public class MediaConfig
    {
        public int IdealWidth;
        public int IdealHeight;
    }
}

namespace Byn.Awrtc.Unity
{
    public class UnityCallFactory
    {
        public static UnityCallFactory Instance { get; } = new UnityCallFactory();

        public ICall Create(NetworkConfig config) { return new RelayCall(config); }

        // The stand-in carries no sound, so there is no speaker to switch to.
        public void SetLoudspeakerStatus(bool state) { }
    }
}
