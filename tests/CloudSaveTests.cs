/*
 * Checks sign-in, nick and the cloud save against StubServer in two ways. CloudSaveTests runs two
 * HostRun phones with GAME_SERVER and GAME_PLAYER in their Settings and reads the printed log, the
 * phone's files and its playerprefs.json. AccountBackupTests builds the sign-in objects in this
 * process with Stage and Engine, sets GAME_SERVER and GAME_OFFLINE as environment variables and
 * clears them in finally blocks, so later engine tests see neither. Results then come from the
 * game objects and PlayerPrefs directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Sign-in, nick and the cloud save, with one server for all the phones of the test (it keeps the accounts for its run).
public class CloudSaveTests
{
    const string Nick = "Canvas/SetNickPopup/Panel/NickInput";

    /// <summary>
    /// Each attempt adds these four commands, so every nick tried leaves its own toast in the log.
    /// </summary>
    static string[] SetNick(string nick)
    {
        return new[] { "set " + Nick + " " + nick, "call CloudSync SetNickButton", "wait 1", "show ToastCanvas/Toast" };
    }

    /// <summary>
    /// Opens the inventory, menu, case list and profile tabs by number and shows the counter,
    /// coins, Mystery Case count and profile, the things a restored save has to bring back.
    /// </summary>
    static readonly string[] Shown = { "call GameManager openTab 16", "wait 1", "show Canvas/NewInventory/Counter", "call GameManager openTab 0",
        "show Canvas/Menu/Coins", "call GameManager openTab 2", "wait 1", "click \"case_Mystery Case\"", "wait 1",
        "show Canvas/Mystery/MysteryOpeningPrepare/0", "call GameManager openTab 14", "wait 1", "show Canvas/Profile" };

    [Fact]
    public void ANewAccountSetsItsNickAndItsSaveComesBackOnAnotherPhoneWhileAnotherAccountKeepsABackup()
    {
        StubServer server = StubServer.Start();
        try
        {
            HostRun phone = new HostRun(), other = new HostRun();
            // Both phones share the server and the player id alice, so the second phone signs in
            // to the account the first one made.
            phone.Settings["GAME_SERVER"] = other.Settings["GAME_SERVER"] = server.Url;
            phone.Settings["GAME_PLAYER"] = other.Settings["GAME_PLAYER"] = "alice";
            string log = phone.Run(new[] { "wait 6", "show Canvas/SetNickPopup" }.Concat(SetNick("Alice")).Concat(new[] {
                "call GameManager openTab 21", "set Canvas/Codes/codeInput GRANDPRIZE01", "call Canvas/Codes CheckCodeButton", "wait 2",
                "show CloudSync/SyncStatus" }).ToArray());
            // The server's first answer marks the account as new, with no nick set.
            Assert.Contains("\"nick\":\"not_set\",\"is_new\":true}", log);
            // Carriage returns are dropped so that the multi-line match works whatever line
            // endings the log has.
            Assert.Contains("SetNickPopup: MenuWindow\n  Background\n", log.Replace("\r", "")); // open
            Assert.Contains("Toast: Text \"Nick changed.\"", log);
            Assert.Contains("[CloudSync] Changing data response: ok", log);
            Assert.Contains("SyncStatus: Text \"Synced with GooglePlay as Alice.", log);

            // The same account on an empty phone gets the skin, coins, cases and XP back.
            log = other.Run(new[] { "wait 8" }.Concat(Shown).ToArray());
            // The second phone redeemed nothing, so the skin, 250 coins, 5 Mystery Cases and 100
            // XP it shows all came through the server from the code used on the first phone.
            Assert.Contains("\"nick\":\"Alice\",\"is_new\":false}", log);
            Assert.Contains("Counter: Text \"1/", log);
            Assert.Contains("Coins: CoinsInfo, Text \"250 coins\"", log);
            Assert.Contains("You have <color=#e8ebf0>5</color> Mystery Cases", log);
            Assert.Contains("Nick: Text \"Alice\"", log);
            Assert.Contains("ExpInfo: Text \"100/200 XP\"", log);

            // Another account on the first phone: alice's things are kept aside for her, and her nick is taken.
            phone.Settings["GAME_PLAYER"] = "bob";
            // Four nick attempts in turn: too short, a disallowed character, 31 characters (over
            // the limit), and alice, which is refused as taken although the account's nick is
            // Alice, so the check ignores case.
            log = phone.Run(new[] { "wait 8" }.Concat(SetNick("a")).Concat(SetNick("Bob_1")).Concat(SetNick(new string('b', 31)))
                .Concat(SetNick("alice")).Concat(Shown).ToArray());
            // The switch to bob sets alice's skins and coins aside under her id, in a file and in
            // a PlayerPrefs key, while bob starts empty.
            Assert.Contains("[SkinsBackup] 1 skins saved to backup file", log);
            Assert.True(File.Exists(phone.File("eq_backup_alice.save")));
            Assert.Contains("\"Coins_backup_alice\":{\"i\":250}", File.ReadAllText(phone.File("playerprefs.json")));
            Assert.Contains("Toast: Text \"This nick is too short.\"", log);
            Assert.Contains("Toast: Text \"The nick contains characters that are not allowed.\"", log);
            Assert.Contains("Toast: Text \"This nick is too long.\"", log);
            Assert.Contains("Toast: Text \"This nick is already taken.\"", log);
            Assert.Contains("Counter: Text \"0/", log);
            Assert.Contains("Coins: CoinsInfo, Text \"0 coins\"", log);
            Assert.DoesNotContain("[Exception]", log);
        }
        finally { server.Stop(); }
    }
}

// The account switch on one phone, in this process: the old account's things are kept aside under its id, and when the
// server turns cloud save off (settings cloudSave 0), the signed-in account gets its kept inventory, XP, coins and cases.
[Collection("engine")]
public class AccountBackupTests
{
    [Fact]
    public void SwitchingAwayKeepsABackupThatComesBackWhenCloudSaveIsTurnedOff()
    {
        Stage.Fresh();
        Case hydra = Stage.LoadCase("hydra");
        GameObject gm = GameObject.Find("GameManager");
        gm.AddComponent<Translator>().langAssets = new List<TextAsset> { Scene.Data("Languages/English.txt") };
        Inventory inventory = gm.AddComponent<Inventory>();
        gm.AddComponent<LevelSystem>();
        CloudSync cloud = new GameObject("CloudSync", typeof(CloudSync), typeof(BackendAccessTokenUpdater)).GetComponent<CloudSync>();
        GameObject hidden = new GameObject("Settings");
        hidden.SetActive(false);
        AppManager app = hidden.AddComponent<AppManager>();
        app.bannerOperator = hidden.AddComponent<BannerOperator>();
        Engine.StartScene();
        Engine.Frame();

        // alice signs in and then gets two hydra skins, 120 XP, 300 coins and 4 Mystery Cases, the
        // values checked at the end.
        cloud.SocialMediumVerificationCallback("alice", "alice", "", "", "");
        inventory.ConcatSkinsLists(hydra.getSkins().Take(2).Select(s => new Skin(s)).ToList());
        LevelSystem.getInstance().setExp(120);
        RouletteManager.getInstance().setCoins(300);
        MysteryOpeningPrepare.setCasesFromCloud(4);
        cloud.SocialMediumVerificationCallback("bob", "bob", "", "", "");
        Assert.Empty(inventory.getSkins());
        Assert.Equal(0, RouletteManager.getInstance().getCoins());
        cloud.SocialMediumVerificationCallback("alice", "alice", "", "", "");

        // The answer is parsed with MiniJSON into the dictionary that analyzeRespond takes; ads is
        // left empty.
        app.analyzeRespond(MiniJSON.Json.Deserialize("{\"cloudSave\": 0, \"ads\": []}") as Dictionary<string, object>);
        Assert.Equal(2, inventory.getSkins().Count);
        Assert.Equal(120, LevelSystem.getInstance().getExp());
        Assert.Equal(300, RouletteManager.getInstance().getCoins());
        Assert.Equal(4, MysteryOpeningPrepare.getCasesCount());
    }

    // A phone with the cloud save's objects and GAME_SERVER set to server (plus a path, if given).
    static CloudSync Phone(StubServer server, string path = "")
    {
        Stage.Fresh();
        // Route puts the game's URL after this value, so with the path
        // /testing/status.php?code=500& a request to host h with path /a goes to the server's
        // /testing/status.php?code=500&/h/a. Every request then reaches that one script, with the
        // game's host and path trailing in its query.
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url + path);
        GameObject gm = new GameObject("GameManager", typeof(Inventory), typeof(LevelSystem));
        gm.AddComponent<Translator>().langAssets = new List<TextAsset> { Scene.Data("Languages/English.txt") };
        CloudSync cloud = new GameObject("CloudSync", typeof(CloudSync), typeof(BackendAccessTokenUpdater)).GetComponent<CloudSync>();
        Engine.StartScene();
        return cloud;
    }

    [Fact]
    public void AnAccountSwitchSignsTheOldAccountOutAndTheNewOneIn()
    {
        StubServer server = StubServer.Start();
        try
        {
            CloudSync cloud = Phone(server);
            cloud.SocialMediumVerificationCallback("alice", "alice", "", "", "");
            MysteryStoreAdsTests.Frames(1f);
            Assert.NotEqual("", PlayerPrefs.GetString(AppSettings.TOKEN_TAG));
            Environment.SetEnvironmentVariable("GAME_OFFLINE", "1"); // the switch while offline, then the connection is back
            cloud.SocialMediumVerificationCallback("bob", "bob", "", "", "");
            MysteryStoreAdsTests.Frames(0.2f);
            Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
            MysteryStoreAdsTests.Frames(1f);
            Assert.NotEqual("", PlayerPrefs.GetString(AppSettings.TOKEN_TAG));
        }
        finally { Environment.SetEnvironmentVariable("GAME_OFFLINE", null); Environment.SetEnvironmentVariable("GAME_SERVER", null); server.Stop(); }
    }

    // A server error (500) neither loses the unsent changes nor counts as the cloud save's load; an unreadable
    // stored cloud state gives way to a full send.
    [Fact]
    public void AServerErrorKeepsTheUnsentChangesAndLeavesTheLoadToDo()
    {
        StubServer server = StubServer.Start();
        try
        {
            CloudSync cloud = Phone(server, "/testing/status.php?code=500&");
            PlayerPrefs.SetString(AppSettings.PLAYERID_TAG, "alice");
            PlayerPrefs.SetString(AppSettings.TOKEN_TAG, "token");
            // Preset as a signed-in alice whose load is already marked done, with a stored cloud
            // state that can't be read and an inventory string still to send.
            PlayerPrefs.SetInt(AppSettings.GET_DATA_SUCCESS_TAG, 1);
            PlayerPrefs.SetString(AppSettings.CLOUD_EQ_STATE, "=2A1b2");
            PlayerPrefs.SetString(AppSettings.EQDATA_TAG, Inventory.CompressString("A1b2C3d4"));
            MysteryStoreAdsTests.Frames(1f);
            // The unreadable state is dropped while the inventory string stays, even though every
            // answer is a 500.
            Assert.False(PlayerPrefs.HasKey(AppSettings.CLOUD_EQ_STATE));
            Assert.True(PlayerPrefs.HasKey(AppSettings.EQDATA_TAG));

            // With the done mark removed, a fresh sign-in has to load again; after 1.5 s of 500
            // answers the mark must still be absent.
            PlayerPrefs.DeleteKey(AppSettings.GET_DATA_SUCCESS_TAG);
            cloud.SocialMediumVerificationCallback("alice", "alice", "", "", "");
            MysteryStoreAdsTests.Frames(1.5f);
            Assert.False(PlayerPrefs.HasKey(AppSettings.GET_DATA_SUCCESS_TAG));
        }
        finally { Environment.SetEnvironmentVariable("GAME_SERVER", null); server.Stop(); }
    }
}
