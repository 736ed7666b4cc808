/*
 * Drives the casino games in two ways: CasinoTests gives a HostRun a script of commands and reads
 * its printed log, while CasinoRuleTests starts CasinoScene in this process and calls the games
 * directly, reaching private members by reflection. A script waits 6 seconds, redeems the given
 * codes through JackpotTests.Redeem and then runs its commands; Shown and Coins pull a command's
 * output, and the first number in it, back out of the log. Where a round is random, the test reads
 * the drawn number or the cash-out from the log and picks the expected balance and toast from it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Double, crash, exchange to coins and withdraw: each in the host, then their rules in this process.
public class CasinoTests
{
    static string Run(HostRun host, string[] codes, params string[] commands)
    {
        return host.Run(new[] { "wait 6" }.Concat(JackpotTests.Redeem(codes)).Concat(commands).ToArray());
    }

    // What each `show <what>` printed, in order.
    static string[] Shown(string log, string what)
    {
        // Splits on the echoed command, drops what came before the first one and cuts each piece
        // at the next echoed command: the lines "> show a", A1, "> wait 1", "> show a", A2 give A1
        // and A2. The newline that closes the marker keeps "show a" from also matching "show a/b".
        return log.Split("\n> show " + what + "\n").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
    }

    /// <summary>
    /// Reads the digits at the start of the first Text "..." after an optional colour tag; with no
    /// such text the group is empty and int.Parse throws, which fails the test.
    /// </summary>
    static int Coins(string shown) { return int.Parse(Regex.Match(shown, @"Text ""(?:<color=#e8ebf0>)?(\d+)").Groups[1].Value); }

    [Fact]
    public void ExchangeTurnsTheDepositIntoCoins()
    {
        string log = Run(new HostRun(), new[] { "SKINS4FREE01" }, "call GameManager openExchange 0", "wait 1",
            "call Canvas/Exchange exchangeToCoins", "wait 1", "click skinPanel/0", "wait 1", "call SkinInspect addToJackpot", "key Escape", "wait 1",
            "show DepositToCoins", "call Canvas/Exchange exchangeToCoins", "wait 0.5", "call MSG(Clone) Press YES", "wait 0.5",
            "show Canvas/Exchange/3", "call GameManager openTab 6", "wait 1", "show skinPanel");
        // 145 coins for 14.50€ is ten coins per euro, the same rate the withdraw test checks with
        // 1000 − value × 10.
        Assert.Contains("Text \"+145 coins\"", log); // the AK-47 at 14.50€
        Assert.Contains("[MsgBox] Warning: Exchange your deposit for 145 coins?", log);
        Assert.Equal(145, Coins(Shown(log, "Canvas/Exchange/3")[0]));
        Assert.DoesNotContain("Text \"AK-47\"", Shown(log, "skinPanel")[0]);
        Assert.Contains("Text \"StatTrak™ AWP\"", Shown(log, "skinPanel")[0]);
    }

    [Fact]
    public void DoublePaysTheColourThatComesUp()
    {
        HostRun host = new HostRun();
        string log = Run(host, new string[0], "call GameManager openDoubleTab", "show ToastCanvas/Toast", "call GameManager openCrashTab",
            "show ToastCanvas/Toast");
        Assert.Contains("Toast: Text \"Double unlocks at rank Silver III.\"", log);
        Assert.Contains("Toast: Text \"Crash unlocks at rank Silver IV.\"", log);

        // Red (colour 0) gets 100 and green (colour 1) gets 10, 110 in all, which leaves the 890
        // shown.
        log = Run(host, new[] { "EXPBOOST0500", "COINS1000ABC" }, "call GameManager openDoubleTab", "wait 0.5",
            "call Canvas/Roulette changeBet 3", "call Canvas/Roulette joinColor 0", "call Canvas/Roulette changeBet 2",
            "call Canvas/Roulette joinColor 1", "call Canvas/Roulette changeBet 4", "call Canvas/Roulette changeBet 4", "show betGO",
            "call Canvas/Roulette changeBet 0", "show balanceGO", "call Canvas/Roulette skipTime", "wait 15", "show balanceGO",
            "show historyGO/9", "show ToastCanvas/Toast");
        Assert.Equal(890, Coins(Shown(log, "betGO")[0])); // 2000 over the 890 coins
        Assert.Equal(890, Coins(Shown(log, "balanceGO")[0]));
        int number = int.Parse(Regex.Match(log, @"Number: (\d+)").Groups[1].Value);
        // Green is 0 and pays 14 times: 10 × 14 = 140, so 890 + 140 = 1030, a net win of 30 over
        // the 110 staked. Numbers 1 to 7 are red and pay twice: 200, so 1090 and a net 90. Any
        // higher number loses both bets.
        string toast = number == 0 ? "You won 30 coins!" : number <= 7 ? "You won 90 coins!" : "You lost 110 coins.";
        Assert.Equal(number == 0 ? 1030 : number <= 7 ? 1090 : 890, Coins(Shown(log, "balanceGO")[1]));
        Assert.Contains("Toast: Text \"" + toast + "\"", log);
        Assert.Equal(number, Coins(Shown(log, "historyGO/9")[0]));

        // The host keeps the rank from the codes above, so now only the connection can stop the
        // tab, and no round is drawn.
        host.Settings["GAME_OFFLINE"] = "1";
        log = host.Run("wait 6", "call GameManager openDoubleTab", "wait 1", "show ToastCanvas/Toast");
        Assert.Contains("Toast: Text \"No internet connection.\"", log);
        Assert.DoesNotContain("Number:", log);
    }

    [Fact]
    public void CrashPaysTheMultiplierAtTheCashOut()
    {
        string log = Run(new HostRun(), new[] { "EXPBOOST0500", "COINS1000ABC" }, "call GameManager openCrashTab", "wait 0.1", "show Canvas/Crash/Results",
            "call Canvas/Crash AddCoinsToBet 3", "call Canvas/Crash AddCoinsToBet 2", "call Canvas/Crash BetButtonClick", "show Canvas/Crash/AccountBalance",
            "wait 8", "show Canvas/Crash/BetButton", "call Canvas/Crash BetButtonClick", "show Canvas/Crash/AccountBalance",
            "show ToastCanvas/Toast", "wait 20", "show Canvas/Crash/Results", "show ToastCanvas/Toast");
        string[] balance = Shown(log, "Canvas/Crash/AccountBalance");
        Assert.Equal(890, Coins(balance[0]));
        // Whether the round was still running after 8 seconds is random; a cash-out amount on the
        // button means it was, and the click paid that amount, which must be more than the 110
        // staked.
        Match cashout = Regex.Match(log, @"Text: Text ""Cash out\n@ (\d+)""");
        if (cashout.Success)
        {
            int won = int.Parse(cashout.Groups[1].Value);
            Assert.InRange(won, 111, 250);
            Assert.Equal(890 + won, Coins(balance[1]));
            Assert.Contains("Toast: Text \"You won " + won + " coins!\"", log);
        }
        else
        {
            Assert.Contains("Text: Text \"Place bet\"", Shown(log, "Canvas/Crash/BetButton")[0]); // crashed before the cash-out
            Assert.Contains("Toast: Text \"You lost 110 coins.\"", log);
        }
        string[] results = Shown(log, "Canvas/Crash/Results");
        // At the start Result4 holds a value and Result5 does not; a crash heard in the log moves
        // the list on by one slot, so Result5 is then filled too.
        Assert.Matches(@"Result4: Text ""\d+\.\d\d""\n *Result5: Text """"", results[0]); // the latest crashes
        if (log.Contains("[Sound] crashSound")) Assert.Matches(@"Result5: Text ""\d+\.\d\d""", results[1]);
    }

    [Fact]
    public void WithdrawTurnsCoinsIntoSkinsWorthAtMostTheAmount()
    {
        string log = Run(new HostRun(), new[] { "EXPBOOST0500", "COINS1000ABC" }, "call GameManager openDoubleTab", "wait 0.5",
            "call Canvas/Roulette openWithdrawWindow", "wait 0.5", "call WithdrawPopup/Panel modifyAmount 3", "show ToastCanvas/Toast",
            "call WithdrawPopup/Panel withdraw", "show ToastCanvas/Toast", "call Canvas/Roulette openWithdrawWindow", "wait 0.5",
            "call WithdrawPopup/Panel modifyAmount 2", "call WithdrawPopup/Panel modifyAmount 1", "call WithdrawPopup/Panel withdraw", "wait 1",
            "show ToastCanvas/Toast", "show skinPanel", "call GameManager openDoubleTab", "wait 0.5", "show balanceGO");
        Assert.Contains("Toast: Text \"You don't have enough coins.\"", log);
        Assert.Contains("Toast: Text \"The minimum withdrawal is 50 coins.\"", log);
        // The game prints Withdraw, then one line for each skin given, ending in its price, up to
        // the next bracketed log line; the offset of 10 skips the newline, Withdraw and newline of
        // the marker itself.
        string[] given = log.Substring(log.IndexOf("\nWithdraw\n") + 10).Split('\n').TakeWhile(l => !l.StartsWith("[")).ToArray();
        float value = given.Sum(l => float.Parse(l.Substring(l.LastIndexOf(' ') + 1), System.Globalization.CultureInfo.InvariantCulture));
        Assert.InRange(value, 45f, 55f); // 550 coins
        Assert.Contains("Toast: Text \"" + given.Length + " new skins were added to your inventory.\"", log);
        Assert.Equal(given.Length, Regex.Matches(Shown(log, "skinPanel")[0], @"skin_\d: ItemFrame").Count);
        // The coins taken are the skins' worth at ten coins per euro, rounded: skins worth 54.80
        // leave 1000 − 548 = 452.
        Assert.Equal(1000 - Mathf.RoundToInt(value * 10), Coins(Shown(log, "balanceGO")[0]));
    }
}

[Collection("engine")]
public class CasinoRuleTests
{
    /// <summary>
    /// Invokes a non-public instance method by name; a wrong name gives a null method, and the call
    /// then throws and fails the test.
    /// </summary>
    static object Call(object o, string method, params object[] args)
    {
        return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
    }

    static FieldInfo Field(string name) { return typeof(CrashController).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance); }

    /// <summary>
    /// GAME_OFFLINE is set for the whole process only while the scene runs, and the finally clears
    /// it even if the run throws, so later engine tests are online again.
    /// </summary>
    static void Offline(float seconds)
    {
        Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
        try { CasinoScene.Run(seconds); } finally { Environment.SetEnvironmentVariable("GAME_OFFLINE", null); }
    }

    static void RunUntil(Func<bool> done)
    {
        // At most 600 steps of 0.05 s, which is 30 seconds of game time, before the assertion
        // gives up.
        for (int i = 0; i < 600 && !done(); i++) CasinoScene.Run(0.05f);
        Assert.True(done());
    }

    [Fact]
    public void DoublePaysTwoFourteenAndTwoAndBetsStayWithinTheCoins()
    {
        CasinoScene.Start();
        RouletteManager coins = RouletteManager.getInstance();
        coins.setCoins(1000);
        TabManager.getInstance().openTab(TabManager.ROULETTE);
        CasinoScene.Run(0.1f);
        RouletteMenu menu = CasinoScene.Find<RouletteMenu>("Canvas/Roulette");
        void Bet(int color, int id) { menu.changeBet(0); menu.changeBet(id); menu.joinColor(color); }
        foreach (int[] round in new[] { new[] { 3, 200 }, new[] { 0, 140 }, new[] { 9, 100 } })
        {
            coins.setCoins(1000);
            Bet(0, 3); Bet(1, 2); Bet(2, 2); Bet(2, 2); Bet(2, 2); Bet(2, 2); Bet(2, 2); // red 100, green 10, black 50
            Assert.Equal(840, coins.getCoins());
            Call(menu, "result", round[0]);
            // Round 3 is red and pays 2 × 100 = 200, round 0 is green and pays 14 × 10 = 140, and
            // round 9 is black and pays 2 × 50 = 100.
            Assert.Equal(840 + round[1], coins.getCoins());
            Assert.Equal(round[0] + "", CasinoScene.Find<Text>("historyGO/9/0").text);
        }
        // The last round staked 160 and got 100 back, a net loss of 60.
        Assert.Equal("You lost 60 coins.", CasinoScene.Toast);

        coins.setCoins(500);
        menu.changeBet(4);
        Assert.Equal("500", CasinoScene.Find<Text>("betGO/0").text);
        coins.setCoins(0);
        menu.changeBet(0); menu.changeBet(3); menu.joinColor(0);
        // With 0 coins the join places nothing, even though a bet of 100 was chosen.
        Assert.Equal("0", CasinoScene.Find<Text>("ColorBetRed").text);
        coins.setCoins(200000);
        menu.changeBet(7); menu.joinColor(2);
        Assert.Equal("Max total bet: 150 000 coins", CasinoScene.Toast);
        Assert.Equal(200000, coins.getCoins());

        coins.setCoins(1000);
        Bet(0, 3);
        Offline(35); // the round ends with no connection: the bets come back
        Assert.Equal(1000, coins.getCoins());
        Assert.Equal(TabManager.MENU, TabManager.getInstance().getActiveTab());
        TabManager.getInstance().openTab(TabManager.ROULETTE);
        Assert.Equal("0", CasinoScene.Find<Text>("ColorBetRed").text);
        Assert.False(Commands.Lookup("Canvas/Roulette/Colors/Red/Selected", true).activeSelf);
    }

    [Fact]
    public void TheLeaderboardsGetTheWinCountWithTheNewWin()
    {
        CasinoScene.Start();
        StatsManager.getInstance().jackpotWinner(10);
        StatsManager.getInstance().doubleWinner(10);
        // Starting from no wins, each board must be sent 1, the count that includes this win
        // rather than the 0 before it; each of the two calls gives one line.
        Assert.Equal(2, CasinoScene.Log.Count(l => l == "Updating score to 1"));
    }

    [Fact]
    public void TheCrashPointKeepsTheHouseEdge()
    {
        CasinoScene.Start();
        CrashController crash = CasinoScene.Find<CrashController>("Canvas/Crash");
        float[] points = Enumerable.Range(0, 2000).Select(i => (float)Call(crash, "getCrashPoint")).ToArray();
        Assert.True(points.Min() >= 1f);
        // The window 880 to 1120 is 1000 ± 120 of the 2000 draws, and 4 to 45 brackets the 20 that
        // 1% would give, leaving room for chance.
        Assert.InRange(points.Count(p => p < 2f), 880, 1120); // about half below 2x
        Assert.InRange(points.Count(p => p == 1f), 4, 45); // about 1% at once
    }

    [Fact]
    public void CrashCashesOutAtTheMultiplierAndACrashKeepsTheBet()
    {
        CasinoScene.Start();
        RouletteManager coins = RouletteManager.getInstance();
        coins.setCoins(20000);
        TabManager.getInstance().openTab(TabManager.CRASH);
        CasinoScene.Run(0.1f);
        CrashController crash = CasinoScene.Find<CrashController>("Canvas/Crash");
        Text state = CasinoScene.Find<Text>("Canvas/Crash/RoundState"), bet = CasinoScene.Find<Text>("Canvas/Crash/Bet");
        // With 20000 coins the request stops at the 10000 bet limit and shows the limit toast;
        // with 1000 coins, request 4 stops at the balance instead.
        crash.AddCoinsToBet(7);
        Assert.Equal("10000", bet.text);
        Assert.Equal(CasinoScene.T(Strings.CRASH_BETLIMIT), CasinoScene.Toast);
        coins.setCoins(1000);
        crash.AddCoinsToBet(4);
        Assert.Equal("1000", bet.text);
        crash.AddCoinsToBet(0);
        crash.AddCoinsToBet(3);
        crash.BetButtonClick();
        crash.BetButtonClick(); // cancelled before the round
        Assert.Equal(1000, coins.getCoins());
        crash.BetButtonClick();
        // The bet is taken from the balance when it is placed: 1000 − 100.
        Assert.Equal(900, coins.getCoins());

        // A crash point of 100 keeps the round running while the multiplier climbs past 1.2.
        Field("RandomCrash").SetValue(crash, 100f);
        RunUntil(() => state.text.EndsWith("x") && float.Parse(state.text.TrimEnd('x'), System.Globalization.CultureInfo.InvariantCulture) > 1.2f);
        float multiplier = (float)Field("CurrentMultiplier").GetValue(crash);
        // No frame runs between reading CurrentMultiplier and the click, so the payout is 100
        // times exactly that value, rounded.
        crash.BetButtonClick();
        Assert.Equal(900 + Mathf.RoundToInt(100 * multiplier), coins.getCoins());
        Field("RandomCrash").SetValue(crash, multiplier + 0.02f);
        RunUntil(() => state.text.StartsWith(CasinoScene.T(Strings.CRASH_CRASHED)));

        int before = coins.getCoins();
        crash.AddCoinsToBet(3);
        crash.BetButtonClick();
        RunUntil(() => !state.text.StartsWith(CasinoScene.T(Strings.CRASH_CRASHED)));
        // Set once the next round has begun, so that round crashes at 1.03 with the 100 bet still
        // in, and the bet is lost.
        Field("RandomCrash").SetValue(crash, 1.03f);
        RunUntil(() => state.text.StartsWith(CasinoScene.T(Strings.CRASH_CRASHED)));
        Assert.Equal(before - 100, coins.getCoins());
        Assert.Equal("You lost 100 coins.", CasinoScene.Toast);
        Assert.Equal("1.03", CasinoScene.Find<Text>("Canvas/Crash/Results/Result1").text);

        crash.AddCoinsToBet(3);
        crash.BetButtonClick(); // for the next round, which starts with no connection: the bet comes back
        Offline(6);
        Assert.Equal(before - 100, coins.getCoins());
        Assert.Equal(TabManager.MENU, TabManager.getInstance().getActiveTab());
        TabManager.getInstance().openTab(TabManager.CRASH);
        CasinoScene.Run(0.1f);
        Assert.Equal(CasinoScene.T(Strings.CRASH_PLACEBET), CasinoScene.Find<Text>("Canvas/Crash/BetButton/Text").text);
        crash.BackButton();
        Assert.Equal(TabManager.MENU, TabManager.getInstance().getActiveTab());
    }

    [Fact]
    public void AFailedFirstPingIsCheckedAgainWhenTheNetworkIsThere()
    {
        CasinoScene.Start(); // no server: the first ping fails
        StubServer server = StubServer.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        try
        {
            bool opened = false;
            // The action waits for a check that reaches the server, so a check made after the
            // server is up has to replace the failed first one.
            ConnectionVerifier.getInstance().runActionIfInternetIsAvailable(() => opened = true);
            RunUntil(() => opened);
        }
        finally { Environment.SetEnvironmentVariable("GAME_SERVER", null); server.Stop(); }
    }
}
