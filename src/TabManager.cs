/*
 * Switches the app between full-screen tabs. Each tab is a GameObject with its own Canvas,
 * identified by the int constants and mapped by getTabById. openTab closes the current tab,
 * enables the new one, records it in openedTab, and handles ads, asset unloading and time scale.
 * Update maps the Escape key to a parent tab or to exiting the app. Gated tabs check level,
 * settings flags, login or a network check through ConnectionVerifier, then reach openTab through
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using PoqXert.MessageBox;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class TabManager : MonoBehaviour {

    /// <summary>
    /// Each id must match its case in getTabById. Awake closes ids 1 through 23, and MENU is 0.
    /// </summary>
    public static int OPTIONS = 1;
    public static int CASES = 2;
    public static int OPENING = 3;
    public static int OPENING_RESULT = 4;
    public static int OPENING_PREPARE = 5;
    public static int INVENTORY = 6;
    public static int STATS = 7;
    public static int MENU = 0;
    public static int MYSTERY = 8;
    public static int JACKPOT = 9;
    public static int JACKPOT_DRAW = 10;
    public static int SKINS_PREVIEW = 11;
    public static int CUSTOMIZE_PROFILE = 12;
    public static int CREDITS = 13;
    public static int PROFILE = 14;
    public static int ROULETTE = 15;
    public static int NEW_INVENTORY = 16;
    public static int EXCHANGE_COINS = 17;
    public static int CRASH = 18;
    public static int TRADE_LOBBY = 19;
    public static int TRADE_EXCHANGE = 20;
    public static int CODES_WINDOW = 21;
    public static int CUSTOMIZE_PROFILE_IOS = 22;
    public static int CUSTOM_CASE = 23;

    public GameObject menu;
    public GameObject options;
    public GameObject cases;
    public GameObject opening;
    public GameObject opening_result;
    public GameObject opening_prepare;
    public GameObject mystery_opening_prepare;
    public GameObject inventory;
    public GameObject stats;
    public GameObject loadingCanvas;
    public GameObject jackpot;
    public GameObject jackpotDraw;
    public GameObject skinsPreview;
    public GameObject customizeProfile;
    public GameObject credits;
    public GameObject profile;
    public GameObject roulette;
    public GameObject newInventory;
    public GameObject exchangeCoins;
    public GameObject crash;
    public GameObject tradeLobby;
    public GameObject tradeExchange;
    public GameObject codesWindow;
    public GameObject customizeProfileIOS;
    public GameObject customCase;

    /// <summary>
    /// -1 means no tab is open yet, so the first openTab skips closing.
    /// </summary>
    private int openedTab = -1;
    private bool multiClickBlock = false;
    AdHub adhub;
    /// <summary>
    /// Time.time of the last Resources.UnloadUnusedAssets call, used to keep unloads at least 45
    /// seconds apart.
    /// </summary>
    float lastUnloadTime = 0;

    Transform canvas;
    LevelSystem levelSystem;
    Translator translator;

    /// <summary>
    /// Counts every openTab call that gets past the hack and blocked-mode checks.
    /// </summary>
    public int tabsChanges = 0;

    void Awake()
    {
        // Closes every tab except MENU and skips empty slots, so after openTab(MENU) only the menu
        // is visible.
        for (int i = 1; i <= 23; i++)
        {
            GameObject tab = getTabById(i);
            if (tab != null)
                closeTab(tab);
        }

        adhub = AdHub.getInstance();
        loadingCanvas.transform.GetChild(0).gameObject.SetActive(true); //own loading screen
        openTab(MENU);

        // Update searches this Canvas for a MenuWindow when Escape is pressed.
        canvas = GameObject.Find("Canvas").transform;
    }

    void Start()
    {
        levelSystem = LevelSystem.getInstance();
        translator = Translator.getInstance();
    }

    void Update()
    {
        // Escape first closes an open message box, then an open MenuWindow, and only then walks
        // the tab back-map below.
        if (Input.GetKeyDown(KeyCode.Escape))
        {

            if (MsgBox.isOpen)
            {
                MsgBox.Close();
            }
            else
            {
                MenuWindow window = canvas.GetComponentInChildren<MenuWindow>();
                if (window != null && window.isOpened())
                {
                    window.close();
                    return;
                }

                print("Opened tab: " + openedTab);
                // Each group goes back to a parent tab. For example, Escape on STATS opens PROFILE
                // and on CREDITS opens OPTIONS.
                if (openedTab == OPTIONS || openedTab == CASES || openedTab == ROULETTE || openedTab == CRASH || openedTab == TRADE_LOBBY || openedTab == PROFILE || openedTab == EXCHANGE_COINS)
                {
                    openTab(MENU);
                }
                else if (openedTab == OPENING_PREPARE || openedTab == MYSTERY || openedTab == CUSTOM_CASE)
                {
                    openTab(CASES);
                }
                else if (openedTab == SKINS_PREVIEW || openedTab == OPENING_RESULT)
                {
                    openTab(OPENING_PREPARE);
                }
                else if (openedTab == CUSTOMIZE_PROFILE || openedTab == STATS || openedTab == CUSTOMIZE_PROFILE_IOS)
                {
                    openTab (PROFILE);
                }
                else if (openedTab == CREDITS || openedTab == CODES_WINDOW)
                {
                    openTab(OPTIONS);
                }
                else if (openedTab == INVENTORY || openedTab == NEW_INVENTORY)
                {
                    // The inventory decides for itself what its back press does.
                    Inventory.getInstance().inventoryBackPressed();
                }
                else if(openedTab == JACKPOT)
                {
                    // Once the player has joined a jackpot, Escape exits the game instead of
                    // returning to the menu.
                    if (JackpotManager.getInstance().joined) AppManager.exitGame();
                    else openTab(MENU);
                }
                else
                {
                    // Any tab not listed above, including MENU, OPENING and JACKPOT_DRAW, exits
                    // the app.
                    AppManager.exitGame();
                }
            }
        }
    }

    public static TabManager getInstance()
    {
        // Searched with FindObjectOfType on every call; the result is not cached.
        return FindObjectOfType<TabManager>();
    }

    public int getActiveTab()
    {
        return openedTab;
    }

    public void openTab(int id)
    {
        // While the hack flag is set, every tab change is ignored.
        if (AppSettings.hackDetected)
        {
            return;
        }

        // In blocked mode only the menu can be opened; other ids show a short toast.
        if (AppSettings.tabsBlockedMode && id != MENU)
        {
            InfoToast.showToast("Debug mode", 0.5f);
            return;
        }

        if (openedTab != -1)
            closeTab(openedTab);

        // INVENTORY is redirected, so openedTab records NEW_INVENTORY and the old inventory object
        // is not shown from here.
        if (id == INVENTORY)
            id = NEW_INVENTORY;

        // An id without a case falls back to the menu object through the default branch.
        GameObject tab = getTabById(id);

        // All three components are enabled together because closeTab disables all three.
        tab.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
        tab.GetComponent<CanvasScaler>().enabled = true;
        tab.GetComponent<Canvas>().enabled = true;
        tab.SetActive(true);

        int previousTab = openedTab;
        openedTab = id;

        if (id == MENU || id == CASES ||
            id == OPENING_PREPARE || id == INVENTORY ||
            id == JACKPOT || id == SKINS_PREVIEW ||
            id == NEW_INVENTORY || id == CUSTOM_CASE)
        {
            // Entering these tabs reports an interstitial ad place, except when coming back from
            // the trade screens or the codes window.
            if (previousTab != TRADE_EXCHANGE && previousTab != TRADE_LOBBY && previousTab != CODES_WINDOW)
            {
                adhub.reportInterstitalPlace();
            }
        }

        if (id == MENU || id == CASES)
        {
            if (PlatformUtils.isWindows() || AppSettings.clearMemory)
            {
                // For example, with visits at 100 s and 130 s only the first unloads; the next
                // unload can happen after 145 s.
                if (Time.time - lastUnloadTime > 45)
                {
                    lastUnloadTime = Time.time;
                    Resources.UnloadUnusedAssets();
                    print("Unloading unused assets...");
                }
            }
        }

        tabsChanges++;

        // The banner is hidden on every tab but the menu. This method never shows it.
        if (id != MENU)
            adhub.showBanner(false);

        // Every switch sets time back to normal speed, so a time scale changed on one tab does not
        // carry into the next.
        Time.timeScale = 1f;
    }

    public void closeTab(int id)
    {
        GameObject tab = getTabById(id);
        closeTab(tab);
    }

    public void closeTab(GameObject tab)
    {
        tab.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;
        tab.GetComponent<CanvasScaler>().enabled = false;
        tab.GetComponent<Canvas>().enabled = false;
        tab.SetActive(false);
    }

    public GameObject getTabById(int id)
    {
        switch (id)
        {
            case 0: return menu;
            case 1: return options;
            case 2: return cases;
            case 3: return opening;
            case 4: return opening_result;
            case 5: return opening_prepare;
            case 6: return inventory;
            case 7: return stats;
            case 8: return mystery_opening_prepare;
            case 9: return jackpot;
            case 10: return jackpotDraw;
            case 11: return skinsPreview;
            case 12: return customizeProfile;
            case 13: return credits;
            case 14: return profile;
            case 15: return roulette;
            case 16: return newInventory;
            case 17: return exchangeCoins;
            case 18: return crash;
            case 19: return tradeLobby;
            case 20: return tradeExchange;
            case 21: return codesWindow;
            case 22: return customizeProfileIOS;
            case 23: return customCase;
            // Any other id returns the menu, so openTab or closeTab with an unknown id acts on the
            // menu.
            default: return menu;
        }
    }

    public void openJackpotTab()
    {
        int needLevel = 1;
        // The level gate is skipped in developer or preview mode, or for one fixed nickname. The
        // level name replaces "%" in the message.
        if (levelSystem.getCurrentLevel() < needLevel && !AppSettings.developerMode && !AppSettings.previewMode && CustomProfile.getInstance().getNick() != "PLSUNLOCKDATCASINO")
        {
            InfoToast.showToast(translator.getTranslation(Strings.ACCESS_DENIED_JACKPOT).Replace("%", levelSystem.getLevelName(needLevel)), 3);
        }
        else
        {
            CasinoSkinDownloader.getInstance().checkDownloadError(); //only jp because no one play doubles
            // The network check runs only with more than 22 jackpot skins or at least one bot.
            // Otherwise an offline warning is shown.
            if (JackpotItemsQuery.Instance.getSkinsCount() > 22 || JackpotManager.botsCount > 0)
                ConnectionVerifier.getInstance().runActionIfInternetIsAvailable(canOpenJackpotTabCallback);
            else
                InfoToast.showToast(translator.getTranslation(Strings.OFFLINE_WARNING), 3f);
        }
    }

    /// <summary>
    /// Called only after ConnectionVerifier's check succeeds, so the tab opens asynchronously.
    /// </summary>
    public void canOpenJackpotTabCallback()
    {
        openTab(JACKPOT);
    }

    public void openDoubleTab()
    {
        int needLevel = 2;
        if (levelSystem.getCurrentLevel() < needLevel && !AppSettings.previewMode && !AppSettings.developerMode && CustomProfile.getInstance().getNick() != "PLSUNLOCKDATCASINO")
        {
            InfoToast.showToast(translator.getTranslation(Strings.ACCESS_DENIED_DOUBLE).Replace("%", levelSystem.getLevelName(needLevel)), 3);
        }
        else
        {
            // Past the level gate, the rouletteUnlocked flag must also be set before the network
            // check.
            if (AppSettings.rouletteUnlocked)
                ConnectionVerifier.getInstance().runActionIfInternetIsAvailable(canOpenDoubleTabCallback);
            else
                InfoToast.showToast("Closed beta testing stage. You don't have access.", 2);
        }
    }

    public void canOpenDoubleTabCallback()
    {
        openTab(ROULETTE);
    }

    public void openCrashTab()
    {
        int needLevel = 3;
        if (levelSystem.getCurrentLevel() < needLevel && !AppSettings.previewMode && !AppSettings.developerMode && CustomProfile.getInstance().getNick() != "PLSUNLOCKDATCASINO")
        {
            // Reuses the double-game denial text and swaps the word "Double" for "Crash".
            InfoToast.showToast(translator.getTranslation(Strings.ACCESS_DENIED_DOUBLE).Replace("%", levelSystem.getLevelName(needLevel)).Replace("Double", "Crash"), 3);
        }
        else
        {
            if (AppSettings.crashUnlocked)
                ConnectionVerifier.getInstance().runActionIfInternetIsAvailable(canOpenCrashTabCallback);
            else
                InfoToast.showToast("Closed beta testing stage. You don't have access.", 2);
        }
    }

    public void canOpenCrashTabCallback()
    {
        openTab(CRASH);
    }

    public void openTradeLobbyTab()
    {
        if (AppSettings.tradeUnlocked)
        {
            // Trade needs both a stored player id and a stored token in PlayerPrefs.
            if (PlayerPrefs.HasKey(AppSettings.PLAYERID_TAG) && PlayerPrefs.HasKey(AppSettings.TOKEN_TAG))
                openTab(TRADE_LOBBY);
            else
                InfoToast.showToast("Login to " + (Application.platform == RuntimePlatform.Android ? "Google Play" : "Game Center") + " to use Trade.", 3);
        }
        else
            InfoToast.showToast("Closed beta testing stage. You don't have access.", 2);

    }

    public void openTradeExchangeTab()
    {
        if (AppSettings.tradeUnlocked)
            openTab(TRADE_EXCHANGE);
        else
            InfoToast.showToast("Closed beta testing stage. You don't have access.", 2);
    }

    /// <summary>
    /// Source 1 marks roulette and 2 marks crash. The flags are set after openTab returns, and any
    /// other value leaves both untouched.
    /// </summary>
    public void openExchange(int source)
    {
        openTab(EXCHANGE_COINS);
        if (source == 1)
            ExchangeTab.openedFromRoulette = true;
        if (source == 2)
            ExchangeTab.openedFromCrash = true;
    }

    public void openCasePreview(string shortName, bool custom)
    {
        if (custom)
        {
            // For custom cases, shortName is looked up as a custom case id and passed on as a Case
            // object.
            Case caseItem = CustomCasesManager.getInstance().getCustomCaseByID(shortName).getCase();
            GameObject.Find("GameManager").GetComponent<CaseManager>().setupOpening(caseItem);
        }
        else
        {
            GameObject.Find("GameManager").GetComponent<CaseManager>().setupOpening(shortName);
        }
    }

    public void openCasePreview(int id, bool custom)
    {
        if (custom)
        {
            // Here id is an index into the custom case list rather than a case id.
            Case caseItem = CustomCasesManager.getInstance().getCustomCases()[id].getCase();
            GameObject.Find("GameManager").GetComponent<CaseManager>().setupOpening(caseItem);
        }
        else
        {
            GameObject.Find("GameManager").GetComponent<CaseManager>().setupOpening(id);
        }
    }
}
