/*
 * Reads the skins of one knife or glove type from a JSON asset and sorts them into a regular list
 * and three special buckets by finish name. createList skips names containing '★', makes gloves
 * RED and knives GOLD, registers every skin with SkinsRegistration and may queue images for the
 * chroma finishes. getRandomKnife then draws from the regular list or from the bucket matching a
 * KnifeType.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

[System.Serializable]
public class KnifeSet
{
    //Nazwa noża np. "Butterfly Knife"
    public string knifeName;
    public bool DOWNLOAD_IMAGES;

    public TextAsset skinsRawInfo;

    public KnifeType type;
    private List<Skin> skins = new List<Skin>();

    //Spacjalny rodzaj noża, utworzony w celu wyróżnienia ich na liście, są to noże chroma/gamma na extraodrinary
    private List<Skin> chromaSkins = new List<Skin>();
    private List<Skin> chromaSecondSkins = new List<Skin>();
    private List<Skin> gammaSkins = new List<Skin>();

    public void createList()
    {
        // Filled only in developer mode, with query URLs of skins given a random condition.
        string skinsForObelisk = string.Empty;

        // Parsing only happens while the regular list is empty; the special buckets are not
        // checked.
        if (skins.Count == 0)
        {
            Dictionary<string, object> data = Json.Deserialize(skinsRawInfo.text) as Dictionary<string, object>;
            List<object> weapons = new List<object>();
            weapons = (List<object>)data["weapons"];
            for (int i = 0; i < weapons.Count; i++)
            {
                var weapon = (Dictionary<string, object>)weapons[i];
                string skinName = (string)weapon["skin"];
                // Entries whose skin name contains '★' are skipped and never registered.
                if (skinName.Contains("★")) continue;

                Skin s;
                // Gloves take their weapon name from each entry and get no stash ID; knives all
                // use knifeName.
                if (this.type == KnifeType.GLOVES)
                {
                    string weaponName = (string)weapon["weapon"];
                    s = new Skin(weaponName, skinName, SkinRarity.RED);
                }
                else
                {
                    s = new Skin(knifeName, skinName, SkinRarity.GOLD);
                    s.setStashID(weapon);
                }

                // Chroma finishes go to the second chroma bucket for knives whose name holds
                // Huntsman, Butterfly, Falchion, Daggers or Bowie, and to the first for others.
                if (skinName == "Damascus Steel" || skinName == "Doppler" || skinName == "Marble Fade" || skinName == "Tiger Tooth" || skinName == "Rust Coat" || skinName == "Ultraviolet")
                {
                    if (knifeName.Contains("Huntsman") || knifeName.Contains("Butterfly") || knifeName.Contains("Falchion") || knifeName.Contains("Daggers") || knifeName.Contains("Bowie"))
                    {
                        chromaSecondSkins.Add(s);
                    }
                    else
                    {
                        chromaSkins.Add(s);
                    }
                }
                else if (skinName == "Freehand" || skinName == "Bright Water" || skinName == "Autotronic" || skinName == "Gamma Doppler" || skinName == "Black Laminate" || skinName == "Lore")
                {
                    // The gamma finishes get their own bucket and stay out of the regular list.
                    gammaSkins.Add(s);
                }
                else skins.Add(s);

                // Registration happens for every kept skin, whichever list it went to.
                SkinsRegistration.apply(s);


                if (this.DOWNLOAD_IMAGES)
                {

                    // Only names containing a chroma finish pass; since this uses Contains, "Gamma
                    // Doppler" also passes through "Doppler".
                    if (!(skinName.Contains("Damascus")
                        || skinName.Contains("Doppler")
                        || skinName.Contains("Marble Fade")
                        || skinName.Contains("Tiger Tooth")
                        || skinName.Contains("Rust Coat")
                        || skinName.Contains("Ultraviolet")))
                        continue;
                    // The image URL is rewritten from https to http before the download is queued
                    // under the skin ID.
                    string url = ((string)weapon["imgsrc"]).Replace("https://", "http://");
                    GameObject.Find("TestingObject").GetComponent<SkinDownloader>().download(url, s.getID());
                }

                if (AppSettings.developerMode)
                {
                    // Random.value lies in 0..1, so about 32% of skins get a random condition and
                    // have their query URL added.
                    if (Random.value < 0.32)
                    {
                        s.setCondition(WeaponUtils.getRandomCondition());
                        skinsForObelisk += s.getQueryURL()+"\n";
                    }

                }
            }
        }
    }

    public Skin getRandomKnife()
    {
        // Draws from the regular list only; the special buckets are reached through the overload
        // below.
        int i = Random.Range(0, skins.Count);
        return skins[i];
    }

    //Dodatkowe kfunkcje na potrzeby pseudo-unboxingu
    public Skin getRandomKnife(KnifeType type)
    {
        // Only the three special KnifeTypes select a bucket; any other type gives null.
        if (type == KnifeType.NORMAL_CHROMA)
        {
            int i = Random.Range(0, chromaSkins.Count);
            return chromaSkins[i];
        }
        else if (type == KnifeType.NORMAL_CHROMA_SECOND)
        {
            int i = Random.Range(0, chromaSecondSkins.Count);
            return chromaSecondSkins[i];
        }
        else if (type == KnifeType.NORMAL_GAMMA)
        {
            int i = Random.Range(0, gammaSkins.Count);
            return gammaSkins[i];
        }
        else
        {
            return null;
        }
    }

    public List<Skin> getSkins()
    {
        // Returns the regular list alone, without the chroma and gamma buckets.
        return skins;
    }
}
