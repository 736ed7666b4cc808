// Stand-in for the game's own web servers (settings, promo codes, jackpot, currency and rare-price lists, sign-in and
// nick, cloud save, trade invites) and for the outside services the game calls (the market price lookup, the image
// hosts, the connectivity pings). Requests arrive as <Url>/<host>/<path>?<query>; answers are computed from the request,
// the data files under server/ and what the clients sent earlier in this run (kept in memory).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

public class StubServer {
    class Player { public string Id, Token, Nick = "not_set", EqData, Data; }
    class Invite { public string From, To, Password; public DateTime Time; }
    record Reply(int Status, byte[] Body, string Type);

    static readonly JsonSerializerOptions Opt = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly Regex WearRx = new Regex(@"\((Factory New|Minimal Wear|Field-Tested|Well-Worn|Battle-Scarred)\)$");
    const int InviteValidSeconds = 30, PromoLimit = 10, PromoWindowSeconds = 60;
    const string EqSecret = "SECRET_PLACEHOLDER"; // the salt CloudSync puts into changeEQ's Cookie1

    readonly string dir = Path.Combine(AppContext.BaseDirectory, "server");
    readonly object sync = new object();
    readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
    readonly List<Invite> invites = new List<Invite>();
    readonly List<DateTime> promoRequests = new List<DateTime>();
    Dictionary<string, int> prices;                      // market name -> euro cents
    Dictionary<string, (int cents, double wear)> bases;  // "Weapon | Skin" -> a listed price and its wear factor
    HttpListener listener;

    public string Url { get; private set; }

    public static StubServer Start() {
        var s = new StubServer();
        s.prices = JsonSerializer.Deserialize<Dictionary<string, int>>(s.Read("prices.json"))
            .GroupBy(kv => Norm(kv.Key)).ToDictionary(g => g.Key, g => g.First().Value);
        s.bases = new Dictionary<string, (int, double)>();
        foreach (var kv in s.prices.Where(kv => !kv.Key.StartsWith("StatTrak ") && !kv.Key.StartsWith("Souvenir "))) {
            var m = WearRx.Match(kv.Key);
            s.bases.TryAdd(m.Success ? kv.Key[..m.Index].TrimEnd() : kv.Key, (kv.Value, Wear(m.Success ? m.Groups[1].Value : null)));
        }
        for (int i = 0; ; i++) {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var l = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try { l.Start(); s.listener = l; s.Url = "http://127.0.0.1:" + port; break; }
            catch (HttpListenerException) when (i < 5) { l.Close(); }
        }
        new Thread(s.Loop) { IsBackground = true }.Start();
        return s;
    }

    public void Stop() {
        listener.Close();
    }

