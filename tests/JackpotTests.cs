/*
 * Tests the jackpot. JackpotTests plays one full round in the host after redeeming two promo
 * codes. JackpotRuleTests run the whole scene in this process through CasinoScene, building bots
 * with Bot and skins with CasinoScene.Skin. CasinoScene.Run advances game time at 25 times speed,
 * and CasinoScene.Log collects every log message so the tests can look for phase messages.
 * loseStreak and winStreak are static on JackpotManager, so the tests that depend on them reset
 * them first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The jackpot: a round in the host, and the draw, the deposit limits and the round's phases in this process.
public class JackpotTests
{
    /// <summary>
    /// The host test redeems the first two of these through Redeem.
    /// </summary>
    public static readonly string[] Codes = { "EXPBOOST0500", "SKINS4FREE01", "COINS1000ABC" };

    // Enters promo codes as a player would (each one sends the player to the options tab).
    public static IEnumerable<string> Redeem(params string[] codes)
    {
        // Four commands per code: open tab 21, type the code, check it, wait one second.
        return codes.SelectMany(c => new[] { "call GameManager openTab 21", "set Canvas/Codes/codeInput " + c, "call Canvas/Codes CheckCodeButton", "wait 1" });
    }

    [Fact]
    public void ARoundInTheHostDrawsAWinnerAndSettlesThePot()
    {
        HostRun host = new HostRun();
        // Opening the jackpot before any code shows the rank toast. After the codes, the 2€ AWP
        // alone is refused as too small, then a second deposit lets the player join. The 95 s wait
        // lets the round run to its end.
        string log = host.Run(new[] { "wait 6", "call GameManager openJackpotTab", "show ToastCanvas/Toast" }
            .Concat(Redeem(Codes[0], Codes[1])).Concat(new[] {
            "call GameManager openJackpotTab", "wait 1", "call Canvas/Jackpot changeDeposit", "wait 1",
            "click skinPanel/1", "wait 1", "call SkinInspect addToJackpot", "key Escape", "wait 1", // the AWP: 2€
            "call Canvas/Jackpot joinToPool", "show ToastCanvas/Toast",
            "call Canvas/Jackpot changeDeposit", "wait 1", "click skinPanel/0", "wait 1", "call SkinInspect addToJackpot", "key Escape", "wait 1",
            "call Canvas/Jackpot joinToPool", "wait 1", "show Canvas/Jackpot/2/3", "call Canvas/Jackpot showWindow True", "wait 1",
            "show Canvas/Jackpot/PlayersWindow/Panel/Scroll/List", "wait 95", "show MSG(Clone)", "call GameManager openTab 7", "wait 1",
            "show Canvas/Stats/Values/11" }).ToArray());
        Assert.Contains("Toast: Text \"Jackpot unlocks at rank Silver II.\"", log);
        Assert.Contains("Toast: Text \"Your deposit is too small. The minimum is 10€\"", log);
        Assert.Matches("GameObject: Text \"[0-9.]+%\"", log); // the player's chance
        Assert.Contains("GameObject: Text \"Player1\"", log);
        // Exactly one round started. The pattern matches the game's spelling of its log line.
        Assert.Single(Regex.Matches(log, "Staring Jackpot!"));
        Assert.Contains("Removed 2 skins", log);
        Match pot = Regex.Match(log, @"Bot Player1 entered Jackpot by chance (\d+)%");
        Assert.True(pot.Success);
        // The winner is drawn at random, so each outcome has its own checks on the inventory and
        // the stats counters.
        if (log.Contains("Our player wins the pool!"))
        {
            Assert.Matches(@"Added (\d\d) skins", log);
            Assert.Contains("Title: Text \"You won!\"", log);
            Assert.Contains("GameObject: Text \"1/1\"", log);
        }
        else
        {
            Assert.Contains("ws: 0, ls:1", log);
            Assert.Contains("GameObject: Text \"0/1\"", log);
        }
        Assert.DoesNotContain("[Exception]", log);

        // Same data folder, so the same player, now started offline.
        host.Settings["GAME_OFFLINE"] = "1"; // the same player, offline
        log = host.Run("wait 6", "call GameManager openJackpotTab", "wait 1", "show ToastCanvas/Toast");
        Assert.Contains("Toast: Text \"You are offline. Connect to the internet to play this mode.\"", log);
    }
}

[Collection("engine")]
public class JackpotRuleTests
{
    static JackpotBot Bot(string nick, params float[] prices)
    {
        JackpotBot bot = new JackpotBot();
        bot.setNick(nick);
        // Every bot skin is marked as bot-owned.
        foreach (float p in prices) bot.skins.Add(CasinoScene.Skin(p, true));
        return bot;
    }

    [Fact]
    public void TheDrawIsWeightedByStake()
    {
        CasinoScene.Start();
        JackpotDraw draw = CasinoScene.Find<JackpotDraw>("Canvas/JackpotDraw/roller");
        // The drawn winner is private and is read through reflection after each draw.
        FieldInfo winner = typeof(JackpotDraw).GetField("winner", BindingFlags.NonPublic | BindingFlags.Instance);
        JackpotManager.loseStreak = 0;
        TabManager.getInstance().openTab(TabManager.JACKPOT_DRAW);
        // Stakes of 75€, 25€ and 0.1€ give Big about 75% of 100.1€, or roughly 225 wins in 300.
        // The 0.1€ stake must never win.
        JackpotBot big = Bot("Big", 50, 25), small = Bot("Small", 25), none = Bot("None", 0.1f);
        Dictionary<string, int> wins = new Dictionary<string, int> { { "Big", 0 }, { "Small", 0 }, { "None", 0 } };
        for (int i = 0; i < 300; i++)
        {
            draw.startDraw(new List<JackpotBot> { big, small, none });
            wins[((JackpotBot)winner.GetValue(draw)).getNick()]++;
        }
        Assert.Equal(0, wins["None"]);
        Assert.InRange(wins["Big"], 190, 260); // 75% of 300
    }

    [Fact]
    public void TheWinnerTakesEverySkinOfThePotAndALossAddsNothing()
    {
        CasinoScene.Start();
        JackpotDraw draw = CasinoScene.Find<JackpotDraw>("Canvas/JackpotDraw/roller");
        Inventory eq = Inventory.getInstance();
        JackpotManager.loseStreak = JackpotManager.winStreak = 0;
        TabManager.getInstance().openTab(TabManager.JACKPOT_DRAW);
        // 900€ against the bot's 3€. The player's skin is marked as not bot-owned, so after
        // winning the inventory holds it plus the bot's two skins, both flagged as from the
        // jackpot.
        JackpotBot player = Bot("Player", 900);
        player.playerDeputy = true;
        player.skins[0].setBotOwnership(false);
        draw.startDraw(new List<JackpotBot> { player, Bot("Bot", 1, 2) }); // 0 tickets for the bot
        // Eleven game seconds let the draw finish and show its result box.
        CasinoScene.Run(11);
        Assert.Equal(3, eq.getSkins().Count);
        Assert.Equal(2, eq.getSkins().Count(s => s.isFromJackpot()));
        Assert.Equal("You won!", CasinoScene.Find<Text>("MSG(Clone)/Title").text);
        Assert.Equal(1, SecuredData.getSecuredData(StatsManager.getInstance().jackpotsWon));
        Assert.Equal(1, JackpotManager.winStreak);

        // Closes the win message before the second round.
        PoqXert.MessageBox.MsgBox.Close();
        TabManager.getInstance().openTab(TabManager.JACKPOT_DRAW);
        player = Bot("Player", 1);
        player.playerDeputy = true;
        // A 1€ stake against 900€ loses. The inventory stays at three, the title is empty, the
        // message names the 901€ pot and jackpotsWon stays 1.
        draw.startDraw(new List<JackpotBot> { player, Bot("Bot", 900) });
        CasinoScene.Run(11);
        Assert.Equal(3, eq.getSkins().Count);
        Assert.Equal("", CasinoScene.Find<Text>("MSG(Clone)/Title").text);
        Assert.Contains("Bot won the pool worth 901€", CasinoScene.Find<Text>("MSG(Clone)/Message").text);
        Assert.Equal(1, SecuredData.getSecuredData(StatsManager.getInstance().jackpotsWon));
    }

    [Fact]
    public void TheDepositIsKeptWithinItsLimits()
    {
        CasinoScene.Start();
        Inventory eq = Inventory.getInstance();
        // Seven 2€ skins, one worthless skin and one 8000€ skin.
        float[] prices = { 2, 2, 2, 2, 2, 2, 2, 0, 8000 };
        foreach (float p in prices) eq.addSkin(CasinoScene.Skin(p, false));
        TabManager.getInstance().openTab(TabManager.JACKPOT);
        CasinoScene.Run(0.1f);
        JackpotManager jp = JackpotManager.getInstance();
        jp.changeDeposit();
        CasinoScene.Run(1);
        List<SkinButton> tiles = CasinoScene.Find<Transform>("skinPanel").GetComponentsInChildren<SkinButton>().ToList();
        WeaponInspect inspect = CasinoScene.Find<WeaponInspect>("SkinInspect");
        string Deposit(float price)
        {
            // Clicks the first tile of that price not yet in the jackpot list, adds it from the
            // inspect window and returns the toast shown.
            tiles.First(t => t.getSkin().getPrice() == price && !eq.isInJackpotList(t.getSkin())).GetComponent<Button>().onClick.Invoke();
            inspect.addToJackpot();
            return CasinoScene.Toast;
        }
        // Four 2€ deposits pass. The 8000€ skin is over the maximum and the 0€ skin is rejected,
        // so the list holds four.
        for (int i = 0; i < 4; i++) Assert.Equal(CasinoScene.T(Strings.JACKPOT_DEPOSIT_ADDED), Deposit(2));
        Assert.StartsWith(CasinoScene.T(Strings.JACKPOT_MAXIMUM_INFO), Deposit(8000));
        Assert.Equal(CasinoScene.T(Strings.JACKPOT_REJECT_INFO), Deposit(0));
        Assert.Equal(4, eq.getJackpotList().Count);

        TabManager.getInstance().openTab(TabManager.JACKPOT);
        jp.joinToPool(); // 8€
        // 8€ is under the minimum, so the join is refused.
        Assert.StartsWith(CasinoScene.T(Strings.JACKPOT_DEPOSIT_TOO_CHEAP), CasinoScene.Toast);
        Assert.False(jp.joined);

        TabManager.getInstance().openTab(TabManager.INVENTORY);
        // Two more 2€ deposits make six, and a seventh is refused as list full. Six of 2€ make the
        // 12€ that joins.
        Deposit(2);
        Deposit(2);
        Assert.Equal(CasinoScene.T(Strings.JACKPOT_LIST_FULL), Deposit(2));
        TabManager.getInstance().openTab(TabManager.JACKPOT);
        jp.joinToPool(); // 12€
        Assert.True(jp.joined);
        Assert.Equal(12f, jp.getPlayerBet());
    }

    [Fact]
    public void TheRoundClosesFromEighteenItemsAndRefusesJoinsWhileClosing()
    {
        CasinoScene.Start();
        // Fills the query pool with fifty 4€ bot skins.
        JackpotItemsQuery.items.AddRange(Enumerable.Range(0, 50).Select(i => CasinoScene.Skin(4, true)));
        Inventory eq = Inventory.getInstance();
        Skin deposit = CasinoScene.Skin(50, false);
        eq.addSkin(deposit);
        eq.addToJackpotList(deposit);
        TabManager.getInstance().openTab(TabManager.JACKPOT);
        CasinoScene.Run(0.1f); // its Start deals the opening bots
        JackpotManager jp = JackpotManager.getInstance();
        jp.bots.Clear();
        // Four bots bring 5 + 5 + 4 + 4 = 18 items, enough to move the round into its ending phase
        // within 14 game seconds.
        foreach (int n in new[] { 5, 5, 4, 4 }) jp.addBot(Bot("Bot" + n, Enumerable.Repeat(4f, n).ToArray()));
        CasinoScene.Log.Clear();
        CasinoScene.Run(14);
        Assert.Contains("Jackpot: ending phase", CasinoScene.Log);

        // A join during the ending phase is refused with the pool-full toast.
        jp.joinToPool();
        Assert.False(jp.joined);
        Assert.Equal(CasinoScene.T(Strings.JACKPOT_POOL_FULL), CasinoScene.Toast);
        CasinoScene.Run(20);
        Assert.Equal(TabManager.JACKPOT_DRAW, TabManager.getInstance().getActiveTab());
        // The drawn pot is filled to 25 items without the player, whose 50€ deposit stays in the
        // inventory.
        Assert.Equal(25, jp.getSkinsCount());
        Assert.Single(CasinoScene.Log, l => l == "Staring Jackpot!");
        Assert.Contains(deposit, eq.getSkins());
    }

    [Fact]
    public void AJoinFillsThePoolToTwentyFiveWithBotsOfFreeNicks()
    {
        CasinoScene.Start();
        JackpotItemsQuery.items.AddRange(Enumerable.Range(0, 50).Select(i => CasinoScene.Skin(4, true)));
        JackpotItemsQuery.reserveSkins.Add(CasinoScene.Skin(15, true));
        Inventory eq = Inventory.getInstance();
        Skin deposit = CasinoScene.Skin(50, false);
        eq.addSkin(deposit);
        eq.addToJackpotList(deposit);
        TabManager.getInstance().openTab(TabManager.JACKPOT);
        CasinoScene.Run(0.1f);
        JackpotManager jp = JackpotManager.getInstance();
        BotCreator creator = jp.GetComponent<BotCreator>();
        // The private list of nicks is read through reflection.
        string[] nicks = (string[])typeof(BotCreator).GetField("nicks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(creator);
        jp.bots.Clear();
        jp.bots.AddRange(nicks.Where(n => n != nicks[0]).Select(n => Bot(n))); // every nick but the first is in use
        // With every other nick taken by a bot, each generated bot gets the first nick. The
        // generated bots are not added, so the nick stays free.
        for (int i = 0; i < 5; i++) Assert.Equal(nicks[0], creator.generateBot(1).getNick());

        jp.bots.Clear();
        creator.resetReservedAvatars();
        // 5 + 5 + 5 + 4 + 4 = 23 bot items plus the player's one deposit make 24.
        foreach (int n in new[] { 5, 5, 5, 4, 4 }) jp.addBot(Bot("Bot" + n, Enumerable.Repeat(4f, n).ToArray()));
        jp.joinToPool(); // 24 items: one remains
        CasinoScene.Run(20);
        Assert.Equal(TabManager.JACKPOT_DRAW, TabManager.getInstance().getActiveTab());
        Assert.Equal(25, jp.getSkinsCount());
    }
}

// The whole scene in this process, without the server stand-in (so the settings fail), with game time run faster than
// real time.
public static class CasinoScene
{
    /// <summary>
    /// Shared by every test of the process. Writes are locked.
    /// </summary>
    public static readonly List<string> Log = new List<string>();

    /// <summary>
    /// The static constructor subscribes once per process, so Log keeps collecting across tests
    /// until Start or a test clears it.
    /// </summary>
    static CasinoScene() { Application.logMessageReceived += (text, stack, type) => { lock (Log) Log.Add(text); }; }

    public static void Start()
    {
        Stage.Start();
        // Three game seconds let the scene start before the log is cleared.
        Run(3);
        Log.Clear();
    }

    public static void Run(float seconds)
    {
        // The duration is measured in game time via Time.time. timeScale is set to 25 before each
        // frame and put back to 1 at the end.
        float end = Time.time + seconds;
        while (Time.time < end)
        {
            Time.timeScale = 25f;
            Engine.Frame();
            Thread.Sleep(1);
        }
        Time.timeScale = 1f;
    }

    public static T Find<T>(string path) where T : Component { return Commands.Lookup(path, true).GetComponent<T>(); }

    public static string Toast { get { return Find<Text>("ToastCanvas/Toast").text; } }

    public static string T(Strings s) { return Translator.getInstance().getTranslation(s); }

    public static Skin Skin(float price, bool bots)
    {
        // A Field-Tested AK-47 Redline of the given price. The flag marks whether bots own it.
        Skin s = new Skin("AK-47", "Redline", SkinRarity.PINK, SkinCondition.FIELD_TESTED, false, false, "phoenix", price);
        s.setBotOwnership(bots);
        return s;
    }
}
