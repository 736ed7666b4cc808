/// <summary>
/// Holds the fixed id strings the game hands to the achievement and leaderboard service, one const
/// per entry, so callers write a name such as Achievements.achievement_beginner instead of a raw
/// string. The values are opaque and must be copied exactly; nothing here checks them. Because they
/// are const, C# bakes each value into every caller at build time, so changing one means rebuilding
/// all code that uses it.
/// </summary>
public static class Achievements {
    public const string achievement_mystery_opening = "CggI2c-Q0B0QAhAg";
	public const string achievement_futuristic_soldier = "CggI2c-Q0B0QAhAa";
	public const string achievement_doubler = "CggI2c-Q0B0QAhAn";
	public const string achievement_modern_minimalism = "CggI2c-Q0B0QAhAU";
	public const string achievement_limited_edition = "CggI2c-Q0B0QAhAh";
	public const string achievement_victims_counter = "CggI2c-Q0B0QAhAI";
	public const string achievement_gabens_minion = "CggI2c-Q0B0QAhAD";
	public const string achievement_from_russia_with_love = "CggI2c-Q0B0QAhAP";
	public const string achievement_double_luck = "CggI2c-Q0B0QAhAM";
	public const string achievement_dragons_trainer = "CggI2c-Q0B0QAhAX";
	/// <summary>
	/// Leaderboard ids sit among the achievement ids, and only the leaderboard_ prefix tells them
	/// apart: knives_dropped, cases_opened, jackpots_won and doubles_won. All are plain strings, so
	/// passing a leaderboard id where an achievement id is expected still compiles.
	/// </summary>
	public const string leaderboard_knives_dropped = "CggI2c-Q0B0QAhAL";
	public const string achievement_antiques_collector = "CggI2c-Q0B0QAhAb";
	public const string achievement_unexpected_winner = "CggI2c-Q0B0QAhAm";
	public const string achievement_cutlery_from_pawnshop = "CggI2c-Q0B0QAhAl";
	public const string achievement_beginner = "CggI2c-Q0B0QAhAB";
	public const string achievement_red_and_lucky = "CggI2c-Q0B0QAhAH";
	public const string achievement_serious_business = "CggI2c-Q0B0QAhAf";
	public const string achievement_stream_hunter = "CggI2c-Q0B0QAhAe";
	public const string achievement_cutler = "CggI2c-Q0B0QAhAG";
	public const string achievement_break_the_bank = "CggI2c-Q0B0QAhAo";
	public const string achievement_enough_for_today = "CggI2c-Q0B0QAhAj";
	public const string achievement_dreams_come_true = "CggI2c-Q0B0QAhAJ";
	public const string leaderboard_cases_opened = "CggI2c-Q0B0QAhAK";
	public const string achievement_desirable_lore = "CggI2c-Q0B0QAhAc";
	public const string achievement_jungle_king = "CggI2c-Q0B0QAhAZ";
	public const string achievement_formula_driver = "CggI2c-Q0B0QAhAW";
	public const string achievement_mexican_cartels = "CggI2c-Q0B0QAhAS";
	public const string achievement_professional_sniper = "CggI2c-Q0B0QAhAQ";
	public const string achievement_collector = "CggI2c-Q0B0QAhAC";
	public const string achievement_hype_on_hyperbeast = "CggI2c-Q0B0QAhAV";
	public const string achievement_the_curse_of_izak = "CggI2c-Q0B0QAhAR";
	public const string achievement_cross_your_fingers = "CggI2c-Q0B0QAhAk";
	public const string achievement_freedom_delivery = "CggI2c-Q0B0QAhAO";
	public const string achievement_arms_dealer = "CggI2c-Q0B0QAhAN";
	public const string achievement_opening_addiction = "CggI2c-Q0B0QAhAE";
	public const string achievement_gambler = "CggI2c-Q0B0QAhAi";
	public const string achievement_song_name = "CggI2c-Q0B0QAhAT";
	public const string leaderboard_jackpots_won = "CggI2c-Q0B0QAhAq";
	public const string achievement_legendary_monsters = "CggI2c-Q0B0QAhAY";
	public const string achievement_green_hope = "CggI2c-Q0B0QAhAp";
	public const string leaderboard_doubles_won = "CggI2c-Q0B0QAhAr";
	public const string achievement_maniac_with_the_key = "CggI2c-Q0B0QAhAF";
	/// <summary>
	/// Every value shares the same prefix and differs only in its last characters, so an id with
	/// one wrong character still compiles and simply points at a different or absent entry.
	/// </summary>
	public const string achievement_tradesman = "CggI2c-Q0B0QAhAs";
	public const string achievement_knife_collecting = "CggI2c-Q0B0QAhAd";
}
