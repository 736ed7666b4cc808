/*
 * A single lazily created instance holds two sticker pools, a regular one and a special one, both
 * filled by the constructor. Each sticker added to either pool is also passed to
 * SkinsRegistration.apply. The two random getters each return one entry from their own pool, with
 * every entry equally likely.
 */
using System.Collections.Generic;
using UnityEngine;

public class StickerManager{

	/// <summary>
	/// Created on the first getInstance call and reused after that, so the pools are filled only
	/// once.
	/// </summary>
	private static StickerManager instance = null;

	/// <summary>
	/// Regular pool; getRandomSticker draws only from this list.
	/// </summary>
	List<Skin> stickers = new List<Skin>();
	/// <summary>
	/// Special pool, filled only by addSticker calls with special set to true; getSpecialSticker
	/// draws only from this list.
	/// </summary>
	List<Skin> specialStickers = new List<Skin>();

	/// <summary>
	/// Fills both pools. Every sticker goes through addSticker, so each one is also passed to
	/// SkinsRegistration.apply as it is built.
	/// </summary>
	public StickerManager(){
		stickers.Clear ();
		// Blue
		addSticker(new Skin("Sticker", "Easy Peasy", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 1.8f));
		addSticker(new Skin("Sticker", "Pigeon Master", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 1.1f));
		addSticker(new Skin("Sticker", "Good Game", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 0.6f));
		addSticker(new Skin("Sticker", "Thug Life", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 1.1f));
		addSticker(new Skin("Sticker", "Pros Don't Fake", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 2.3f));
		addSticker(new Skin("Sticker", "Flickshot", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 7f));
		addSticker(new Skin("Sticker", "Bomb Code", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 0.82f));
		addSticker(new Skin("Sticker", "Eco Rush", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 1.4f));
		addSticker(new Skin("Sticker", "Terrorized", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 1.1f));
		addSticker(new Skin("Sticker", "The Fragger", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 1.9f));
		addSticker(new Skin("Sticker", "The Awper", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 1.74f));
		addSticker(new Skin("Sticker", "Merietta", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 0.82f));
		addSticker(new Skin("Sticker", "Awp Country", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 3.3f));
		addSticker(new Skin("Sticker", "Ninja Defuse", SkinRarity.BLUE, SkinCondition.FACTORY_NEW, false, false, "stickers", 1.45f));

		specialStickers.Clear ();
		// The true argument sends these four entries to specialStickers instead of stickers.
		addSticker (new Skin ("Sticker", "Crown (Foil)", SkinRarity.PINK, SkinCondition.FACTORY_NEW, false, false, "stickers", 60f), true);
		addSticker (new Skin ("Sticker", "The Pro (Foil)", SkinRarity.PINK, SkinCondition.FACTORY_NEW, false, false, "stickers", 6f), true);
		addSticker (new Skin ("Sticker", "Swag (Foil)", SkinRarity.PINK, SkinCondition.FACTORY_NEW, false, false, "stickers", 20f), true);
		addSticker (new Skin ("Sticker", "Stupid Banana (Foil)", SkinRarity.PINK, SkinCondition.FACTORY_NEW, false, false, "stickers", 2.5f), true);
	}

	public static StickerManager getInstance(){
		if (instance == null) {
			instance = new StickerManager ();
		}

		return instance;
	}

	/// <summary>
	/// The sticker is added to the list before it is registered. A duplicate is added again,
	/// because neither list checks for one.
	/// </summary>
	public void addSticker(Skin skin, bool special){

		if (special) {
			specialStickers.Add (skin);
		} else {
			stickers.Add (skin);
		}

		SkinsRegistration.apply (skin);
	}

	/// <summary>
	/// Overload that adds to the regular pool.
	/// </summary>
	public void addSticker(Skin skin){
		addSticker (skin, false);
	}

	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so with 14 stickers the index is 0
	/// to 13. An empty pool gives index 0, which is out of range for the list.
	/// </summary>
	public Skin getRandomSticker(){
		int id = Random.Range (0, stickers.Count);
		return stickers [id];
	}

	/// <summary>
	/// With the four special stickers the index is 0 to 3.
	/// </summary>
	public Skin getSpecialSticker(){
		int id = Random.Range (0, specialStickers.Count);
		return specialStickers[id];
	}

}
