/*
 * Checks mystery cases, store purchases and ads, once through a HostRun script whose log is
 * matched and otherwise in this process, where StartScene, Frames and Printed drive the engine and
 * capture output. These tests change shared statics, PlayerPrefs and Console.Out, so the engine
 * collection keeps them from running at the same time as other tests in it. The paid-purchase test
 * puts its store statics back in finally. Most in-process assertions read Printed, where an empty
 * string means no line with the prefix was printed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Mystery cases, the store and the ads.
[Collection("engine")]
public class MysteryStoreAdsTests
{
    [Fact]
    public void TheAdRewardsThenCoolsDownTheOfferWallRewardsAnUnpaidPurchaseAddsNothingAndTheHouseBannerShows()
    {
        HostRun host = new HostRun();
        string log = host.Run("wait 6", "call GameManager openTab 2", "wait 1", "click \"case_Mystery Case\"", "wait 1",
            "call MysteryOpeningPrepare showAd", "wait 1", "show MysteryOpeningPrepare/cantWatchContent",
            "call MysteryOpeningPrepare showAd", "wait 1", "show ToastCanvas/Toast",
            "call MysteryOpeningPrepare buyProduct 10", "call GameManager removeAds", "wait 1", "show ToastCanvas/Toast",
            "call GameManager ShowOfferWall", "call GameManager CheckForVirtualCurrencyReward", "wait 1", "show ToastCanvas/Toast",
            "show MysteryOpeningPrepare/0", "call GameManager openTab 0", "wait 1", "show bannerAd", "call bannerAd customAdClick");
        // A new account holds 1 case; the ad adds the settings' 1, then the 15 minutes cooldown refuses the next ad.
        Assert.Single(Regex.Matches(log, @"\[Ad\] incentivized shown mystery"));
        // The cooldown label right after the reward; the second showAd is refused with a toast
        // instead of a second [Ad] line.
        Assert.Contains("Text \"Next reward in 00:14\"", log);
        Assert.Contains("Toast: Text \"Next reward in\"", log);
        Assert.Contains("[Store] purchase remove_ads: PaymentDeclined", log);
        Assert.Contains("Toast: Text \"The purchase failed.\"", log);
        // One offer done on the offer wall gives a Mystery Case.
        Assert.Contains("Toast: Text \"You received 1 Mystery Cases!\"", log);
        // [^1] takes the last count shown: 1 held + 1 from the ad + 1 from the offer wall = 3; the
        // declined 10-case pack adds nothing.
        Assert.EndsWith("You have <color=#e8ebf0>3</color> Mystery Cases\"", Regex.Matches(log, "You have .* Mystery Cases\"")[^1].Value);
        // The declined remove-ads purchase writes no SHOW_ADS key at all to the saved prefs.
        Assert.DoesNotContain("SHOW_ADS", File.ReadAllText(host.File("playerprefs.json")));
        Assert.Contains("bannerAd: BannerOperator, Image 'https://img.settings.example/banners/today_320x50.png'", log);
        Assert.Contains("[OpenURL] https://links.settings.example/banner-today", log);
        Assert.DoesNotContain("[Exception]", log);
    }

    [Fact]
    public void APaidPackAddsItsCasesAndPaidRemoveAdsTurnsTheAdsOff()
    {
        // This build sells no packs (their ids are empty and MysteryShopCreator.Init hides their rows): the test names one.
        typeof(IAPManager).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        IAPManager.kProductIDConsumable1 = "mystery_10";
        // Makes purchases succeed; reset in finally along with the product id, since the first
        // test in this class expects a declined purchase.
        UnityPurchasing.PaidForTests = true;
        try
        {
            StartScene();
            GameObject.Find("GameManager").GetComponent<CaseManager>().setupOpening(0);
            MysteryOpeningPrepare mystery = MysteryOpeningPrepare.getInstance();
            int before = MysteryOpeningPrepare.getCasesCount();

            GameObject row = new GameObject("Pack");
            // The row is inactive while IAPLabel is added, so Unity holds back the component's
            // Awake and OnEnable until the row is activated, by which time type is already
            // MYSTERY10.
            row.SetActive(false);
            row.AddComponent<IAPLabel>().type = IAPType.MYSTERY10;
            row.SetActive(true);
            // The label builds its price text under the row; the trailing space is part of the
            // expected string.
            Assert.Equal("0.99 € ", row.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text);

            mystery.buyProduct(10);
            Frames(0.3f);
            Assert.Equal(before + 10, MysteryOpeningPrepare.getCasesCount());

            GameObject.Find("GameManager").GetComponent<AppManager>().removeAds();
            Frames(0.3f);
            // With a default of 1 a missing key would fail, so this proves removeAds stored 0.
            Assert.Equal(0, PlayerPrefs.GetInt("SHOW_ADS", 1));
            // A delay of -1 keeps the interstitial delay from being what holds the ad back.
            AdHub.getInstance().setAdDelay(-1);
            string log = Printed("[Ad]", () => { AdHub.getInstance().reportInterstitalPlace(); HeyzapAdsManager.getInstance().showBanner(); });
            Assert.DoesNotContain("[Ad]", log);
        }
        finally
        {
            UnityPurchasing.PaidForTests = false;
            IAPManager.kProductIDConsumable1 = string.Empty;
        }
    }

    [Fact]
    public void InterstitialsWaitForTheDelayAndNoAdShowsWhenAdsAreOff()
    {
        Stage.Fresh();
        new GameObject("GameManager", typeof(Translator));
        Engine.StartScene();
        AdHub hub = AdHub.getInstance();
        hub.setAdDelay(30);
        hub.resetAdTime();
        // With a 30 second delay counted from resetAdTime, the place is reported but no
        // interstitial shows.
        Assert.Equal("", Printed("[Ad]", () => hub.reportInterstitalPlace()));
        hub.setAdDelay(0);
        Frames(0.1f);
        Assert.Contains("[Ad] interstitial shown", Printed("[Ad]", () => hub.reportInterstitalPlace()));
        Frames(0.1f);
        // An object named like the message box clone, as in the full-inventory test, is enough to
        // hold back the interstitial.
        GameObject box = new GameObject("MSG(Clone)");
        Assert.Equal("", Printed("[Ad]", () => hub.reportInterstitalPlace()));
        UnityEngine.Object.Destroy(box);
        // Destroy takes effect at the end of a frame, so frames run before the next check.
        Frames(0.1f);
        PlayerPrefs.SetInt("SHOW_ADS", 0);
        // With SHOW_ADS at 0 neither the interstitial nor the banner prints an [Ad] line.
        Assert.Equal("", Printed("[Ad]", () => { hub.reportInterstitalPlace(); HeyzapAdsManager.getInstance().showBanner(); }));
    }

    [Fact]
    public void TheHouseBannerTakesItsImageWhileHiddenAndAFailedImageDownloadIsReported()
    {
        Stage.Fresh();
        WebQuery web = new GameObject("GameManager", typeof(WebQuery)).GetComponent<WebQuery>();
        GameObject hidden = new GameObject("bannerAd", typeof(Image));
        // The banner object is hidden before BannerOperator is added, so setImage is checked on an
        // inactive banner.
        hidden.SetActive(false);
        BannerOperator banner = hidden.AddComponent<BannerOperator>();
        Engine.StartScene();
        Sprite image = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        Assert.Contains("Custom ad successfully loaded.", Printed("Custom", () => banner.setImage(image)));
        string error = null;
        // Only the error callback is checked: within 0.3 seconds of frames it must receive a
        // non-null value for this image.
        web.downloadSprite("https://img.settings.example/banners/today_320x50.png", s => { }, e => error = e, false);
        Frames(0.3f);
        Assert.NotNull(error);
    }

    [Fact]
    public void AMysteryOpeningTakesOneNoneIsRefusedAndTheAdWaitsForItsCooldown()
    {
        StartScene();
        // Set here rather than relying on whatever value the static was left with.
        MysteryOpeningPrepare.cooldownInMinutes = 15;
        GameObject.Find("GameManager").GetComponent<CaseManager>().setupOpening(0);
        MysteryOpeningPrepare mystery = MysteryOpeningPrepare.getInstance();
        // Starts from exactly one case: opening it leaves 0 and switches to the opening tab.
        MysteryOpeningPrepare.setCasesFromCloud(1);
        mystery.startOpening();
        Assert.Equal(0, MysteryOpeningPrepare.getCasesCount());
        Assert.Equal(TabManager.OPENING, TabManager.getInstance().getActiveTab());

        GameObject.Find("GameManager").GetComponent<CaseManager>().setupOpening(0);
        // With 0 cases the opening is refused: a toast shows and the tab stays on the mystery one.
        mystery.startOpening();
        Frames(0.1f);
        Assert.Equal("You have no Mystery Cases left.", GameObject.Find("Toast").GetComponent<Text>().text);
        Assert.Equal(TabManager.MYSTERY, TabManager.getInstance().getActiveTab());

        // setDate records a watch at the current time, so an ad asked for right away prints
        // nothing.
        mystery.setDate();
        mystery.openPanel();
        Assert.Equal("", Printed("[Ad]", () => mystery.showAd()));
        // watchTime is stored through SecuredData.simpleEncrypt; backdating it 16 minutes passes
        // the 15 minute cooldown, and openPanel runs again to pick it up.
        PlayerPrefs.SetString("watchTime", SecuredData.simpleEncrypt(TimeManager.getInstance().getTime().AddMinutes(-16).ToString()));
        mystery.openPanel();
        // The 0.2 seconds of frames let the reward land: 0 cases become 1.
        Assert.Contains("[Ad] incentivized shown mystery", Printed("[Ad]", () => mystery.showAd(), 0.2f));
        Assert.Equal(1, MysteryOpeningPrepare.getCasesCount());
    }

    // The host's scene in this process, given half a second.
    internal static void StartScene()
    {
        Stage.Start();
        Frames(0.5f);
    }

    internal static void Frames(float seconds)
    {
        // Measured in unscaled time, so a changed time scale does not stretch or shrink the wait.
        float end = Time.unscaledTime + seconds;
        // The do-while runs at least one frame even for 0 seconds; the 10 ms sleep lets the clock
        // move, so 0.5 seconds gives at most about 50 frames.
        do { Engine.Frame(); Thread.Sleep(10); } while (Time.unscaledTime < end);
    }

    // The lines starting with start that are printed while the action runs (and over the frames after it).
    internal static string Printed(string start, Action action, float seconds = 0f)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Console.Out is process-wide, so the restore in finally matters even when the action
        // throws, or later output would keep going into this writer.
        Console.SetOut(log);
        try { action(); if (seconds > 0) Frames(seconds); }
        finally { Console.SetOut(console); }
        // With no matching line the Join yields an empty string, which the no-ad assertions
        // compare against.
        return string.Join("\n", log.ToString().Split('\n').Where(l => l.StartsWith(start)));
    }
}
