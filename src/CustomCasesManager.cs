/*
 * Holds the custom cases parsed from a JSON response, reached through a scene instance that is
 * located on first use. AnalyzeResponse stores the raw response in PlayerPrefs before parsing, so
 * responseError can rebuild the cases from the last stored response when a download fails. Each
 * entry becomes a CustomCase with its skins and receive options, unless it has expired, targets
 * other platforms or needs a newer app version. The lookup methods then serve the opening tab and
 * the rewarded-ad flow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class CustomCasesManager : MonoBehaviour {

    private static CustomCasesManager instance;
    /// <summary>
    /// AnalyzeResponse appends to this list and nothing here clears it, so each call adds its cases
    /// after any already held.
    /// </summary>
    private List<CustomCase> customCases = new List<CustomCase>();
    private readonly string CacheKey = "CustomCasesCACHE";

    /// <summary>
    /// Finds the scene component on first use and caches it; returns null while no such component
    /// exists.
    /// </summary>
    public static CustomCasesManager getInstance() {
        if (instance == null) {
            instance = FindObjectOfType<CustomCasesManager>();
        }
        return instance;
    }

    public void AnalyzeResponse(Dictionary<string, object> json) {
        // Save response as a new cache
        PlayerPrefs.SetString(CacheKey, Json.Serialize(json));
        // Parse all obtained data
        List<object> cases = (List<object>)json["customCases"];
        // Each entry must be a Dictionary<string, object>; any other element type makes the
        // foreach cast throw.
        foreach (Dictionary<string, object> customCaseJSON in cases) {
            // The language code selects localized fields such as cornerLabel_<code> and
            // text_<code>.
            string code = Translator.getInstance().getLanguageCode();
            // Extract all data
            string name = JsonHelper.fetchString(customCaseJSON, "name");
            string id = JsonHelper.fetchString(customCaseJSON, "id");
            string iconURL = JsonHelper.fetchString(customCaseJSON, "iconURL");
            string keyIconURL = JsonHelper.fetchString(customCaseJSON, "keyIconURL");
            string tag = JsonHelper.fetchString(customCaseJSON, "tag");
            string baseColor = JsonHelper.fetchString(customCaseJSON, "baseColor");
            bool showKnives = JsonHelper.fetchBool(customCaseJSON, "showKnives");
            bool showPercent = JsonHelper.fetchBool(customCaseJSON, "showPercent");
            string minimalVersion = JsonHelper.fetchString(customCaseJSON, "minimalVersion");
            string sideBanner = JsonHelper.fetchString(customCaseJSON, "sideBanner");
            string sideBannerTarget = JsonHelper.fetchString(customCaseJSON, "sideBannerTarget");
            string platforms = JsonHelper.fetchString(customCaseJSON, "platforms");

            // Unix time in seconds, UTC; 0 means no end time.
            int endTimestamp = JsonHelper.fetchInt(customCaseJSON, "endTime");
            string cornerLabel = JsonHelper.fetchString(customCaseJSON, "cornerLabel_" + code);
            // Falls back to the plain cornerLabel when the localized one is empty.
            if(cornerLabel == string.Empty) {
                cornerLabel = JsonHelper.fetchString(customCaseJSON, "cornerLabel");
            }
            DateTime endTime;
            if (endTimestamp != 0) {
                DateTime now = DateTime.Now;
                // Adds the seconds to the Unix epoch in UTC and converts the result to local time,
                // so it can be compared with DateTime.Now; 86400 gives one day after the epoch.
                endTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
                endTime = endTime.AddSeconds(endTimestamp).ToLocalTime();
                if ((endTime - now).TotalSeconds < 0) {
                    continue; // meaning that case should'nt be shown
                }
            } else {
                // Ten years ahead keeps the case listed and, being more than 365 days away, hides
                // its countdown in CustomCaseOpeningPrepare.updateTime.
                endTime = DateTime.Now.AddYears(10);
            }

            // platforms is matched as a substring of the list against the lower-cased
            // RuntimePlatform name, e.g. Android gives "android"; the editor ignores this filter.
            if (platforms != string.Empty && !Application.isEditor) {
                if (!platforms.Contains(Application.platform.ToString().ToLower())) {
                    continue; // meaning that case should'nt be shown on this platform
                }
            }

            // The case is left out when AppManager.isNewVersionAvailable returns true for its
            // required version.
            if (minimalVersion != string.Empty && AppManager.isNewVersionAvailable(minimalVersion)) {
                continue; // meaning that case should'nt be shown if player app version is older
            }

            List<Skin> skins = new List<Skin>();
            // A missing "skins" or "receive" key makes the dictionary indexer throw, ending the
            // parse after the cache was already written.
            List<object> weapons = (List<object>)customCaseJSON["skins"];
            foreach (Dictionary<string, object> skinJSON in weapons) {
                string weaponName = JsonHelper.fetchString(skinJSON, "weapon");
                string skinName = JsonHelper.fetchString(skinJSON, "skin");
                int rarity = JsonHelper.fetchInt(skinJSON, "rarity");
                float chances = JsonHelper.fetchFloat(skinJSON, "chances");
                skins.Add(new Skin(weaponName, skinName, rarity, chances));
            }
            CustomCase cs = new CustomCase(name, id, iconURL, keyIconURL, tag, endTime, cornerLabel, baseColor, showKnives, showPercent, minimalVersion, sideBanner, sideBannerTarget, skins);
            // Parse receive methods
            List<object> receiveOptions = (List<object>)customCaseJSON["receive"];
            foreach (Dictionary<string, object> recieveJSON in receiveOptions) {
                string type = JsonHelper.fetchString(recieveJSON, "type");
                string package = JsonHelper.fetchString(recieveJSON, "package");
                string url = JsonHelper.fetchString(recieveJSON, "url");
                string appName = JsonHelper.fetchString(recieveJSON, "appName");
                float virtualCost = JsonHelper.fetchFloat(recieveJSON, "virtualCost");
                int delay = JsonHelper.fetchInt(recieveJSON, "delay");
                int amount = JsonHelper.fetchInt(recieveJSON, "amount");
                int price = JsonHelper.fetchInt(recieveJSON, "price");
                bool notification = JsonHelper.fetchBool(recieveJSON, "notification");
                string descriptionIcon = JsonHelper.fetchString(recieveJSON, "descriptionIcon");
                string buttonIcon = JsonHelper.fetchString(recieveJSON, "buttonIcon");
                string verifyURL = JsonHelper.fetchString(recieveJSON, "verifyURL");
                int useLimit = JsonHelper.fetchInt(recieveJSON, "useLimit");
                string text = JsonHelper.fetchString(recieveJSON, "text_" + code);
                string buttonText = JsonHelper.fetchString(recieveJSON, "buttonText_" + code);
                // Localized text and button text work as a pair: if either one is empty, both fall
                // back to the unlocalized fields.
                if(text == string.Empty || buttonText == string.Empty) {
                    text = JsonHelper.fetchString(recieveJSON, "text");
                    buttonText = JsonHelper.fetchString(recieveJSON, "buttonText");
                }
                cs.AddReceiveOption(type, package, text, buttonText, url, appName, virtualCost, delay, amount, price, notification, descriptionIcon, buttonIcon, verifyURL, useLimit);
            }
            // Only cases that passed every filter above reach the list.
            customCases.Add(cs);
        }
    }

    public void responseError() {
        Debug.LogError("Error during CustomCase download! " + (PlayerPrefs.HasKey(CacheKey) ? "Fetching cache..." : "Cache not available..."));
        // Re-parses the cached JSON; AnalyzeResponse also writes it back under the same key.
        if (PlayerPrefs.HasKey(CacheKey)) {
            AnalyzeResponse(Json.Deserialize(PlayerPrefs.GetString(CacheKey)) as Dictionary<string, object>);
        }
    }

    public List<CustomCase> getCustomCases() {
        return customCases;
    }

    /// <summary>
    /// Linear scan that returns the first case with a matching id, or null, the same result as
    /// FindCustomCaseById.
    /// </summary>
    public CustomCase getCustomCaseByID(string id) {
        foreach (CustomCase cs in customCases) {
            if (cs.id == id) {
                return cs;
            }
        }
        return null;
    }

    public List<CustomCase> FindCustomCasesByName(string name) {
        return customCases.FindAll(x => x.name == name);
    }

    public CustomCase FindCustomCaseById(string id) {
        return customCases.Find(x => x.id == id);
    }

    /// <summary>
    /// Finds the custom cases containing at least one ReceiveOption with specified type.
    /// </summary>
    /// <param name="receiveType">Type.</param>
    public List<CustomCase> FindCustomCasesByReceiveType(ReceiveType receiveType) {
        // A case is returned once, however many of its options match.
        return customCases.FindAll(x => x.receiveOptions.FindIndex(y => y.type == receiveType) > -1);
    }

    /// <summary>
    /// The tag is the case id that WatchAdReceive passes as the rewarded-video tag. Unknown ids and
    /// cases without a WATCH_AD option are ignored; otherwise the option credits its cases through
    /// adWatched.
    /// </summary>
    public void reportCaseAcquireFromRewardedAd(string tag) {
        CustomCase cs = FindCustomCaseById(tag);
        if (cs == null) {
            return;
        }
        WatchAdReceive watchAdOption = (WatchAdReceive)cs.FindReceiveOptionByType(ReceiveType.WATCH_AD);
        if (watchAdOption == null) {
            return;
        }
        watchAdOption.adWatched();
    }
}
