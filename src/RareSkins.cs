/*
 * Holds static price tables for rare items and a fixed list of expensive jackpot items, all filled
 * once by initList, which must run before any lookup or jackpot pick. Prices are looked up by
 * string id in two tables: one used for StatTrak or souvenir items and one for all others.
 * tryToGetPrice first asks RareSkinsLibrary, then falls back to these tables and finally to a flat
 * 400 for gold or glove items. recalculateJackpotSkinPrices writes library prices back into the
 * shared jackpot Skin objects, so later callers see the refreshed values.
 */
using UnityEngine;
using System.Collections.Generic;

public class RareSkins {
    /// <summary>
    /// Keyed by lowercase weapon_skin ids such as "karambit_fade". It is used by getPrice for items
    /// that are neither StatTrak nor souvenir.
    /// </summary>
    public static Dictionary<string, float> prices = new Dictionary<string, float>();
    /// <summary>
    /// Same id format as prices. tryToGetPrice reads this table for StatTrak and souvenir items.
    /// </summary>
    public static Dictionary<string, float> stattrakPrices = new Dictionary<string, float>();
    /// <summary>
    /// Order matters: index 0 must stay the Dragon Lore entry, because getDragonLore reads that
    /// slot.
    /// </summary>
    public static List<Skin> jackpotExpensiveSkins = new List<Skin>();

