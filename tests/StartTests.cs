/*
 * Runs the whole host scene three ways: online with the settings download, offline after an
 * earlier run has kept a skin, and against a server whose answers are not JSON. Each run is judged
 * only by its log, including that no exception was logged.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheSceneStartsWithTheSettingsTheMenuAndTheCaseList()
    {
        string log = new HostRun().Run("wait 6", "show Canvas/Menu", "call GameManager openTab 2", "wait 1", "show Canvas/Cases");
        Assert.Contains("[SETTINGS] Downloaded", log);
        Assert.Contains("Menu: MenuManager", log);
        // Counts the case tiles printed by show: lines of leading spaces followed by case_.
        Assert.Equal(32, Regex.Matches(log, @"^ +case_.*: ItemFrame", RegexOptions.Multiline).Count);
        Assert.Contains("customcase_Daily Case", log);
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void OfflineTheSettingsFailAndTheGameStillStarts()
    {
        HostRun host = new HostRun();
        host.Run("wait 6", "call GameManager openTab 2", "wait 1", "click \"case_Spectrum 2 Case\"", "wait 1",
            "call OpeningPrepare startOpening", "wait 11.5", "call OpeningResult save", "wait 0.5");
        // The first run on this host opens and keeps a skin while online; only the later run goes
        // offline.
        host.Settings["GAME_OFFLINE"] = "1";
        string log = host.Run("wait 6", "show Canvas/Menu");
        Assert.Contains("Query fail. Internet is not available.", log);
        Assert.Contains("Error during CustomCase download!", log);
        Assert.Contains("Creating backup ", log); // the kept skin's backup waits for the skin codes, given out offline too
        Assert.DoesNotContain("[SETTINGS] Downloaded", log);
        Assert.Contains("Menu: MenuManager", log);
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void ASettingsAnswerThatIsNotJsonGoesTheWayOfAFailedQuery()
    {
        StubServer server = StubServer.Start();
        try
        {
            HostRun host = new HostRun();
            host.Settings["GAME_SERVER"] = server.Url + "/testing/status.php?code=200&"; // each answer: the text "status 200"
            host.Settings["GAME_PLAYER"] = "";
            string log = host.Run("wait 6");
            Assert.Contains("Error during CustomCase download!", log);
            Assert.DoesNotContain("[Exception]", log);
        }
        finally { server.Stop(); }
    }
}
