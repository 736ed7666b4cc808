/*
 * Wraps a server-defined case: the constructor copies its settings, builds the underlying Case and
 * a cumulative drop table, then starts asynchronous downloads whose callbacks later fill in the
 * case icon, key icon and side banner. getRandomSkin draws from that table. AddReceiveOption turns
 * a type string into a ReceiveOption bound to this case's id, and FindReceiveOptionByType looks
 * one up by its enum type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CustomCase
{

    public string name;
    public string id;
    [HideInInspector]
    public DateTime endTime;
    /// <summary>
    /// downloadImages only requests a URL that differs from string.Empty, so an empty value means
    /// no image.
    /// </summary>
    public string iconURL = string.Empty;
    public string keyIconURL = string.Empty;
    public string tag;

    public string sideBannerURL = string.Empty;
    public string sideBannerTarget = string.Empty;

    public string cornerLabel = string.Empty;
    public string baseColor;

    public string minimalVersion;

    public bool showKnives;
    public bool showPercents;

    public Sprite sideBanner;

    /// <summary>
    /// Built in the constructor; the icon callbacks write into it.
    /// </summary>
    Case caseClass;

    public List<ReceiveOption> receiveOptions = new List<ReceiveOption>();
    /// <summary>
    /// Keys are running totals of skin chances in insertion order, so each key is the upper bound
    /// of that skin's slice of the 0–100 draw.
    /// </summary>
    Dictionary<float, Skin> chances = new Dictionary<float, Skin>();

    public CustomCase(string name, string id, string iconURL, string keyIconURL, string tag, DateTime end, string cornerLabel, string baseColor, bool showKnives, bool showPercents, string minimalVersion, string sideBannerURL, string sideBannerTarget, List<Skin> skins)
    {

        this.name = name;
        this.id = id;
        this.iconURL = iconURL;
        this.keyIconURL = keyIconURL;
        this.tag = tag;
        this.endTime = end;
        this.baseColor = baseColor;

        this.showKnives = showKnives;
        this.showPercents = showPercents;
        this.minimalVersion = minimalVersion;
        this.sideBannerURL = sideBannerURL;
        this.sideBannerTarget = sideBannerTarget;

        this.cornerLabel = cornerLabel;

        // This must come before downloadImages, because setIcon and setKeyIcon write into
        // caseClass when a download finishes.
        caseClass = new Case(name, id, null, null, skins);
        caseClass.setCustom();

        float added = 0;
        foreach(var skin in skins)
        {
            added += skin.chances;
            // A skin with zero chance leaves the running total unchanged, so its key already
            // exists and the skin never enters the table.
            if (!chances.ContainsKey(added))
                chances.Add(added, skin);
        }

        downloadImages();

        Debug.Log("Creating custom case:" + name);
    }

    public Case getCase()
    {
        return caseClass;
    }

    public void downloadImages()
    {
        if (iconURL != string.Empty)
            WebQuery.getInstance().downloadSprite(iconURL,  setIcon, queryFailed);

        if (keyIconURL != string.Empty)
            WebQuery.getInstance().downloadSprite(keyIconURL,  setKeyIcon, queryFailed);

        if (sideBannerURL != string.Empty)
            WebQuery.getInstance().downloadSprite(sideBannerURL, setBannerSprite, queryFailed);
    }
    void setIcon(Sprite image)
    {
        caseClass.image = image;
    }
    void setKeyIcon(Sprite image)
    {
        caseClass.keyImage = image;
    }

    void setBannerSprite(Sprite image)
    {
        sideBanner = image;
    }

    void queryFailed(string text)
    {
        Debug.LogWarning("[CustomCases] Download image failed");
    }

    /// <summary>
    /// With chances 70, 25 and 5 the keys are 70, 95 and 100, and a draw of 80 returns the second
    /// skin because 80 is not below 70 but is below 95.
    /// </summary>
    public Skin getRandomSkin()
    {
        // Random.value is in [0, 1], so the draw runs from 0 to 100 inclusive.
        float random = UnityEngine.Random.value * 100;

        foreach(var item in chances)
        {
            if (random < item.Key)
                return item.Value;
        }

        // This is reached when the draw is not below any key, for example a draw of 100 or chances
        // that total less than 100. In that case the skin with the highest running total is
        // returned.
        return chances[(new List<float>(chances.Keys))[chances.Count - 1]];
    }
    public void AddReceiveOption(string type, string package, string actionText, string buttonText, string actionURL, string appName, float virtualCost, int delay, int amount, int coinsCost, bool notification, string descriptionIcon, string buttonIcon, string verifyURL, int useLimit)
    {
        ReceiveOption option = null;
        // An unrecognised type string leaves option null, and nothing is added.
        switch(type)
        {
            case "infinite": option = new InfiniteReceive(ReceiveType.INFINITE, virtualCost); break;
            case "daily": option = new DailyReceive(ReceiveType.DAILY, delay, notification, amount); break;
            case "freeSample": option = new FreeSampleReceive(ReceiveType.FREE_SAMPLE, amount); break;
            case "download": option = new DownloadReceive(ReceiveType.DOWNLOAD, amount, package, appName); break;
            case "watchAd": option = new WatchAdReceive(ReceiveType.WATCH_AD, amount, delay); break;
            case "action": option = new ActionReceive(ReceiveType.ACTION, actionURL, actionText, buttonText, verifyURL, useLimit, amount); break;
            case "coins": option = new CoinsReceive(ReceiveType.COINS, coinsCost); break;
        }
        if (option != null)
        {
            option.setIcons(descriptionIcon, buttonIcon);
            option.setCaseID(id);
            receiveOptions.Add(option);
        }
    }

    public ReceiveOption FindReceiveOptionByType(ReceiveType type)
    {
        // This returns the first option of that type, or null when there is none.
        return receiveOptions.Find(x => x.type == type);
    }
}
