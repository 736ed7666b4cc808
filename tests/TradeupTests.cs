/*
 * Checks the trade-up contract both through a HostRun script and in process. The first test writes
 * a save with the game's own Inventory into the host's data folder, runs the contract in the host,
 * then reloads that folder to see what was kept. The other tests start the whole scene and use
 * small helpers to add and show skins, tap tiles, start a contract from the inspector, and read
 * the dialog or the contract counter.
 */
using System;
using System.Linq;
using PoqXert.MessageBox;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The trade-up contract.
[Collection("engine")]
public class TradeupTests
{
    [Fact]
    public void TenSkinsOfOneRarityBecomeOneOfTheNextRarity()
    {
        // A save of ten blue skins and one violet made by the game's own Inventory.
        HostRun host = new HostRun();
        Stage.Fresh();
        // GAME_DATA now points at the host's folder, so this Inventory saves where the HostRun
        // will load from.
        Environment.SetEnvironmentVariable("GAME_DATA", host.Data);
        Case c = Stage.LoadCase("spectrum2");
        Inventory inv = GameObject.Find("GameManager").AddComponent<Inventory>();
        Engine.StartScene();
        Skin[] blue = c.getSkins().Where(s => s.getSkinRarity() == SkinRarity.BLUE).ToArray();
        // i % blue.Length cycles through the case's blue skins, so skins repeat when the case has
        // fewer than ten.
        for (int i = 0; i < 10; i++) inv.addSkin(new Skin(blue[i % blue.Length]));
        Skin violet = new Skin(c.getSkinByRarity(SkinRarity.VIOLET));
        inv.addSkin(violet);

        // The first skin enters through the inspector's tradeup and the other nine by clicking
        // their tiles. changeMode runs twice around the panel print, so the contract is created in
        // the starting mode.
        string log = host.Run("wait 6", "call GameManager openTab 16", "wait 1", "call Quality displayPanel",
            "click Canvas/NewInventory/filters/Quality/List/5", "click skin_0", "wait 0.5", "call SkinInspect tradeup", "call SkinInspect close",
            "click skin_1", "click skin_2", "click skin_3", "click skin_4", "click skin_5", "click skin_6", "click skin_7", "click skin_8",
            "click skin_9", "show Canvas/NewInventory/contracts", "call contracts changeMode", "show Canvas/NewInventory/contracts/Panel/1",
            "call contracts changeMode", "call contracts createContract", "wait 1", "show Canvas/Result/OpeningResult/Frame",
            "call OpeningResult save", "wait 0.5");
        Assert.Contains("Text \"Contract: 10/10 items\"", log);
        Assert.Contains("Image 'multipleModeIcon'", log);
        Assert.Contains("Creating VIOLET contract", log);
        Assert.Contains("[Social] achievement ACHIEVEMENT_MUTANT_ID", log);
        Assert.Contains("Image 'violetHolder'", log);
        Assert.DoesNotContain("[Exception]", log);

        Stage.Fresh();
        // A new scene on the same folder reads back what the host saved.
        Environment.SetEnvironmentVariable("GAME_DATA", host.Data);
        Inventory saved = new GameObject("GameManager").AddComponent<Inventory>();
        Engine.StartScene();
        // The ten blue skins are gone, leaving the kept violet and the new skin.
        Assert.Equal(2, saved.getSkins().Count);
        Skin made = saved.getSkins().Single(s => s.getUniqueID() != violet.getUniqueID());
        Assert.Equal(SkinRarity.VIOLET, made.getSkinRarity());
        Assert.Contains("new contracted skin: " + made.toInfoString(), log);
        Assert.Equal("spectrum2", made.getCaseName());
        Assert.Equal(1, PlayerPrefs.GetInt("contracts_created"));
    }

    static void Open(params Skin[] skins)
    {
        foreach (Skin s in skins) Inventory.getInstance().addSkin(s);
        TabManager.getInstance().openTab(TabManager.NEW_INVENTORY);
        Engine.Frame();
    }

    static Skin[] Copies(string caseName, SkinRarity r, int count, bool st = false)
    {
        Skin[] pool = CaseManager.getInstance().getCaseByName(caseName).getSkins().Where(s => s.getSkinRarity() == r).ToArray();
        return Enumerable.Range(0, count).Select(i => { Skin s = new Skin(pool[i % pool.Length]); s.setStatTrak(st); return s; }).ToArray();
    }

    // A tap on the skin's tile: in fast mode it goes into the contract, else it opens the inspector.
    static void Tap(Skin s)
    {
        // Finds the tile whose skin is this very object, so the skin must already be shown; First
        // throws otherwise.
        InventorySupplierUpgraded.getInstance().GetComponentsInChildren<SkinButton>().First(b => b.getSkin() == s).inspect();
    }

