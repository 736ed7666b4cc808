/*
 * Drives the host through two scripted runs on one HostRun, so the second run starts with the same
 * Settings and the first run's data. The first run has an empty GAME_PLAYER, so sign-in fails; it
 * redeems a promo code, saves a custom nick and reads that nick back on two profile screens. The
 * second run signs in as player1, then checks the profile, rank toast, sign-out dialog and renewed
 * sign-in, and expects the skin count from the first run's code.
 */
using Xunit;

public class ProfileTests
{
    [Fact]
    public void WithoutSignInTheCustomNickShowsAndTheLaterAccountKeepsTheSkinsAndSignsOutAndIn()
    {
        HostRun phone = new HostRun();
        // An empty player id makes sign-in fail, and the first toast reports it.
        phone.Settings["GAME_PLAYER"] = "";
        string log = phone.Run("wait 6", "show ToastCanvas/Toast", "call GameManager openTab 21", "set Canvas/Codes/codeInput SKINS4FREE01",
            "call Canvas/Codes CheckCodeButton", "wait 1", "call GameManager openTab 12", "wait 1", "set Canvas/CustomizeProfile/2/0 Freddy",
            "call Canvas/CustomizeProfile saveChanges", "call GameManager openTab 14", "wait 1", "show Canvas/Profile/Nick",
            "call GameManager openTab 22", "wait 1", "show Canvas/CustomizeProfileIOS/nickInput");
        Assert.Contains("Toast: Text \"Could not sign in to Google Play Games.\"", log);
        Assert.Contains("Nick: Text \"Freddy\"", log);
        Assert.Contains("nickInput: InputField \"Freddy\"", log); // the iOS tab, first opened
        Assert.DoesNotContain("[Exception]", log);

        // Only the player id changes. No code is entered in this run, so the "2/" counter at the
        // end must come from the first run.
        phone.Settings["GAME_PLAYER"] = "player1";
        log = phone.Run("wait 6", "call GameManager openTab 14", "wait 1", "show Canvas/Profile", "call Canvas/Profile showLevelName",
            "show ToastCanvas/Toast", "call Canvas/Profile logClick", "wait 1", "show MobileNativeDialog", "call MobileNativeDialog Press YES",
            "wait 1", "call GameManager openTab 14", "wait 1", "show Canvas/Profile/Avatar", "call Canvas/Profile logClick", "wait 1",
            "call GameManager openTab 16", "wait 1", "show Canvas/NewInventory/Counter");
        Assert.Contains("\"is_new\":true}", log);
        Assert.Contains("Nick: Text \"Player1\"", log);
        Assert.Contains("Avatar: Image 'https://images.playgames.example/player1/s150-ns/photo.png'", log);
        Assert.Contains("RankIcon: Image 'ranks/1'", log);
        Assert.Contains("ExpInfo: Text \"0/30 XP\"", log);
        Assert.Contains("Toast: Text \"Silver I\"", log);
        Assert.Contains("Message: Text \"Do you really want to sign out?\"", log);
        Assert.Contains("[Social] signed out", log);
        Assert.Contains("Avatar: Image 'defaultAvatar'", log);
        // (?s) lets the dot cross newlines, so this only passes if the sign-in line comes after
        // the sign-out line.
        Assert.Matches("(?s)signed out.*signed in as player1", log);
        Assert.Contains("Counter: Text \"2/", log);
        Assert.DoesNotContain("[Exception]", log);
    }
}
