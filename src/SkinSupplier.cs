/*
 * Models collectible inventory items (Skin) and builds them into a UI grid with InventorySupplier.
 * A skin's identity is its normalized weapon and skin name (getID) plus a timestamp (getUniqueID).
 * That identity finds its sprite in Resources and names its frame GameObject as "skin_" + unique
 * ID. supplySkins reads the Inventory singleton's skin list and the ids queued in its toRemove
 * list. It finds existing frames by name with GameObject.Find, destroys the queued ones and
 * creates frames only for skins that have none. The sort methods reorder those frames by sibling
 * index, using values read from each frame's SkinButton skin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Plain data holder; nothing in this file reads or writes its fields.
/// </summary>
public class MarketingCampaign {
    public string name;

    public int platform;

    public string buttonText;

    public string targetURL;
    public string imageURL;
    public Sprite image;
    public int cases;
    public int action;
    
    public string checkURL;
    public string appPackage;
}

/// <summary>
/// One inventory item. Only the (weapon, skinName), eight-argument and copy constructors stamp
/// dropDate and timestamp. Items built by the other constructors keep an empty timestamp until
/// getTimestamp fills it.
/// </summary>
[System.Serializable]
public class Skin {
    public string id = "skin";
    public string weapon = string.Empty;
    public string skinName = string.Empty;
    /// <summary>
    /// Default condition until setCondition or a constructor sets another.
    /// </summary>
    public SkinCondition con = SkinCondition.FIELD_TESTED;
    public bool stattrak;
    public bool souvenir;
    public SkinRarity rarity = SkinRarity.BLUE;
    public string caseName = string.Empty;
    public string dropDate = string.Empty;
    public float price;

    /// <summary>
    /// Either "yyyyMMddHHmmssffff/" plus 14 random characters (setTimestamp) or a bare random
    /// number (getTimestamp fallback).
    /// </summary>
    public string timestamp = string.Empty;
    /// <summary>
    /// Once true, setCondition ignores all later calls, so a forced condition sticks.
    /// </summary>
    public bool conditionChanged;
    public string customName = string.Empty;
    public bool jackpot;
    public bool fromJackpot;
    public bool isNew;
    public bool shouldBeRemoved;

    public string stashID = string.Empty;
    
    /// <summary>
    /// Only the (weapon, skinName, int, float) constructor sets this; nothing in this file reads
    /// it.
    /// </summary>
    public float chances;

    public Skin() {
        this.isNew = false;
    }

    public Skin(string weapon, string skinName, SkinRarity rarity) {
        this.weapon = weapon;
        this.skinName = skinName;
        this.rarity = rarity;
    }

    /// <summary>
    /// The int rarity goes through resolveRarity, so values outside 0..6 become BLUE.
    /// </summary>
    public Skin(string weapon, string skinName, int rarity, float chances) {
        this.weapon = weapon;
        this.skinName = skinName;
        resolveRarity(rarity);
        this.chances = chances;
    }

    public Skin(string weapon, string skinName) {
        this.weapon = weapon;
        this.skinName = skinName;
        setDate();
        setTimestamp();
    }

    /// <summary>
    /// cs is dereferenced for its shortName, so it must not be null.
    /// </summary>
    public Skin(string weapon, string skinName, SkinRarity rarity, Case cs) {
        this.weapon = weapon;
        this.skinName = skinName;
        this.rarity = rarity;
        this.caseName = cs.shortName;
    }

    public Skin(string weapon, string skinName, int rarity, Case cs) {
        this.weapon = weapon;
        this.skinName = skinName;
        this.caseName = cs.shortName;
        resolveRarity(rarity);
    }


    public Skin(string weapon, string skinName, SkinRarity rarity, SkinCondition condition, bool stattrak, bool souvenir, string caseName, float price) {
        this.weapon = weapon;
        this.skinName = skinName;
        this.rarity = rarity;
        this.con = condition;
        this.stattrak = stattrak;
        this.souvenir = souvenir;
        this.caseName = caseName;
        this.price = price;
        setDate();
        setTimestamp();
    }

    /// <summary>
    /// Copies the visible attributes but gives the copy a fresh dropDate and timestamp, so its
    /// getUniqueID differs from the source's. customName, stashID, isNew and conditionChanged are
    /// not copied and keep their defaults.
    /// </summary>
    public Skin(Skin skin) {
        this.weapon = skin.getWeapon();
        this.skinName = skin.getSkinName();
        this.rarity = skin.getSkinRarity();
        this.caseName = skin.getCaseName();
        this.price = skin.getPrice();
        this.con = skin.getCondition();
        this.stattrak = skin.isStatTrak();
        this.souvenir = skin.isSouvenir();
        this.jackpot = skin.isBotOwnership();
        this.fromJackpot = skin.isFromJackpot();
        this.setDate();
        this.setTimestamp();
    }

    /// <summary>
    /// The time part is fixed-width and most-significant first, so comparing two stamps as strings
    /// orders them by time; sortByDate relies on this. The suffix draws 14 characters from the
    /// 62-symbol alphabet, since Random.Range with ints excludes the maximum.
    /// </summary>
    public void setTimestamp() {
        DateTime dt = System.DateTime.Now;
        string additional = string.Empty;
        string chars = "ABCDEFGHIJKLMNOQPRSTUWVXYZabcdefghijklmnoqprstuwvxyz1234567890";
        for (int i = 0; i < 14; i++) {
            additional += chars[UnityEngine.Random.Range(0, chars.Length)];
        }

        this.timestamp = dt.ToString("yyyyMMddHHmmssffff") + "/" + additional;
    }

    /// <summary>
    /// The first call on an empty timestamp stores a random integer from 0 to 999999, so later
    /// calls return the same value. The value has no '/', so sortByDate compares it whole, as a
    /// plain string.
    /// </summary>
    public string getTimestamp() {
        if (string.IsNullOrEmpty(this.timestamp) || this.timestamp == string.Empty) {
            this.timestamp = UnityEngine.Random.Range(0, 1000000).ToString();
        }

        return timestamp;
    }

    /// <summary>
    /// Strips spaces and hyphens and lowercases both parts, e.g. weapon "M4A1-S" and skin "Hyper
    /// Beast" give "m4a1s_hyperbeast". This matches SkinData.getID, and the result is also the
    /// sprite file name used by getImage.
    /// </summary>
    public string getID() {
        string preparedWeapon = this.weapon.Replace(" ", string.Empty).Replace("-", string.Empty).ToLower();
        string preparedSkinName = this.skinName.Replace(" ", string.Empty).Replace("-",string.Empty).ToLower();
        return preparedWeapon + "_" + preparedSkinName;
    }

    /// <summary>
    /// Used as the suffix of the frame GameObject name, so two skins with equal IDs and timestamps
    /// would share one frame.
    /// </summary>
    public string getUniqueID() {
        return getID() + "_" + getTimestamp();
    }

    public string getWeapon() {
        return weapon;
    }

    /// <summary>
    /// The rename permanently changes the field. getID lowercases it anyway, so "AWP Country" and
    /// "Awp Country" both give "awpcountry".
    /// </summary>
    public string getSkinName() {
        // Special case for AWP Country skin
        if (skinName == "AWP Country") {
            skinName = "Awp Country";
        }

        return skinName;
    }

    /// <summary>
    /// The type check always holds for a float field, so the result depends only on the sign: zero,
    /// negative and NaN all return 0.
    /// </summary>
    public float getPrice() {
        if (this.price > 0 && this.price.GetType() == typeof(float)) {
            return this.price;
        } else {
            return 0;
        }
    }

    public void setPrice(float price) {
        this.price = price;
    }

    public string getDropDate() {
        return this.dropDate;
    }

    public void setBotOwnership(bool b) {
        jackpot = b;
    }

    public bool isBotOwnership() {
        return jackpot;
    }

    public void setFromJackpot(bool b) {
        fromJackpot = b;
    }

    public bool isFromJackpot() {
        return fromJackpot;
    }

    /// <summary>
    /// Day, abbreviated month name and year, formatted with the current culture.
    /// </summary>
    public void setDate() {
        DateTime dt = System.DateTime.Now;
        dropDate = dt.ToString("d MMM yyyy");
    }

    public string getFormattedTitle() {
        return getFormattedTitle(true);
    }

    /// <summary>
    /// Gold items and gloves get the star prefix. For example, a gold StatTrak "Karambit" gives "★
    /// StatTrak™ Karambit", or " StatTrak Karambit" without special characters, keeping a leading
    /// space.
    /// </summary>
    public string getFormattedTitle(bool includeSpecialChars) {
        string prefix = string.Empty;
        if (this.rarity == SkinRarity.GOLD || isGloves()) {
            if (includeSpecialChars) {
                prefix = "★ ";
            } else {
                prefix = " ";
            }
        }

        if (this.stattrak) {
            if (includeSpecialChars) {
                prefix += "StatTrak™ ";
            } else {
                prefix += "StatTrak ";
            }
        }

        if (this.souvenir) {
            prefix += "Souvenir ";
        }

        prefix += this.weapon;
        return prefix;
    }

    public SkinRarity getSkinRarity() {
        return this.rarity;
    }

    public void setSkinRarity(SkinRarity r) {
        this.rarity = r;
    }

    public string getCaseName() {
        return this.caseName;
    }

    public void setCaseName(string name) {
        caseName = name;
    }

    /// <summary>
    /// The branches are checked in order. Blue Titanium is always Factory New, so its entry in the
    /// second list is never reached. Random.Range(1, 3) yields 1 or 2, giving Factory New or
    /// Minimal Wear with equal chance. Asiimov and Chatterbox are forced to Field-Tested only when
    /// Factory New or Minimal Wear is requested. The final branch takes the requested condition
    /// without setting conditionChanged, so it can still change later.
    /// </summary>
    public void setCondition(SkinCondition condition) {
        if (conditionChanged) {
            return;
        }
        
        if (skinName == "Blue Titanium") {
            con = SkinCondition.FACTORY_NEW;
            conditionChanged = true;
        } else if (skinName == "Doppler" || skinName == "Marble Fade" || skinName == "Tiger Tooth" ||
                   skinName == "Fade" || skinName == "Lightning Strike" || skinName == "Golden Koi" ||
                   skinName == "Hypnotic" || skinName == "Wings" || skinName == "Blue Titanium" ||
                   skinName == "Blaze" || skinName == "Hot Rod" || skinName == "Icarus Fell" ||
                   skinName == "Chalice" || skinName == "Knight" || skinName == "Dragon Tattoo" ||
                   skinName == "Graphite" || skinName == "Cold Blooded" || skinName == "Silver" || skinName == "Ocean Foam" ||
                   skinName == "Gamma Doppler") {
            int c = Random.Range(1, 3);
            if (c == 1) {
                con = SkinCondition.FACTORY_NEW;
            } else {
                con = SkinCondition.MINIMAL_WEAR;
            }
            conditionChanged = true;
        } else if ((skinName == "Asiimov" || skinName == "Chatterbox") &&
                   (condition == SkinCondition.FACTORY_NEW || condition == SkinCondition.MINIMAL_WEAR)) {
            con = SkinCondition.FIELD_TESTED;
            conditionChanged = true;
        } else if (skinName == "Rust Coat" || skinName == "Fubar") {
            con = SkinCondition.BATTLE_SCARRED;
            conditionChanged = true;
        } else {
            con = condition;
        }
    }

    public SkinCondition getCondition() {
        return this.con;
    }

    public void setStatTrak(bool b) {
        this.stattrak = b;
    }

    public bool isStatTrak() {
        return this.stattrak;
    }

    /// <summary>
    /// Only RED items count, and the weapon must contain " Gloves" with its leading space or be
    /// exactly "Hand Wraps".
    /// </summary>
    public bool isGloves() {
        if (this.rarity == SkinRarity.RED) {
            if (weapon.Contains(" Gloves") || weapon == "Hand Wraps") {
                return true;
            }
        }

        return false;
    }

    public void setSouvenir(bool b) {
        souvenir = b;
    }

    public bool isSouvenir() {
        return souvenir;
    }

    public bool isSticker() {
        if (weapon == "Sticker") {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Pipe-separated summary of weapon, skin, rarity, condition and StatTrak flag.
    /// </summary>
    public string toInfoString() {
        return weapon + " | " + skinName + " | " + rarity.ToString() + " | " + con.ToString() + " | st:" + stattrak;
    }

    /// <summary>
    /// Loads from Resources under SkinData/skins by getID. It logs and returns null when no sprite
    /// has that name.
    /// </summary>
    public Sprite getImage() {
        Sprite s = Resources.Load<Sprite>("SkinData/skins/" + getID());
        if (s == null) {
            UnityEngine.Debug.Log("sprite to null");
        }

        return s;
    }

    public string getQueryURL() {
        return getQueryURL(this.con);
    }

    /// <summary>
    /// Default base URL; the overloads append the escaped market hash name to it.
    /// </summary>
    public string getQueryURL(SkinCondition skincondition) {
        string url = "https://steamcommunity.com/market/priceoverview/?appid=730&currency=3&market_hash_name=";
        return getQueryURL(url, skincondition);
    }

    public string getQueryURL(string url) {
        return getQueryURL(url, getCondition());
    }

    public string getQueryURL(string url, SkinCondition skincondition) {
        string condition = WeaponUtils.getConditionString(skincondition);

        string searchName = string.Empty;

        if (isSticker()) {
            searchName = getFormattedTitle() + " | " + getSkinName();
        } else {
            searchName = getFormattedTitle() + " | " + getSkinName() + " (" + condition + ")";
        }
        
        url += WWW.EscapeURL(searchName);
        url = url.Replace("+", "%20").Replace("(", "%28").Replace(")", "%29");
        return url;
    }
    
    /// <summary>
    /// An empty stashID is filled from the SkinsRegistration entry with the same getID, and the
    /// lookup repeats on each call while it stays empty. Only IDs shorter than 6 characters are put
    /// into the "{ID}" placeholder of AppSettings.previewURL; anything else returns an empty
    /// string.
    /// </summary>
    public string getPreviewURL()
    {
        if (String.IsNullOrEmpty(this.stashID))
        {
            this.stashID = SkinsRegistration.getSkinDataByID(this.getID()).stashID;
        }
        
        if (!String.IsNullOrEmpty(this.stashID) && this.stashID.Length < 6)
        {
            string url = AppSettings.previewURL;
            url = url.Replace("{ID}", this.stashID);
            return url;
            
        }

        return String.Empty;
    }

    /// <summary>
    /// Prefers the "stashID" key. When it is empty, the "imgsrc" value is reduced to a short id by
    /// stripping the host, scheme, size folder and file suffixes, and "skin_" becomes "s". The
    /// condition-specific names such as "fn.png" are removed before the plain ".png", so the
    /// condition letters go too.
    /// </summary>
    public void setStashID(Dictionary<string, object> json) {
        this.stashID = JsonHelper.fetchString(json, "stashID");
        if (string.IsNullOrEmpty(this.stashID)) {
            this.stashID = JsonHelper.fetchString(json, "imgsrc");
            if (this.stashID.Contains("csgostash.com/img/skins/")) {
                this.stashID = this.stashID.Replace("csgostash.com/img/skins/", string.Empty)
                    .Replace("http://", string.Empty)
                    .Replace("https://", string.Empty)
                    .Replace("fn.png", string.Empty)
                    .Replace("mw.png", string.Empty)
                    .Replace("ft.png", string.Empty)
                    .Replace("ww.png", string.Empty)
                    .Replace("bs.png", string.Empty)
                    .Replace(".png", string.Empty)
                    .Replace("512x384/", string.Empty)
                    .Replace("skin_", "s");
            }
        }
    }

    /// <summary>
    /// Maps 0..6 onto WHITE through GOLD in order; any other value becomes BLUE.
    /// </summary>
    private void resolveRarity(int r) {
        switch (r) {
            case 0:
                this.rarity = SkinRarity.WHITE;
                break;
            case 1:
                this.rarity = SkinRarity.LIGHT_BLUE;
                break;
            case 2:
                this.rarity = SkinRarity.BLUE;
                break;
            case 3:
                this.rarity = SkinRarity.VIOLET;
                break;
            case 4:
                this.rarity = SkinRarity.PINK;
                break;
            case 5:
                this.rarity = SkinRarity.RED;
                break;
            case 6:
                this.rarity = SkinRarity.GOLD;
                break;
            default:
                this.rarity = SkinRarity.BLUE;
                break;
        }
    }
}

/// <summary>
/// Four flags that clear() resets to false; nothing else in this file uses them.
/// </summary>
public class SkinCache {
    public bool priceUpdated;
    public bool toCasino;
    public bool toTradeup;
    public bool isNew;

    public SkinCache() { }

    public void clear() {
        priceUpdated = false;
        toCasino = false;
        toTradeup = false;
        isNew = false;
    }
}

/// <summary>
/// Serializable catalogue record. getPreviewURL reads its stashID through SkinsRegistration.
/// </summary>
[System.Serializable]
public class SkinData {
    public string weapon;
    public string name;
    public int rarity;
    public string caseName;
    public string code;
    public string stashID;

    public SkinData(string weapon, string name, int rarity, string caseName, string code, string stashID) {
        this.weapon = weapon;
        this.name = name;
        this.rarity = rarity;
        this.caseName = caseName;
        this.code = code;
        this.stashID = stashID;
    }

    /// <summary>
    /// Same normalization as Skin.getID, so a skin and its catalogue record produce equal IDs.
    /// </summary>
    public string getID() {
        return this.weapon.Replace(" ", string.Empty)
            .Replace("-", string.Empty)
            .ToLower() + "_" + this.name.Replace(" ", string.Empty)
            .Replace("-", string.Empty)
            .ToLower();
    }
}

/// <summary>
/// Sits on the grid container; every child is an item frame named "skin_" + unique ID and must
/// carry a SkinButton, which the sort methods read.
/// </summary>
public class InventorySupplier : MonoBehaviour {
    /// <summary>
    /// Static request flag: the next OnEnable scrolls to the bottom and clears it, so it is
    /// consumed once.
    /// </summary>
    public static bool showDown = false;

    public GameObject skinPrefab;

    /// <summary>
    /// Unity calls OnEnable before Start on first activation. The flag keeps that first OnEnable
    /// from building, leaving the first build to Start.
    /// </summary>
    private bool ready;

    private Inventory eq;
    private StatsManager statsManager;

    // Use this for initialization
    void Start() {
        supplySkins(false);
        this.ready = true;
        this.eq = Inventory.getInstance();
        this.statsManager = StatsManager.getInstance();
    }

    /// <summary>
    /// Rebuilds on every later activation so frames follow inventory changes made while hidden.
    /// </summary>
    void OnEnable() {
        if (this.ready) {
            supplySkins(false);
        }

        if (showDown) {
            print("Show down");
            StartCoroutine(scrollDown());
            showDown = false;
        }
    }

    /// <summary>
    /// Frames queued in toRemove are first detached and then destroyed, so childCount drops at once
    /// even though Destroy waits until the end of the frame. If the child count then equals the
    /// skin count, nothing is rebuilt or resized. Otherwise each skin without a frame gets one, and
    /// duplicate unique IDs in the list are skipped with a warning. GameObject.Find only sees
    /// active objects.
    /// </summary>
    public void supplySkins(bool initial) {
        List<Skin> skins = Inventory.getInstance().getSkins();

        this.statsManager = StatsManager.getInstance();

        List<string> skinIDs = new List<string>();

        this.eq = Inventory.getInstance();
        // first wave
        foreach (string id in eq.toRemove) {
            if (GameObject.Find("skin_" + id) != null) {
                GameObject skinObj = GameObject.Find("skin_" + id);
                skinObj.transform.SetParent(null);
                Destroy(skinObj);
                print("First wave - Destroying skin " + id);
            }
        }

        eq.toRemove.Clear();

        if (skins.Count != this.gameObject.transform.childCount) {
            // Applying
        } else {
            return;
        }

        print("Building inventory");
        int i = 0;
        foreach (Skin skin in skins) {
            if (GameObject.Find("skin_" + skin.getUniqueID()) != null) {
                skinIDs.Add(skin.getUniqueID());
                continue;
            } else if (skinIDs.Contains(skin.getUniqueID())) {
                Debug.LogWarning("Skin with same UUID already added");
                continue;
            }

            skinIDs.Add(skin.getUniqueID());

            // SetParent keeps world scale, so the scale is reset to one after parenting.
            GameObject skinObj = Instantiate(skinPrefab);
            skinObj.transform.SetParent(this.gameObject.transform);
            skinObj.name = "skin_" + skin.getUniqueID();
            ItemFrame skinFrame = skinObj.GetComponent<ItemFrame>();
            skinFrame.setIcon(skin.getImage());
            skinFrame.setName(skin.getFormattedTitle());
            skinFrame.setLore(skin.getSkinName());
            skinFrame.setHolder(CaseManager.getInstance().getHolder(skin.getSkinRarity()));
            skinObj.transform.localScale = Vector3.one;
            // i counts only newly created frames. While the tutorial is incomplete, the first new
            // frame pulses between 1 and 1.09 scale and shows its child at index 3.
            if (i == 0 && !this.statsManager.isTutorialCompleted()) {
                LeanTween.scale(skinObj.GetComponent<RectTransform>(),
                    skinObj.GetComponent<RectTransform>().localScale * 1.09f, 0.55f)
                    .setDelay(0.5f)
                    .setLoopPingPong();
                skinObj.transform.GetChild(3).gameObject.SetActive(true);
            }

            SkinButton btn = skinObj.GetComponent<SkinButton>();
            btn.setSkin(skin);
            btn.registerClick();
            
            // An initial build clears isNew, so no frame gets the new ribbon.
            if (initial) {
                skin.isNew = false;
            }
            if (skin.isNew) {
                btn.setNewRibbon(true);
            }

            skinObj.SetActive(true);

            i++;
        }

        // The second wave destroys without detaching, so these frames still count as children
        // until the end of the frame and the resize below includes them.
        if (skins.Count != this.gameObject.transform.childCount) { // second wave
            if (this.eq != null) {
                foreach (string id in eq.toRemove) {
                    if (GameObject.Find("skin_" + id) != null) {
                        GameObject skinObj = GameObject.Find("skin_" + id);
                        Destroy(skinObj);
                        print("Secound wave - Destrying skin " + id);
                    }
                }

                eq.toRemove.Clear();
            }
        }

        // The first four children need no extra height, and each further row of four adds 205
        // units. For example, 10 children give ceil(6/4) = 2 rows and offsetMin.y = -2*205 + 200 =
        // -210. Four or fewer give 0 rows and 200.
        int row_number = Mathf.CeilToInt((this.transform.childCount - 4) / 4f);
        RectTransform rt_parent = this.transform.GetComponent<RectTransform>();
        rt_parent.offsetMax = new Vector2(rt_parent.offsetMax.x, 0);
        rt_parent.offsetMin = new Vector2(rt_parent.offsetMin.x, -row_number * 205 + 200);

        Inventory.getInstance().updateCounterInfo();
    }

    /// <summary>
    /// Waits 0.1 s so the resized content is laid out before jumping. Position (0, 0) is the bottom
    /// of the parent's ScrollRect.
    /// </summary>
    public IEnumerator scrollDown() {
        yield return new WaitForSeconds(0.1f);
        this.transform.parent.GetComponent<ScrollRect>().normalizedPosition = new Vector2(0, 0);
    }

    /// <summary>
    /// The container is hidden while reordering. Prices are sorted ascending and then placed from
    /// the last index backwards, so the most expensive ends first. For example, prices 5, 1, 3 end
    /// up ordered 5, 3, 1. Missing prices count as 0 through getPrice.
    /// </summary>
    public void sortByPrice() {
        this.gameObject.SetActive(false);
        Dictionary<SkinButton, float> unsorted = new Dictionary<SkinButton, float>();
        for (int i = 0; i < this.transform.childCount; i++) {
            unsorted.Add(this.transform.GetChild(i).GetComponent<SkinButton>(),
                this.transform.GetChild(i).GetComponent<SkinButton>().getSkin().getPrice());
        }

        int count = this.transform.childCount;
        var items = unsorted.ToList();
        items.Sort((firstPair, nextPair) => firstPair.Value.CompareTo(nextPair.Value));
        int cx = 0;
        foreach (var item in items) {
            item.Key.transform.SetSiblingIndex(count - cx - 1);
            cx++;
        }

        this.gameObject.SetActive(true);
        // Turning the button off and on again fires its OnDisable and OnEnable. Find requires it
        // to be active.
        GameObject btnSort = GameObject.Find("SortButton");
        btnSort.SetActive(false);
        btnSort.SetActive(true);
    }

    /// <summary>
    /// Ranks frames by the rarity's enum hash code, placed highest first with the same backward
    /// placement as sortByPrice.
    /// </summary>
    public void sortByQuality() {
        this.gameObject.SetActive(false);
        Dictionary<SkinButton, int> unsorted = new Dictionary<SkinButton, int>();
        for (int i = 0; i < this.transform.childCount; i++) {
            unsorted.Add(this.transform.GetChild(i).GetComponent<SkinButton>(),
                this.transform.GetChild(i).GetComponent<SkinButton>().getSkin().getSkinRarity().GetHashCode());
        }

        int count = this.transform.childCount;
        var items = unsorted.ToList();
        items.Sort((firstPair, nextPair) => firstPair.Value.CompareTo(nextPair.Value));
        int cx = 0;
        foreach (var item in items) {
            item.Key.transform.SetSiblingIndex(count - cx - 1);
            cx++;
        }

        this.gameObject.SetActive(true);
        GameObject btnSort = GameObject.Find("SortButton");
        btnSort.SetActive(false);
        btnSort.SetActive(true);
    }

    /// <summary>
    /// Sorts ascending by getID and places items front to back, so frames group by weapon and then
    /// by skin name.
    /// </summary>
    public void sortByName() {
        this.gameObject.SetActive(false);
        Dictionary<SkinButton, string> unsorted = new Dictionary<SkinButton, string>();
        for (int i = 0; i < this.transform.childCount; i++) {
            unsorted.Add(this.transform.GetChild(i).GetComponent<SkinButton>(),
                this.transform.GetChild(i).GetComponent<SkinButton>().getSkin().getID());
        }

        var items = unsorted.ToList();
        items.Sort((firstPair, nextPair) => firstPair.Value.CompareTo(nextPair.Value));
        int cx = 0;
        foreach (var item in items) {
            item.Key.transform.SetSiblingIndex(cx);
            cx++;
        }

        this.gameObject.SetActive(true);
        GameObject btnSort = GameObject.Find("SortButton");
        btnSort.SetActive(false);
        btnSort.SetActive(true);
    }

    /// <summary>
    /// Compares only the part before '/', ascending, so the oldest stamped drops come first.
    /// Fallback numeric timestamps are compared as plain strings in the same list.
    /// </summary>
    public void sortByDate() {
        this.gameObject.SetActive(false);
        Dictionary<SkinButton, string> unsorted = new Dictionary<SkinButton, string>();
        for (int i = 0; i < this.transform.childCount; i++) {
            unsorted.Add(this.transform.GetChild(i).GetComponent<SkinButton>(),
                this.transform.GetChild(i).GetComponent<SkinButton>().getSkin().getTimestamp().Split('/')[0]);
        }

        var items = unsorted.ToList();
        items.Sort((firstPair, nextPair) => firstPair.Value.CompareTo(nextPair.Value));
        int cx = 0;
        foreach (var item in items) {
            item.Key.transform.SetSiblingIndex(cx);
            cx++;
        }
        this.gameObject.SetActive(true);
        GameObject btnSort = GameObject.Find("SortButton");
        btnSort.SetActive(false);
        btnSort.SetActive(true);
    }
}
