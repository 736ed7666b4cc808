// Stand-in for the matchmaker and relay servers of Unity's old multiplayer layer (UNET), for the host
// match.relay.example: matches made by name and password, listed by name, joined by id, and a queue of messages for each
// player (node) in a match, fetched by polling (routes: create, list, join, send, poll, drop, destroy). Kept in memory
// for the run; StubServer hands it its requests.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

public static class MatchRelay {
    public const string Host = "match.relay.example";

    record Message(int from, int type, string value);
    class Match { public ulong Id; public string Name, Password; public int Size; public ushort HostNode; public Dictionary<ushort, List<Message>> Nodes = new(); }

    static readonly object sync = new object();
    static readonly Dictionary<ulong, Match> matches = new Dictionary<ulong, Match>();
    static ulong lastMatch;
    static ushort lastNode;

    // Answers a request for the relay host (path is what follows the host, e.g. "/poll"); false for any other host.
    public static bool Handle(HttpListenerContext ctx, string host, string path) {
        if (!string.Equals(host, Host, StringComparison.OrdinalIgnoreCase)) return false;
        NameValueCollection q = ctx.Request.QueryString;
        NameValueCollection form;
        using (var sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) form = HttpUtility.ParseQueryString(sr.ReadToEnd());
        (int status, string body) r;
        lock (sync) r = Route(path.Trim('/').ToLowerInvariant(), q, form);
        byte[] bytes = Encoding.UTF8.GetBytes(r.body);
        try {
            ctx.Response.StatusCode = r.status;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        } catch (Exception) { }
        return true;
    }

    static (int, string) Route(string path, NameValueCollection q, NameValueCollection form) {
        ulong.TryParse(q["match"], out ulong id);
        ushort.TryParse(q["node"], out ushort node);
        matches.TryGetValue(id, out Match m);
        switch (path) {
            case "create": {
                m = new Match { Id = ++lastMatch, Name = q["name"] ?? "", Password = q["password"] ?? "", HostNode = ++lastNode };
                m.Size = int.TryParse(q["size"], out int size) && size > 0 ? size : 2;
                m.Nodes[m.HostNode] = new List<Message>();
                matches[m.Id] = m;
                return (200, Info(m, m.HostNode));
            }
            case "list": {
                string filter = q["filter"] ?? "";
                var found = matches.Values.Where(x => x.Name.Contains(filter, StringComparison.OrdinalIgnoreCase)).OrderByDescending(x => x.Id)
                    .Select(x => new { networkId = x.Id, name = x.Name });
                return (200, JsonSerializer.Serialize(found));
            }
            case "join":
                if (m == null) return (404, "match not found");
                if (m.Password != (q["password"] ?? "")) return (403, "wrong password");
                if (m.Nodes.Count >= m.Size) return (409, "match is full");
                m.Nodes[++lastNode] = new List<Message>();
                return (200, Info(m, lastNode));
            case "send": {
                ushort.TryParse(q["from"], out ushort from);
                ushort.TryParse(q["to"], out ushort to);
                if (m == null || !m.Nodes.ContainsKey(from) || !m.Nodes.TryGetValue(to, out var queue)) return (404, "connection not found");
                if (!int.TryParse(form["type"], out int type)) return (400, "no message type");
                queue.Add(new Message(from, type, form["value"] ?? ""));
                return (200, "ok");
            }
            case "poll": {
                if (m == null || !m.Nodes.TryGetValue(node, out var queue)) return (404, "connection not found");
                string reply = JsonSerializer.Serialize(new { peers = m.Nodes.Keys.Where(n => n != node), messages = queue });
                queue.Clear();
                return (200, reply);
            }
            case "drop":
                if (m == null || !m.Nodes.Remove(node)) return (404, "connection not found");
                if (node == m.HostNode) matches.Remove(id);
                return (200, "ok");
            case "destroy":
                return matches.Remove(id) ? (200, "ok") : (404, "match not found");
        }
        return (404, "unknown request");
    }

    static string Info(Match m, ushort node) {
        return JsonSerializer.Serialize(new { networkId = m.Id, nodeId = node, hostNodeId = m.HostNode });
    }
}
