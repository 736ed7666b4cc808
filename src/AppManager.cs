/*
 * Drives app startup. Awake records crash-report keys, starts social sign-in outside preview mode,
 * sets up push notifications and hooks the Unity log. A coroutine then waits for three singletons
 * and for the settings query, and hands a parsed dictionary on. AnalyzeSettings runs at once and
 * analyzeRespond runs 1.75 seconds later; if the result can't be parsed, queryFail takes over
 * instead. Either way loadingReady becomes true two seconds afterwards. The remaining methods are
 * UI entry points for links, store and purchase actions, the help report, and the exit and update
 * dialogs, and they read values that the settings stages stored in static fields.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Facebook.Unity;
using System.Linq;
using UnityEngine.UI;
using Fabric.Crashlytics;

public class AppManager : MonoBehaviour {

    public InventorySupplier eqSupplier;
    public BannerOperator bannerOperator;
    public Translator translator;
    public InfoBox infoBox;
    public GameObject debugReporter;

    /// <summary>
    /// Static flag that becomes true both when settings are applied and when the query fails, so it
    /// marks that the network step has ended, not that it succeeded.
    /// </summary>
    public static bool NetworkSettingsState = false;

    /// <summary>
    /// Counts Error-type log messages seen since HandleLog was hooked in Awake; openHelp reports it
    /// together with lastError.
    /// </summary>
    private int errorsCount = 0;

    /// <summary>
    /// Set by WaitForApiResponse two seconds after the settings result is handled;
    /// OnApplicationPause shows the account-change message only once this is true.
    /// </summary>
    public bool loadingReady = false;

    /// <summary>
    /// Built-in links used when the settings response lacks the matching key, because
    /// AnalyzeSettings passes each current value as the fallback.
    /// </summary>
    private string donateURL = "https://steamcommunity.com/tradeoffer/new/?partner=00000000&token=TRADE_TOKEN";
    private string facebookURL = "https://www.facebook.com/efezgames";
    private string instagramURL = "https://www.instagram.com/dravonia_games/";
    private string steamURL = "https://steamcommunity.com/groups/case_opener";
    /// <summary>
    /// openHelp replaces a {data} token in this URL, so a value from settings without that token
    /// opens the page without the report.
    /// </summary>
    private string helpURL = "http://efezgames.example/faq.html";
    private string deviceIP = string.Empty;
    private string lastError = string.Empty;

    void Awake()
    {
        // Set first in Awake, so the identifier is already attached to any report made later in
        // the session.
        Crashlytics.SetKeyValue("deviceUUID", SystemInfo.deviceUniqueIdentifier);
        if(AppSettings.previewMode == false)
        {
            SocialWrapper.getInstance().Authenticate();
        }
        else
        {
             Debug.LogWarning("OPENING APP IN TEST MODE! FOR TESTING ONLY!");
        }

        // Awake doesn't wait for this coroutine; it only yields internally until the singletons
        // and the query are ready.
        StartCoroutine(WaitForApiResponse());

        OneSignal.StartInit(AppSettings.OneSignalAppId).HandleNotificationOpened(HandleNotificationOpened).EndInit();
        // The subscription user id can still be empty here; idAvailable fills it later only while
        // it stays empty.
        AppSettings.oneSignalUserId = OneSignal.GetPermissionSubscriptionState().subscriptionStatus.userId;
        print("OneSignalID: " + AppSettings.oneSignalUserId);
        if(!string.IsNullOrEmpty( AppSettings.oneSignalUserId))
        {
            Crashlytics.SetKeyValue("OneSignal", AppSettings.oneSignalUserId);
        }
        OneSignal.IdsAvailable(idAvailable);
        // From here on each Error log updates errorsCount and lastError for the help report.
        Application.logMessageReceived += HandleLog;
    }

    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        Debug.Log("### Notification opened! ###");
    }

    /// <summary>
    /// Callback from OneSignal.IdsAvailable; an id already read in Awake is kept, and userID is
    /// stored only when the field is still empty.
    /// </summary>
    private void idAvailable(string userID, string pushID)
    {
        print("OneSignal ID is available. ID: " + userID);
        if (AppSettings.oneSignalUserId == string.Empty)
        {
            AppSettings.oneSignalUserId = userID;
        }
    }

    /// <summary>
    /// Only LogType.Error is counted; exceptions and assertions arrive with their own LogType
    /// values and are ignored.
    /// </summary>
    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Error)
        {
            errorsCount++;
            lastError = logString;
        }
    }

    /// <summary>
    /// Waits in order for ApiConnector, CustomCasesManager and CrossPromotionModuleController
    /// instances, then for QueryCompleted, and parses DownloadedJson with MiniJSON. A null or
    /// non-object result, such as invalid JSON or a top-level array, sends all three consumers down
    /// their failure paths.
    /// </summary>
    private IEnumerator WaitForApiResponse()
    {
        yield return new WaitUntil(() => ApiConnector.getInstance() != null);
        yield return new WaitUntil(() => CustomCasesManager.getInstance() != null);
        yield return new WaitUntil(() => CrossPromotionModuleController.getInstance() != null);

        ApiConnector api = ApiConnector.getInstance();
        yield return new WaitUntil(() => api.QueryCompleted == true);
        var dict = MiniJSON.Json.Deserialize(api.DownloadedJson) as Dictionary<string, object>;
        if (dict != null)
        {
            // StartCoroutine runs query up to its first yield at once, so AnalyzeSettings finishes
            // before the two calls below, while analyzeRespond follows 1.75 seconds later.
            respond(dict);
            //unlock custom cases
            CustomCasesManager.getInstance().AnalyzeResponse(dict);
            //check cross promotion status
            CrossPromotionModuleController.getInstance().HandleJSON(dict);
        }
        else
        {
            queryFail();
            CustomCasesManager.getInstance().responseError();
            CrossPromotionModuleController.getInstance().OnHTTPError(string.Empty, string.Empty);
        }
        // analyzeRespond is scheduled 1.75 s after respond, so on success it runs before this 2 s
        // wait ends and loadingReady is set.
        yield return new WaitForSeconds(2f);              
        loadingReady = true;
    }

    public void respond(Dictionary<string, object> json)
    {
        StartCoroutine(query(json));
    }

    /// <summary>
    /// Offline path: banner readiness is turned off, the network step is marked finished, and skin
    /// registration still starts, as analyzeRespond does on success.
    /// </summary>
    public void queryFail()
    {
        BannerOperator.getInstance().setReady(false);
        NetworkSettingsState = true;
        SkinsRegistration.startRegistration();
    }

    IEnumerator query(Dictionary<string, object> json)
    {  
        AnalyzeSettings(json);    
        yield return new WaitForSeconds(1.75f);
        analyzeRespond(json);
    }

    /// <summary>
    /// Copies settings into static fields of other classes. Keys fetched without a default get
    /// whatever JsonHelper returns for a missing key. Keys with a default fall back to it: ad delay
    /// 130, save interval 60, send intervals 300, 120, 30 and 15, and token sleep 15.
    /// NetworkSettingsState is set only after every value has been copied.
    /// </summary>
    void AnalyzeSettings(Dictionary<string, object> json)
    {
        NetworkTime nt = NetworkTime.GetInstance();
        string timestamp;
        // A server timestamp is used when present; otherwise local UTC seconds since 1970 are
        // used, for example 86400 one day after the epoch. The second argument tells NetworkTime
        // which source it got.
        if(json.ContainsKey("timestamp"))
        {            
            timestamp = JsonHelper.fetchInt(json, "timestamp").ToString();
        }else
        {
            timestamp = ((int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds).ToString();
        }
        nt.SetDateTime(timestamp, json.ContainsKey("timestamp"));

        // Runs only after the network time above has been set.
        JackpotManager.initDate();
        deviceIP = JsonHelper.fetchString(json, "userIP");
        Crashlytics.SetKeyValue("IP", deviceIP);

        //analyze promo codes endpoint
        string promoCodesAPI = JsonHelper.fetchString(json, "promoCodesURL");
        PromoCodesController.setApiUrl(promoCodesAPI);
        //analyze jackpot api
        string jackpotApi = JsonHelper.fetchString(json, "jackpotURLV2");
        CasinoSkinDownloader.getInstance().setUrl(jackpotApi);
        string currencyApi = JsonHelper.fetchString(json, "currencyURL");
        CurrencyQuery.getInstance().setUrl(currencyApi);
        //skins limit
        int skinsLimit = JsonHelper.fetchInt(json, "skinLimit");
        Inventory.limit = skinsLimit;

        int maxBet = JsonHelper.fetchInt(json, "jackpotMaxBet");
        JackpotManager.maximumBet = maxBet;
        int roundTime = JsonHelper.fetchInt(json, "doubleRoundTime");
        RouletteMenu.roundTime = roundTime;
        int rewardedVideoCooldown = JsonHelper.fetchInt(json, "rewardedVideoCooldown");
        MysteryOpeningPrepare.cooldownInMinutes = rewardedVideoCooldown;
        int rewardedVideoCasesCount = JsonHelper.fetchInt(json, "rewardedVideoCasesCount");
        MysteryOpeningPrepare.casesInReward = rewardedVideoCasesCount;

        AdHub.getInstance().setAdDelay(JsonHelper.fetchInt(json, "new_ad_delay", 130));
        AppSettings.saveInterval = JsonHelper.fetchInt(json, "saveInterval", 60);
        // Each link passes its current value as the default, so a missing key keeps the built-in
        // link.
        donateURL = JsonHelper.fetchString(json, "donateURL", donateURL);
        facebookURL = JsonHelper.fetchString(json, "facebookURL", facebookURL);
        instagramURL = JsonHelper.fetchString(json, "instagramURL", instagramURL);
        steamURL = JsonHelper.fetchString(json, "steamURL", steamURL);
        AppSettings.sale = JsonHelper.fetchBool(json, "sale");
        AppSettings.giftCodes = JsonHelper.fetchBool(json, "giftCodes");
        // The developer flag can only switch the reporter on here; activateDebugReporter(true)
        // also sets AppSettings.developerMode.
        if(JsonHelper.fetchBool(json, "developer"))
        {
            print("Activating developer mode");
            activateDebugReporter(true);
        }

        helpURL = JsonHelper.fetchString(json, "helpURL", helpURL);
        AppSettings.dailyRewards = JsonHelper.fetchBool(json, "dailyRewards");
        AppSettings.previewURL = JsonHelper.fetchString(json, "previewURL");
        // Stored before the download call that follows in the same method.
        AppSettings.rareSkinsLibraryURL = JsonHelper.fetchString(json, "rareSkinsURL");
        //download list of rare skins
        RareSkinsLibrary.getInstance().downloadData();

        // The error-interval defaults here (30 and 15) differ from the initial AppSettings values
        // (120 and 60), so a response without these keys still changes them.
        AppSettings.SEND_INTERVAL_TIME = JsonHelper.fetchInt(json, "sendIntervalTime", 300);
        AppSettings.SEND_INTERVAL_EXECUTE_TIME = JsonHelper.fetchInt(json, "sendIntervalExecuteTime", 120);
        AppSettings.SEND_ERROR_INTERVAL_TIME = JsonHelper.fetchInt(json, "sendErrorIntervalTime", 30);
        AppSettings.GET_ERROR_INTERVAL_TIME = JsonHelper.fetchInt(json, "getErrorIntervalTime", 15);

        AppSettings.ACCESS_TOKEN_FAIL_SLEEP_TIME = JsonHelper.fetchInt(json, "accessTokenFailSleepTime", 15);

        List<object> list = new List<object>();
        // infoBoxes is cast straight to List<object>, the type MiniJSON uses for arrays; without
        // the key the info box gets nothing.
        if (json.ContainsKey("infoBoxes"))
        {            
            list = (List<object>)json["infoBoxes"];
            infoBox.analyzeJSON(list);
        }
        NetworkSettingsState = true;
        Debug.Log("[SETTINGS] Downloaded " + json.Count + " settings!");
    }

    // Use this for initialization
    void Start() {
        
        LeanTween.init();
        print("Platform:" +  Application.platform);

        CurrencyManager.init();

        //init Ads
        AdHub.getInstance();

        //init list of rare skins
        RareSkins.initList();

        RateUs.getInstance();

        StickerManager.getInstance();

        translator = Translator.getInstance();

        Application.targetFrameRate = 60;

        // Disables every Outline under the object named Canvas, inactive children included because
        // of the true argument.
        foreach(Outline outline in GameObject.Find("Canvas").GetComponentsInChildren<Outline>(true))
        {
            outline.enabled = false;
        }

        print("Device Model: " + SystemInfo.deviceModel);

        // The genuine check runs only where the platform supports it. A failed check logs device
        // details, sets hackDetected, shows a message box and sets Time.timeScale to 0, which
        // stops time-scaled updates.
        if (Application.genuineCheckAvailable && !Application.genuine)
        {
            Debug.LogError("APPLICATION IS NOT GENUINE!");

            Debug.LogError("Hacked application suspicion. Model: " + SystemInfo.deviceModel + ", version: " + Application.version + ", system: " + SystemInfo.operatingSystem + ", IP: "+getIP());
            AppSettings.hackDetected = true;
            PoqXert.MessageBox.MsgBox.Show(0, "Modified application detected. Try to reinstall game. If you believe that application files on this device were not manually modified contact us at contact@efezgames.example",
                    "Cheat suspicion",
                PoqXert.MessageBox.MsgBoxButtons.OK, PoqXert.MessageBox.MsgBoxStyle.Warning, close, true,
                "OK", string.Empty, string.Empty);

            Time.timeScale = 0;
        }
        else
        {
            print("Application is genuine");
        }
        if(AppSettings.developerMode)
        {
            InfoToast.showToast("Application started in developer mode", 7f, 0, true);
            print("Application started in developer mode");
        }
        if (AppSettings.previewMode)
        {
            InfoToast.showToast("Application started in preview mode",7f, 0, true);
            print("Application started in preview mode");
        }

        // The stored player name is attached to crash reports only when one has been saved.
        if(PlayerPrefs.HasKey(AppSettings.PLAYERNAME_TAG))
        {
            Crashlytics.SetUserName(PlayerPrefs.GetString(AppSettings.PLAYERNAME_TAG));
        }
    }

    /// <summary>
    /// Outside developer mode the debug reporter starts hidden; AnalyzeSettings may turn it on
    /// later when settings carry the developer flag.
    /// </summary>
    private void OnEnable()
    {
        if(!AppSettings.developerMode)
        {
            activateDebugReporter(false);
        }
    }
    /// <summary>
    /// Callback for the genuine-check message box; the result is not acted on.
    /// </summary>
    public void close(int id, PoqXert.MessageBox.DialogResult btn)
    {

    }

    /// <summary>
    /// Resolves the local host name and returns the last entry of its address list as text; it is
    /// used only in the genuine-check log line.
    /// </summary>
    string getIP()
    {
        string strHostName = "";
        strHostName = System.Net.Dns.GetHostName();

        System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostEntry(strHostName);

        System.Net.IPAddress[] addr = ipEntry.AddressList;

        return addr[addr.Length - 1].ToString();
    }

    /// <summary>
    /// Acts only on resume. Ads get afterResume, and once loading is ready a native message appears
    /// when the signed-in social id differs from the saved player id.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
        }
        else
        {
            print("Resuming app");
            AdHub.getInstance().afterResume();
            if (PlayerPrefs.HasKey(AppSettings.PLAYERID_TAG) && Social.localUser.id.Length > 0)
            {
                if (Social.localUser.id != PlayerPrefs.GetString(AppSettings.PLAYERID_TAG))
                {
                    if(loadingReady)
                    {
                        MobileNativeMessage msg = new MobileNativeMessage("Information", "You are logged in on different account. If you want to synchronize your inventory with a new account you need to restart CaseOpener.");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Second settings stage. cloudSave is stored in PlayerPrefs. When the value is 0 and a
    /// per-account backup file exists, the inventory file is replaced by that backup, and
    /// experience, coins and case count are reloaded from their backup keys, which are then
    /// deleted.
    /// </summary>
    public void analyzeRespond(Dictionary<string, object> json)
    {
        SkinsRegistration.startRegistration();

        print("CURRENT VERSION: " + Application.version);
        checkVersion(JsonHelper.fetchString(json, "newest_version"), JsonHelper.fetchString(json, "newest_version_lore"));

        //Cloud save
        if(json.ContainsKey("cloudSave"))
        {
            int value = JsonHelper.fetchInt(json, "cloudSave");
            PlayerPrefs.SetInt("CloudSyncEnabled", value);
            if(value == 0)
            {
                Inventory eq = Inventory.getInstance();
                string id = "_" + PlayerPrefs.GetString(AppSettings.PLAYERID_TAG); // Inventory.ClearSkins keeps a backup per account
                // With player id 42 the suffix is _42, so a path ending eq.save becomes one ending
                // eq_backup_42.save, and the keys read below are Exp_backup_42, Coins_backup_42
                // and Cases_backup_42.
                string pathBackup = eq.GetEqPath().Replace("eq.save", "eq_backup" + id + ".save");
                if (System.IO.File.Exists(pathBackup))
                {
                    // Skins are cleared in memory before the file swap, and loadFromFile runs only
                    // after the backup has been moved into place.
                    eq.ClearSkins();
                    //delete cloud eq
                    System.IO.File.Delete(eq.GetEqPath());
                    //move backup to eq
                    System.IO.File.Move(pathBackup, eq.GetEqPath());
                    //delete backup
                    System.IO.File.Delete(pathBackup);

                    eq.loadFromFile();

                    //level system
                    LevelSystem.getInstance().setExp(PlayerPrefs.GetInt("Exp_backup" + id, 0));
                    PlayerPrefs.DeleteKey("Exp_backup" + id);
                    LevelSystem.getInstance().setCurrentLevel();

                    //coins
                    RouletteManager.getInstance().setCoins(PlayerPrefs.GetInt("Coins_backup" + id, 0));
                    PlayerPrefs.DeleteKey("Coins_backup" + id);

                    //cases
                    MysteryOpeningPrepare.ClearCases();
                    MysteryOpeningPrepare.addCases(PlayerPrefs.GetInt("Cases_backup" + id, 0));
                    PlayerPrefs.DeleteKey("Cases_backup" + id);
                }               
            }         
        }

        // Runs for every response, whether or not cloudSave is present.
        bannerOperator.analyzeAds(json);
    }

    /// <summary>
    /// The dialog appears only when the server version is non-empty, differs from
    /// Application.version and compares greater. {version} in the title is replaced, and each
    /// &amp;n in the lore becomes a newline.
    /// </summary>
    public void checkVersion(string version, string lore)
    {
        if (version != string.Empty)
        {
            if (version != Application.version)
            {
                if (isNewVersionAvailable(Application.version, version))
                {
                    MobileNativeDialog dialog = new MobileNativeDialog(translator.getTranslation(Strings.UPDATE_TITLE).Replace("{version}", version), lore.Replace("&n", "\n"), translator.getTranslation(Strings.UPDATE_DOWNLOAD), translator.getTranslation(Strings.UPDATE_SKIP));
                    dialog.OnComplete += VersionDialogCallback;
                }
            }
        }
    }

    private void VersionDialogCallback(MNDialogResult result)
    {
        switch(result)
        {
            case MNDialogResult.YES:
                PlatformUtils.openStore();
                break;
            case MNDialogResult.NO:
                //skip;
                break;
        }
    }

    public void destoryGameObject(GameObject go)
    {
        Destroy(go);
    }

    /// <summary>
    /// Appends .0 to a version with no dot, because System.Version needs at least major and minor
    /// parts. For example, current 2 and server 2.1 become 2.0 and 2.1, and 2.1 &gt; 2.0 returns
    /// true; equal or lower versions return false.
    /// </summary>
    public static bool isNewVersionAvailable(string currentVersion, string versionFromQuery)
    {
        if (!currentVersion.Contains("."))
        {
            currentVersion = currentVersion + ".0";
        }

        if (!versionFromQuery.Contains("."))
        {
            versionFromQuery = versionFromQuery + ".0";
        }

        System.Version curVer = new System.Version(currentVersion);
        System.Version queryVer = new System.Version(versionFromQuery);

        if (curVer != null && queryVer != null)
        {

            if (queryVer > curVer)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares against the running Application.version.
    /// </summary>
    public static bool isNewVersionAvailable(string versionFromQuery)
    {
        return isNewVersionAvailable(Application.version, versionFromQuery);
    }

    public void donate()
    {   
        openLink(donateURL);       
    }

    public void openFacebook()
    {
        openLink(facebookURL);
    }

    public void openInstagram()
    {
        openLink(instagramURL);
    }

    public void openSteam()
    {
        openLink(steamURL);
    }

    /// <summary>
    /// Builds a report of 20 values covering app, device, account, progress and error counts.
    /// Commas inside each value become | so the fields stay separable; for example, a value a,b is
    /// written as a|b, with a trailing comma. The joined text is encoded with SecuredData.toBase
    /// and replaces {data} in helpURL.
    /// </summary>
    public void openHelp()
    {
        List<string> elements = new List<string>();
        
        elements.Add(Application.productName);
        elements.Add(Application.platform.ToString());
        elements.Add(Application.version);
        elements.Add(SystemInfo.deviceModel);
        elements.Add(SystemInfo.operatingSystem);
        elements.Add(SystemInfo.systemMemorySize.ToString());
        elements.Add(SystemInfo.deviceUniqueIdentifier);
        elements.Add(Social.localUser.authenticated ? "1" : "0");
        elements.Add(Social.localUser.id);
        elements.Add(PlayerPrefs.GetString(AppSettings.PLAYERNAME_TAG));
        elements.Add(Application.systemLanguage.ToString());
        elements.Add(StatsManager.getInstance().getTotalCasesDropped().ToString());
        elements.Add(RouletteManager.getInstance().getCoins().ToString());
        elements.Add(MysteryOpeningPrepare.getCasesCount().ToString());
        elements.Add(LevelSystem.getInstance().getExp().ToString());
        elements.Add(Inventory.getInstance().getSkins().Count.ToString());
        elements.Add(SocialWrapper.getInstance().spendProbability.ToString());
        elements.Add(SocialWrapper.getInstance().sessionPercentile.ToString());
        elements.Add(errorsCount.ToString());
        elements.Add(lastError);

        string data = string.Empty;
        foreach(string s in elements)
        {
            data += s.Replace(",","|") + ",";
        }
        print(data);
        data = SecuredData.toBase(data);
        openLink(helpURL.Replace("{data}", data));
    }

    /// <summary>
    /// Opens the URL only when Unity reports some reachability; otherwise a translated
    /// no-connection toast shows for 2 seconds.
    /// </summary>
    public void openLink(string url)
    {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                Application.OpenURL(url);
            }
            else
            {
                InfoToast.showToast(translator.getTranslation(Strings.NO_CONNECTION), 2f);
            }
    }

    public void openShop()
    {
        PlatformUtils.openStore();
    }

    /// <summary>
    /// Looks up the GameObject named IAPManager on each call.
    /// </summary>
    public void removeAds()
    {
        IAPManager manager = GameObject.Find("IAPManager").GetComponent<IAPManager>();
        if (manager != null)
        {
            manager.BuyNonConsumable();
        }
    }

    public void restorePurchases()
    {
        IAPManager manager = GameObject.Find("IAPManager").GetComponent<IAPManager>();
        if (manager != null)
        {
            manager.RestorePurchases();
        }
    }

    /// <summary>
    /// Static, so it fetches the Translator itself instead of using the instance field.
    /// </summary>
    public static void exitGame()
    {
        Translator translator = Translator.getInstance();
        MobileNativeDialog dialog = new MobileNativeDialog("Case Opener", translator.getTranslation(Strings.EXIT_QUESTION), translator.getTranslation(Strings.YES), translator.getTranslation(Strings.NO));
        dialog.OnComplete += ExitDialogCallback;
    }

    private static void ExitDialogCallback(MNDialogResult result)
    {
        switch(result)
        {
            case MNDialogResult.YES:
                Application.Quit();
                break;
            case MNDialogResult.NO:
                break;
        }
    }

    /// <summary>
    /// Hiding the reporter never clears developerMode; only activation sets it.
    /// </summary>
    public void activateDebugReporter(bool active)
    {
        debugReporter.SetActive(active);
        if(active)
        {
            AppSettings.developerMode = true;
        }
    }
}
