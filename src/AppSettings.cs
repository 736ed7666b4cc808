/*
 * Holds app-wide configuration as static fields: readonly feature switches, constants, endpoint
 * URLs and PlayerPrefs key names, plus mutable values. AppManager.AnalyzeSettings overwrites
 * several of the mutable values from the downloaded settings. Until then they keep the initial
 * values shown here, and some fall back to different defaults there when keys are missing.
 */
using UnityEngine;

public class AppSettings {
    public static readonly bool rouletteUnlocked = true;
    public static readonly bool crashUnlocked = true;
    public static bool hackDetected = false;
    public static readonly bool previewMode = false;
    public static readonly bool testVersion = false;

    //consts
    public static readonly int coinsInOneEuro = 10;
    public static readonly int nametagCost = 100;
    /// <summary>
    /// Regular expression matching a whole string of one or more letters, digits, spaces or the
    /// characters _ . , ! ? ' and -.
    /// </summary>
    public static readonly string customNameFilter = "^[a-zA-Z0-9 _.,!?'\\-]+$";
    public static int itemsOnPage = 30;
    /// <summary>
    /// Declared as float, while AnalyzeSettings assigns an int from settings with a default of 60.
    /// </summary>
    public static float saveInterval = 60f;
    public static bool developerMode = false;
    public static bool clearMemory = false;
    public static bool sound = true;
    public static readonly bool tradeUnlocked = false;
    public static bool tabsBlockedMode = false;
    public static bool inventoryAnimation = false;
    public static bool sale = false;
    public static bool giftCodes = true;
    public static readonly bool customCases = true;
    /// <summary>
    /// {ID} marks where an item id goes; AnalyzeSettings replaces this whole string with the
    /// previewURL setting.
    /// </summary>
    public static string previewURL = "https://csgostash.com/img/skins/large_1920/{ID}.png";
    public static bool dailyRewards = false;
    public static string rareSkinsLibraryURL = "http://www.obrivio.example/RoboticaBallWeb/rareData.json";

    //Facebook fanpage verification
    public static string FBFanpageLikeVerificationID = "FACEBOOK_PAGE_ID";

    //cloud save

    public static readonly string ACCESS_TOKEN_ACTIVATE_URL = "https://api.efezgames.example/auth/caseopener_auth.php";
    public static readonly string ACCESS_TOKEN_DEACTIVATE_URL = "https://api.efezgames.example/auth/logout.php";
    public static readonly string API_URL = "https://api.settings.example/settings.php";
    public static readonly string SET_NICK_URL = "https://api.efezgames.example/auth/setNick.php";
    /// <summary>
    /// Key names for stored values; AppManager reads PLAYERID_TAG and PLAYERNAME_TAG through
    /// PlayerPrefs.
    /// </summary>
    public static readonly string TOKEN_TAG = "BACKEND_ACCESS_TOKEN";
    /// <summary>
    /// Overwritten from accessTokenFailSleepTime, default 15.
    /// </summary>
    public static int ACCESS_TOKEN_FAIL_SLEEP_TIME = 15;// in secs

    public static readonly bool CloudSyncClearEQInEditor = false;
    public static readonly string EQDATA_TAG = "CloudSync_eqdata";
    public static readonly string DATA_TAG = "CloudSync_data";
    public static readonly string PLAYERID_TAG = "CloudSync_playerID";
    public static readonly string GET_DATA_SUCCESS_TAG = "CloudSync_GetDataSuccess";
    public static readonly string PLAYERNAME_TAG = "CloudSync_playername";
    public static readonly string SYNC_DATE_TAG = "CloudSync_syncdate";
    public static readonly string CLOUD_EQ_STATE = "CloudSync_CloudEQState";

    public static readonly string SEND_EQ_URL = "https://api.efezgames.example/endpoints/sendEQ.php";
    public static readonly string CHANGE_EQ_URL = "https://api.efezgames.example/endpoints/changeEQ.php";
    public static readonly string GET_EQ_URL = "https://api.efezgames.example/endpoints/getEQ.php";

    //times in seconds
    public static int SEND_INTERVAL_TIME = 300;
    public static int SEND_INTERVAL_EXECUTE_TIME = 120;
    /// <summary>
    /// The first four intervals are overwritten by AnalyzeSettings, where the two error intervals
    /// fall back to 30 and 15 rather than the values here; RE_AUTH_INTERVAL_TIME is not set there.
    /// </summary>
    public static int SEND_ERROR_INTERVAL_TIME = 120;
    public static int GET_ERROR_INTERVAL_TIME = 60;
    public static int RE_AUTH_INTERVAL_TIME = 10;

    // trade
    public static readonly string GET_INVITES_URL = "https://api.efezgames.example/endpoints/getInvites.php";
    public static readonly string SEND_INVITE_URL = "https://api.efezgames.example/endpoints/sendInvite.php";

    public static readonly int TRADE_INVITATION_VALID_TIME = 30;

    public static readonly string LAST_TRADE_PARTNERS_TAG = "Trade_last_partners_tag";

    public static readonly string LAST_SENT_ONESIGNAL_ID_TAG = "last_sent_onesignal_tag";

    public static readonly string TRADE_TEST_ROOM = "TradeTestRoom012345";
    public static readonly string TRADE_TEST_ROOM_PASSWORD = "TRADE_TEST_ROOM_PASSWORD";

    public static readonly string OneSignalAppId = "ONESIGNAL_APP_ID";
    /// <summary>
    /// Filled in AppManager.Awake from the subscription state, or later by idAvailable while still
    /// empty.
    /// </summary>
    public static string oneSignalUserId = string.Empty;

    public static int SET_MONETIZATION_VALUES_INTERVAL = 600; //10min
}
