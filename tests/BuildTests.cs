/*
 * Checks, on a fresh stage, two things the game builds: a loaded case answers a tier with one of
 * its own skins of that tier and gives null for a tier it lacks, and the inventory's save string
 * rebuilds the same skins in a second Inventory.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class BuildTests
{
    [Fact]
    public void ACaseDrawsEachTierFromItsOwnSkinsAndAnEmptyTierGivesNothing()
    {
        Stage.Fresh();
        Case c = Stage.LoadCase("spectrum2");
        foreach (SkinRarity r in new[] { SkinRarity.BLUE, SkinRarity.VIOLET, SkinRarity.PINK, SkinRarity.RED })
        {
            Skin s = c.getSkinByRarity(r);
            Assert.Equal(r, s.getSkinRarity());
            Assert.Contains(s, c.getSkins());
        }
        Assert.Null(c.getSkinByRarity(SkinRarity.WHITE));
    }

    [Fact]
    public void TheCloudStringGivesBackTheSameSkins()
    {
        Stage.Fresh();
        Case c = Stage.LoadCase("hydra");
        SkinsRegistration.startRegistration();
        GameObject gm = GameObject.Find("GameManager");
        Inventory saved = gm.AddComponent<Inventory>();
        Engine.StartScene();
        List<Skin> skins = c.getSkins().Take(3).Select(s => new Skin(s)).ToList();
        // Each skin gets different marks, so a mark that moved to another skin or was dropped
        // would change that skin's Describe line.
        skins[0].setCondition(SkinCondition.BATTLE_SCARRED);
        skins[1].setStatTrak(true);
        skins[2].setSouvenir(true);
        skins[2].setFromJackpot(true);
        saved.ConcatSkinsLists(skins);
        string eq = saved.getEQString();

        Inventory restored = new GameObject("Restored").AddComponent<Inventory>();
        restored.setInventoryAndValues(eq, null, false);
        // Compared as sequences, so the order of the skins must come back as well.
        Assert.Equal(skins.Select(Describe), restored.getSkins().Select(Describe));
    }

    static string Describe(Skin s)
    {
        return s.getID() + " " + s.getCondition() + " " + s.isStatTrak() + " " + s.isSouvenir() + " " + s.isFromJackpot() + " " + s.getCaseName();
    }
}
