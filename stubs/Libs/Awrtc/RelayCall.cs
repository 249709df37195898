// Stand-in for the WebRTC call plug-in (Byn.Awrtc): a call through the API stand-in's signaling relay
// (ws://<host>/signaling?room=<room>). The relay says "__peers <n>" to a newcomer, "__join" and "__leave" to the others;
// the peers add "frame <w>x<h>" (the size of their camera) and "msg <text>" (the app's messages). The call is accepted
// when the other peer is there and ends when it leaves. Events are raised during Update, on the engine thread.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Byn.Awrtc
{
    class RelayCall : ICall
    {
        readonly NetworkConfig config;
        readonly ClientWebSocket socket = new ClientWebSocket();
        readonly ConcurrentQueue<string> inbox = new ConcurrentQueue<string>();
        readonly byte[] buffer = new byte[16384];
        Task sending = Task.CompletedTask;
        Texture2D localFrame;
        bool localFrameNew;
        bool connected;
        bool disposed;

        public event CallEventHandler CallEvent;

        public RelayCall(NetworkConfig config) { this.config = config; }

        public void Configure(MediaConfig media)
        {
            localFrame = new Texture2D(media.IdealWidth, media.IdealHeight, TextureFormat.RGB24, false);
            localFrameNew = true;
        }

        // Joins the room; the relay's first word (how many peers are there) counts as pending work.
        public void Call(string address)
        {
            Uri uri = new Uri(config.SignalingUrl + "?room=" + Uri.EscapeDataString(address));
            EngineLoop.Background(() => Connect(uri), welcome =>
            {
                if (disposed || welcome == null) return;
                inbox.Enqueue(welcome);
                Task.Run(Receive);
            });
        }

        public void Send(string message) { Post("msg " + message); }

        // The stand-in carries no sound.
        public void SetMute(bool mute) { }
        public void SetVolume(double volume) { }

        public void Update()
        {
            if (localFrameNew)
            {
                localFrameNew = false;
                Raise(new FrameUpdateEventArgs(localFrame, false));
            }
            string text;
            while (!disposed && inbox.TryDequeue(out text)) Handle(text);
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            connected = false;
            socket.Abort();
            socket.Dispose();
        }

        // text null: the connection to the relay is gone.
        void Handle(string text)
        {
            if (text == "__join" || (text != null && text.StartsWith("__peers ") && text != "__peers 0"))
            {
                connected = true;
                Raise(new CallEventArgs(CallEventType.CallAccepted));
                if (localFrame != null) Post("frame " + localFrame.width + "x" + localFrame.height);
            }
            else if (text == "__leave" || text == null)
            {
                if (!connected) return;
                Dispose();
                Raise(new CallEndedEventArgs());
            }
            else if (text.StartsWith("frame "))
            {
                string[] size = text.Substring(6).Split('x');
                Raise(new FrameUpdateEventArgs(new Texture2D(int.Parse(size[0]), int.Parse(size[1]), TextureFormat.RGB24, false), true));
            }
            else if (text.StartsWith("msg ")) Raise(new MessageEventArgs(text.Substring(4)));
        }

        void Raise(CallEventArgs args)
        {
            if (CallEvent != null) CallEvent(this, args);
        }

        // Sends one after the other, in the order asked; only to a connected peer.
        void Post(string text)
        {
            if (connected) sending = SendAfter(sending, text);
        }

        async Task SendAfter(Task previous, string text)
        {
            await previous;
            try { await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None); }
            catch (Exception) { } // a dropped connection is reported by the receive loop
        }

        async Task<string> Connect(Uri uri)
        {
            try
            {
                await socket.ConnectAsync(uri, CancellationToken.None);
                return await ReceiveText();
            }
            catch (Exception e)
            {
                if (!disposed) Debug.LogWarning("Call: no signaling connection to " + uri + ": " + e.Message);
                return null;
            }
        }

        async Task Receive()
        {
            try
            {
                string text;
                while ((text = await ReceiveText()) != null) inbox.Enqueue(text);
            }
            catch (Exception) { } // the connection dropped, or Dispose closed it
            inbox.Enqueue(null);
        }

        // One whole text message; null when the relay closed the connection.
        async Task<string> ReceiveText()
        {
            MemoryStream message = new MemoryStream();
            WebSocketReceiveResult part;
            do
            {
                part = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                message.Write(buffer, 0, part.Count);
            } while (!part.EndOfMessage);
            return part.MessageType == WebSocketMessageType.Close ? null : Encoding.UTF8.GetString(message.ToArray());
        }
    }
}