    /// <summary>
    /// Returns the table price, or a fallback for ids missing from the table. Example:
    /// "bayonet_gammadoppler" is not listed, but it contains "_gammadoppler", so it returns 400.
    /// "m9bayonet_gammadoppler" is listed, so it returns 500. Any other unlisted id returns 0.
    /// </summary>
    public static float getPrice(string id)
    {
        if (prices.ContainsKey(id))
            return prices[id];
        else
        {
            if(id.Contains("_lore") || id.Contains("_gammadoppler") || id.Contains("_freehand"))
                return 400;
            return 0;
        }
    }
    /// <summary>
    /// Unlike getPrice, this has no substring fallback, so any unlisted id returns 0.
    /// </summary>
    public static float getStattrakPrice(string id)
    {
        if (stattrakPrices.ContainsKey(id))
            return stattrakPrices[id];
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Combines the library price, one hard-coded case, the two tables and a rarity fallback.
    /// Returns 0 when nothing matches and the item is neither gold nor gloves.
    /// </summary>
    public static float tryToGetPrice (Skin skin)
    {
        float price = RareSkinsLibrary.getInstance().getPrice(skin);
        // A positive library price is returned unchanged, and the table lookups below are skipped.
        if (price > 0)
            return price;
        // Only a StatTrak factory-new AK-47 Fire Serpent reaches this branch. It gets 5000, the
        // same value as its jackpot list entry, and skips the tables.
        if(skin.getWeapon() == "AK-47" && skin.getSkinName() == "Fire Serpent" && skin.getCondition() == SkinCondition.FACTORY_NEW && skin.isStatTrak())
		{
            return 5000f;
		}
        // Example: a StatTrak "karambit_fade" reads 1300 here. A plain one reads 450 from prices.
        if (skin.isStatTrak() || skin.isSouvenir())
            price = getStattrakPrice(skin.getID());
        else
            price = getPrice(skin.getID());
        // A zero here means the id was found in neither table, or was listed with no price.
        // Gold-rarity items and gloves still get 400.
        if (price == 0)
        {
            if (skin.getSkinRarity() == SkinRarity.GOLD || skin.isGloves())
                price = 400;
        }
        return price;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so every index can be picked. An
    /// empty list, as before initList runs, makes the indexer throw.
    /// </summary>
    public static Skin getRandomExpensiveSkin()
    {
        return jackpotExpensiveSkins[UnityEngine.Random.Range(0, jackpotExpensiveSkins.Count)];
    }
    /// <summary>
    /// Depends on initList having added the AWP Dragon Lore first.
    /// </summary>
    public static Skin getDragonLore()
    {
        return jackpotExpensiveSkins[0];
    }
    /// <summary>
    /// Builds all three collections. Repeated calls do nothing once the StatTrak table holds more
    /// than one entry, so the data is built only once.
    /// </summary>
    public static void initList()
    {
        if (stattrakPrices.Count > 1)
            return;
        // The clears matter only when the guard lets a call through with a partly filled table.
        // Without them, Dictionary.Add would throw on a duplicate key.
        stattrakPrices.Clear();
        prices.Clear();
        jackpotExpensiveSkins.Clear();

        stattrakPrices.Add("ak47_fireserpent", 700);
        stattrakPrices.Add("awp_dragonlore", 7000);
        stattrakPrices.Add("m4a4_howl", 900);
        stattrakPrices.Add("m4a1s_knight", 600);
        stattrakPrices.Add("m4a1s_masterpiece", 400);
        stattrakPrices.Add("galilar_cerberus", 40);
        stattrakPrices.Add("bayonet_tigertooth", 1000);
        stattrakPrices.Add("bayonet_fade", 650);
        stattrakPrices.Add("bayonet_casehardened", 200);
        stattrakPrices.Add("bayonet_damascussteel", 250);
        stattrakPrices.Add("karambit_doppler", 1700);
        stattrakPrices.Add("karambit_marblefade", 1500);
        stattrakPrices.Add("karambit_tigertooth", 1600);
        stattrakPrices.Add("karambit_fade", 1300);
        stattrakPrices.Add("karambit_slaughter",850);
        stattrakPrices.Add("karambit_lore", 3000);
        stattrakPrices.Add("karambit_gammadoppler", 2000);
        stattrakPrices.Add("awp_boom", 120);
        stattrakPrices.Add("deserteagle_handcannon", 60);
        stattrakPrices.Add("usps_royalblue", 10);
        stattrakPrices.Add("awp_pinkddpat", 360);
        stattrakPrices.Add("cz75auto_chalice", 20);
        stattrakPrices.Add("p2000_oceanfoam", 100);
        stattrakPrices.Add("p90_emeralddragon", 200);
        stattrakPrices.Add("p2000_chainmail", 5);
        stattrakPrices.Add("r8revolver_fade", 350);
        stattrakPrices.Add("m9bayonet_doppler", 800);
        stattrakPrices.Add("m9bayonet_marblefade", 1100);
        stattrakPrices.Add("m9bayonet_tigertooth", 500);
        stattrakPrices.Add("m9bayonet_fade", 1100);
        stattrakPrices.Add("m9bayonet_slaughter", 650);
        stattrakPrices.Add("flipknife_scorched", 200);

        // Some ids appear in both tables with different values. Which one applies depends only on
        // the StatTrak or souvenir check in tryToGetPrice.
        prices.Add("awp_dragonlore", 1500);
        prices.Add("bayonet_tigertooth", 350);
        prices.Add("bayonet_doppler", 250);
        prices.Add("karambit_doppler", 450);
        prices.Add("karambit_marblefade", 500);
        prices.Add("karambit_tigertooth", 450);
        prices.Add("karambit_fade", 450);
        prices.Add("karambit_slaughter", 350);
        prices.Add("karambit_gammadoppler", 500);
        prices.Add("karambit_lore", 750);
        prices.Add("karambit_autotronic", 450);
        prices.Add("m9bayonet_doppler", 400);
        prices.Add("m9bayonet_marblefade", 450);
        prices.Add("m9bayonet_tigertooth", 400);
        prices.Add("m9bayonet_fade", 400);
        prices.Add("m9bayonet_slaughter", 300);
        prices.Add("m9bayonet_gammadoppler", 500);
        prices.Add("m9bayonet_lore", 450);
        prices.Add("awp_medusa", 400);
        prices.Add("mp7_whiteout", 200);
        prices.Add("aug_akihabaraaccept", 400);
        prices.Add("aug_hotrod", 45);
        prices.Add("m4a1s_hotrod", 120);
        prices.Add("glock18_fade", 250);
        prices.Add("ak47_hydroponic", 50);
        prices.Add("m4a4_howl", 350);
        prices.Add("m4a4_zirka", 3);
        prices.Add("m4a1s_knight", 280);
        prices.Add("ak47_fireserpent", 400);
        prices.Add("m4a1s_goldencoil", 50);
        prices.Add("mac10_curse", 1);
        prices.Add("ak47_blacklaminate", 10);
        prices.Add("m4a4_poseidon", 150);

        // Several entries share a weapon and name but differ in a boolean argument and price, such
        // as the two Karambit Fade entries at 450 and 1050. They are separate items, not
        // duplicates.
        jackpotExpensiveSkins.Add(new Skin("AWP", "Dragon Lore", SkinRarity.RED, SkinCondition.MINIMAL_WEAR, false, true, "cobblestone", 7500));
        jackpotExpensiveSkins.Add(new Skin("Karambit", "Doppler", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, false, false, string.Empty, 500));
        jackpotExpensiveSkins.Add(new Skin("Karambit", "Fade", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, false, false, string.Empty, 450));
        jackpotExpensiveSkins.Add(new Skin("Karambit", "Fade", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, true, false, string.Empty, 1050));
        jackpotExpensiveSkins.Add(new Skin("Karambit", "Marble Fade", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, true, false, string.Empty, 1050));
        jackpotExpensiveSkins.Add(new Skin("Karambit", "Tiger Tooth", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, false, false, string.Empty, 450));
        jackpotExpensiveSkins.Add(new Skin("Karambit", "Night", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, false, false, string.Empty, 1100));
        jackpotExpensiveSkins.Add(new Skin("Karambit", "Gamma Doppler", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, false, false, string.Empty, 600));
        jackpotExpensiveSkins.Add(new Skin("Karambit", "Lore", SkinRarity.GOLD, SkinCondition.FIELD_TESTED, false, false, string.Empty, 650));
        jackpotExpensiveSkins.Add(new Skin("Karambit", "Autotronic", SkinRarity.GOLD, SkinCondition.BATTLE_SCARRED, false, false, string.Empty, 400));
        jackpotExpensiveSkins.Add(new Skin("AWP", "Medusa", SkinRarity.RED, SkinCondition.MINIMAL_WEAR, false, false, "mysteryCase", 460));
        jackpotExpensiveSkins.Add(new Skin("M4A4", "Howl", SkinRarity.RED, SkinCondition.FACTORY_NEW, false, false, "mysteryCase", 460));
        jackpotExpensiveSkins.Add(new Skin("M4A1-S", "Master Piece", SkinRarity.PINK, SkinCondition.FIELD_TESTED, false, true, "overpass", 480));
        jackpotExpensiveSkins.Add(new Skin("Bayonet", "Marble Fade", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, false, false, string.Empty, 430));
        jackpotExpensiveSkins.Add(new Skin("Bayonet", "Gamma Doppler", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, true, false, string.Empty, 650));
        jackpotExpensiveSkins.Add(new Skin("Bayonet", "Gamma Doppler", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, false, false, string.Empty, 380));
        jackpotExpensiveSkins.Add(new Skin("M9 Bayonet", "Marble Fade", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, false, false, string.Empty, 460));
        jackpotExpensiveSkins.Add(new Skin("M9 Bayonet", "Tiger Tooth", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, false, false, string.Empty, 370));
        jackpotExpensiveSkins.Add(new Skin("M9 Bayonet", "Tiger Tooth", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, true, false, string.Empty, 500));
        jackpotExpensiveSkins.Add(new Skin("M9 Bayonet", "Slaughter", SkinRarity.GOLD, SkinCondition.MINIMAL_WEAR, true, false, string.Empty, 300));
        jackpotExpensiveSkins.Add(new Skin("M9 Bayonet", "Autotronic", SkinRarity.GOLD, SkinCondition.MINIMAL_WEAR, false, false, string.Empty, 330));
        jackpotExpensiveSkins.Add(new Skin("Karambit", "Case Hardened", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, true, false, string.Empty, 1000));
        jackpotExpensiveSkins.Add(new Skin("Butterfly Knife", "Fade", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, true, false, string.Empty, 460));
        jackpotExpensiveSkins.Add(new Skin("Shadow Daggers", "Fade", SkinRarity.GOLD, SkinCondition.FACTORY_NEW, false, false, string.Empty, 380));
        jackpotExpensiveSkins.Add(new Skin("AK-47", "Fire Serpent", SkinRarity.RED, SkinCondition.FACTORY_NEW, true, false, string.Empty, 5000));
        jackpotExpensiveSkins.Add(new Skin("Specialist Gloves", "Emerald Web", SkinRarity.RED, SkinCondition.FIELD_TESTED, false, false, string.Empty, 600));
        jackpotExpensiveSkins.Add(new Skin("Moto Gloves", "Spearmint", SkinRarity.RED, SkinCondition.FIELD_TESTED, false, false, string.Empty, 600));
        jackpotExpensiveSkins.Add(new Skin("Moto Gloves", "Cool mint", SkinRarity.RED, SkinCondition.MINIMAL_WEAR, false, false, string.Empty, 720));
        jackpotExpensiveSkins.Add(new Skin("Hand Wraps", "Leather", SkinRarity.RED, SkinCondition.MINIMAL_WEAR, false, false, string.Empty, 550));
    }
    /// <summary>
    /// Changes the shared Skin objects in place, so every holder of a jackpot item sees the new
    /// price.
    /// </summary>
    public static void recalculateJackpotSkinPrices()
    {
        RareSkinsLibrary ipdbPrices = RareSkinsLibrary.getInstance();
        foreach(Skin s in jackpotExpensiveSkins)
        {
            float price = ipdbPrices.getPrice(s);
            // Library results of 0.1 or below leave the existing price alone. Items the library
            // can't price keep their initList value.
            if(price > 0.1f)
            {
                s.setPrice(price);
            }
        }
    }
}
