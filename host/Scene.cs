// The scene: what the Unity editor's scene file would hold for the scripts to find. One table of objects (by path),
// the game's components on each, the fields that point at another object's component or at a prefab, and the data
// assigned to inspector fields. Engine-type fields left null, missing engine components and missing children are
// filled blank by the engine stand-in; art is blank.
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelteBex;

public static class Scene
{
    // An object at a path ("Canvas/Menu/Play"), made with its missing parents, with the given components added.
    public static GameObject Obj(string path, params Type[] components)
    {
        GameObject g = Engine.Find(path, true);
        if (g == null)
        {
            int cut = path.LastIndexOf('/');
            g = new GameObject(path.Substring(cut + 1));
            if (cut > 0) g.transform.SetParent(Obj(path.Substring(0, cut)).transform, false);
        }
        foreach (Type t in components) g.AddComponent(t);
        return g;
    }

    // A prefab: kept out of the scene until the scripts Instantiate it.
    public static GameObject Prefab(string name, params Type[] components)
    {
        GameObject g = Engine.MakeAsset(new GameObject(name));
        foreach (Type t in components) g.AddComponent(t);
        return g;
    }

    public static T Get<T>(string path) where T : Component { return Obj(path).GetComponent<T>(); }

    // A data file of src/Data (copied beside the program) as the TextAsset the inspector would hold.
    public static TextAsset Data(string file)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file))) { name = Path.GetFileNameWithoutExtension(file) };
    }

    public static Sprite Art(string name) { return new Sprite { name = name }; }

    // The 24 tabs in TabManager's id order: its field, and the object under Canvas.
    static readonly string[] Tabs = ("menu:Menu options:Options cases:Cases opening:Opening opening_result:Result opening_prepare:Prepare " +
        "inventory:Inventory stats:Stats mystery_opening_prepare:Mystery jackpot:Jackpot jackpotDraw:JackpotDraw skinsPreview:SkinsPreview " +
        "customizeProfile:CustomizeProfile credits:Credits profile:Profile roulette:Roulette newInventory:NewInventory exchangeCoins:Exchange " +
        "crash:Crash tradeLobby:TradeLobby tradeExchange:TradeExchange codesWindow:Codes customizeProfileIOS:CustomizeProfileIOS " +
        "customCase:CustomCase").Split(' ');

    public static void Build()
    {
        // Roots wake in creation order. GameManager comes last, TabManager last on it: its Awake closes the tabs (built
        // closed) and opens the menu, so all else is awake by then and the menu wakes once.
        Obj("Main Camera", typeof(Camera), typeof(AudioSource), typeof(SoundPlayer));
        Obj("ToastCanvas", typeof(MainLoadingIcon));
        Obj("ToastCanvas/Toast", typeof(Text));
        Off(Obj("ToastCanvas/LoadingIcon")); // MainLoadingIcon's circle: child 1
        GameObject loading = Obj("LoadingCanvas", typeof(Animation), typeof(LoadingFader));
        Obj("IAPManager", typeof(IAPManager));
        Obj("CloudSync", typeof(CloudSync));
        BackendAccessTokenUpdater token = Add<BackendAccessTokenUpdater>("CloudSync");
        Obj("TestingObject", typeof(SkinDownloader), typeof(TestKit));
        Obj("ScreenshotShareManager", typeof(NativeShare));
        CrossPromotionModuleController promo = Add<CrossPromotionModuleController>("CrossPromotion");
        Obj("CrossPromotion/Image", typeof(Image)); // the promoted image
        Off(Obj("CrossPromotion/Panel")); // child 1, shown by AdvertIn (the default clip) and hidden by AdvertOut
        Animation advert = Get<Animation>("CrossPromotion");
        advert.clip = Clip("AdvertIn", "Panel", true);
        advert.AddClip(Clip("AdvertOut", "Panel", false), "AdvertOut");

        foreach (string tab in Tabs) Off(Obj("Canvas/" + tab.Split(':')[1]));

        GameObject skinFrame = Prefab("SkinFrame", typeof(ItemFrame), typeof(SkinButton), typeof(Button));
        GameObject previewFrame = Prefab("PreviewFrame", typeof(ItemFrame));
        GameObject option = Prefab("ReceiveOption", typeof(ReceiveOptionUIManager));
        // The icon font's cheat sheet (tag: character) for the icons the receive options name.
        XIconCheatSheet icons = new XIconCheatSheet { name = "IconFont" };
        foreach (string icon in "fa-clock-o:f017 fa-plus-square:f0fe fa-download:f019 fa-video-camera:f03d fa-link:f0c1 fa-circle-o:f10c".Split(' '))
            icons.m_IconData.Add(new XIcon { m_Tag = icon.Split(':')[0], m_Unicode = ((char)Convert.ToInt32(icon.Split(':')[1], 16)).ToString() });
        Sub(option, "Description/Icon", typeof(XIconFont)).GetComponent<XIconFont>().m_CheatSheet = icons;
        Sub(option, "Button/Content/Text");
        Sub(option, "Button/Content/Icon", typeof(XIconFont)).GetComponent<XIconFont>().m_CheatSheet = icons;

        Obj("Canvas/Menu", typeof(MenuManager));
        Obj("Canvas/Menu/ProfileButton", typeof(Button));
        BannerOperator banner = Add<BannerOperator>("Canvas/Menu/bannerAd");
        Obj("Canvas/Menu/Coins", typeof(CoinsInfo));

        Obj("Canvas/Options/Buttons", typeof(BlueButtonsOperator));
        Dropdown("Canvas/Options/Language", "English", "Polski", "Deutsch", "Русский", "Français", "Türkçe", "Română", "Nederlands").lang = true;
        Dropdown("Canvas/Options/Currency", "EUR", "USD", "GBP", "RUB").currency = true;
        Dropdown("Canvas/Options/ItemsOnPage", "10", "20", "30", "40", "50").itemsOnPage = true;
        Obj("Canvas/Options/CreditsWindow", typeof(CreditsWindow));

        Obj("Canvas/Cases/Scroll", typeof(ScrollRect));
        Add<CaseSupplier>("Canvas/Cases/Scroll/Content").specialBadge = Obj("Canvas/Cases/SpecialBadge");
        Obj("Canvas/Cases/Scroll/Content/caseButton", typeof(ItemFrame), typeof(MenuCaseButton), typeof(Button)); // copied per case

        // The two rollers: each strip's child 0 is the tile it copies (end() keeps it).
        Add<OpeningManager>("Canvas/Opening/roller").pattern = Off(Obj("Canvas/Opening/roller/Mask/Strip/pattern", typeof(ItemFrame)));
        JackpotDraw draw = Add<JackpotDraw>("Canvas/JackpotDraw/roller");
        draw.example = Off(Obj("Canvas/JackpotDraw/roller/Mask/Strip/Tile"));

        Obj("Canvas/Result/OpeningResult", typeof(ResultsManager));
        Obj("Canvas/Result/OpeningResult/Frame", typeof(ItemFrame));

        Obj("Canvas/SkinsPreview/Scroll", typeof(ScrollRect));
        PreviewSupplier preview = Add<PreviewSupplier>("Canvas/SkinsPreview/Scroll/Content");
        preview.skinPrefab = previewFrame;

        // OpeningPrepare: the key tile is child 1/0, the case tile 2/0.
        string op = "Canvas/Prepare/OpeningPrepare";
        Add<OpeningPrepare>(op).previewSupplier = preview;
        Pad(op, 1);
        Obj(op + "/Key/Frame", typeof(ItemFrame));
        Obj(op + "/Case/Frame", typeof(ItemFrame));

        string mop = "Canvas/Mystery/MysteryOpeningPrepare";
        MysteryOpeningPrepare mystery = Add<MysteryOpeningPrepare>(mop);
        mystery.previewSupplier = preview;
        Pad(mop, 5);
        Window(mop + "/Shop"); // child 5; its panel's child 0 shows the free case progress, child 1 the offers Init hides
        Obj(mop + "/Shop/Panel", typeof(MysteryShopCreator));
        Pad(mop + "/Shop/Panel", 2);

        // CustomCasePrepare: key tiles under child 2, the receive options window at 5 (GetComponentInChildren finds it).
        string cc = "Canvas/CustomCase/CustomCasePrepare";
        Add<CustomCaseOpeningPrepare>(cc).previewSupplier = preview;
        Pad(cc, 2);
        Obj(cc + "/Keys/Both/Key", typeof(ItemFrame));
        Obj(cc + "/Keys/Both/Case", typeof(ItemFrame));
        Obj(cc + "/Keys/Single", typeof(ItemFrame));
        Pad(cc, 5);
        CustomCaseOptionsCreator options = Window(cc + "/Options", typeof(CustomCaseOptionsCreator)).GetComponent<CustomCaseOptionsCreator>();
        options.window = Get<VerticalLayoutGroup>(cc + "/Options/Panel/List");
        options.model = option;

        // Jackpot: children 1 (ShowPlayers), 2 (deposit) and 4 (the players window) are indexed.
        JackpotManager jackpot = Add<JackpotManager>("Canvas/Jackpot");
        BotCreator bots = Add<BotCreator>("Canvas/Jackpot");
        jackpot.poolCircle = Obj("Canvas/Jackpot/PoolCircle");
        Obj("Canvas/Jackpot/Players/ShowPlayers");
        Pad("Canvas/Jackpot", 4);
        Window("Canvas/Jackpot/PlayersWindow");
        Obj("Canvas/Jackpot/PlayersWindow/Panel/Scroll", typeof(ScrollRect));
        jackpot.playerPanel = Obj("Canvas/Jackpot/PlayersWindow/Panel/Scroll/List", typeof(BotDisplay));
        jackpot.playerPanel.GetComponent<BotDisplay>().panelExample = Off(Obj("Canvas/Jackpot/PlayersWindow/Panel/Scroll/List/Example"));
        bots.playerPanel = jackpot.playerPanel;
        bots.nicksAsset = Data("nicks.txt");
        bots.avatars = 50; // Resources BotAssets/avatars/avatar1..50; more than a round's bots, or getAvatar never ends
        draw.jackpot = jackpot;

        StatsTab stats = Add<StatsTab>("Canvas/Stats");
        Obj("Canvas/Stats/Keys");
        Obj("Canvas/Stats/Values");
        stats.example = Obj("Canvas/Stats/Example");

        Obj("Canvas/Credits", typeof(AuthorsTab));
        Obj("Canvas/CustomizeProfile", typeof(CustomProfileTab));
        Obj("Canvas/CustomizeProfileIOS", typeof(CustomProfileIOSTab));
        Obj("Canvas/Codes", typeof(PromoCodesController));

        // Profile: ProfileTabOperator finds these by name; child 3/1 is the trade button.
        foreach (string name in ("Avatar Nick RankIcon Buttons ExpInfo XPSlider EditProfileButton/EditProfileButtonText " +
            "EditProfileButton/EditButtonIcon").Split(' '))
            Obj("Canvas/Profile/" + name);
        Obj("Canvas/Profile", typeof(ProfileTabOperator));
        token.ProfileTabNickText = Get<Text>("Canvas/Profile/Nick");
        token.setNickPopup = Window("Canvas/SetNickPopup").GetComponent<MenuWindow>();
        token.setNickInput = Get<InputField>("Canvas/SetNickPopup/Panel/NickInput");
        token.setNickButton = Get<Button>("Canvas/SetNickPopup/Panel/SetNickButton"); // its tap: CloudSync's SetNickButton

        // Roulette: each bet label's parent holds the FlashingElement ball that marks the colour as chosen.
        RouletteMenu roulette = Add<RouletteMenu>("Canvas/Roulette");
        foreach (string color in new[] { "Red", "Green", "Black" })
        {
            Obj("Canvas/Roulette/Colors/" + color + "/ColorBet" + color, typeof(Text));
            Off(Obj("Canvas/Roulette/Colors/" + color + "/Selected", typeof(FlashingElement))).tag = "ColorSelection";
        }
        roulette.colorsGO = Obj("Canvas/Roulette/Colors").transform;
        roulette.itemsGO = Obj("Canvas/Roulette/Items").transform;
        Obj("Canvas/Roulette/Items/Field", typeof(RawImage)); // the wheel field copied per number
        roulette.withdrawPopup = Window("Canvas/Roulette/WithdrawPopup").transform;
        Obj("Canvas/Roulette/WithdrawPopup/Panel", typeof(WithdrawWindow));

        CrashController crash = Add<CrashController>("Canvas/Crash");
        crash.Results = Enumerable.Range(1, 5).Select(i => Get<Text>("Canvas/Crash/Results/Result" + i)).ToArray();
        Obj("Canvas/Crash/BetButton", typeof(Button));
        crash.BetButtonText = Get<Text>("Canvas/Crash/BetButton/Text"); // read through GetComponentInParent<Button>
        crash.Plot = Get<UIMeshLine>("Canvas/Crash/Plot");
        crash.Plot.points.Add(new LinePoint()); // the round moves the last point

        // Exchange: child 1/1/1 is the deposit exchange button, 2 a window, 3/0 the balance.
        Obj("Canvas/Exchange", typeof(ExchangeTab));
        Pad("Canvas/Exchange", 1);
        Pad("Canvas/Exchange/Options", 1);
        Pad("Canvas/Exchange/Options/Row", 1);
        Obj("Canvas/Exchange/Options/Row/DepositToCoins", typeof(ExchangeButton));
        Window("Canvas/Exchange/Window");
        Pad("Canvas/Exchange", 4);
        Obj("Canvas/Exchange/Rate", typeof(RouletteExchangeInfo));

        TradeLobbyController lobby = Add<TradeLobbyController>("Canvas/TradeLobby", typeof(TradeMatchMaker));
        lobby.invitationsScrollrectContent = (RectTransform)Obj("Canvas/TradeLobby/Invitations/Content").transform;
        lobby.invitationObject = Off(Obj("Canvas/TradeLobby/Invitations/Content/Invitation", typeof(Button))); // child 0: the template
        lobby.LastConnectionsTexts = Enumerable.Range(1, 4).Select(i => Get<Text>("Canvas/TradeLobby/Recent/Partner" + i)).ToArray();
        Obj("Canvas/TradeExchange", typeof(TradeExchangeController), typeof(TradeMessenger));
        Add<TradeLocalDepositController>("Canvas/TradeExchange/Local").skinGameObject = Off(Obj("Canvas/TradeExchange/Local/List/Skin"));
        Add<TradeRemoteDepositController>("Canvas/TradeExchange/Remote").skinGameObject = Off(Obj("Canvas/TradeExchange/Remote/List/Skin"));

        // The old inventory tab (TabManager opens the new one instead).
        Obj("Canvas/Inventory/Scroll", typeof(ScrollRect));
        InventorySupplier oldInventory = Add<InventorySupplier>("Canvas/Inventory/Scroll/Skins");
        oldInventory.skinPrefab = skinFrame;

        // NewInventory in child order: 3 is the pages row (skinPanel's grandparent's), 9 ItemRenamer's window. skinPanel
        // indexes its own children as tiles, so its marker fields point elsewhere.
        string ni = "Canvas/NewInventory";
        Obj(ni, typeof(ItemRenamer));
        Obj(ni + "/Scroll", typeof(ScrollRect));
        InventorySupplierUpgraded supplier = Add<InventorySupplierUpgraded>(ni + "/Scroll/skinPanel", typeof(ItemsFilter));
        supplier.skinFrame = skinFrame;
        FilterList(ni + "/filters/Type", Filter.TYPE, "All", "StatTrak", "NoST", "Souvenir");
        FilterList(ni + "/filters/Weapon", Filter.WEAPON, "All", "Pistols", "Rifles", "Sniper Rifles", "SMGs", "Shotguns", "Machineguns",
            "Knives", "Gloves");
        FilterList(ni + "/filters/Quality", Filter.QUALITY, "All", "Gold", "Red", "Pink", "Purple", "Blue", "Light Blue", "White");
        Add<FilterReset>(ni + "/filters/Reset").text = Strings.CLEAR; // the label of the reset button (ItemsFilter.clearFilters)
        Add<SortButton>(ni + "/SortButton").eqSupplier = supplier;
        supplier.pagesTransform = Obj(ni + "/Pages").transform;
        Obj(ni + "/contracts", typeof(TradeupManager));
        Off(Obj(ni + "/contracts/Panel", typeof(TradeupModeController))); // child 0: shown while the contract holds skins
        Obj(ni + "/DepositButtonEQ");
        Obj(ni + "/DepositTip", typeof(DepositTip)); // closing it hides its parent's child 5/2
        // WeaponInspect's window is its own child 1, the panel.
        Window(ni + "/SkinInspect", typeof(WeaponInspect)).GetComponent<WeaponInspect>().window = Obj(ni + "/SkinInspect/Panel");
        Pad(ni + "/SkinInspect/Panel", 1);
        Obj(ni + "/SkinInspect/Panel/Frame", typeof(ItemFrame));
        Text counter = Get<Text>(ni + "/Counter");
        Pad(ni + "/Renamer/Window", 1);
        Get<InputField>(ni + "/Renamer/Window/NameInput").textComponent = Get<Text>(ni + "/Renamer/Window/NameInput/Text");
        supplier.ScrollbarAlpha = Get<CanvasGroup>(ni + "/Scrollbar");
        supplier.swipeLeftMarker = Obj(ni + "/SwipeLeft").transform;
        supplier.swipeRightMarker = Obj(ni + "/SwipeRight").transform;

        // Over every tab (the back key closes the first open window in the Canvas).
        InfoBox infoBox = Add<InfoBox>("Canvas/InfoBox");
        Off(Obj("Canvas/InfoBox/Panel"));
        Get<Animation>("Canvas/InfoBox").clip = Clip("OUT", "Panel", false); // hide(false) plays it
        DailyRewardController daily = Add<DailyRewardController>("Canvas/DailyReward");
        daily.schedule = Enumerable.Range(1, 7).Select(i => Get<Image>("Canvas/DailyReward/Schedule/Day" + i)).ToArray();
        daily.crossPromo = promo;
        daily.SplashScreenAnimation = loading.GetComponent<Animation>();
        daily.gift = Off(Obj("Canvas/DailyReward/Gift")); // shown when a reward is due

        GameObject gm = Obj("GameManager", typeof(TimeManager), typeof(WebQuery), typeof(ApiConnector), typeof(Translator), typeof(SocialWrapper),
            typeof(GooglePlayWrapper), typeof(FacebookAdsWrapper), typeof(Inventory), typeof(LevelSystem), typeof(StatsManager), typeof(CaseManager),
            typeof(KnivesManager), typeof(CustomCasesManager), typeof(JackpotItemsQuery), typeof(ShareDrop), typeof(FunctionUtils),
            typeof(ConnectionVerifier), typeof(PriceSetter), typeof(OfferWall), typeof(AppManager), typeof(TabManager));
        TabManager tabs = gm.GetComponent<TabManager>();
        foreach (string tab in Tabs)
            typeof(TabManager).GetField(tab.Split(':')[0]).SetValue(tabs, Obj("Canvas/" + tab.Split(':')[1]));
        tabs.loadingCanvas = loading;
        // The options' toggles, wired to StatsManager as their inspector would be, each with a translated label.
        StatsManager statsManager = gm.GetComponent<StatsManager>();
        statsManager.soundtoggle = Toggle("Canvas/Options/Sound", Strings.SOUND, statsManager.setSound);
        statsManager.animationToggle = Toggle("Canvas/Options/Animation", Strings.OPTIONS_INVENTORY_ANIMATIONS, statsManager.setAnimation);
        statsManager.notificationsToggle = Toggle("Canvas/Options/Notifications", Strings.NOTIFICATIONS, statsManager.setNotifications);
        Translator translator = gm.GetComponent<Translator>();
        translator.langAssets = new List<TextAsset> { Data("Languages/English.txt"), Data("Languages/Polish.txt") };
        gm.GetComponent<SocialWrapper>().translator = mystery.translator = translator;
        gm.GetComponent<Inventory>().skinCounter = counter;
        AppManager app = gm.GetComponent<AppManager>();
        app.translator = translator;
        app.infoBox = infoBox;
        app.bannerOperator = banner;
        app.eqSupplier = oldInventory;

        // Case data and art named as CaseManager.Start asks: "gift" for the mystery case, else the short name; keys are
        // "<name>Key", "esportsKey", "key" and the souvenir packages' "<name>Icon".
        CaseManager cases = gm.GetComponent<CaseManager>();
        cases.infoFiles = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Data", "Cases")).OrderBy(f => f)
            .Select(f => Data("Cases/" + Path.GetFileName(f))).ToList();
        cases.images = cases.infoFiles.Select(f => Art(f.name == "mysteryCase" ? "gift" : f.name)).ToList();
        string[] souvenirs = "cobblestone overpass cache mirage dust2 nuke".Split(' ');
        cases.keyImages = ("spectrum2 hydra spectrum glove gamma2 gamma chroma3 wildfire revolver shadow falchion chroma2 chroma vanguard " +
            "breakout huntsman phoenix winterOffensive").Split(' ').Select(n => n + "Key").Concat(new[] { "esportsKey", "key" })
            .Concat(souvenirs.Select(n => n + "Icon")).Select(Art).ToList();
        gm.GetComponent<KnivesManager>().knives = new[] {
            Knife("Bayonet", KnifeType.NORMAL, "bayonet"), Knife("Flip Knife", KnifeType.NORMAL, "flipKnife"),
            Knife("Gut Knife", KnifeType.NORMAL, "gutKnife"), Knife("Karambit", KnifeType.NORMAL, "karambit"),
            Knife("M9 Bayonet", KnifeType.NORMAL, "m9Bayonet"), Knife("Huntsman Knife", KnifeType.HUNTSMAN, "huntsmanKnife"),
            Knife("Butterfly Knife", KnifeType.BUTTERFLY, "butterflyKnife"), Knife("Falchion Knife", KnifeType.FALCHION, "falchionKnife"),
            Knife("Shadow Daggers", KnifeType.SHADOW_DAGGERS, "shadowDaggers"), Knife("Bowie Knife", KnifeType.BOWIE, "bowieKnife"),
            Knife("Gloves", KnifeType.GLOVES, "gloves") };
    }

    static T Add<T>(string path, params Type[] more) where T : Component
    {
        return (T)Obj(path, new[] { typeof(T) }.Concat(more).ToArray()).GetComponent(typeof(T));
    }

    static GameObject Off(GameObject g) { g.SetActive(false); return g; }

    // Blank children up to count, so that the next child made lands at that index.
    static void Pad(string path, int count) { if (count > 0) Obj(path).transform.GetChild(count - 1); }

    // A MenuWindow: child 0 shows while it is open (isOpened), child 1 is its panel.
    static GameObject Window(string path, params Type[] components)
    {
        GameObject w = Obj(path, new[] { typeof(MenuWindow) }.Concat(components).ToArray());
        w.GetComponent<MenuWindow>().IN = Clip("IN", "Background", true);
        w.GetComponent<MenuWindow>().OUT = Clip("OUT", "Background", false);
        Off(Obj(path + "/Background"));
        Obj(path + "/Panel");
        return w;
    }

    // An animation clip that shows or hides a child (the IN and OUT of a MenuWindow).
    static AnimationClip Clip(string name, string child, bool active)
    {
        AnimationClip clip = new AnimationClip { name = name };
        clip.SetCurve(child, typeof(GameObject), "m_IsActive", AnimationCurve.Constant(0f, 0.25f, active ? 1f : 0f));
        return clip;
    }

    // A child of a prefab (Obj finds scene objects only).
    static GameObject Sub(GameObject root, string path, params Type[] components)
    {
        Transform t = root.transform;
        foreach (string part in path.Split('/'))
        {
            Transform c = t.Find(part);
            if (c == null) (c = new GameObject(part).transform).SetParent(t, false);
            t = c;
        }
        foreach (Type type in components) t.gameObject.AddComponent(type);
        return t.gameObject;
    }

    // A CustomDropdownList: child 0/0 is its label, child 2 the list whose row template has one PointerClick trigger.
    static CustomDropdownList Dropdown(string path, params string[] titles)
    {
        CustomDropdownList list = Obj(path, typeof(CustomDropdownList)).GetComponent<CustomDropdownList>();
        Obj(path + "/Label/Text");
        Obj(path + "/Arrow");
        Obj(path + "/List/Item", typeof(EventTrigger)).GetComponent<EventTrigger>().triggers.Add(new EventTrigger.Entry());
        list.items = titles.Select((t, i) => new ListItem { title = t, id = i }).ToArray();
        return list;
    }

    static Toggle Toggle(string path, Strings label, UnityEngine.Events.UnityAction<bool> changed)
    {
        Obj(path + "/Label", typeof(Text), typeof(TextTranslator)).GetComponent<TextTranslator>().enumString = label;
        Toggle toggle = Get<Toggle>(path);
        toggle.onValueChanged.AddListener(changed);
        return toggle;
    }

    static void FilterList(string path, Filter type, params string[] titles)
    {
        CustomDropdownList list = Dropdown(path, titles);
        list.filter = true;
        list.filterType = type;
    }

    static KnifeSet Knife(string name, KnifeType type, string file)
    {
        return new KnifeSet { knifeName = name, type = type, skinsRawInfo = Data("Knives/" + file + ".json") };
    }
}