    static void AddFromInspector(Skin s)
    {
        Tap(s);
        // Starting from the inspector turns on fast mode, as the mixed test asserts, so later taps
        // add to the contract.
        Engine.Find("Canvas/NewInventory/SkinInspect", true).GetComponent<WeaponInspect>().tradeup();
    }

    static string Message()
    {
        string text = GameObject.Find("MSG(Clone)/Message").GetComponent<Text>().text;
        // The box is closed after reading so the next Message finds the new dialog.
        MsgBox.Close();
        return text;
    }

    static string Counter() { return GameObject.Find("contracts").transform.GetChild(0).GetChild(0).GetComponent<Text>().text; }

    [Fact]
    public void TheNewSkinIsOfTheNextTierFromTheCaseOfOneOfTheTen()
    {
        Stage.Start();
        // Five copies from each of two cases, all StatTrak and later Factory New, so the result
        // may come from either case.
        Skin[] ten = Copies("spectrum2", SkinRarity.BLUE, 5, true).Concat(Copies("hydra", SkinRarity.BLUE, 5, true)).ToArray();
        foreach (Skin s in ten) s.setCondition(SkinCondition.FACTORY_NEW);
        Open(ten);
        AddFromInspector(ten[0]);
        foreach (Skin s in ten.Skip(1)) Tap(s);
        Assert.Equal("Contract: 10/10 items", Counter());
        TradeupManager.getInstance().createContract();
        Engine.Find("Canvas/Result/OpeningResult", true).GetComponent<ResultsManager>().save();
        Skin made = Assert.Single(Inventory.getInstance().getSkins());
        Assert.Equal(SkinRarity.VIOLET, made.getSkinRarity());
        Assert.True(made.isStatTrak());
        // All inputs are Factory New, yet the result is only required to be MINIMAL_WEAR or later
        // in the enum.
        Assert.True(made.getCondition() >= SkinCondition.MINIMAL_WEAR);
        Assert.NotNull(CaseManager.getInstance().getCaseByName(made.getCaseName()).getSkinByID(made.getID()));
        Assert.Contains(made.getCaseName(), new[] { "spectrum2", "hydra" });
        Assert.Equal(1, PlayerPrefs.GetInt("contracts_created"));
    }

    [Fact]
    public void MixedSkinsAndFewerThanTenAreRefused()
    {
        Stage.Start();
        Skin[] blue = Copies("spectrum2", SkinRarity.BLUE, 2), stattrak = Copies("spectrum2", SkinRarity.BLUE, 1, true);
        Skin[] violet = Copies("spectrum2", SkinRarity.VIOLET, 1);
        Open(blue.Concat(stattrak).Concat(violet).ToArray());
        AddFromInspector(blue[0]);
        Assert.True(TradeupManager.fastMode);
        ItemsFilter.getInstance().clearFilters();
        Tap(violet[0]);
        Assert.Equal("You can create contract only from skins with the same rarity.", Message());
        Tap(stattrak[0]);
        Assert.Equal("You cant add stattrak skin to non-stattrak contract", Message());
        Tap(blue[1]);
        Assert.Equal("Contract: 2/10 items", Counter());
        // From 2/10, a repeat tap, a mode change and one more tap on the same skin end at 1/10.
        Tap(blue[1]);
        TradeupManager.getInstance().changeMode();
        Tap(blue[1]);
        Assert.Equal("Contract: 1/10 items", Counter());
        TradeupManager.getInstance().createContract();
        // With fewer than ten the contract is refused, its panel is hidden and all four skins
        // stay.
        Assert.Equal("There aren't 10 items for tradeup.", Message());
        Assert.False(GameObject.Find("contracts").transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(4, Inventory.getInstance().getSkins().Count);
    }

    [Fact]
    public void TenSkinsOfTheTopTierTellThePlayerThereIsNoHigherTier()
    {
        Stage.Start();
        Skin[] red = Copies("spectrum2", SkinRarity.RED, 10);
        Open(red);
        AddFromInspector(red[0]);
        foreach (Skin s in red.Skip(1)) Tap(s);
        TradeupManager.getInstance().createContract();
        // Red has no next rarity, so no contract is made: the ten skins stay, the counter is
        // unchanged and the result screen stays hidden.
        Assert.Equal(Translator.getInstance().getTranslation(Strings.NO_HIGHER_TIER), Message());
        Assert.Equal(10, Inventory.getInstance().getSkins().Count);
        Assert.Equal("Contract: 10/10 items", Counter());
        Assert.False(Engine.Find("Canvas/Result", true).activeSelf);
    }
}
