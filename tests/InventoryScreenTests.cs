/*
 * Tests the new inventory screen. The first test saves an inventory in this process into a host's
 * data folder, replays a player session in the host, then reloads the file to check the rename and
 * the removal. The other tests start a scene with Open, which adds skins built by Make and opens
 * the NEW_INVENTORY tab. They then drive InventorySupplierUpgraded, ItemsFilter, WeaponInspect and
 * ItemRenamer directly and read the resulting labels and tile states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The inventory screen (pages, filters, sort, inspect, rename, remove).
[Collection("engine")]
public class InventoryScreenTests
{
    [Fact]
    public void TheInventoryScreenPagesFiltersInspectsRenamesAndRemoves()
    {
        // A save of twelve skins made by the game's own Inventory, the last one StatTrak, and 150 coins.
        HostRun host = new HostRun();
        Stage.Fresh();
        // Pointing this process at the host's folder makes saveToFile write the save the host will
        // load.
        Environment.SetEnvironmentVariable("GAME_DATA", host.Data);
        Case c = Stage.LoadCase("chroma3");
        Inventory inv = GameObject.Find("GameManager").AddComponent<Inventory>();
        Engine.StartScene();
        foreach (Skin s in c.getSkins().Take(12)) inv.addSkin(new Skin(s));
        Skin st = inv.getSkins()[11];
        st.setStatTrak(true);
        inv.saveToFile();
        RouletteManager.getInstance().setCoins(150);

        // With ten skins per page, twelve skins make two pages, hence "Page 2/2" after
        // lastPageButton. After the type filter only skin_0 stays active.
        string log = host.Run("wait 6", "call GameManager openTab 16", "wait 1", "show Canvas/NewInventory/Counter",
            "call skinPanel lastPageButton", "wait 1", "show Canvas/NewInventory/Pages/0",
            "call Type displayPanel", "click Canvas/NewInventory/filters/Type/List/1", "show skinPanel",
            "click skin_0", "wait 1", "show Canvas/NewInventory/SkinInspect/Panel/2",
            "click Canvas/NewInventory/SkinInspect/Panel/Frame", "wait 1", "show Canvas/NewInventory/SkinInspect/FullScreenImage",
            "call SkinInspect renameSkin", "set NameInput Lucky One", "call NewInventory setName", "show skinPanel/skin_0",
            "call skinPanel clearFilters", "click skin_0", "call SkinInspect removeSkin", "call MSG(Clone) Press YES", "wait 0.5",
            "show Canvas/NewInventory/Counter", "call GameManager openTab 0", "wait 0.5", "show Canvas/Menu/Coins");
        Assert.Contains("Counter: Text \"12/1200 skins\"", log);
        Assert.Contains("Text \"Page 2/2\"", log);
        Assert.Contains("Text \"StatTrak™ " + st.getWeapon() + "\"", log);
        Assert.Contains("skin_1 [inactive]", log);
        Assert.Contains("Text \"" + WeaponUtils.getWeaponType(st.getWeapon()) + "\"", log);
        Assert.Contains("Text \"Chroma3\"", log);
        // The skins were added today, so the acquisition date shown is today's, formatted as day,
        // short month and year.
        Assert.Contains("Text \"" + DateTime.Now.ToString("d MMM yyyy") + "\"", log);
        Assert.Contains("FullScreenImage: Image 'https://img.settings.example/skins/", log);
        Assert.Contains("Text \"<i>Lucky One</i>\"", log);
        Assert.Contains("[MsgBox] Warning: Do you really want to remove this item?", log);
        Assert.Contains("Counter: Text \"11/1200 skins\"", log);
        // 150 coins minus the name tag leaves 50, the same 100-coin cost that
        // ANameTagCostsCoinsAndOnlyAllowedNamesPass checks.
        Assert.Contains("Coins: CoinsInfo, Text \"50 coins\"", log);
        Assert.DoesNotContain("[Exception]", log);

        // After a restart the file holds the name and not the removed skin.
        Stage.Fresh();
        Environment.SetEnvironmentVariable("GAME_DATA", host.Data);
        Inventory saved = new GameObject("GameManager").AddComponent<Inventory>();
        Engine.StartScene();
        Assert.Equal(11, saved.getSkins().Count);
        Assert.Equal("Lucky One", saved.getSkins().Single(s => s.isStatTrak()).customName);
        // The removed skin's ID is read from the host's log. The non-empty check guards the next
        // assertion, which would pass trivially on an empty ID.
        string removed = System.Text.RegularExpressions.Regex.Match(log, "to remove' skin (.+)").Groups[1].Value.Trim();
        Assert.NotEqual("", removed);
        Assert.DoesNotContain(saved.getSkins(), s => s.getUniqueID() == removed);
    }

    static Skin Make(string weapon, SkinRarity r, bool st = false, bool souvenir = false, float price = 0, string time = "")
    {
        // Every made skin is a Field-Tested Fade from chroma3. The timestamp string is what the
        // date sort compares.
        return new Skin(weapon, "Fade", r, SkinCondition.FIELD_TESTED, st, souvenir, "chroma3", price) { timestamp = time };
    }

    static InventorySupplierUpgraded Open(params Skin[] skins)
    {
        Stage.Start();
        foreach (Skin s in skins) Inventory.getInstance().addSkin(s);
        TabManager.getInstance().openTab(TabManager.NEW_INVENTORY);
        Engine.Frame();
        return InventorySupplierUpgraded.getInstance();
    }

    [Fact]
    public void OnTheEmergencyPathTheFirstStartStillLoadsAndKeepsABackup()
    {
        Stage.Fresh();
        Case c = Stage.LoadCase("chroma3");
        Inventory inv = GameObject.Find("GameManager").AddComponent<Inventory>();
        Engine.StartScene();
        inv.addSkin(new Skin(c.getSkins()[0]));
        // Stores the inventory's current path as the emergency path before the engine reset, so
        // the next start loads from it.
        PlayerPrefs.SetString("emergencyPath", inv.GetEqPath());
        PlayerPrefs.Save();
        Engine.Reset();
        inv = new GameObject("GameManager").AddComponent<Inventory>();
        Engine.StartScene();
        Assert.Single(inv.getSkins());
        Assert.Equal(1, PlayerPrefs.GetInt("newsystembackupdone3"));
    }

    [Fact]
    public void PagesHoldItemsOnPageSkinsAndStopAtBothEnds()
    {
        // 21 skins at ten per page make three pages, and the third holds one skin. Removing one
        // leaves 20, two full pages, so tile 9 shows on page 2.
        InventorySupplierUpgraded supplier = Open(Enumerable.Range(0, 21).Select(i => Make("AK-47", SkinRarity.BLUE)).ToArray());
        Transform pages = supplier.pagesTransform, panel = supplier.transform;
        Func<string> label = () => pages.GetChild(0).GetComponent<Text>().text;
        Assert.Equal(10, AppSettings.itemsOnPage);
        Assert.Equal("Page 1/3", label());
        // Previous on the first page stays put, and the page control at child 1 is hidden there.
        supplier.previousPage();
        Assert.Equal("Page 1/3", label());
        Assert.False(pages.GetChild(1).gameObject.activeSelf);
        // Next on the last page stays put, and the control at child 2 is hidden there.
        supplier.lastPage();
        supplier.nextPage();
        Assert.Equal("Page 3/3", label());
        Assert.True(panel.GetChild(0).gameObject.activeSelf);
        Assert.False(panel.GetChild(1).gameObject.activeSelf);
        Assert.False(pages.GetChild(2).gameObject.activeSelf);
        Inventory.getInstance().removeSkin(Inventory.getInstance().getSkins()[0]);
        // After the inventory changes outside the screen, the list is rebuilt and supplied again
        // before the label is read.
        supplier.fillSkinList();
        supplier.supply();
        Assert.Equal("Page 1/2", label());
        Assert.Equal("20/1200 skins", Engine.Find("Canvas/NewInventory/Counter", true).GetComponent<Text>().text);
        supplier.nextPage();
        Assert.True(panel.GetChild(9).gameObject.activeSelf);
        Assert.Equal("Page 2/2", label());
    }

    [Fact]
    public void AnimatedSlidesFitTheLastPageAndWorkAgainAfterTheScreenCloses()
    {
        Stage.Start();
        // 25 skins at 20 per page make two pages, with five skins on the second.
        AppSettings.itemsOnPage = 20;
        AppSettings.inventoryAnimation = true;
        for (int i = 0; i < 25; i++) Inventory.getInstance().addSkin(Make("AK-47", SkinRarity.BLUE));
        TabManager.getInstance().openTab(TabManager.NEW_INVENTORY);
        Engine.Frame();
        InventorySupplierUpgraded supplier = InventorySupplierUpgraded.getInstance();
        GameObject screen = Engine.Find("Canvas/NewInventory", true);
        supplier.nextPageButton();
        // Closing the screen during the slide must still leave the ScrollRect enabled once it
        // reopens.
        screen.SetActive(false); // mid-slide
        screen.SetActive(true);
        Assert.True(supplier.GetComponentInParent<ScrollRect>().enabled);
        supplier.nextPageButton();
        // Sixty frames let the second slide finish before the page and panel size are read.
        for (int i = 0; i < 60; i++) Engine.Frame();
        Assert.Equal("Page 2/2", supplier.pagesTransform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal(0f, supplier.GetComponent<RectTransform>().offsetMin.y); // five skins: the height of ten, as without the slide
    }

    [Fact]
    public void TheOldListShowsASkinAddedAfterOneWasRemoved()
    {
        Skin removed = Make("AK-47", SkinRarity.BLUE), added = Make("AWP", SkinRarity.BLUE);
        Open(removed);
        Engine.Find("Canvas/Inventory", true).SetActive(true); // the old tab, which TabManager no longer opens
        Engine.Frame();
        Inventory.getInstance().removeSkin(removed);
        Inventory.getInstance().addSkin(added);
        // The refreshed old list must hold a tile named after the added skin's unique ID.
        GameObject.Find("Canvas/Inventory/Scroll/Skins").GetComponent<InventorySupplier>().supplySkins(false);
        Assert.NotNull(GameObject.Find("skin_" + added.getUniqueID()));
    }

    [Fact]
    public void EachFilterKeepsOnlyItsSkins()
    {
        InventorySupplierUpgraded supplier = Open(Make("AK-47", SkinRarity.PINK, st: true), Make("AWP", SkinRarity.RED, souvenir: true),
            Make("Glock-18", SkinRarity.VIOLET), Make("SSG 08", SkinRarity.LIGHT_BLUE), Make("Galil AR", SkinRarity.BLUE),
            Make("Karambit", SkinRarity.GOLD), Make("Sport Gloves", SkinRarity.RED));
        ItemsFilter filter = ItemsFilter.getInstance();
        // Clears all filters, applies one and returns the shown weapons in ordinal order. Ordinal
        // order puts "Galil AR" before "Glock-18" and "SSG 08" before "Sport Gloves", since
        // uppercase letters sort before lowercase.
        Func<Filter, string, string> shown = (f, title) =>
        {
            filter.clearFilters();
            filter.addFilter(f, title);
            return string.Join(",", supplier.getToShowList().Select(s => s.getWeapon()).OrderBy(w => w, StringComparer.Ordinal));
        };
        Assert.Equal("AK-47", shown(Filter.TYPE, "StatTrak"));
        // NoST leaves out both the StatTrak AK-47 and the souvenir AWP, keeping five of the seven.
        Assert.Equal("Galil AR,Glock-18,Karambit,SSG 08,Sport Gloves", shown(Filter.TYPE, "NoST"));
        Assert.Equal("AWP", shown(Filter.TYPE, "Souvenir"));
        Assert.Equal("Glock-18", shown(Filter.WEAPON, "Pistols"));
        Assert.Equal("AK-47,Galil AR", shown(Filter.WEAPON, "Rifles"));
        Assert.Equal("AWP,SSG 08", shown(Filter.WEAPON, "Sniper Rifles"));
        Assert.Equal("Karambit", shown(Filter.WEAPON, "Knives"));
        Assert.Equal("Sport Gloves", shown(Filter.WEAPON, "Gloves"));
        // "Purple" selects the VIOLET rarity. "Red" matches both the AWP and the gloves.
        Assert.Equal("Glock-18", shown(Filter.QUALITY, "Purple"));
        Assert.Equal("Galil AR", shown(Filter.QUALITY, "Blue"));
        Assert.Equal("SSG 08", shown(Filter.QUALITY, "Light Blue"));
        Assert.Equal("AWP,Sport Gloves", shown(Filter.QUALITY, "Red"));
        Assert.Equal("Karambit", shown(Filter.QUALITY, "Gold"));
        filter.clearFilters();
        Assert.Equal(7, supplier.getToShowList().Count);
    }

    [Fact]
    public void SortOrdersByPriceQualityNameAndDate()
    {
        // Prices 1, 10 and 5, rarities violet, pink and blue, and timestamps "2", "3" and "1" give
        // each sort a different order.
        InventorySupplierUpgraded supplier = Open(Make("AK-47", SkinRarity.VIOLET, price: 1, time: "2"),
            Make("MP9", SkinRarity.PINK, price: 10, time: "3"), Make("Tec-9", SkinRarity.BLUE, price: 5, time: "1"));
        Func<string> order = () => string.Join(",", supplier.getToShowList().Select(s => s.getWeapon()));
        supplier.sortByPrice();
        // Price descending: MP9 at 10, Tec-9 at 5, AK-47 at 1.
        Assert.Equal("MP9,Tec-9,AK-47", order());
        supplier.sortByQuality();
        Assert.Equal("MP9,AK-47,Tec-9", order());
        supplier.sortByName();
        Assert.Equal("AK-47,MP9,Tec-9", order());
        supplier.sortByDate();
        // Date ascending by timestamp: "1", "2", "3".
        Assert.Equal("Tec-9,AK-47,MP9", order());
        // Sorting also reorders the displayed tiles: the first tile's label now names Tec-9.
        Assert.Equal("Tec-9", supplier.transform.GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text);
    }

    [Fact]
    public void AnErrorPageForThePriceOrThePreviewEndsTheirLoadingSigns()
    {
        Stage.Fresh();
        Open(new Skin(Stage.LoadCase("chroma3").getSkins()[0]));
        WeaponInspect inspect = Engine.Find("Canvas/NewInventory/SkinInspect", true).GetComponent<WeaponInspect>();
        Animation preloader = inspect.preloader;
        // Uses the preloader's CanvasGroup or adds one, so its alpha can be read.
        CanvasGroup spinner = preloader.GetComponent<CanvasGroup>() ?? preloader.gameObject.AddComponent<CanvasGroup>();
        // FadeIn sets alpha to 1 and FadeOut sets it to 0, so the final alpha tells which fade ran
        // last.
        foreach (string fade in new[] { "FadeIn", "FadeOut" })
        {
            AnimationClip clip = new AnimationClip();
            clip.SetCurve("", typeof(CanvasGroup), "m_Alpha", AnimationCurve.Constant(0, 0.1f, fade == "FadeIn" ? 1 : 0));
            preloader.AddClip(clip, fade);
        }
        StubServer server = StubServer.Start();
        // Every request to the game server now gets an error page from the stub server. The
        // finally block clears the variable and stops the server.
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url + "/testing/status.php?code=503&to=");
        try
        {
            // Clicking the first tile opens the inspect window and its price load. preview then
            // starts the preview load.
            InventorySupplierUpgraded.getInstance().transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            inspect.preview();
            // Waits at most 100 steps of 0.1 s (ten seconds) until the loading circle is hidden
            // and the spinner has faded out.
            for (int i = 0; i < 100 && (inspect.loadingCircle.activeSelf || spinner.alpha != 0); i++) MysteryStoreAdsTests.Frames(0.1f);
            Assert.False(inspect.loadingCircle.activeSelf);
            Assert.True(inspect.window.transform.GetChild(4).GetChild(1).GetComponent<Button>().interactable);
            Assert.Equal(0, spinner.alpha);
        }
        finally { Environment.SetEnvironmentVariable("GAME_SERVER", null); server.Stop(); }
    }

    [Fact]
    public void ANameTagCostsCoinsAndOnlyAllowedNamesPass()
    {
        Skin skin = Make("AK-47", SkinRarity.BLUE);
        Open(skin);
        ItemRenamer renamer = Engine.Find("Canvas/NewInventory", true).GetComponent<ItemRenamer>();
        InputField input = Engine.Find("Canvas/NewInventory/Renamer/Window/NameInput", true).GetComponent<InputField>();
        Text toast = GameObject.Find("Toast").GetComponent<Text>();
        RouletteManager coins = RouletteManager.getInstance();
        // Each rename reopens the renamer for the same skin, types the name and confirms.
        Action<string> rename = name => { renamer.open(skin); input.text = name; renamer.setName(); };
        coins.setCoins(150);
        // Markup and a 21-character name are both rejected with "Wrong input". Neither sets a name
        // nor charges coins.
        rename("<b>bold</b>");
        rename(new string('a', 21));
        Assert.Equal("", skin.customName);
        Assert.Equal("Wrong input", toast.text);
        Assert.Equal(150, coins.getCoins());
        // An accepted name costs 100 coins: 150 becomes 50.
        rename("Lucky One");
        Assert.Equal("Lucky One", skin.customName);
        Assert.Equal(50, coins.getCoins());
        // With 50 left, another rename is refused for lack of coins and the old name stays.
        rename("Other");
        Assert.Equal("Lucky One", skin.customName);
        Assert.Equal(Translator.getInstance().getTranslation(Strings.WITHDRAW_NOT_ENOUGH), toast.text);
        // An empty name clears the custom name and charges nothing.
        rename("");
        Assert.Equal("", skin.customName);
        Assert.Equal(50, coins.getCoins());
    }
}
