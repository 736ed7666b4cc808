/*
 * Checks promo codes end to end against a StubServer, and recovery codes in process. The first
 * test sends a list of codes through the host's codes window and compares the answering toasts in
 * order. It counts logged server replies to tell which codes were actually sent, then checks the
 * coins and the inventory counter. A second HostRun on the same server sends five more codes to
 * reach the server's own limit. RecoveryCodeTests builds only the objects the recovery path needs
 * and types codes straight into the controller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PromoCodeTests
{
    // Types each code into the codes window (a reward closes it) and shows the toast that answers it.
    static string[] Enter(params string[] codes)
    {
        // One 6-second wait, then five commands per code: open the tab, type the code, press
        // check, wait 2 seconds, print the toast. Toasts reads these prints back in the same
        // order.
        return new[] { "wait 6" }.Concat(codes.SelectMany(c => new[] { "call GameManager openTab 21", "set Canvas/Codes/codeInput " + c,
            "call Canvas/Codes CheckCodeButton", "wait 2", "show ToastCanvas/Toast" })).ToArray();
    }

    static string[] Toasts(string log)
    {
        // Takes the quoted text of each toast print, one entry per code entered.
        return Regex.Matches(log, "Toast: Text \"(.*)\"").Select(m => m.Groups[1].Value).ToArray();
    }

    /// <summary>
    /// Each logged reply marks a code that reached the server, so codes refused on the phone add
    /// nothing here.
    /// </summary>
    static int Requests(string log) { return Regex.Matches(log, @"\[PromoCodes\] Respond").Count; }

    [Fact]
    public void EachReplyOfTheCodeServerAndBothRequestLimits()
    {
        StubServer server = StubServer.Start();
        try
        {
            HostRun player = new HostRun();
            player.Settings["GAME_SERVER"] = server.Url;
            string log = player.Run(Enter("SKINS4FREE01", "COINS1000ABC", "EXPBOOST0500", "MYSTERYBOX05", "WRONGCODE123", "RECOVERMYEQ1",
                "SHORT", "GRANDPRIZE01").Concat(new[] { "call GameManager openTab 0", "show Canvas/Menu/Coins", "call GameManager openTab 16",
                "wait 1", "show Canvas/NewInventory/Counter" }).ToArray());
            Assert.Equal(new[] { "Added ", "Added |1000 Coins|", "Added |500 Exp|", "Added |5 Mystery Cases|", "Incorrect code.",
                "Sorry, there are no skins backuped for this account.", "Incorrect code.", "Could not check the code. Try again later." },
                Toasts(log));
            Assert.Equal(6, Requests(log)); // a code of the wrong length, and the 7th within two minutes, ask nothing
            Assert.Contains("Coins: CoinsInfo, Text \"1000 coins\"", log);
            Assert.Contains("Counter: Text \"2/", log);

            // Another phone: the server itself refuses the 11th request within a minute.
            HostRun other = new HostRun();
            other.Settings["GAME_SERVER"] = server.Url;
            // Added to the first phone's six requests, these five make eleven on the same server,
            // so only the last toast is expected to fail.
            log = other.Run(Enter("WRONGCODE123", "WRONGCODE123", "WRONGCODE123", "WRONGCODE123", "WRONGCODE123"));
            Assert.Equal("Could not check the code. Try again later.", Toasts(log).Last());
            // The logged 401 shows the refusal came back from the server, not from the phone's own
            // limit.
            Assert.Contains("[PromoCodes] Respond: {\"status\":401", log);
            Assert.DoesNotContain("[Exception]", log);
        }
        finally { server.Stop(); }
    }
}

// The recovery codes, in this process: each restores the backup of the signed-in player once.
[Collection("engine")]
public class RecoveryCodeTests
{
    [Fact]
    public void ARecoveryCodeRestoresTheBackupOnceAndOnlyWhenSignedIn()
    {
        Stage.Fresh();
        Case hydra = Stage.LoadCase("hydra");
        SkinsRegistration.startRegistration();
        GameObject gm = GameObject.Find("GameManager");
        gm.AddComponent<Translator>().langAssets = new List<TextAsset> { Scene.Data("Languages/English.txt") };
        Inventory inventory = gm.AddComponent<Inventory>();
        gm.AddComponent<LevelSystem>();
        Text toast = new GameObject("Toast", typeof(Text)).GetComponent<Text>();
        PromoCodesController codes = new GameObject("Codes").AddComponent<PromoCodesController>();
        Engine.StartScene();
        Engine.Frame();
        // Two skins go in before the backup and three after, so a restore of the backup leaves
        // exactly two.
        inventory.ConcatSkinsLists(hydra.getSkins().Take(2).Select(s => new Skin(s)).ToList());
        inventory.createBackup();
        inventory.ConcatSkinsLists(hydra.getSkins().Skip(2).Take(3).Select(s => new Skin(s)).ToList());

        string Enter(string code)
        {
            codes.codeInput.text = code;
            codes.CheckCodeButton();
            return toast.text;
        }
        Assert.Equal("Login into Your GooglePlay account to use this code!", Enter("06N9TNFJjxtE"));
        // Sign-in is started with a null callback, and three frames run before the next code so
        // that it can complete.
        Social.localUser.Authenticate(null);
        for (int i = 0; i < 3; i++) Engine.Frame();
        Assert.Equal("Skins recovery successful!", Enter("06N9TNFJjxtE"));
        Assert.Equal(2, inventory.getSkins().Count);
        Assert.Equal("Code used already!", Enter("06N9TNFJjxtE"));
        Assert.Equal("Skins recovery successful!", Enter("D3EGkVFCNE4f")); // each code has its own use
    }
}
