/*
 * Runs the same HostRun twice, so the second run starts from what the first saved. The first run
 * opens and saves one case, reads two stats, and changes sound, language, currency and items per
 * page. The second checks that those choices survived, turns notifications on and reads the spent
 * stat in the new currency.
 */
using Xunit;

public class OptionsTests
{
    [Fact]
    public void ACaseChangesTheStatsAndTheOptionsChosenStayAfterARestart()
    {
        HostRun phone = new HostRun();
        string log = phone.Run("wait 6", "call GameManager openTab 2", "wait 1", "click \"case_Spectrum 2 Case\"", "wait 1",
            "call Canvas/Prepare/OpeningPrepare startOpening", "wait 10", "call Canvas/Result/OpeningResult save", "wait 1",
            "call GameManager openTab 7", "wait 1", "show Canvas/Stats/Values/0", "show Canvas/Stats/Values/7",
            "call GameManager openTab 1", "wait 0.5", "click Canvas/Options/Sound", "call Canvas/Options/Language displayPanel",
            "click Canvas/Options/Language/List/1", "call Canvas/Options/Currency displayPanel", "click Canvas/Options/Currency/List/1",
            "call Canvas/Options/ItemsOnPage displayPanel", "click Canvas/Options/ItemsOnPage/List/1", "show Canvas/Options/Sound");
        Assert.Contains("[Social] score GPGS_LEADERBOARD_CASES_OPENED_ID 1", log);
        // The \s+ allows any spacing between the value label and its text.
        Assert.Matches("value\\s+GameObject: Text \"1\"", log); // cases opened
        Assert.Contains("GameObject: Text \"3€\"", log);            // spent on the key
        Assert.Contains("[Sound]", log);
        Assert.Contains("Setting language: Polish", log);
        // The sound option's label is now in the chosen language.
        Assert.Contains("Label: Text \"Dźwięk\"", log);
        Assert.Contains("Setting items count to 20", log);

        // The same host object, so this run keeps the first run's saves and settings.
        log = phone.Run("wait 6", "call GameManager openTab 1", "wait 0.5", "show Canvas/Options", "click Canvas/Options/Notifications",
            "call GameManager openTab 7", "wait 1",
            "show Canvas/Stats/Values/7");
        // The first run's Sound click is kept: the toggle reads off after the restart, and no
        // [Sound] line is printed.
        Assert.Contains("Sound: Toggle off", log);
        Assert.Contains("Label: Text \"Powiadomienia\"", log);
        Assert.Contains("[OneSignal] subscription on", log);
        Assert.Contains("GameObject: Text \"3.24$\"", log); // 3 euro at the fetched 1.08 dollars
        Assert.DoesNotContain("[Sound]", log);
        Assert.DoesNotContain("[Exception]", log);
    }
}
