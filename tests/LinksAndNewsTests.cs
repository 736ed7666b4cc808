/*
 * Drives the game through HostRun scripts of show, call, click, key and wait commands and checks
 * the text log each run returns. After picks out the line a given show or call printed. Commands
 * run in order, so each check sees the state the earlier commands left, such as which window an
 * Escape press closes. A second host with GAME_OFFLINE set checks that a link is refused with a
 * toast.
 */
using System.Linq;
using Xunit;

public class LinksAndNewsTests
{
    // The first line that a show command printed.
    static string After(string log, string command)
    {
        // Carriage returns are dropped so Windows line ends don't break exact matches, and
        // [server] lines are skipped so server output printed between a command and its result is
        // never taken for that result.
        var lines = log.Replace("\r", "").Split('\n').Where(l => !l.StartsWith("[server]")).ToList();
        // IndexOf takes the first echo, so for a command that appears twice in a script only its
        // first run can be read.
        int i = lines.IndexOf("> " + command);
        // Null when the command was never echoed or was the last line, which makes the
        // Assert.Equal fail with the expected text shown.
        return i >= 0 && i + 1 < lines.Count ? lines[i + 1] : null;
    }

    [Fact]
    public void TheNewsBoxPromotionLinksAndBackKeyLeadWhereTheySay()
    {
        string log = new HostRun().Run("wait 6", "show Canvas/InfoBox/Panel/2", "call CrossPromotion AcceptButton",
            "call CrossPromotion DeclineButton", "call Canvas/InfoBox onButtonClick 1", "wait 1", "show Canvas/InfoBox/Panel",
            "show CrossPromotion/Panel", "show Canvas/Mystery/MysteryOpeningPrepare/Shop/Background",
            "call GameManager donate", "call GameManager openFacebook", "call GameManager openInstagram", "call GameManager openSteam",
            "call GameManager openHelp", "call GameManager ShowAchievementsUI", "call GameManager ShowLeaderboardUI", "call GameManager openTab 13", "wait 0.5", "call Canvas/Credits openPrivacy", "call Canvas/Credits sendMail",
            "call GameManager openTab 15", "wait 0.5", "key Escape", "wait 0.5", "show Canvas/Menu", "key Escape", "wait 0.5",
            "show Canvas/SetNickPopup/Background", "key Escape", "wait 0.5", "show MobileNativeDialog/Message", "call MobileNativeDialog Press YES", "wait 1");
        Assert.Equal("GameObject: Text \"Welcome back\"", After(log, "show Canvas/InfoBox/Panel/2"));
        Assert.Contains("[OpenURL] https://store.example/partnergame", log);
        Assert.Equal("Panel [inactive]", After(log, "show Canvas/InfoBox/Panel"));
        Assert.Equal("Panel [inactive]", After(log, "show CrossPromotion/Panel"));
        Assert.Equal("Background", After(log, "show Canvas/Mystery/MysteryOpeningPrepare/Shop/Background")); // the shop is open
        // Contains checks a prefix, so the help link passes whatever follows its data= part.
        foreach (string link in new[] { "donate", "facebook", "instagram", "group", "help?data=" })
            Assert.Contains("[OpenURL] https://links.settings.example/" + link, log);
        Assert.Contains("[Social] achievements UI", log);
        Assert.Contains("[Social] leaderboard UI", log);
        Assert.Contains("[OpenURL] http://games.example/privacy.html", log);
        Assert.Contains("[OpenURL] mailto:", log);
        Assert.Contains("Opened tab: 15", log);
        Assert.Equal("Menu: MenuManager", After(log, "show Canvas/Menu")); // back from the roulette
        Assert.Equal("Background [inactive]", After(log, "show Canvas/SetNickPopup/Background")); // back closes an open window first
        // A third Escape, with the menu shown and no window open, brings up the quit dialog;
        // pressing YES prints [Quit] as the next line.
        Assert.Equal("Message: Text \"Do you want to quit?\"", After(log, "show MobileNativeDialog/Message"));
        Assert.Equal("[Quit]", After(log, "call MobileNativeDialog Press YES"));

        HostRun offline = new HostRun();
        // Set before Run so the whole run sees it.
        offline.Settings["GAME_OFFLINE"] = "1";
        log = offline.Run("wait 6", "call GameManager openSteam", "show ToastCanvas/Toast");
        Assert.Contains("Toast: Text \"No internet connection.\"", log);
        // No link of any kind is opened in the offline run.
        Assert.DoesNotContain("[OpenURL]", log);
    }
}
