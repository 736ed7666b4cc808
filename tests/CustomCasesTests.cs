/*
 * Tests custom cases served in the settings response. One test claims and opens the daily case in
 * a full host run. The in-process tests feed JSON to CustomCasesManager through Serve, open a
 * case's preparation tab with Open, press its option rows with Tap and read the toast text. Case
 * and Serve let the JSON be written with single quotes, which Serve turns into double quotes
 * before parsing. The engine collection keeps these tests from running in parallel with the other
 * tests of that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static MysteryStoreAdsTests;

// Custom (server) cases and the ways to get them.
[Collection("engine")]
public class CustomCasesTests
{
    [Fact]
    public void ADailyCaseIsClaimedAndOpensASkinOfItsOwn()
    {
        // The tapped options row is expected to be the free daily way; the asserts below check
        // this through the FREE DAILY text and a count of one case before startOpening spends it.
        string log = new HostRun().Run("wait 6", "call GameManager openTab 2", "wait 1", "click \"customcase_Daily Case\"", "wait 1",
            "call CustomCasePrepare/Options open", "click CustomCasePrepare/Options/Panel/List/0/Button", "wait 1",
            "show CustomCasePrepare/0", "show CustomCasePrepare/1", "call CustomCasePrepare startOpening");
        // Captures each "Creating custom case:" line in log order, so the served cases must be
        // created in exactly this sequence.
        Assert.Equal(new[] { "Daily Case", "Sample Case", "Partner Case", "Other Platform Case" },
            Regex.Matches(log, "Creating custom case:(.*)").Select(m => m.Groups[1].Value.Trim()));
        Assert.Contains("Text \"FREE DAILY\"", log);
        Assert.Contains("You have <color=#e8ebf0>1</color> Mystery Cases", log);
        // The dropped skin must be one of the daily case's own four skins, which shows the opened
        // case drew from its own list.
        Assert.Matches(@"dropped: (AWP \| Worm God|M4A1-S \| Bright Water|AK-47 \| Redline|Karambit \| Fade) \|", log);
        Assert.Contains("[Answers] opened_custom_daily", log);
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void EndedCasesAndCasesForNewerVersionsStayHidden()
    {
        StartScene();
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Live ends one hour (3600 s) from now and asks only version 0.1. Ended finished 60 s ago,
        // and Newer asks a version no build reaches.
        Serve(Case("Live", "", ",'endTime':" + (now + 3600) + ",'minimalVersion':'0.1','platforms':'android'"),
            Case("Ended", "", ",'endTime':" + (now - 60)), Case("Newer", "", ",'minimalVersion':'999.0'"),
            Case("Other", "", ",'platforms':'iphoneplayer'"));
        // The host plays the editor's play mode (DESIGN.md), where the game lists every platform's case.
        Assert.Equal(new[] { "Live", "Other" }, CustomCasesManager.getInstance().getCustomCases().Select(c => c.name));
    }

    [Fact]
    public void TheDailyTheAdAndTheCoinsGiveWithinTheirLimits()
    {
        StartScene();
        // Timed gives one case a day (24 h delay) or one for 50 coins. Ad gives two cases per
        // watched ad, with a one-hour delay.
        Serve(Case("Timed", "{'type':'daily','delay':24,'amount':1},{'type':'coins','price':50}"),
            Case("Ad", "{'type':'watchAd','amount':2,'delay':1}"));
        CustomCaseOpeningPrepare tab = Open("Timed");
        Tap(tab, 0);
        Assert.Equal(1, tab.getCasesCount());
        // A second daily tap inside the 24 hours adds nothing and leaves the remaining wait as the
        // toast.
        Tap(tab, 0);
        Assert.Equal(1, tab.getCasesCount());
        Assert.Equal("Wait 24:00", Toast());

        // 49 coins is one short of the 50 price and is refused. Exactly 50 passes and leaves 0, so
        // the count goes from 1 to 2.
        RouletteManager.getInstance().setCoins(49);
        Tap(tab, 1);
        Assert.Equal("You don't have enough coins.", Toast());
        RouletteManager.getInstance().setCoins(50);
        Tap(tab, 1);
        Assert.Equal(2, tab.getCasesCount());
        Assert.Equal(0, RouletteManager.getInstance().getCoins());

        tab = Open("Ad");
        // The first ad tap prints an incentivized ad line and adds two cases. The second tap
        // prints no [Ad] line at all, and the toast shows the one-hour wait.
        Assert.Contains("[Ad] incentivized shown Ad", Printed("[Ad]", () => Tap(tab, 0), 0.2f));
        Assert.Equal(2, tab.getCasesCount());
        Assert.Equal("", Printed("[Ad]", () => Tap(tab, 0)));
        Assert.Equal("Wait 1:00", Toast());
    }

    [Fact]
    public void TheOtherWaysAndTheTabShowTheCaseTheyGive()
    {
        StartScene();
        // Sample grants three free cases up front, costs nothing per open (infinite) and offers an
        // install-for-cases way. Partner has a one-use action way, ends 172800 s (two days) from
        // now and carries a corner label and a side banner target.
        Serve(Case("Sample", "{'type':'freeSample','amount':3},{'type':'infinite','virtualCost':2.5}," +
                "{'type':'download','package':'com.example.partnergame','appName':'Partner Game','amount':2}"),
            Case("Partner", "{'type':'action','url':'https://links.example/follow','text':'Follow us','buttonText':'Follow','useLimit':1,'amount':1}",
                ",'endTime':" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 172800) + ",'cornerLabel':'PARTNER','sideBannerTarget':'https://links.example/side'"));
        CustomCaseOpeningPrepare tab = Open("Sample");
        Assert.Equal(3, tab.getCasesCount());
        // Of Sample's three ways, only the download way produces an options row.
        Assert.Equal(new[] { "Install Partner Game and get 2 Mystery Cases" }, Rows(tab).Select(r => r.GetChild(0).GetComponent<Text>().text));
        Assert.Contains("id=com.example.partnergame", Printed("[OpenURL]", () => Tap(tab, 0)));
        // Sample has no side banner and no end time, so child 6 and the end-time label at child
        // 4/2 stay hidden. Partner shows both.
        Assert.False(tab.transform.GetChild(6).gameObject.activeSelf);
        Assert.False(tab.transform.GetChild(4).GetChild(2).gameObject.activeSelf);

        // The banner art is put on the stored case directly, because the served JSON gives only
        // the banner's target.
        CustomCasesManager.getInstance().getCustomCaseByID("Partner").sideBanner = Scene.Art("side");
        tab = Open("Partner");
        Assert.Equal(0, tab.getCasesCount());
        Assert.Equal("PARTNER", tab.transform.GetChild(1).GetComponent<Text>().text);
        Assert.True(tab.transform.GetChild(6).gameObject.activeSelf);
        Assert.True(tab.transform.GetChild(4).GetChild(2).gameObject.activeSelf);
        // The 172800 s left before endTime are shown as two days.
        Assert.Equal("2 days", tab.transform.GetChild(4).GetChild(2).GetChild(0).GetComponent<Text>().text);
        // The action opens its URL and gives its one case. With useLimit 1, reopening the tab
        // hides its row.
        Assert.Contains("[OpenURL] https://links.example/follow", Printed("[OpenURL]", () => Tap(tab, 0)));
        Assert.Equal(1, tab.getCasesCount());
        tab = Open("Partner");
        Assert.False(Rows(tab).Single().gameObject.activeSelf);
        Assert.Contains("[OpenURL] https://links.example/side", Printed("[OpenURL]", () => tab.bannerClick()));

        // Opening draws one of the case's two skins and spends the single case, so the count
        // returns to 0.
        Assert.Matches(@"dropped: (AWP \| Worm God|AK-47 \| Redline) ", Printed("dropped", () => tab.startOpening()));
        Assert.Equal(0, tab.getCasesCount());
    }

    [Fact]
    public void TheDrawFollowsTheFractionalChances()
    {
        // Each skin's share of 100000 draws must fall within ±10% of its chance. For example, 0.5%
        // expects 500 draws and accepts 450 to 550, while 0% allows exactly 0.
        Stage.Fresh();
        float[] chances = { 60f, 30f, 0f, 9.5f, 0.5f }; // a skin of no chance is never drawn
        List<Skin> skins = chances.Select((c, i) => new Skin("AWP", "Skin" + i, 3, c)).ToList();
        CustomCase cs = new CustomCase("Draw", "draw", "", "", "", DateTime.Now, "", "", false, true, "", "", "", skins);
        // A fixed seed makes the draw sequence, and so the result, repeatable.
        UnityEngine.Random.InitState(7);
        const int draws = 100000;
        Dictionary<Skin, int> drawn = skins.ToDictionary(s => s, s => 0);
        for (int i = 0; i < draws; i++) drawn[cs.getRandomSkin()]++;
        foreach (Skin s in skins) Assert.InRange(drawn[s] * 100.0 / draws, s.chances * 0.9, s.chances * 1.1);
    }

    // A custom case of the settings' customCases list: two skins, the given ways (receive) and more fields.
    static string Case(string name, string receive, string more = "")
    {
        // The two skins' chances add to 100 (99.5 + 0.5). receive is pasted raw inside the array
        // brackets, and more must begin with a comma.
        return "{'name':'" + name + "','id':'" + name + "','skins':[{'weapon':'AWP','skin':'Worm God','rarity':3,'chances':99.5}," +
            "{'weapon':'AK-47','skin':'Redline','rarity':4,'chances':0.5}],'receive':[" + receive + "]" + more + "}";
    }

    static void Serve(params string[] cases)
    {
        // Every single quote becomes a double quote, so names and values passed here cannot
        // contain an apostrophe.
        string json = ("{'customCases':[" + string.Join(",", cases) + "]}").Replace('\'', '"');
        CustomCasesManager.getInstance().AnalyzeResponse((Dictionary<string, object>)MiniJSON.Json.Deserialize(json));
    }

    static CustomCaseOpeningPrepare Open(string id)
    {
        // Lets 0.2 s of frames run so the preparation tab builds its rows before it is looked up.
        GameObject.Find("GameManager").GetComponent<CaseManager>().setupOpening(CustomCasesManager.getInstance().getCustomCaseByID(id).getCase());
        Frames(0.2f);
        return GameObject.Find("CustomCasePrepare").GetComponent<CustomCaseOpeningPrepare>();
    }

    static List<Transform> Rows(CustomCaseOpeningPrepare tab)
    {
        // Rows are the children of the options window. Child 0 of a row holds its text and child 1
        // its button.
        Transform list = tab.GetComponentInChildren<CustomCaseOptionsCreator>().window.transform;
        return Enumerable.Range(0, list.childCount).Select(list.GetChild).ToList();
    }

    /// <summary>
    /// Invokes onClick directly, bypassing pointer input.
    /// </summary>
    static void Tap(CustomCaseOpeningPrepare tab, int row) { Rows(tab)[row].GetChild(1).GetComponent<Button>().onClick.Invoke(); }

    static string Toast() { return GameObject.Find("Toast").GetComponent<Text>().text; }
}
