/*
 * Tests game rules directly on a fresh engine scene. Game builds that scene from a Canvas, a
 * GameManager with the translator, inventory, level, social, stats and web query components, an
 * audio camera and a Toast text. Each test resets the stage, starts the scene and runs frames
 * before reading state. The rules covered are XP per drop and rank-ups, the stored language and
 * its fallback, version comparison, the news entry choice and the rate prompt.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules under the stats, rank, options and news screens, in this process.
[Collection("engine")]
public class RankAndOptionsRulesTests
{
    static GameObject Game()
    {
        new GameObject("Canvas");
        GameObject gm = new GameObject("GameManager", typeof(Translator), typeof(Inventory), typeof(LevelSystem), typeof(SocialWrapper),
            typeof(StatsManager), typeof(WebQuery));
        // English and Polish texts are loaded, so Polski can be applied while Deutsch has no
        // asset.
        gm.GetComponent<Translator>().langAssets = new List<TextAsset> { Scene.Data("Languages/English.txt"), Scene.Data("Languages/Polish.txt") };
        new GameObject("Main Camera", typeof(AudioSource), typeof(SoundPlayer));
        new GameObject("Toast", typeof(Text));
        return gm;
    }

    static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

    [Fact]
    public void DropsGiveXpByRarityAndEachRankUpTellsAndAddsTwoMysteryCases()
    {
        Stage.Fresh();
        Game();
        Engine.StartScene();
        Frames(2);
        LevelSystem level = LevelSystem.getInstance();
        StatsManager stats = StatsManager.getInstance();
        // Expected gain per rarity, indexed by the enum's int value. The loop walks every
        // SkinRarity, so this relies on these seven values in this order; they sum to 66.
        int[] xp = { 1, 1, 1, 3, 5, 15, 40 };
        foreach (SkinRarity r in System.Enum.GetValues(typeof(SkinRarity)))
        {
            int before = level.getExp();
            stats.reportDrop(new Skin("AK-47", "Redline", r, SkinCondition.FIELD_TESTED, false, false, "", 1f), null);
            Assert.Equal(xp[(int)r], level.getExp() - before);
        }
        Assert.Equal(66, level.getExp());
        Assert.Equal("Silver II", level.getLevelName()); // 30 <= 66 < 100

        // Case count before the rank-up, so the bonus can be checked as a difference.
        int cases = MysteryOpeningPrepare.getCasesCount();
        level.addExp(33);
        Assert.Equal("Silver II", level.getLevelName()); // 99: no rank-up
        // This point brings 99 to 100, the start of Silver III, which sets the toast and adds the
        // two cases.
        level.addExp(1);
        Assert.Equal("Silver III", level.getLevelName());
        Assert.Equal("Level up - Silver III! 2 Mystery Cases added!", GameObject.Find("Toast").GetComponent<Text>().text);
        Assert.Equal(cases + 2, MysteryOpeningPrepare.getCasesCount());
        level.addExp(40000);
        Assert.Equal(100, level.getExp()); // more than 10000 at once is refused
        // setExp skips the addExp cap, and setCurrentLevel recomputes the rank from the stored
        // value, giving the top rank with nothing left to earn.
        level.setExp(40000);
        level.setCurrentLevel();
        Assert.Equal("Global General", level.getLevelName());
        Assert.Equal(0, level.getRemainingExp());
    }

    [Fact]
    public void AChosenLanguageIsKeptAndAMissingOneFallsBackToEnglish()
    {
        Stage.Fresh();
        GameObject gm = Game();
        Text label = new GameObject("Label", typeof(Text), typeof(TextTranslator)).GetComponent<Text>();
        label.transform.SetParent(GameObject.Find("Canvas").transform, false);
        label.GetComponent<TextTranslator>().enumString = Strings.SOUND;
        Engine.StartScene();
        Frames(2);
        Assert.Equal("Sound", label.text);
        // The label already on screen changes at once, with no extra frame run.
        gm.GetComponent<Translator>().setLanguage("Polski");
        Assert.Equal("Dźwięk", label.text);

        Engine.Reset(); // a restart on the same data
        gm = Game();
        Engine.StartScene();
        // The choice made before the reset was stored, so the new Translator starts in Polish.
        Assert.Equal(SystemLanguage.Polish, gm.GetComponent<Translator>().getLanguage());
        gm.GetComponent<Translator>().setLanguage("Deutsch"); // no German texts ship
        Assert.Equal("Sound", gm.GetComponent<Translator>().getTranslation(Strings.SOUND));
        // The fallback is stored as well: the lang key holds English, not the requested language.
        Assert.Equal("English", PlayerPrefs.GetString("lang"));
    }

    [Fact]
    public void AnUpdateIsOfferedOnlyForANewerVersion()
    {
        Assert.True(AppManager.isNewVersionAvailable("2.0", "2.1"));
        Assert.True(AppManager.isNewVersionAvailable("2.0", "10.0")); // by number, not by text
        // A missing part counts as lower, so 2 is older than 2.0.1, yet 2 is not newer than 2.0.
        Assert.True(AppManager.isNewVersionAvailable("2", "2.0.1"));
        Assert.False(AppManager.isNewVersionAvailable("2.0", "2"));
        Assert.False(AppManager.isNewVersionAvailable("2.0", "1.9"));

        Stage.Fresh();
        GameObject gm = Game();
        GameObject hidden = new GameObject("Settings");
        hidden.SetActive(false);
        AppManager app = hidden.AddComponent<AppManager>();
        app.translator = gm.GetComponent<Translator>();
        Engine.StartScene();
        app.checkVersion("1.9", "Old");
        Assert.Null(GameObject.Find("MobileNativeDialog"));
        // The &n in the message becomes a line break in the dialog.
        app.checkVersion("2.1", "New cases&nFixes");
        GameObject dialog = GameObject.Find("MobileNativeDialog");
        Assert.Equal("Version 2.1 is available", dialog.transform.Find("Title").GetComponent<Text>().text);
        Assert.Equal("New cases\nFixes", dialog.transform.Find("Message").GetComponent<Text>().text);
    }

    [Fact]
    public void ANewsBoxShowsTheFirstEntryForThisVersionAndLanguageAndFollowsItsButtons()
    {
        Stage.Fresh();
        Game();
        InfoBox box = new GameObject("InfoBox", typeof(InfoBox)).GetComponent<InfoBox>();
        GameObject panel = new GameObject("Panel");
        panel.transform.SetParent(box.transform, false);
        panel.SetActive(false);
        Engine.StartScene();
        // Only the fourth entry suits this run. The first is Polish only, the second lists other
        // versions, and the third is an ad while ads are off. The fifth also matches but comes
        // later, so the first match is the one shown.
        string json = "[" +
            "{\"versions\":\"all\",\"lang\":\"polish\",\"title\":\"Polish only\",\"buttons\":[{\"text\":\"OK\",\"action\":\"close\"}]}," +
            "{\"versions\":\"0.1,1.0\",\"lang\":\"all\",\"title\":\"Old versions\",\"buttons\":[{\"text\":\"OK\",\"action\":\"close\"}]}," +
            "{\"versions\":\"all\",\"lang\":\"all\",\"isAd\":true,\"title\":\"An ad\",\"buttons\":[{\"text\":\"OK\",\"action\":\"close\"}]}," +
            "{\"versions\":\"1.9,2.0\",\"lang\":\"english\",\"title\":\"For us\",\"buttons\":[{\"text\":\"Quit\",\"action\":\"closeApp\"}]}," +
            "{\"versions\":\"all\",\"lang\":\"all\",\"title\":\"Too late\",\"buttons\":[{\"text\":\"OK\",\"action\":\"close\"}]}]";
        PlayerPrefs.SetInt("SHOW_ADS", 0); // ads removed
        box.analyzeJSON((List<object>)MiniJSON.Json.Deserialize(json));
        Assert.True(panel.activeSelf);
        Assert.Equal("For us", panel.transform.GetChild(2).GetComponent<Text>().text);
        // The second button slot stays hidden because the chosen entry has a single button.
        Assert.False(panel.transform.GetChild(4).GetChild(1).gameObject.activeSelf); // one button
        // The entry's one button has the closeApp action, which the engine records as a quit
        // request.
        box.onButtonClick(0);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void RateUsAsksAfterAHundredCasesAndHeedsEachAnswer()
    {
        Stage.Fresh();
        Game();
        Engine.StartScene();
        Frames(2);
        // RateUs keeps a private static instance; clearing it by reflection lets Fresh make a new
        // one that has not yet asked this session.
        FieldInfo instance = typeof(RateUs).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
        RateUs Fresh() { instance.SetValue(null, null); return RateUs.getInstance(); }

        // At 100 opened cases nothing is asked; at 101 the prompt appears.
        PlayerPrefs.SetInt("cases_opened", 100);
        Fresh().checkForRate();
        Assert.Null(GameObject.Find("MSG(Clone)"));
        PlayerPrefs.SetInt("cases_opened", 101);
        // Each answer stores its own rateState: NO 1, CANCEL 3, YES 2. rateState is reset to 0
        // each round so the prompt can show again.
        foreach (var answer in new[] { ("NO", 1), ("CANCEL", 3), ("YES", 2) })
        {
            PlayerPrefs.SetInt("rateState", 0);
            Fresh().checkForRate();
            GameObject.Find("MSG(Clone)").SendMessage("Press", answer.Item1);
            Assert.Equal(answer.Item2, PlayerPrefs.GetInt("rateState"));
            RateUs.getInstance().checkForRate(); // answered: not asked again this session
            Assert.Null(GameObject.Find("MSG(Clone)"));
        }
        Fresh().checkForRate(); // rated: never again
        Assert.Null(GameObject.Find("MSG(Clone)"));
    }
}
