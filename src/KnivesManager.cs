/*
 * Holds the knife sets assigned in the inspector, calls createList on each at Start, and draws a
 * random skin for a requested category. getRandomKnifeByType first narrows the sets by type:
 * chroma and gamma go to the NORMAL sets, and NORMAL_CHROMA_SECOND goes to one randomly chosen
 * rare type. It then picks one set uniformly and asks that set for a skin. The hidden icon and
 * name methods supply what is shown before the reveal.
 */
using System.Collections.Generic;
using UnityEngine;

public class KnivesManager : MonoBehaviour
{
    public KnifeSet[] knives;
    public Sprite normalIcon, huntsmanIcon, butterflyIcon, falchionIcon, bowieIcon;

    void Start()
    {
        foreach (KnifeSet knifeSet in knives)
        {
            knifeSet.createList();
        }
    }

    /// <summary>
    /// Searches the scene for the object named "GameManager" on every call, so callers pay a scene
    /// lookup each time.
    /// </summary>
    public static KnivesManager getInstance()
    {
        return GameObject.Find("GameManager").GetComponent<KnivesManager>();
    }

    public List<KnifeSet> getKnifeSetsByType(KnifeType type)
    {
        List<KnifeSet> knifeSetsList = new List<KnifeSet>();

        foreach(KnifeSet knifeSet in knives)
        {
            if (knifeSet.type == type)
            {
                knifeSetsList.Add(knifeSet);
            }
        }

        return knifeSetsList;
    }
    public Skin getRandomKnifeByType(KnifeType type)
    {
        List<KnifeSet> knivesByType = null;
        if (type == KnifeType.NORMAL_CHROMA
             || type == KnifeType.NORMAL_GAMMA)
        {
            knivesByType = getKnifeSetsByType(KnifeType.NORMAL);
        }
        else if (type == KnifeType.NORMAL_CHROMA_SECOND)
        {
            KnifeType[] knifeTypes = new KnifeType[] { KnifeType.BUTTERFLY, KnifeType.HUNTSMAN, KnifeType.SHADOW_DAGGERS,
                                                        KnifeType.FALCHION, KnifeType.BOWIE};
            // The integer overload of Random.Range excludes the maximum, so the index is 0 to 4
            // and each of the five types is equally likely.
            int randomIndex = Random.Range(0, knifeTypes.Length);
            knivesByType = getKnifeSetsByType(knifeTypes[randomIndex]);
        }
        else
        { 
            knivesByType = getKnifeSetsByType(type);
        }

        // With no matching set, Count is 0, Range returns 0, and the indexer on the next line
        // throws.
        int range = Random.Range(0, knivesByType.Count);
        KnifeSet knifeSet = knivesByType[range];

        knifeSet.createList();
        // The three special categories pass their type on so the set can choose accordingly; every
        // other type uses the parameterless draw.
        if (type == KnifeType.NORMAL_CHROMA)
        {
            return knifeSet.getRandomKnife(KnifeType.NORMAL_CHROMA);
        }
        else if (type == KnifeType.NORMAL_GAMMA)
        {
            return knifeSet.getRandomKnife(KnifeType.NORMAL_GAMMA);
        }
        else if (type == KnifeType.NORMAL_CHROMA_SECOND)
        {
            return knifeSet.getRandomKnife(KnifeType.NORMAL_CHROMA_SECOND);
        }

        return knifeSet.getRandomKnife();
    }

    public Sprite getHiddenIcon(KnifeType type)
    {
        switch (type)
        {
            case KnifeType.NORMAL: return normalIcon;
            case KnifeType.HUNTSMAN: return huntsmanIcon;
            case KnifeType.BUTTERFLY: return butterflyIcon;
            case KnifeType.FALCHION: return falchionIcon;
            case KnifeType.BOWIE: return bowieIcon;
        }
        // Types without their own icon field, such as SHADOW_DAGGERS and GLOVES, fall back to
        // normalIcon.
        return normalIcon;
    }
    public string getHiddenName(KnifeType type)
    {
        switch (type)
        {
            case KnifeType.HUNTSMAN: return "★ Huntsman Knife ★";
            case KnifeType.BUTTERFLY: return "★ Butterfly Knife ★";
            case KnifeType.FALCHION: return "★ Falchion Knife ★";
            case KnifeType.SHADOW_DAGGERS: return "★ Shadow Daggers ★";
            case KnifeType.BOWIE: return "★ Bowie Knife ★";
            case KnifeType.GLOVES: return "★ Gloves ★";
        }
        // NORMAL and any type not listed above get this generic name.
        return "★ Rare Special Item ★";
    }
}
