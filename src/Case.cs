/*
 * Builds the skin list of one case from a JSON text asset, or takes a ready list, and keeps a copy
 * grouped by rarity for random drops. createList parses each entry of the "weapons" array into a
 * Skin, registers it with CaseManager and can queue its image for download, then regroups.
 * getSkinByRarity draws from that grouping, so sortByRarity must have run first, which the
 * list-based constructor and createList both do.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

[System.Serializable]
public class Case
{
    public string name;
    public string shortName;
    private List<Skin> skins = new List<Skin>();
    /// <summary>
    /// When true, createList asks the SkinDownloader to fetch each entry's "imgsrc" image under the
    /// skin's ID.
    /// </summary>
    public bool DOWNLOAD_IMAGES;

    public Sprite image;
    public Sprite keyImage;
    /// <summary>
    /// JSON source for createList; it must hold a "weapons" array whose entries have weapon, skin,
    /// rarity and imgsrc fields.
    /// </summary>
    public TextAsset skinsRawInfo;
    public float keyPrice;
    public KnifeType knifeType;
    public bool souvenir;
    /// <summary>
    /// Only set through setCustom; nothing shown ever clears it.
    /// </summary>
    private bool custom;

    //Podzielone skiny według rarity
    private Dictionary<SkinRarity, List<Skin>> sorted;

    /// <summary>
    /// Leaves skins empty and sorted unset; createList must run before getSkinByRarity can be used.
    /// </summary>
    public Case(string name, string shortName, Sprite image, Sprite keyImage, TextAsset skinsInfo, float keyPrice, KnifeType knifeType, bool souvenir, bool download)
    {
        this.name = name;
        this.shortName = shortName;
        this.image = image;
        this.keyImage = keyImage;
        this.skinsRawInfo = skinsInfo;
        this.keyPrice = keyPrice;
        this.knifeType = knifeType;
        this.souvenir = souvenir;
        this.DOWNLOAD_IMAGES = download;
    }

    /// <summary>
    /// Takes the given list as the case's own list, not a copy, and groups it at once; key price,
    /// souvenir and download flags keep their defaults.
    /// </summary>
    public Case(string name, string shortName, Sprite image, Sprite keyImage, List<Skin> skinsList)
    {
        this.name = name;
        this.shortName = shortName;
        this.image = image;
        this.keyImage = keyImage;
        this.knifeType = KnifeType.NO_KNIVES;
        this.skins = skinsList;
        sortByRarity();
    }

    public void createList()
    {
        // Parsing only happens while the list is empty, so a second call adds no duplicates.
        if (skins.Count == 0)
        {
            var manager = CaseManager.getInstance();
            Dictionary<string, object> data = Json.Deserialize(skinsRawInfo.text) as Dictionary<string, object>;
            List<object> weapons = new List<object>();
            weapons = (List<object>)data["weapons"];
            for (int i = 0; i < weapons.Count; i++)
            {
                var weapon = (Dictionary<string, object>)weapons[i];
                string name = (string)weapon["weapon"];
                string skinName = (string)weapon["skin"];
                // MiniJSON returns whole numbers as long, so the value is unboxed as long before
                // narrowing to int.
                int rarity = (int)((long)weapon["rarity"]);          

                Skin skin = new Skin(name, skinName, rarity, this);
                skin.setStashID(weapon);
                skins.Add(skin);
                manager.addSkinToGlobalList(skin, this);
                // Regrouping after every add keeps the rarity lists current even if parsing stops
                // partway.
                sortByRarity();

                if (this.DOWNLOAD_IMAGES)
                {
                    string url = (string)weapon["imgsrc"];
                    // Needs a scene object named "TestingObject" with a SkinDownloader; the image
                    // is stored under the skin's ID.
                    GameObject.Find("TestingObject").GetComponent<SkinDownloader>().download(url, skin.getID());
                }
            }
        }
    }

    //foreach na liście wszystkich skinów i przypisanie do odpowiedniej listy w dictionary
    public void sortByRarity()
    {
        var rarities = new Dictionary<SkinRarity, List<Skin>>();
        // Every enum value gets a list, even if empty, so the indexer below never misses a key.
        foreach (SkinRarity rarityKey in Enum.GetValues(typeof(SkinRarity)))
        {
            rarities.Add(rarityKey, new List<Skin>());
        }

        foreach (Skin s in skins)
        {
            rarities[s.getSkinRarity()].Add(s);
        }

        sorted = rarities;
    }

    public List<Skin> getSkins()
    {
        return skins;
    }

    public Skin getSkinByID(string id)
    {
        for (int i = 0; i < skins.Count; i++)
        {
            if (skins[i].getID() == id)
            {
                return skins[i];
            }
        }
        return null;
    }

    public Skin getSkinByRarity(SkinRarity r)
    {
        // Returns null when no skin of that rarity exists, so callers must handle null.
        if (!sorted.ContainsKey(r) || sorted[r].Count == 0)
        {
            return null;
        }

        // The int overload excludes the upper bound, so the index ranges over 0..Count-1.
        int i = UnityEngine.Random.Range(0, sorted[r].Count);
        Skin skin = sorted[r][i];
        return skin;
    }

    public string getNameFormat()
    {
        // Example: "Chroma Case" becomes "chromacase".
        return name.Replace(" ", string.Empty).ToLower();
    }

    public bool isCustom()
    {
        return custom;
    }

    public void setCustom()
    {
        this.custom = true;
    }
}