    void Loop() {
        while (true) {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); } catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
        }
    }

    void Serve(HttpListenerContext ctx) {
        string raw = ctx.Request.RawUrl ?? "/";
        int qi = raw.IndexOf('?');
        string path = qi < 0 ? raw : raw[..qi];
        int s = path.IndexOf('/', 1);
        if (s > 0 && MatchRelay.Handle(ctx, path.Substring(1, s - 1), path.Substring(s))) return;
        Reply r;
        try {
            r = Route(path, Parse(qi < 0 ? "" : raw[(qi + 1)..], false), ReadForm(ctx.Request), ctx.Request);
        } catch (Exception e) {
            r = Text("server error: " + e.Message, 500);
        }
        Console.WriteLine("[server] " + ctx.Request.HttpMethod + " " + path + " -> " + r.Status);
        try {
            ctx.Response.StatusCode = r.Status;
            ctx.Response.ContentType = r.Type;
            ctx.Response.ContentLength64 = r.Body.Length;
            ctx.Response.OutputStream.Write(r.Body, 0, r.Body.Length);
            ctx.Response.Close();
        } catch (Exception) { }
    }

    Reply Route(string path, Dictionary<string, string> q, Dictionary<string, string> f, HttpListenerRequest req) {
        string p = path.ToLowerInvariant();
        string token = req.Headers["Token"] ?? "";
        if (p.EndsWith("/settings.php")) return new Reply(200, Encoding.UTF8.GetBytes(Settings(req)), "application/json");
        if (Regex.IsMatch(p, @"/crosspromotion/(android|ios|wp)\.json$"))
            return new Reply(200, Encoding.UTF8.GetBytes(JsonNode.Parse(Settings(req))["crosspromotion"].ToJsonString(Opt)), "application/json");
        if (p.EndsWith("/promocodes.php")) return Promo(Get(f, "CODE"));
        if (p.EndsWith("/jackpot.php") || p.EndsWith("/search.php")) return Jackpot(q);
        if (p.EndsWith("/currency.php")) return new Reply(200, Encoding.UTF8.GetBytes(Read("currency.json")), "application/json");
        if (p.EndsWith("raredata.json"))
            return Json(prices.Where(kv => kv.Value >= 5000).ToDictionary(kv => kv.Key, kv => kv.Value / 100));
        if (p.EndsWith("/market/priceoverview") || p.EndsWith("/market/priceoverview/")) {
            string name = Get(q, "market_hash_name");
            if (name == "") return Json(new { success = false });
            int c = Price(name);
            return Json(new { success = true, lowest_price = Euro(c - c / 20), median_price = Euro(c) });
        }
        if (p.EndsWith("/getprices.php")) {
            if (token == "") return Text("invalid token", 401);
            var list = Get(q, "skins").Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(b => Encoding.UTF8.GetString(Convert.FromBase64String(b.Replace(' ', '+'))))
                .Select(n => new Dictionary<string, int> { { n, Price(n) } }).ToList();
            return Json(new { prices = list });
        }
        if (p.EndsWith("_auth.php")) return SignIn(Get(q, "code") != "" ? Get(q, "code") : Get(q, "playerID"));
        if (p.EndsWith("/testing/status.php")) {
            int code = int.TryParse(Get(q, "code"), out int c) && c >= 200 && c < 600 ? c : 400;
            return Text("status " + code, code);
        }
        if (p.EndsWith("blank.html")) return Text("");
        if (p.EndsWith("success.html")) return Text("<HTML><HEAD><TITLE>Success</TITLE></HEAD><BODY>Success</BODY></HTML>");
        // Every image request on any host gets a blank white PNG here, where a real image host
        // serves the picture itself. The size comes from a "<w>x<h>" in the path, clamped to
        // 1..2048 a side, or is 1x1 when the path has none.
        if (Regex.IsMatch(p, @"\.(png|jpe?g|gif|webp)$|/img/|/avatar")) {
            var m = Regex.Match(p, @"(\d{1,4})x(\d{1,4})");
            return new Reply(200, Png(m.Success ? int.Parse(m.Groups[1].Value) : 1, m.Success ? int.Parse(m.Groups[2].Value) : 1), "image/png");
        }
        lock (sync) {
            if (p.EndsWith("/logout.php")) return LogOut(Get(q, "playerID"), Get(q, "access_token"));
            if (p.EndsWith("/setnick.php")) return SetNick(Get(q, "playerID"), Get(q, "nick"), token);
            if (p.EndsWith("/sendeq.php")) return SendEQ(f, token, req.Headers["Cookie1"] ?? "");
            if (p.EndsWith("/changeeq.php")) return ChangeEQ(f, token, req.Headers["Cookie1"] ?? "");
            if (p.EndsWith("/geteq.php")) return GetEQ(Get(q, "playerID"), token);
            if (p.EndsWith("/getinvites.php")) return GetInvites(Get(q, "playerID"), token);
            if (p.EndsWith("/sendinvite.php")) return SendInvite(Get(f, "playerID"), Get(f, "invitedNick"), Get(f, "password"), token);
        }
        return Text("not found", 404);
    }

    // ---- settings, promo codes, price lists ----

    string Settings(HttpListenerRequest req) {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        return Regex.Replace(Read("settings.json"), "\"\\{now\\+(\\d+)\\}\"", m => (now + long.Parse(m.Groups[1].Value)).ToString()) // an end time from now
            .Replace("\"{now}\"", now.ToString())
            .Replace("{today}", DateTime.Now.ToString("dd/MM")) // formatted as BannerOperator formats today
            .Replace("{ip}", req.RemoteEndPoint.Address.ToString());
    }

    Reply Promo(string code) {
        lock (sync) {
            DateTime now = DateTime.UtcNow;
            promoRequests.RemoveAll(t => (now - t).TotalSeconds > PromoWindowSeconds);
            promoRequests.Add(now);
            if (promoRequests.Count > PromoLimit) return Json(new { status = 401, respond = "" });
        }
        var codes = JsonNode.Parse(Read("promocodes.json")).AsObject();
        if (code != "" && codes.TryGetPropertyValue(code, out JsonNode reward))
            return Json(new { status = 200, respond = reward.ToJsonString(Opt) });
        return Json(new { status = 400, respond = "" });
    }

    Reply Jackpot(Dictionary<string, string> q) {
        int threshold = int.TryParse(Get(q, "expensive_treshold"), out int t) ? t : 3500;
        int count = int.TryParse(Get(q, "expensive_count"), out int n) ? Math.Max(0, n) : 0;
        double usd = JsonNode.Parse(Read("currency.json"))["USD"].GetValue<double>();
        var all = prices.Select(kv => (name: kv.Key, cents: (int)Math.Round(kv.Value * usd))).OrderBy(x => x.cents).ToList();
        var exp = all.Where(x => x.cents >= threshold).ToList();
        return Json(new {
            cheap = all.Where(x => x.cents < threshold).Select(x => new Dictionary<string, int> { { x.name, x.cents } }).ToList(),
            expensive = Enumerable.Range(0, exp.Count == 0 ? 0 : count).Select(i => new Dictionary<string, int> { { exp[i % exp.Count].name, exp[i % exp.Count].cents } }).ToList()
        });
    }

    // Euro cents of a market name: the table, else a listed wear of the same skin, else a stable hash of the name.
    int Price(string name) {
        string n = Norm(name);
        if (prices.TryGetValue(n, out int listed)) return listed;
        bool st = n.StartsWith("StatTrak "), sv = n.StartsWith("Souvenir ");
        string core = st || sv ? n[9..] : n;
        var m = WearRx.Match(core);
        string b = m.Success ? core[..m.Index].TrimEnd() : core;
        double wear = Wear(m.Success ? m.Groups[1].Value : null), price;
        if (bases.TryGetValue(b, out var e)) {
            price = e.cents / e.wear * wear;
        } else {
            uint h = 2166136261;
            foreach (byte x in Encoding.UTF8.GetBytes(b)) h = (h ^ x) * 16777619;
            bool rare = Regex.IsMatch(b.Split(" | ")[0], "Knife|Karambit|Bayonet|Daggers|Gloves|Wraps");
            price = (rare ? 5000 + h % 45000 : 5 + h % 2500) * wear;
        }
        return Math.Max(1, (int)Math.Round(price * (st ? 2 : sv ? 1.5 : 1)));
    }

    static double Wear(string w) {
        switch (w) {
            case "Factory New": return 1.6;
            case "Minimal Wear": return 1.25;
            case "Well-Worn": return 0.85;
            case "Battle-Scarred": return 0.7;
            default: return 1;
        }
    }

    static string Norm(string name) => Regex.Replace(name.Replace("★", "").Replace("™", ""), @"\s+", " ").Trim();

    static string Euro(int cents) => cents / 100 + "," + (cents % 100).ToString("00") + "€";

    // ---- sign-in, nick, cloud save, trade invites (all but SignIn are called under the lock) ----

    Reply SignIn(string id) {
        if (id == "") return Text("invalid code", 401);
        lock (sync) {
            bool isNew = !players.TryGetValue(id, out Player pl);
            if (isNew) players[id] = pl = new Player { Id = id };
            pl.Token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
            return Json(new { token = pl.Token, nick = pl.Nick, is_new = isNew });
        }
    }

    Player Authorized(string id, string token) {
        return players.TryGetValue(id ?? "", out Player pl) && pl.Token != null && pl.Token == token ? pl : null;
    }

    Reply LogOut(string id, string token) {
        Player pl = Authorized(id, token);
        if (pl == null) return Text("invalid token", 401);
        pl.Token = null;
        return Text("ok");
    }

    Reply SetNick(string id, string nick, string token) {
        Player pl = Authorized(id, token);
        if (pl == null) return Text("invalid token", 401);
        if (nick.Length < 2 || nick.Length > 30 || !Regex.IsMatch(nick, "^[a-zA-Z0-9]+$")) return Text("invalid nick", 401);
        if (players.Values.Any(o => o != pl && string.Equals(o.Nick, nick, StringComparison.OrdinalIgnoreCase))) return Text("not unique nick", 401);
        pl.Nick = nick;
        return Text("ok");
    }

    Reply SendEQ(Dictionary<string, string> f, string token, string cookie) {
        Player pl = Authorized(Get(f, "playerID"), token);
        if (pl == null) return Text("invalid token", 401);
        if (!cookie.Equals(Md5(Reverse(Get(f, "timestamp"))), StringComparison.OrdinalIgnoreCase)) return Text("invalid cookie", 401);
        if (f.ContainsKey("eqdata")) pl.EqData = f["eqdata"];
        if (f.ContainsKey("data")) pl.Data = f["data"];
        return Text("ok");
    }

    Reply ChangeEQ(Dictionary<string, string> f, string token, string cookie) {
        Player pl = Authorized(Get(f, "playerID"), token);
        if (pl == null) return Text("invalid token", 401);
        string add = Get(f, "add"), remove = Get(f, "remove");
        if (!cookie.Equals(Md5(Reverse(add + remove + EqSecret)), StringComparison.OrdinalIgnoreCase)) return Text("invalid cookie", 401);
        if (pl.EqData == null || !pl.EqData.StartsWith("=2") || pl.EqData.Length < 34) return Text("old format", 401);
        var items = Chunks(pl.EqData[2..^32]);
        foreach (string s in Chunks(remove)) items.Remove(s);
        items.AddRange(Chunks(add));
        string eq = string.Concat(items);
        pl.EqData = "=2" + eq + Reverse(Md5(eq)); // the layout of Inventory.CompressString
        if (f.ContainsKey("data")) pl.Data = f["data"];
        return Text("ok");
    }

    Reply GetEQ(string id, string token) {
        if (!players.ContainsKey(id)) return Text("user not found", 401);
        Player pl = Authorized(id, token);
        if (pl == null) return Text("invalid token", 401);
        if (pl.EqData == null && pl.Data == null) return Text("no eq", 401);
        return Json(new { eqdata = pl.EqData ?? "=2" + Reverse(Md5("")), data = pl.Data ?? "0;0;0" });
    }

    Reply GetInvites(string id, string token) {
        Player pl = Authorized(id, token);
        if (pl == null) return Text(players.ContainsKey(id) ? "invalid token" : "player not found", 401);
        invites.RemoveAll(i => (DateTime.UtcNow - i.Time).TotalSeconds > InviteValidSeconds);
        var list = invites.Where(i => i.To == id).Select(i => new { nick = players[i.From].Nick, password = i.Password }).ToList();
        return Json(new { invites = list });
    }

    Reply SendInvite(string id, string nick, string password, string token) {
        Player pl = Authorized(id, token);
        if (pl == null) return Text("invalid token", 401);
        Player to = players.Values.FirstOrDefault(o => o != pl && string.Equals(o.Nick, nick, StringComparison.OrdinalIgnoreCase));
        if (to == null || nick == "not_set") return Text("player not found", 401);
        invites.RemoveAll(i => (DateTime.UtcNow - i.Time).TotalSeconds > InviteValidSeconds);
        if (invites.Any(i => i.From == id)) return Text("another invitation is active", 401);
        invites.Add(new Invite { From = id, To = to.Id, Password = password, Time = DateTime.UtcNow });
        return Text("ok");
    }

    // ---- helpers ----

    string Read(string file) => File.ReadAllText(Path.Combine(dir, file));

    static string Get(Dictionary<string, string> d, string key) => d.TryGetValue(key, out string v) ? v : "";

    static List<string> Chunks(string s) => Enumerable.Range(0, s.Length / 4).Select(i => s.Substring(i * 4, 4)).ToList();

    static string Reverse(string s) { char[] c = s.ToCharArray(); Array.Reverse(c); return new string(c); }

    static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));

    static Reply Text(string s, int status = 200) => new Reply(status, Encoding.UTF8.GetBytes(s), "text/plain; charset=utf-8");

    static Reply Json(object o) => new Reply(200, JsonSerializer.SerializeToUtf8Bytes(o, Opt), "application/json");

    static Dictionary<string, string> Parse(string s, bool plusIsSpace) {
        var d = new Dictionary<string, string>();
        foreach (string pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
            int i = pair.IndexOf('=');
            string k = i < 0 ? pair : pair[..i], v = i < 0 ? "" : pair[(i + 1)..];
            if (plusIsSpace) { k = k.Replace('+', ' '); v = v.Replace('+', ' '); }
            d[Uri.UnescapeDataString(k)] = Uri.UnescapeDataString(v);
        }
        return d;
    }

    // A urlencoded or multipart (WWWForm) body; multipart is recognised by the body itself, since callers may
    // override the content type header.
    static Dictionary<string, string> ReadForm(HttpListenerRequest req) {
        if (!req.HasEntityBody) return new Dictionary<string, string>();
        string body;
        using (var sr = new StreamReader(req.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
        if (!body.StartsWith("--")) return Parse(body.Trim(), true);
        var d = new Dictionary<string, string>();
        string boundary = body[..body.IndexOf("\r\n")];
        foreach (string part in body.Split(boundary)) {
            int h = part.IndexOf("\r\n\r\n");
            var name = Regex.Match(h < 0 ? "" : part[..h], "name=\"([^\"]*)\"");
            if (!name.Success) continue;
            string v = part[(h + 4)..];
            d[name.Groups[1].Value] = v.EndsWith("\r\n") ? v[..^2] : v;
        }
        return d;
    }

    // A blank white PNG; the size is taken from a "<w>x<h>" in the path (1x1 otherwise).
    static byte[] Png(int w, int h) {
        w = Math.Clamp(w, 1, 2048); h = Math.Clamp(h, 1, 2048);
        byte[] pixels = new byte[(w * 4 + 1) * h];
        for (int i = 0; i < pixels.Length; i++) pixels[i] = i % (w * 4 + 1) == 0 ? (byte)0 : (byte)255;
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(pixels, 0, pixels.Length);
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(png, "IHDR", BigEndian(w).Concat(BigEndian(h)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data) {
        byte[] td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        uint crc = 0xFFFFFFFF;
        foreach (byte b in td) {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        s.Write(BigEndian(data.Length));
        s.Write(td);
        s.Write(BigEndian((int)~crc));
    }

    static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
}
