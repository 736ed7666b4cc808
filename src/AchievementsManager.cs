/*
 * Turns gameplay events into achievement unlocks, achievement increments and a leaderboard post,
 * all sent through the SocialWrapper singleton. reportDrop handles each opened skin and
 * reportContract handles each contract result. The IDs of skins already dropped are kept as one
 * comma-joined string, loaded from PlayerPrefs when the instance is built and saved again whenever
 * a new ID is added. The collection checks run only on the first drop of an ID. Whether the
 * previous drop was a good one is held only in memory and starts false on each launch.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class AchievementsManager
{
    /// <summary>
    /// Created on the first getInstance call and reused afterwards, so the PlayerPrefs list is read
    /// only once per run.
    /// </summary>
    private static AchievementsManager instance = null;

    SocialWrapper wrapper;

    /// <summary>
    /// True when the previous reportDrop skin was PINK or higher. It drives the DOUBLEDOWN check
    /// and is never persisted.
    /// </summary>
    bool lastGood = false;
    readonly string droppedSkinsLabel = "droppedSkins";
    /// <summary>
    /// Each stored ID is preceded by a comma, for example ",awp_a,p90_b". It is empty when nothing
    /// is saved under the label yet.
    /// </summary>
    string droppedSkins = string.Empty;

    public AchievementsManager()
    {
        wrapper = SocialWrapper.getInstance();
        droppedSkins = PlayerPrefs.GetString(droppedSkinsLabel);
    }

    public static AchievementsManager getInstance()
    {
        if (instance == null)
        {
            instance = new AchievementsManager();
        }
        return instance;
    }

    /// <summary>
    /// Every contract unlocks the mutant achievement; the pure one also needs a RED result with
    /// stattrak set.
    /// </summary>
    public void reportContract(SkinRarity rarity, bool stattrak)
    {
        wrapper.unlockAchievement("ACHIEVEMENT_MUTANT_ID");
        if (rarity == SkinRarity.RED && stattrak)
            wrapper.unlockAchievement("ACHIEVEMENT_PURE_ID");
    }

    public void reportDrop(Skin skin)
    {
        //cases dropped
        int casesDropped = StatsManager.getInstance().getTotalCasesDropped();
        // Only the highest threshold reached is sent on a call. For example, 1600 cases unlocks
        // STATISTIC16 and none of the lower tiers on that call.
        if (casesDropped >= 10000)
        {
            wrapper.unlockAchievement("ACHIEVEMENT_STATISTIC64_ID");
        }
        else if (casesDropped >= 5000)
        {
            wrapper.unlockAchievement("ACHIEVEMENT_STATISTIC32_ID");
        }
        else if (casesDropped >= 1500)
        {
            wrapper.unlockAchievement("ACHIEVEMENT_STATISTIC16_ID");
        }
        else if (casesDropped >= 250)
        {
            wrapper.unlockAchievement("ACHIEVEMENT_STATISTIC8_ID");
        }
        else if (casesDropped >= 10)
        {
            wrapper.unlockAchievement("ACHIEVEMENT_STATISTIC4_ID");
        }

        //dropped skins
        if (!(droppedSkins + ",").Contains("," + skin.getID() + ","))
        {
            // Everything up to the save runs only on the first drop of this ID. A set therefore
            // completes only when its last missing member is new and has the rarity its check
            // requires.
            droppedSkins += "," + skin.getID();

            //all gold skins
            if (skin.getSkinRarity() == SkinRarity.GOLD && droppedSkins.Contains(",bayonet_") && droppedSkins.Contains("butterflyknife_") && droppedSkins.Contains("falchionknife_") && droppedSkins.Contains("flipknife_") && droppedSkins.Contains("gutknife_") && droppedSkins.Contains("huntsmanknife_") && droppedSkins.Contains("karambit_") && droppedSkins.Contains("m9bayonet_"))
            {
                // The knife checks are plain substring tests on the list. Only bayonet is anchored
                // by a leading comma, which stops "m9bayonet_" from satisfying it.
                wrapper.unlockAchievement("ACHIEVEMENT_COLLECTOR3_ID");
            }

            //all asiimox collection
            if (skin.getSkinRarity() == SkinRarity.RED)
            {
                // These three sets are checked only when the new skin is RED.
                if (droppedSkins.Contains("awp_asiimov") && droppedSkins.Contains("p90_asiimov") && droppedSkins.Contains("m4a4_asiimov") && droppedSkins.Contains("p250_asiimov"))
                    wrapper.unlockAchievement("ACHIEVEMENT_COLLECTOR2_ID");
                if (droppedSkins.Contains("m4a1s_hyperbeast") && droppedSkins.Contains("awp_hyperbeast") && droppedSkins.Contains("nova_hyperbeast"))
                    wrapper.unlockAchievement("ACHIEVEMENT_COLLECTOR1_ID");
                if (droppedSkins.Contains("scar20_cyrex") && droppedSkins.Contains("m4a1s_cyrex") && droppedSkins.Contains("sg553_cyrex"))
                    wrapper.unlockAchievement("ACHIEVEMENT_CYREX_ID");
            }

            //multitier bundles
            if (skin.getSkinRarity() >= SkinRarity.VIOLET)
            {
                // This check relies on the enum order, so any rarity at or above VIOLET triggers
                // these bundle checks.
                if (droppedSkins.Contains("ump45_grandprix") && droppedSkins.Contains("cz75auto_poleposition"))
                    wrapper.unlockAchievement("ACHIEVEMENT_GTONLINE_ID");
                if (droppedSkins.Contains("m4a1s_basilisk") && droppedSkins.Contains("sawedoff_thekraken") && droppedSkins.Contains("m4a4_griffin") && droppedSkins.Contains("galilar_cerberus"))
                    wrapper.unlockAchievement("ACHIEVEMENT_FRACTURALCIPHER_ID");
                if (droppedSkins.Contains("aug_bengaltiger") && droppedSkins.Contains("aug_chameleon") && droppedSkins.Contains("ak47_jaguar") && droppedSkins.Contains("usps_caiman"))
                    wrapper.unlockAchievement("ACHIEVEMENT_OPERATIONBREAKOUT_ID");
                // "(dragonking)" is matched as a substring of any stored ID, not as a weapon
                // prefix.
                if (droppedSkins.Contains("p90_emeralddragon") && droppedSkins.Contains("(dragonking)") && droppedSkins.Contains("glock18_dragontattoo"))
                    wrapper.unlockAchievement("ACHIEVEMENT_CHINESELEGEND_ID");
            }

            // Saving only when the list grew avoids a PlayerPrefs write on repeated drops.
            PlayerPrefs.SetString(droppedSkinsLabel, droppedSkins);
            PlayerPrefs.Save();
        }

        if (skin.getSkinRarity() == SkinRarity.GOLD)
        {
            // The leaderboard receives the total count of gold drops from StatsManager, not a
            // per-call increment.
            int goldCount = StatsManager.getInstance().getDroppedByRarity(SkinRarity.GOLD);
            wrapper.postToLeaderboard("LEADERBOARD_KNIVES_ID", goldCount);
            wrapper.unlockAchievement("ACHIEVEMENT_KNIFECONNOISSEUR_ID");
            if(skin.isStatTrak())
                wrapper.unlockAchievement("ACHIEVEMENT_STATTRAK4LIFE_ID");
        }

        if (skin.getSkinRarity() == SkinRarity.RED)
        {
            wrapper.unlockAchievement("ACHIEVEMENT_HUNDREDKILL_ID");
        }

        if (skin.isStatTrak())
        {
            wrapper.unlockAchievement("ACHIEVEMENT_STATTRAK_ID");
        }

        // DOUBLEDOWN needs two PINK-or-higher drops in a row. For example, PINK then RED unlocks
        // it, while PINK, BLUE, PINK does not, because the lower drop resets the flag.
        if (skin.getSkinRarity() >= SkinRarity.PINK)
        {
            if (lastGood)
                wrapper.unlockAchievement("ACHIEVEMENT_DOUBLEDOWN_ID");
            lastGood = true;
        }
        else
            lastGood = false;

        // The weapon and name chains use else-if, so each drop increments at most one achievement
        // from each chain.
        if (skin.getWeapon() == "M4A1-S" || skin.getWeapon() == "M4A4")
            wrapper.increaseAchievement("ACHIEVEMENT_TAUNT_ID");
        else if (skin.getWeapon() == "AK-47")
            wrapper.increaseAchievement("ACHIEVEMENT_TAUNT2_ID");
        else if (skin.getWeapon() == "AWP")
            wrapper.increaseAchievement("ACHIEVEMENT_TAUNT3_ID");

        if (skin.getSkinName() == "Grotto")
            wrapper.increaseAchievement("ACHIEVEMENT_OMINOUS_ID");
        else if (skin.getSkinName() == "Cartel")
            wrapper.increaseAchievement("ACHIEVEMENT_OMINOUS2_ID");
        else if (skin.getSkinName() == "Sandstorm")
            wrapper.increaseAchievement("ACHIEVEMENT_OMINOUS3_ID");
        else if (skin.getSkinName() == "Antique")
            wrapper.increaseAchievement("ACHIEVEMENT_AY2O_ID");
        else if (skin.getSkinName() == "Dragon Lore")
            wrapper.unlockAchievement("ACHIEVEMENT_DIDYOU_ID");
        else if (skin.getSkinName() == "Howl")
            wrapper.unlockAchievement("ACHIEVEMENT_IT_ID");
    }
}
