/*
 * Follows a case from choice to kept drop: a HostRun script opens one case and saves the result,
 * then a fresh in-process stage loads the same save folder and checks the kept skin and its
 * counters. The other tests run in this process against the case, knife, price, skin, stats and
 * inventory classes: every tier each case can draw, the reel each opening builds, knife sets with
 * image download on, rare prices, forced wear, XP by rarity and the inventory limit. The two tests
 * that change a static or singleton value restore it in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Open a case, from the case list to a kept drop.
[Collection("engine")]
public class OpenCaseTests
{
    [Fact]
    public void AnOpenedCaseIsKeptInTheInventoryAndInTheSaveFile()
    {
        HostRun host = new HostRun();
        string log = host.Run("wait 6", "call GameManager openTab 2", "wait 1", "click \"case_Spectrum 2 Case\"", "wait 1",
            "show Canvas/Prepare/OpeningPrepare/3", "call OpeningPrepare startOpening", "wait 11.5", "show Canvas/Result/OpeningResult",
            "call OpeningResult save", "wait 0.5", "call GameManager openTab 16", "wait 1", "show Canvas/NewInventory/Counter");
        // The two lazy groups take the first two fields after "dropped: ", split at the " | "
        // separators; the second must later appear as shown text.
        Match drop = Regex.Match(log, @"dropped: (.+?) \| (.+?) \| .*");
        // The whole log is the failure message, so a run that printed no drop shows what it did
        // print.
        Assert.True(drop.Success, log);
        Assert.Contains("Text \"Use key\"", log);
        Assert.Contains("Text \"" + drop.Groups[2].Value + "\"", log);
        Assert.Matches("Text \"[0-9.]+ €\"", log);
        // The one saved skin shows in the inventory counter.
        Assert.Contains("Counter: Text \"1/1200 skins\"", log);
        Assert.DoesNotContain("[Exception]", log);

        // A new start reads the save file with the game's own Inventory.
        Stage.Fresh();
        // Points the in-process game at the host run's data folder; the Inventory is added before
        // StartScene so it reads that save on start.
        Environment.SetEnvironmentVariable("GAME_DATA", host.Data);
        Inventory saved = new GameObject("GameManager").AddComponent<Inventory>();
        Engine.StartScene();
        Skin kept = Assert.Single(saved.getSkins());
        // toInfoString of the loaded skin must equal everything the log printed after "dropped: ",
        // so every printed field survives the save.
        Assert.Equal(drop.Value.Substring("dropped: ".Length), kept.toInfoString());
        Assert.Equal(1, PlayerPrefs.GetInt("spectrum2case_opened"));
        // The per-rarity counter key is built from the lowercased enum name.
        Assert.Equal(1, PlayerPrefs.GetInt("dropped_" + kept.getSkinRarity().ToString().ToLower()));
        Assert.True(SecuredData.getSecuredData("xp") > 0);
    }

    [Fact]
    public void EveryTierTheReelDrawsIsFilledAndEveryCaseOpens()
    {
        Stage.Start();
        // The tiers OpeningManager.startOpening asks of a souvenir package (its random* methods), of the mystery case and
        // of the others; the knife tier comes from KnivesManager.
        Dictionary<string, int> lowest = new Dictionary<string, int> { { "cobblestone", 0 }, { "overpass", 0 }, { "dust2", 0 },
            { "cache", 1 }, { "mirage", 0 }, { "nuke", 0 } };
        Dictionary<string, int> highest = new Dictionary<string, int> { { "cobblestone", 5 }, { "overpass", 4 }, { "dust2", 4 },
            { "cache", 3 }, { "mirage", 3 }, { "nuke", 3 } };
        List<Case> cases = CaseManager.getInstance().cases;
        Assert.Equal(32, cases.Count);
        foreach (Case cs in cases)
        {
            // A souvenir case missing from these tables makes the lookup throw and the test fail;
            // the mystery case starts at 1, the rest at 2, and every non-souvenir ends at 5.
            int low = cs.souvenir ? lowest[cs.shortName] : cs.shortName == "mysteryCase" ? 1 : 2;
            int high = cs.souvenir ? highest[cs.shortName] : 5;
            for (SkinRarity r = (SkinRarity)low; r <= (SkinRarity)high; r++)
            {
                Skin s = cs.getSkinByRarity(r);
                // Each tier must return a skin of that exact rarity from this same case; the
                // message names the case and tier on failure.
                Assert.True(s != null && s.getSkinRarity() == r && s.getCaseName() == cs.shortName, cs.shortName + " " + r);
            }
            // Souvenir packages, and only they, have no knives.
            Assert.Equal(cs.souvenir, cs.knifeType == KnifeType.NO_KNIVES);
            // Ten draws per knife case; the loop condition skips souvenirs entirely.
            for (int i = 0; i < 10 && !cs.souvenir; i++)
            {
                Skin knife = KnivesManager.getInstance().getRandomKnifeByType(cs.knifeType);
                // XOR: a draw is either a GOLD knife or gloves, never both and never neither.
                Assert.True(knife.getSkinRarity() == SkinRarity.GOLD ^ knife.isGloves(), cs.shortName + " " + knife.toInfoString());
                // Gloves come only from a GLOVES case, and a GLOVES case gives only gloves.
                Assert.Equal(cs.knifeType == KnifeType.GLOVES, knife.isGloves());
            }
        }

        // Each case but the mystery one (its own tab) opens from OpeningPrepare and fills the reel.
        Transform strip = Engine.Find("Canvas/Opening/roller/Mask/Strip", true).transform;
        foreach (Case cs in cases.Where(c => c.shortName != "mysteryCase"))
        {
            CaseManager.getInstance().setupOpening(cs);
            GameObject.Find("OpeningPrepare").GetComponent<OpeningPrepare>().startOpening();
            // Counted from the end because the strip keeps earlier openings' tiles; childCount - 4
            // is index 31 of this opening's 35 tiles, counting from 0.
            string dropName = strip.GetChild(strip.childCount - 4).GetChild(2).GetChild(0).GetComponent<Text>().text; // tile 31
            Assert.True(dropName.StartsWith("Souvenir ") == cs.souvenir, cs.shortName + " " + dropName);
        }
        // 31 openings (32 cases minus the mystery one) at 35 tiles each, plus one other child: 1 +
        // 1085 = 1086.
        Assert.Equal(1 + 31 * 35, strip.childCount);
    }

    [Fact]
    public void AKnifeSetDownloadingImagesStillListsEverySkin()
    {
        KnifeSet set = new KnifeSet { knifeName = "Bayonet", type = KnifeType.NORMAL, DOWNLOAD_IMAGES = true,
            skinsRawInfo = new TextAsset("{\"weapons\":[{\"skin\":\"Blue Steel\",\"stashID\":\"461\"},{\"skin\":\"Night\",\"stashID\":\"467\"}]}") };
        // Two weapon entries with image download on must still give two skins.
        set.createList();
        Assert.Equal(2, set.getSkins().Count);
    }

    [Fact]
    public void ARarePriceIsTheLibraryPriceElseTheTablePrice()
    {
        RareSkins.initList();
        // Swaps the singleton's private data for a one-entry library and restores it in finally,
        // so other tests see the real prices.
        var data = typeof(RareSkinsLibrary).GetField("data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        object old = data.GetValue(RareSkinsLibrary.getInstance());
        data.SetValue(RareSkinsLibrary.getInstance(), MiniJSON.Json.Deserialize("{\"AK-47 | Redline (Field-Tested)\": 1450}"));
        try
        {
            // The library key carries the wear in brackets, so this hit needs the skin built here
            // to count as Field-Tested.
            Assert.Equal(1450, RareSkins.tryToGetPrice(new Skin("AK-47", "Redline", SkinRarity.PINK)));
            // A Karambit missing from the library falls back to its table price of 450.
            Assert.Equal(450, RareSkins.tryToGetPrice(new Skin("Karambit", "Fade", SkinRarity.GOLD, SkinCondition.FIELD_TESTED, false, false, "chroma3", 10)));
        }
        finally { data.SetValue(RareSkinsLibrary.getInstance(), old); }
    }

    [Fact]
    public void WearIsForcedForTheSkinsThatComeInFewWears()
    {
        // Builds an AK-47 skin, asks for the given wear, and returns what setCondition left.
        Func<string, SkinCondition, Skin> worn = (name, c) => { Skin s = new Skin("AK-47", name); s.setCondition(c); return s; };
        Assert.Equal(SkinCondition.WELL_WORN, worn("Redline", SkinCondition.WELL_WORN).getCondition());
        // Blue Titanium turns Battle-Scarred into Factory New, and Rust Coat turns Factory New
        // into Battle-Scarred.
        Assert.Equal(SkinCondition.FACTORY_NEW, worn("Blue Titanium", SkinCondition.BATTLE_SCARRED).getCondition());
        Assert.Equal(SkinCondition.BATTLE_SCARRED, worn("Rust Coat", SkinCondition.FACTORY_NEW).getCondition());
        // Asiimov raises Minimal Wear to Field-Tested but keeps Well-Worn.
        Assert.Equal(SkinCondition.FIELD_TESTED, worn("Asiimov", SkinCondition.MINIMAL_WEAR).getCondition());
        Assert.Equal(SkinCondition.WELL_WORN, worn("Asiimov", SkinCondition.WELL_WORN).getCondition());
        // Twenty tries for Doppler asked as Battle-Scarred; each must come out at MINIMAL_WEAR or
        // later in the enum order.
        for (int i = 0; i < 20; i++)
            Assert.True(worn("Doppler", SkinCondition.BATTLE_SCARRED).getCondition() >= SkinCondition.MINIMAL_WEAR);
        Skin forced = worn("Fubar", SkinCondition.FACTORY_NEW);
        // A second setCondition on a forced skin is forced again.
        forced.setCondition(SkinCondition.FACTORY_NEW);
        Assert.Equal(SkinCondition.BATTLE_SCARRED, forced.getCondition());
    }

    [Fact]
    public void ADropCountsItsRarityAndGivesXpByRarity()
    {
        Stage.Start();
        // Expected XP per rarity, indexed by the enum's int value, so the enum must run 0 to 6 in
        // this order; value 6, for example, gives 40.
        int[] xp = { 1, 1, 1, 3, 5, 15, 40 };
        foreach (SkinRarity r in Enum.GetValues(typeof(SkinRarity)))
        {
            int before = LevelSystem.getInstance().getExp();
            StatsManager.getInstance().reportDrop(new Skin("AK-47", "Redline", r), null);
            Assert.Equal(before + xp[(int)r], LevelSystem.getInstance().getExp());
            // Each rarity is reported once, so each counter must read 1, which needs the counts to
            // start at zero.
            Assert.Equal(1, StatsManager.getInstance().getDroppedByRarity(r));
        }
    }

    [Fact]
    public void AFullInventoryWarnsBeforeOpeningAndHidesTheSaveButton()
    {
        Stage.Start();
        int limit = Inventory.limit;
        try
        {
            // With a limit of 1 and one skin added, setupOpening shows the SKINS_LIMIT message in
            // a message box, which is closed before going on.
            Inventory.limit = 1;
            Case cs = CaseManager.getInstance().getCaseByName("hydra");
            Inventory.getInstance().addSkin(new Skin(cs.getSkins()[0]));
            CaseManager.getInstance().setupOpening(cs);
            Assert.Equal(Translator.getInstance().getTranslation(Strings.SKINS_LIMIT), GameObject.Find("MSG(Clone)/Message").GetComponent<Text>().text);
            PoqXert.MessageBox.MsgBox.Close();
            // The save button is the result panel's fourth child.
            GameObject save = Engine.Find("Canvas/Result/OpeningResult", true).transform.GetChild(3).gameObject;
            CaseManager.getInstance().showResult(new Skin(cs.getSkins()[1]), cs);
            // At the limit the result hides the save button; raising the limit to 2 shows it again
            // for the same drop.
            Assert.False(save.activeSelf);
            Inventory.limit = 2;
            CaseManager.getInstance().showResult(new Skin(cs.getSkins()[1]), cs);
            Assert.True(save.activeSelf);
        }
        finally { Inventory.limit = limit; }
    }
}
