/*
 * Plays a trade between two players through a StubServer. A Partner acts as the second player over
 * HTTP against the auth and invite endpoints and the match relay, while a HostRun drives the game.
 * A background task polls until the host's room and an invite both exist, joins, waits for the
 * host's deposit, answers with two copies of the host's skin and waits for the confirmation.
 * Meanwhile the host opens a case, keeps the skin, handles the lobby and invites, deposits the
 * skin and confirms. TradeDepositTests checks the deposit parser alone in process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class TradeTests
{
    /// <summary>
    /// One HttpClient shared by every Partner; Get sends each request synchronously.
    /// </summary>
    static readonly HttpClient http = new HttpClient();

    // The other player, as its game would talk to the server stand-in and the match relay.
    class Partner
    {
        readonly string url, id, token;
        /// <summary>
        /// All three stay zero until the partner joins a room, and Send and Receive build their
        /// relay routes from them.
        /// </summary>
        public ulong match;
        public ushort node, host;

        public Partner(string url, string id, string nick)
        {
            this.url = url;
            this.id = id;
            // The id doubles as the sign-in code, and the returned token authorises the nick
            // change and the later invite calls.
            token = Json(Get("/api.efezgames.example/auth/caseopener_auth.php?code=" + id)).GetProperty("token").GetString();
            Get("/api.efezgames.example/auth/setNick.php?playerID=" + id + "&nick=" + nick, token);
        }

        public string Get(string path, string token = null, Dictionary<string, string> form = null)
        {
            var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url + path);
            if (token != null) req.Headers.Add("token", token);
            if (form != null) req.Content = new FormUrlEncodedContent(form);
            // Returns the status, a space and the body, such as "200 {...}", so callers can test
            // the prefix.
            using (var res = http.Send(req)) return (int)res.StatusCode + " " + res.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Substring(4) drops the three-digit status and its space, so the rest must be JSON or
        /// Parse throws.
        /// </summary>
        public static JsonElement Json(string reply) { return JsonDocument.Parse(reply.Substring(4)).RootElement; }

        public void Invite(string nick)
        {
            Get("/api.efezgames.example/endpoints/sendInvite.php", token,
                new Dictionary<string, string> { { "playerID", id }, { "invitedNick", nick }, { "password", "p" } });
        }

        public string Invites() { return Get("/api.efezgames.example/endpoints/getInvites.php?playerID=" + id, token); }
        public string Relay(string route, Dictionary<string, string> form = null) { return Get("/match.relay.example/" + route, null, form); }

        public void Send(int type, string value)
        {
            // Routes the message from this partner's node to the host's node in the joined match;
            // the type number tells the host what the value holds.
            Relay("send?match=" + match + "&from=" + node + "&to=" + host,
                new Dictionary<string, string> { { "type", type.ToString() }, { "value", value } });
        }

        // Waits for a message of this type from the host; null when the match ended first.
        public string Receive(int type)
        {
            // Polls every 100 ms for up to 600 rounds, about a minute. A reply that is not 200
            // means the match is gone, so it returns null.
            for (int i = 0; i < 600; i++, Thread.Sleep(100))
            {
                string reply = Relay("poll?match=" + match + "&node=" + node);
                if (!reply.StartsWith("200")) return null;
                // Within one poll, the first message of the wanted type is returned and the others
                // in that reply are passed over.
                foreach (JsonElement m in Json(reply).GetProperty("messages").EnumerateArray())
                    if (m.GetProperty("type").GetInt32() == type) return m.GetProperty("value").GetString();
            }
            return null;
        }
    }

    [Fact]
    public async Task TwoPlayersTradeFromTheLobbyWhileTheMenuKeepsTheClosedBeta()
    {
        StubServer server = StubServer.Start();
        try
        {
            // Registers player1 under the nick Trader1, the nick the partner's room lookups filter
            // on.
            new Partner(server.Url, "player1", "Trader1");
            Partner rival = new Partner(server.Url, "rival", "Rival");
            rival.Invite("Trader1");

            // The rival joins the room the host makes for it, named after the host's nick, and trades two copies of
            // the host's skin (other wear and flags) for it.
            string hostDeposit = null, confirmed = null;
            bool roomKept = false;
            Task partner = Task.Run(() =>
            {
                // At most 900 rounds of 100 ms, ending once match is set. A round is skipped until
                // both a room named Trader1 and an invite are listed.
                for (int i = 0; i < 900 && rival.match == 0; i++, Thread.Sleep(100))
                {
                    JsonElement list = Partner.Json(rival.Relay("list?filter=Trader1"));
                    JsonElement invite = Partner.Json(rival.Invites()).GetProperty("invites").EnumerateArray().FirstOrDefault();
                    if (list.GetArrayLength() == 0 || invite.ValueKind != JsonValueKind.Object) continue;
                    Assert.Equal("Trader1", list[0].GetProperty("name").GetString());
                    JsonElement joined = Partner.Json(rival.Relay("join?match=" + list[0].GetProperty("networkId").GetUInt64() +
                        "&password=" + invite.GetProperty("password").GetString()));
                    rival.node = joined.GetProperty("nodeId").GetUInt16();
                    rival.host = joined.GetProperty("hostNodeId").GetUInt16();
                    // match is set last, so the loop ends only after node and host are filled in.
                    rival.match = joined.GetProperty("networkId").GetUInt64();
                }
                // Type 90 carries the host's deposit; a null here fails the NotNull check later.
                hostDeposit = rival.Receive(90);
                // The first two characters of the decompressed deposit are the host skin's code,
                // so the reply reuses that skin.
                string code = Inventory.DecompressString(hostDeposit).Substring(0, 2);
                // Two entries of code, wear digit and flags digit: wear 0 with no flags, then wear
                // 4 with flags 1, the jackpot bit.
                rival.Send(91, Inventory.CompressString(code + "00" + code + "41"));
                rival.Send(95, "");
                confirmed = rival.Receive(96);
                Thread.Sleep(2000); // the host keeps the room until the rival leaves it
                roomKept = Partner.Json(rival.Relay("list?filter=Trader1")).GetArrayLength() == 1;
                // Leaving the match lets the host close the room, which the last assertion checks.
                rival.Relay("drop?match=" + rival.match + "&node=" + rival.node);
            });

            HostRun host = new HostRun();
            host.Settings["GAME_SERVER"] = server.Url;
            string log = host.Run("wait 6", "call GameManager openTradeLobbyTab", "show ToastCanvas/Toast",
                "call GameManager openTab 2", "wait 1", "call \"case_Chroma Case\" prepareOpening", "wait 1",
                "call OpeningPrepare startOpening", "wait 12", "call OpeningResult save", "wait 1",
                "call GameManager openTab 19", "call Canvas/TradeLobby RefreshButton", "wait 2", "call Canvas/TradeLobby RefreshButton", "wait 2",
                "show Canvas/TradeLobby/Invitations",
                "set Canvas/TradeLobby/inviteNickInput Nobody", "call Canvas/TradeLobby InviteButton -1", "wait 1", "show ToastCanvas/Toast",
                "set Canvas/TradeLobby/inviteNickInput Rival", "call Canvas/TradeLobby InviteButton -1", "wait 3", "show ToastCanvas/Toast",
                "call GameManager openTab 20", "call Canvas/TradeExchange EditDepositButton", "wait 1", "click skin_0",
                "call SkinInspect addToJackpot", "call GameManager inventoryBackPressed", "wait 4",
                "show Canvas/TradeExchange/Remote", "call Canvas/TradeExchange SetReadyButtonCallback", "wait 1",
                "call MSG(Clone) Press YES", "wait 4", "call GameManager openTab 16", "wait 1", "show Canvas/NewInventory/Scroll/skinPanel");
            // The host run is already over; the partner gets 10 more seconds, or WaitAsync throws
            // a TimeoutException.
            await partner.WaitAsync(TimeSpan.FromSeconds(10));

            string[] toasts = Regex.Matches(log, "Toast: Text \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();
            // The beta toast appears at the lobby call and again after the invite to Rival; the
            // unknown nick gets "Player not found.".
            Assert.Equal(new[] { "Closed beta testing stage. You don't have access.", "Player not found.",
                "Closed beta testing stage. You don't have access." }, toasts);
            Assert.Matches("Invitation\\(Clone\\): Button\\n +GameObject: Text \"Rival\"", log);
            Assert.Single(Regex.Matches(log, @"Invitation\(Clone\)")); // the first refresh's entry is gone
            Assert.NotNull(hostDeposit);
            Assert.NotNull(confirmed);
            Assert.True(roomKept);
            Assert.Equal(2, Regex.Matches(log, "^ +Skin\\(Clone\\)$", RegexOptions.Multiline).Count); // the rival's two skins
            // In this plain string, \\n is a backslash and an n, so the log must hold those two
            // characters as text. In the Matches pattern above, the regex reads \n as a newline.
            Assert.Contains("OnDisconnect\\nsuccess: True", log);
            Assert.Equal(2, Regex.Matches(log, @"^  skin_\d+: ItemFrame", RegexOptions.Multiline).Count); // one given, two got
            Assert.DoesNotContain("[Exception]", log);
            Assert.DoesNotContain("[Error]", log);
            Assert.Equal(0, Partner.Json(rival.Relay("list?filter=Trader1")).GetArrayLength()); // the room is gone
        }
        finally { server.Stop(); }
    }
}

[Collection("engine")]
public class TradeDepositTests
{
    [Fact]
    public void ThePartnersDepositStringGivesSkinsWearAndFlagsAndABrokenOneIsIgnored()
    {
        Stage.Fresh();
        List<Skin> skins = Stage.LoadCase("hydra").getSkins();
        SkinsRegistration.startRegistration();
        TradeRemoteDepositController remote = new GameObject("Remote").AddComponent<TradeRemoteDepositController>();
        remote.skinGameObject = new GameObject("Skin");
        remote.skinGameObject.transform.SetParent(new GameObject("List").transform);
        remote.skinGameObject.SetActive(false);
        Engine.StartScene();
        // a and b are the registered codes of the case's first and third skins.
        string a = SkinsRegistration.getSkinDataByID(skins[0].getID()).code, b = SkinsRegistration.getSkinDataByID(skins[2].getID()).code;

        // code, wear digit (SkinCondition), flags digit (StatTrak, souvenir, jackpot as the bits 4, 2, 1)
        remote.UpdateDeposit(Inventory.CompressString(a + "04" + b + "43"), "12.5");
        Skin[] got = remote.deposit;
        Assert.Equal(new[] { "AWP Oni Taiji BATTLE_SCARRED True False False RED", "M4A4 Hellfire FACTORY_NEW False True True PINK" },
            got.Select(s => s.weapon + " " + s.skinName + " " + s.getCondition() + " " + s.isStatTrak() + " " + s.isSouvenir() + " " +
                s.isFromJackpot() + " " + s.rarity));
        Assert.Equal("12.5$", remote.depositValueText.text);
        // The list holds the hidden template plus one copy per deposited skin: 1 + 2 = 3.
        Assert.Equal(3, remote.skinGameObject.transform.parent.childCount);

        // Each broken string leaves the very same array in place, so a bad entry drops the whole
        // update rather than part of it. The cases are a code missing its digits, an unknown code,
        // a non-digit wear or flags, and a good entry followed by an unknown code.
        foreach (string broken in new[] { a + "0", "~~00", a + "x0", a + "0x", a + "00" + "~~00" })
        {
            remote.UpdateDeposit(Inventory.CompressString(broken), "1");
            Assert.Same(got, remote.deposit);
        }
        // An empty string is valid and clears the deposit.
        remote.UpdateDeposit(Inventory.CompressString(""), "0");
        Assert.Empty(remote.deposit);
    }
}
