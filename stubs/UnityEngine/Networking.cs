// Stand-in for Unity's old multiplayer layer (UNET) as the trade screens use it: UnityEngine.Networking (NetworkManager,
// NetworkServer, NetworkClient, NetworkConnection, messages), its Match part (the matchmaker) and its NetworkSystem
// messages. The matchmaker and relay are the server stand-in's MatchRelay: every call is a plain HTTP request through the
// engine's web routing to https://match.relay.example/..., and each side fetches its queued messages ten times a second,
// handing them to the registered handlers on the frame loop. Two host processes meet by match name when the second one's
// GAME_SERVER is the first one's server stand-in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { }
    public enum NodeID : ushort { }
}

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    /// <summary>
    /// A message is written to and read from one string through the internal Write and Read, unlike
    /// Unity, where subclasses override Serialize and Deserialize with a NetworkWriter and
    /// NetworkReader.
    /// </summary>
    public class MessageBase
    {
        internal virtual string Write() { return ""; }
        internal virtual void Read(string value) { }
    }

    public class NetworkMessage
    {
        internal string value;
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { TMsg m = new TMsg(); m.Read(value); return m; }
    }

    // The requests to the relay, finished on the frame loop, and the mailboxes polled there.
    internal static class Relay
    {
        internal class Mailbox
        {
            public readonly string route; public readonly Action<WebExchange> onReply; public float next; public bool busy, closed;
            public Mailbox(NetworkID match, NodeID node, Action<WebExchange> onReply)
            {
                route = "poll?match=" + (ulong)match + "&node=" + (ushort)node;
                this.onReply = onReply;
                boxes.Add(this);
            }
        }

        static readonly List<(WebExchange x, Action<WebExchange> done)> pending = new List<(WebExchange, Action<WebExchange>)>();
        static readonly List<Mailbox> boxes = new List<Mailbox>();

        static Relay()
        {
            Engine.OnFrame += Step;
            Engine.OnReset += () => { pending.Clear(); boxes.Clear(); NetworkServer.Shutdown(); };
        }

        internal static void Ask(string route, WWWForm form, Action<WebExchange> done)
        {
            pending.Add((new WebExchange(form == null ? "GET" : "POST", "https://match.relay.example/" + route, form, null), done));
        }

        internal static string E(string s) { return Uri.EscapeDataString(s ?? ""); }
        internal static bool Ok(WebExchange x) { return x.error == null && x.code == 200; }
        internal static JsonElement Json(WebExchange x) { return Ok(x) ? JsonDocument.Parse(x.text).RootElement : default(JsonElement); }
        internal static string Info(WebExchange x) { return x.error ?? x.text; }

        internal static void Dispatch(Dictionary<short, NetworkMessageDelegate> handlers, JsonElement reply)
        {
            foreach (JsonElement m in reply.GetProperty("messages").EnumerateArray())
            {
                NetworkMessageDelegate h;
                if (handlers.TryGetValue(m.GetProperty("type").GetInt16(), out h)) Call(() => h(new NetworkMessage { value = m.GetProperty("value").GetString() }));
            }
        }

        static void Call(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static void Step()
        {
            foreach (var p in pending.ToList())
                if (p.x.isDone) { pending.Remove(p); if (p.done != null) Call(() => p.done(p.x)); }
            boxes.RemoveAll(b => b.closed);
            foreach (Mailbox b in boxes.Where(b => !b.busy && Time.unscaledTime >= b.next).ToList())
            {
                b.busy = true;
                Ask(b.route, null, x =>
                {
                    b.busy = false;
                    b.next = Time.unscaledTime + 0.1f;
                    if (!b.closed) b.onReply(x);
                });
            }
        }
    }

    public class NetworkConnection : IDisposable
    {
        internal NetworkID match;
        internal NodeID from, to;
        internal NetworkClient local;
        readonly Queue<WWWForm> outbox = new Queue<WWWForm>();
        bool sending;

        public bool isConnected { get; internal set; }

        // Messages leave one at a time, so that they arrive in the order sent.
        internal bool Send(short msgType, MessageBase msg)
        {
            if (!isConnected) return false;
            if (local != null)
            {
                NetworkMessageDelegate h;
                if (local.handlers.TryGetValue(msgType, out h)) h(new NetworkMessage { value = msg.Write() });
                return true;
            }
            WWWForm form = new WWWForm();
            form.AddField("type", msgType);
            form.AddField("value", msg.Write());
            outbox.Enqueue(form);
            Flush();
            return true;
        }

        void Flush()
        {
            if (sending || outbox.Count == 0) return;
            sending = true;
            Relay.Ask("send?match=" + (ulong)match + "&from=" + (ushort)from + "&to=" + (ushort)to, outbox.Dequeue(), x => { sending = false; Flush(); });
        }

        /// <summary>
        /// Only the flag is cleared: nothing is sent to the relay and no mailbox is closed, whereas
        /// Unity closes the connection at the transport level.
        /// </summary>
        public void Disconnect() { isConnected = false; }
        public void Dispose() { }
    }

    public class NetworkClient
    {
        internal readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        internal NetworkConnection connection;
        internal Relay.Mailbox box;

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
        public bool Send(short msgType, MessageBase msg) { return connection != null && connection.Send(msgType, msg); }

        internal void Connect(MatchInfo info)
        {
            connection = new NetworkConnection { match = info.networkId, from = info.nodeId, to = info.hostNode, isConnected = true };
            box = new Relay.Mailbox(info.networkId, info.nodeId, x =>
            {
                if (Relay.Ok(x)) Relay.Dispatch(handlers, Relay.Json(x));
                else { connection.isConnected = false; box.closed = true; }
            });
        }

        internal void Shutdown()
        {
            if (connection != null) connection.isConnected = false;
            if (box != null) box.closed = true;
        }
    }

    public static class NetworkServer
    {
        static readonly List<NetworkConnection> list = new List<NetworkConnection>();
        static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        static Relay.Mailbox box;

        public static bool active { get; private set; }
        // Index 0 is the host's own connection; the players who joined follow, and leave the list when they drop.
        public static ReadOnlyCollection<NetworkConnection> connections { get { return list.AsReadOnly(); } }

        public static bool Listen(MatchInfo matchInfo, int listenPort)
        {
            Shutdown();
            active = true;
            list.Add(new NetworkConnection { match = matchInfo.networkId, from = matchInfo.nodeId, to = matchInfo.nodeId, isConnected = true });
            box = new Relay.Mailbox(matchInfo.networkId, matchInfo.nodeId, x =>
            {
                JsonElement reply = Relay.Json(x);
                var peers = Relay.Ok(x) ? reply.GetProperty("peers").EnumerateArray().Select(p => (NodeID)p.GetUInt16()).ToList() : new List<NodeID>();
                foreach (NetworkConnection c in list.Skip(1).Where(c => !peers.Contains(c.to)).ToList()) { c.isConnected = false; list.Remove(c); }
                foreach (NodeID p in peers.Where(p => !list.Any(c => c.to == p)))
                    list.Add(new NetworkConnection { match = matchInfo.networkId, from = matchInfo.nodeId, to = p, isConnected = true });
                if (Relay.Ok(x)) Relay.Dispatch(handlers, reply);
            });
            return true;
        }

        internal static void Shutdown()
        {
            active = false;
            foreach (NetworkConnection c in list) c.isConnected = false;
            list.Clear();
            if (box != null) box.closed = true;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            bool sent = true;
            foreach (NetworkConnection c in list.ToList()) sent &= c.Send(msgType, msg);
            return sent;
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        static NetworkManager instance;
        /// <summary>
        /// On first access with no instance, this creates a GameObject carrying a NetworkManager,
        /// unlike Unity, where singleton is only the manager set up in Awake and stays null until
        /// one exists.
        /// </summary>
        public static NetworkManager singleton
        {
            get { return instance != null ? instance : (instance = new GameObject("NetworkManager").AddComponent<NetworkManager>()); }
        }

        public NetworkMatch matchMaker;
        public MatchInfo matchInfo;
        public NetworkClient client;

        public void StartMatchMaker() { matchMaker = new NetworkMatch(); }
        public void StopMatchMaker() { matchMaker = null; matchInfo = null; }

        public NetworkClient StartHost(MatchInfo info)
        {
            matchInfo = info;
            if (!NetworkServer.active) NetworkServer.Listen(info, 0);
            client = new NetworkClient();
            client.connection = NetworkServer.connections[0];
            client.connection.local = client;
            return client;
        }

        public NetworkClient StartClient(MatchInfo info)
        {
            matchInfo = info;
            client = new NetworkClient();
            client.Connect(info);
            return client;
        }

        public void StopServer() { NetworkServer.Shutdown(); }
        public void StopClient()
        {
            if (client != null) client.Shutdown();
            client = null;
        }
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        internal NodeID hostNode;
        public NetworkID networkId;
        public NodeID nodeId;

        internal MatchInfo(JsonElement reply)
        {
            if (reply.ValueKind != JsonValueKind.Object) return;
            networkId = (NetworkID)reply.GetProperty("networkId").GetUInt64();
            nodeId = (NodeID)reply.GetProperty("nodeId").GetUInt16();
            hostNode = (NodeID)reply.GetProperty("hostNodeId").GetUInt16();
        }
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId;
        public string name;

        internal MatchInfoSnapshot(JsonElement m)
        {
            networkId = (NetworkID)m.GetProperty("networkId").GetUInt64();
            name = m.GetProperty("name").GetString();
        }
    }

    public class NetworkMatch
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        /// <summary>
        /// Only the name, size and password reach the relay; the advertise flag, both addresses,
        /// the Elo score and the request domain are ignored, unlike Unity, whose matchmaker request
        /// carries them.
        /// </summary>
        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            Relay.Ask("create?name=" + Relay.E(matchName) + "&size=" + matchSize + "&password=" + Relay.E(matchPassword), null,
                x => callback(Relay.Ok(x), Relay.Info(x), new MatchInfo(Relay.Json(x))));
        }

        /// <summary>
        /// Only the name filter is sent: the page number, page size, private-match filter, Elo
        /// target and request domain are ignored, so the reply is not paged as Unity's is.
        /// </summary>
        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            Relay.Ask("list?filter=" + Relay.E(matchNameFilter), null, x =>
            {
                JsonElement reply = Relay.Json(x);
                var list = reply.ValueKind == JsonValueKind.Array ? reply.EnumerateArray().Select(m => new MatchInfoSnapshot(m)).ToList() : new List<MatchInfoSnapshot>();
                callback(Relay.Ok(x), Relay.Info(x), list);
            });
        }

        public void JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            Relay.Ask("join?match=" + (ulong)netId + "&password=" + Relay.E(matchPassword), null,
                x => callback(Relay.Ok(x), Relay.Info(x), new MatchInfo(Relay.Json(x))));
        }

        public void DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
        {
            Relay.Ask("destroy?match=" + (ulong)netId, null, x => callback(Relay.Ok(x), Relay.Info(x)));
        }

        public void DropConnection(NetworkID netId, NodeID dropNodeId, int requestDomain, BasicResponseDelegate callback)
        {
            Relay.Ask("drop?match=" + (ulong)netId + "&node=" + (ushort)dropNodeId, null, x => callback(Relay.Ok(x), Relay.Info(x)));
        }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class StringMessage : MessageBase
    {
        public string value;
        internal override string Write() { return value ?? ""; }
        internal override void Read(string s) { value = s; }
    }
}
