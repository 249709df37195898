// Stand-in for the video-call signaling network: ws://<host>/signaling?room=<room> relays text frames within a room.
// A newcomer gets "__peers <n>" (n = others already there), the others "__join"; when one leaves the others get "__leave".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    public class Relay
    {
        class Peer
        {
            public WebSocket Socket;
            readonly SemaphoreSlim gate = new SemaphoreSlim(1);

            public async Task Send(string text)
            {
                await gate.WaitAsync();
                try { await Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None); }
                catch (Exception) { } // a peer that went away meanwhile
                finally { gate.Release(); }
            }
        }

        readonly Dictionary<string, List<Peer>> rooms = new Dictionary<string, List<Peer>>();

        // On shutdown: drops every connection so that the server need not wait for the calls to end.
        public void CloseAll()
        {
            lock (rooms) foreach (Peer p in rooms.Values.SelectMany(peers => peers)) p.Socket.Abort();
        }

        List<Peer> Others(string room, Peer me)
        {
            lock (rooms) return rooms.TryGetValue(room, out List<Peer> peers) ? peers.Where(p => p != me).ToList() : new List<Peer>();
        }

        public async Task Handle(HttpContext http)
        {
            if (!http.WebSockets.IsWebSocketRequest)
            {
                http.Response.StatusCode = 400;
                return;
            }
            string room = http.Request.Query["room"].ToString();
            Peer me = new Peer { Socket = await http.WebSockets.AcceptWebSocketAsync() };
            List<Peer> others = Others(room, me);
            lock (rooms)
            {
                if (!rooms.ContainsKey(room)) rooms[room] = new List<Peer>();
                rooms[room].Add(me);
            }
            await me.Send("__peers " + others.Count);
            foreach (Peer p in others) await p.Send("__join");

            byte[] buffer = new byte[16384];
            try
            {
                while (true)
                {
                    using MemoryStream message = new MemoryStream();
                    WebSocketReceiveResult part;
                    do
                    {
                        part = await me.Socket.ReceiveAsync(buffer, CancellationToken.None);
                        message.Write(buffer, 0, part.Count);
                    } while (!part.EndOfMessage);
                    if (part.MessageType == WebSocketMessageType.Close) break;
                    if (part.MessageType != WebSocketMessageType.Text) continue;
                    string text = Encoding.UTF8.GetString(message.ToArray());
                    foreach (Peer p in Others(room, me)) await p.Send(text);
                }
            }
            catch (Exception) { } // the connection dropped

            lock (rooms)
            {
                rooms[room].Remove(me);
                if (rooms[room].Count == 0) rooms.Remove(room);
            }
            foreach (Peer p in Others(room, me)) await p.Send("__leave");
            if (me.Socket.State == WebSocketState.CloseReceived)
            {
                try { await me.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); } catch (Exception) { }
            }
        }
    }
}
