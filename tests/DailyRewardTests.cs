/*
 * Checks the daily reward series. A two-run host test shows the gift on the second session and
 * claims its sticker. The in-process tests start a fresh scene per session with NetworkTime set to
 * a chosen day through reflection, and each session claims through the gift, the case taps and the
 * claim button. PlayerPrefs carries over between sessions and holds the series counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DailyRewardTests
{
    [Fact]
    public void ASecondSessionGivesTheGiftWhoseCaseOpensToTheFirstDaysSticker()
    {
        HostRun host = new HostRun();
        // The second Run on the same HostRun reuses its GAME_DATA folder, so it is a returning
        // session.
        string first = host.Run("wait 6", "show Canvas/DailyReward");
        Assert.Contains("DailyReward [inactive]", first); // no reward on the very first session
        // Both this run and Claim tap the case seventeen times before claiming.
        var taps = Enumerable.Repeat("call Canvas/DailyReward CaseButtonTap", 17);
        string log = host.Run(new[] { "wait 6", "call CrossPromotion DeclineButton", "wait 1", "show Canvas/DailyReward/Gift", "call Canvas/DailyReward menuGiftButtonClicked", "wait 1" }
            .Concat(taps).Concat(new[] { "show Canvas/DailyReward/instruction", "call Canvas/DailyReward ClaimButtonCallback", "wait 1",
                "show ToastCanvas/Toast", "call GameManager openTab 16", "wait 1", "show Canvas/NewInventory/Counter" }).ToArray());
        // (?m) lets ^ and $ match at each line, and \r? tolerates Windows line endings.
        Assert.Matches("(?m)^Gift\r?$", log); // shown, not [inactive]
        Assert.Matches("instruction: Text \"You won the sticker .+!\"", log);
        Assert.Matches("Toast: Text \"Sticker .+ added to your inventory.\"", log);
        Assert.Contains("Counter: Text \"1/", log);
        Assert.DoesNotContain("[Exception]", log);
    }
}

// The series, day by day: each session is a fresh scene over the same saved PlayerPrefs, on a date set as the settings'
// timestamp would set it.
[Collection("engine")]
public class DailyRewardSeriesTests
{
    /// <summary>
    /// Found by name in the assembly that holds Inventory, and used only through reflection.
    /// </summary>
    static readonly Type Net = typeof(Inventory).Assembly.GetType("NetworkTime");

    static DailyRewardController Session(DateTime day)
    {
        Engine.Reset();
        object net = Net.GetMethod("GetInstance").Invoke(null, null);
        // The day is passed as Unix seconds in a string. A DateTime of unspecified kind is taken
        // as local time by DateTimeOffset.
        Net.GetMethod("SetDateTime").Invoke(net, new object[] { new DateTimeOffset(day).ToUnixTimeSeconds().ToString(), true });
        AppSettings.dailyRewards = true;
        GameObject gm = new GameObject("GameManager", typeof(Translator), typeof(Inventory), typeof(LevelSystem));
        gm.GetComponent<Translator>().langAssets = new List<TextAsset> { Scene.Data("Languages/English.txt") };
        new GameObject("Main Camera", typeof(AudioSource), typeof(SoundPlayer));
        new GameObject("Toast", typeof(Text));
        DailyRewardController daily = new GameObject("DailyReward").AddComponent<DailyRewardController>();
        // Seven day images. Claim counts those coloured Green to learn the series position.
        daily.schedule = Enumerable.Range(1, 7).Select(i => new GameObject("Day" + i, typeof(Image)).GetComponent<Image>()).ToArray();
        daily.crossPromo = new GameObject("CrossPromotion").AddComponent<CrossPromotionModuleController>();
        daily.crossPromo.isVisible = false;
        daily.gift = new GameObject("Gift");
        daily.gift.SetActive(false);
        daily.Green = Color.green;
        Engine.StartScene();
        Frames(5);
        return daily;
    }

    static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

    // Opens the gift and the case and claims; gives the number of days already marked green before today.
    static int Claim(DailyRewardController daily)
    {
        Assert.True(daily.gift.activeSelf, "the gift shows");
        daily.menuGiftButtonClicked();
        Frames(3);
        // Read after the gift opens and before claiming, so it counts only earlier days.
        int green = daily.schedule.Count(d => d.color == Color.green);
        for (int i = 0; i < 17; i++) daily.CaseButtonTap();
        daily.ClaimButtonCallback();
        Frames(3);
        return green;
    }

    static int Counter() { return PlayerPrefs.GetInt("DailyRewardSerieCounter", 0); }

    [Fact]
    public void TheSeriesGrowsDayByDayRestartsAfterAMissedDayAndSurvivesTheNewYear()
    {
        Stage.Fresh();
        DateTime day = new DateTime(2026, 12, 26, 12, 0, 0);
        Assert.False(Session(day).gameObject.activeSelf); // first login: nothing yet
        // A second session on the very first day already offers the gift, with no day green yet.
        Assert.Equal(0, Claim(Session(day)));
        Assert.False(Session(day).gameObject.activeSelf); // claimed already today
        // Each following day finds one more green day than the last. Six claims leave the counter
        // at 6.
        for (int i = 1; i <= 5; i++) Assert.Equal(i, Claim(Session(day.AddDays(i)))); // through 31 December
        Assert.Equal(6, Counter());

        // Day 7 (1 January) ends the series with the special sticker; the next day a new one begins.
        DailyRewardController seventh = Session(day.AddDays(6));
        Assert.Equal(6, Claim(seventh));
        Assert.True(seventh.SpecialRewardAnimation.gameObject.activeSelf);
        seventh.ClaimSpecialButtonCallback();
        Frames(3);
        Assert.Contains(Inventory.getInstance().getSkins(), s => s.getSkinName().EndsWith("(Foil)"));
        // The counter reads 8 while no day is green, so finishing a week does not reset it. Only
        // the missed day below brings it back to 1.
        Assert.Equal(0, Claim(Session(day.AddDays(7))));
        Assert.Equal(8, Counter());

        // Skips a day: AddDays(9) follows AddDays(7).
        Assert.Equal(0, Claim(Session(day.AddDays(9)))); // 3 January missed: back to day one
        Assert.Equal(1, Counter());
    }
}
