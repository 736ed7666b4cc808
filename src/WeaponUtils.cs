// Names for wear and weapon categories, as the market and the inventory filters write them.
public static class WeaponUtils
{
    /// <summary>
    /// Names must match these entries exactly, case included, once getWeaponType has stripped its
    /// prefixes.
    /// </summary>
    private static readonly string[] pistols = { "Glock-18", "P2000", "USP-S", "P250", "Five-SeveN", "Tec-9", "CZ75-Auto", "Desert Eagle", "Dual Berettas", "R8 Revolver" };
    private static readonly string[] rifles = { "AK-47", "M4A4", "M4A1-S", "Galil AR", "FAMAS", "AUG", "SG 553" };
    private static readonly string[] sniperRifles = { "AWP", "SSG 08", "SCAR-20", "G3SG1" };
    private static readonly string[] smgs = { "MAC-10", "MP9", "MP7", "UMP-45", "P90", "PP-Bizon", "MP5-SD" };
    private static readonly string[] shotguns = { "Nova", "XM1014", "Sawed-Off", "MAG-7" };
    private static readonly string[] machineguns = { "M249", "Negev" };

    public static string getConditionString(SkinCondition condition)
    {
        switch (condition)
        {
            case SkinCondition.FACTORY_NEW: return "Factory New";
            case SkinCondition.MINIMAL_WEAR: return "Minimal Wear";
            case SkinCondition.WELL_WORN: return "Well-Worn";
            case SkinCondition.BATTLE_SCARRED: return "Battle-Scarred";
            // Any other value, Field-Tested included, falls here.
            default: return "Field-Tested";
        }
    }

    // The category shown in the inspector and matched by the weapon filter; "Weapon" when the name is unknown.
    public static string getWeaponType(string weapon)
    {
        // Stripping both marks reduces "★ StatTrak™ Karambit" to "Karambit" and "StatTrak™ M4A1-S"
        // to "M4A1-S", which is a rifle.
        weapon = weapon.Replace("★", string.Empty).Replace("StatTrak™", string.Empty).Trim();
        // Knives are matched by substring and checked before the exact-name lists, so any name
        // containing "Knife", such as "Bowie Knife", is a knife.
        if (weapon.Contains("Knife") || weapon.Contains("Bayonet") || weapon.Contains("Karambit") || weapon.Contains("Daggers")) return "Knife";
        // Gloves are matched by substring, but Hand Wraps only as the whole name.
        if (weapon.Contains("Gloves") || weapon == "Hand Wraps") return "Gloves";
        if (weapon == "Sticker") return "Sticker";
        if (System.Array.IndexOf(pistols, weapon) >= 0) return "Pistol";
        if (System.Array.IndexOf(rifles, weapon) >= 0) return "Rifle";
        if (System.Array.IndexOf(sniperRifles, weapon) >= 0) return "Sniper Rifle";
        if (System.Array.IndexOf(smgs, weapon) >= 0) return "SMG";
        if (System.Array.IndexOf(shotguns, weapon) >= 0) return "Shotgun";
        if (System.Array.IndexOf(machineguns, weapon) >= 0) return "Machinegun";
        // Names in none of the lists, such as "Zeus x27", land here.
        return "Weapon";
    }

    /// <summary>
    /// Defers to BotCreator, so conditions come out in whatever proportions it uses.
    /// </summary>
    public static SkinCondition getRandomCondition()
    {
        return BotCreator.getRandomCondition();
    }
}
