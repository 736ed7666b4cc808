/*
 * Builds the catalogue of openable cases each time the component starts, discarding whatever the
 * Inspector list held. Each case's artwork, key image and info text are found by matching asset
 * names in the three Inspector lists. Once the catalogue is built, every case creates its own
 * list. addSkinToGlobalList records which case a skin ID belongs to, so getCaseBySkinID can trace
 * it back. Other screens reach this component through getInstance and pick a case by index, short
 * name or at random; setupOpening or showResult then switches TabManager to the matching tab and
 * hands the case to that tab's component.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// Class: CaseManager
// Description: This class holds all available Cases and keeps track of which case should be opened. 
public class CaseManager : MonoBehaviour {

    /// <summary>
    /// One frame sprite per SkinRarity, handed out by getHolder.
    /// </summary>
    [Space(12)]
    [Header("Holders")]
    public Sprite goldHolder;
    public Sprite redHolder;
    public Sprite pinkHolder;
    public Sprite violetHolder;
    public Sprite blueHolder;
    public Sprite lightBlueHolder;
    public Sprite whiteHolder;

    /// <summary>
    /// Rebuilt in Start, so entries set in the Inspector are replaced. The order built there fixes
    /// the indexes used by setupOpening(int) and getRandomCase.
    /// </summary>
    [Header("Cases")]
    public List<Case> cases = new List<Case>();

    /// <summary>
    /// Art pools searched by exact asset name: images by short name, keyImages by the key names
    /// passed in Start, infoFiles by short name. A missing asset leaves that Case field null rather
    /// than failing.
    /// </summary>
    [Space(12)]
    [Header("Case parts")]
    public List<Sprite> images = new List<Sprite> ();
    public List<Sprite> keyImages = new List<Sprite> ();
    public List<TextAsset> infoFiles = new List<TextAsset> ();

    /// <summary>
    /// Maps a skin ID to its owning case; filled by addSkinToGlobalList and read by
    /// getCaseBySkinID.
    /// </summary>
    private Dictionary<string, Case> globalSkins = new Dictionary<string, Case> ();

    /// <summary>
    /// Each case is built from a display name, a short name that doubles as the asset lookup key,
    /// its image, key image and info asset, a numeric value, a KnifeType and two flags. The flags
    /// stay false except on the souvenir packages, whose first flag is true.
    /// </summary>
    private void Start () {

        // RareSkins.initList runs before any case is built. The Mystery Case added next sits at
        // index 0, which getCaseByName and getCaseByLongName return when nothing matches and which
        // getRandomCase can also pick. Its image and key come from the fixed names "gift" and
        // "falchionKey" instead of its short name.
        RareSkins.initList ();

        // Clears previous entries
        cases.Clear ();

        // Mystery Case

        cases.Add (new Case (
            "Mystery Case",
            "mysteryCase",
            getImage ("gift"),
            getKeyImage ("falchionKey"),
            getInfoAsset ("mysteryCase"),
            0f,
            KnifeType.NORMAL_CHROMA,
            false,
            false));

        // Spectrum 2 Case

        string spectrum2CaseName = "spectrum2";
        
        // From here each case uses its short name for the image and info asset, and its short name
        // plus "Key" for the key image; e.g. "spectrum2" looks up "spectrum2Key".
        cases.Add (new Case (
            "Spectrum 2 Case",
            spectrum2CaseName,
            getImage (spectrum2CaseName),
            getKeyImage (spectrum2CaseName + "Key"),
            getInfoAsset (spectrum2CaseName),
            3f,
            KnifeType.NORMAL_CHROMA_SECOND,
            false,
            false));

        // Operation Hydra Case

        string hydraCaseName = "hydra";
        
        cases.Add (new Case (
            "Operation Hydra Case",
            hydraCaseName,
            getImage (hydraCaseName),
            getKeyImage (hydraCaseName + "Key"),
            getInfoAsset (hydraCaseName),
            2.5f,
            KnifeType.GLOVES,
            false,
            false));

        // Spectrum Case

        string spectrumCaseName = "spectrum";
        
        cases.Add (new Case (
            "Spectrum Case",
            spectrumCaseName,
            getImage (spectrumCaseName),
            getKeyImage (spectrumCaseName + "Key"),
            getInfoAsset (spectrumCaseName),
            2.5f,
            KnifeType.NORMAL_CHROMA_SECOND,
            false,
            false));

        // Glove Case

        string gloveCaseName = "glove";
        
        cases.Add (new Case (
            "Glove Case",
            gloveCaseName,
            getImage (gloveCaseName),
            getKeyImage (gloveCaseName + "Key"),
            getInfoAsset (gloveCaseName),
            2.27f,
            KnifeType.GLOVES,
            false,
            false));

        // Gamma 2 Case
        
        string gamma2CaseName = "gamma2";
        
        cases.Add (new Case (
            "Gamma 2 Case",
            gamma2CaseName,
            getImage (gamma2CaseName),
            getKeyImage (gamma2CaseName + "Key"),
            getInfoAsset (gamma2CaseName),
            2.27f,
            KnifeType.NORMAL_GAMMA,
            false,
            false));

        // Gamma Case

        string gammaCaseName = "gamma";
        
        cases.Add (new Case (
            "Gamma Case",
            gammaCaseName,
            getImage (gammaCaseName),
            getKeyImage (gammaCaseName + "Key"),
            getInfoAsset (gammaCaseName),
            2.27f,
            KnifeType.NORMAL_GAMMA,
            false,
            false));

        // Chroma 3 Case

        string chroma3CaseName = "chroma3";
        
        cases.Add (new Case (
            "Chroma 3 Case",
            chroma3CaseName,
            getImage (chroma3CaseName),
            getKeyImage (chroma3CaseName + "Key"),
            getInfoAsset (chroma3CaseName),
            2.27f,
            KnifeType.NORMAL_CHROMA,
            false,
            false));

        // Operation Wildfire Case

        string wildfireCaseName = "wildfire";
        
        cases.Add (new Case (
            "Operation Wildfire Case",
            wildfireCaseName,
            getImage (wildfireCaseName),
            getKeyImage (wildfireCaseName + "Key"),
            getInfoAsset (wildfireCaseName),
            2.27f,
            KnifeType.BOWIE,
            false,
            false));

        // Revolver Case

        string revolverCaseName = "revolver";
        
        cases.Add (new Case (
            "Revolver Case",
            revolverCaseName,
            getImage (revolverCaseName),
            getKeyImage (revolverCaseName + "Key"),
            getInfoAsset (revolverCaseName),
            2.27f,
            KnifeType.NORMAL,
            false,
            false));

        // Shadow Case

        string shadowCaseName = "shadow";
        
        cases.Add (new Case (
            "Shadow Case",
            shadowCaseName,
            getImage (shadowCaseName),
            getKeyImage (shadowCaseName + "Key"),
            getInfoAsset (shadowCaseName),
            2.27f,
            KnifeType.SHADOW_DAGGERS,
            false,
            false));

        // Falchion Case

        string falchionCaseName = "falchion";
        
        cases.Add (new Case (
            "Falchion Case",
            falchionCaseName,
            getImage (falchionCaseName),
            getKeyImage (falchionCaseName + "Key"),
            getInfoAsset (falchionCaseName),
            2.27f,
            KnifeType.FALCHION,
            false,
            false));

        // Chroma 2 Case

        string chroma2CaseName = "chroma2";

        cases.Add (new Case (
            "Chroma 2 Case",
            chroma2CaseName,
            getImage (chroma2CaseName),
            getKeyImage (chroma2CaseName + "Key"),
            getInfoAsset (chroma2CaseName),
            2.27f,
            KnifeType.NORMAL_CHROMA,
            false,
            false));

        // Chroma Case

        string chromaCaseName = "chroma";
        
        cases.Add (new Case (
            "Chroma Case",
            chromaCaseName,
            getImage (chromaCaseName),
            getKeyImage (chromaCaseName + "Key"),
            getInfoAsset (chromaCaseName),
            2.3f,
            KnifeType.NORMAL_CHROMA,
            false,
            false));

        // Operation Vanguard Case

        string vanguardCaseName = "vanguard";
        
        cases.Add (new Case (
            "Operation Vanguard Case",
            vanguardCaseName,
            getImage (vanguardCaseName),
            getKeyImage (vanguardCaseName + "Key"),
            getInfoAsset (vanguardCaseName),
            2.35f,
            KnifeType.NORMAL,
            false,
            false));

        // Operation Breakout Case

        string breakoutCaseName = "breakout";
        
        cases.Add (new Case (
            "Operation Breakout Case",
            breakoutCaseName,
            getImage (breakoutCaseName),
            getKeyImage (breakoutCaseName + "Key"),
            getInfoAsset (breakoutCaseName),
            2.35f,
            KnifeType.BUTTERFLY,
            false,
            false));

        // Huntsman Weapon Case

        string huntsmanCaseName = "huntsman";

        cases.Add (new Case (
            "Huntsman Weapon Case",
            huntsmanCaseName,
            getImage (huntsmanCaseName),
            getKeyImage (huntsmanCaseName + "Key"),
            getInfoAsset (huntsmanCaseName),
            2.87f,
            KnifeType.HUNTSMAN,
            false,
            false));

        // Phoenix Case

        string phoenixCaseName = "phoenix";

        cases.Add (new Case (
            "Operation Phoenix Case",
            phoenixCaseName,
            getImage (phoenixCaseName),
            getKeyImage (phoenixCaseName + "Key"),
            getInfoAsset (phoenixCaseName),
            2.30f,
            KnifeType.NORMAL,
            false,
            false));

        // Winter Offensive Case

        string winterOffensiveCaseName = "winterOffensive";

        cases.Add (new Case (
            "Winter Offensive Case",
            winterOffensiveCaseName,
            getImage (winterOffensiveCaseName),
            getKeyImage (winterOffensiveCaseName + "Key"),
            getInfoAsset (winterOffensiveCaseName),
            3.00f,
            KnifeType.NORMAL,
            false,
            false));

        // eSports 2014 Summer Case

        string esports2014CaseName = "esports2014";

        // The three eSports cases share the key image named "esportsKey", and the Bravo and weapon
        // cases below share one named "key".
        cases.Add (new Case (
            "eSports 2014 Summer Case",
            esports2014CaseName,
            getImage (esports2014CaseName),
            getKeyImage ("esportsKey"),
            getInfoAsset (esports2014CaseName),
            2.45f,
            KnifeType.NORMAL,
            false,
            false));

        // eSports 2013 Winter Case

        string esports2013winterCaseName = "esports2013winter";

        cases.Add (new Case (
            "eSports 2013 Winter Case",
            esports2013winterCaseName,
            getImage (esports2013winterCaseName),
            getKeyImage ("esportsKey"),
            getInfoAsset (esports2013winterCaseName),
            2.4f,
            KnifeType.NORMAL,
            false,
            false));

        // eSports 2013 Case

        string esports2013CaseName = "esports2013";

        cases.Add (new Case (
            "eSports 2013 Case",
            esports2013CaseName,
            getImage (esports2013CaseName),
            getKeyImage ("esportsKey"),
            getInfoAsset (esports2013CaseName),
            9.50f,
            KnifeType.NORMAL,
            false,
            false));

        // Bravo Case

        string bravoCaseName = "bravo";

        cases.Add (new Case (
            "Operation Bravo Case",
            bravoCaseName,
            getImage (bravoCaseName),
            getKeyImage ("key"),
            getInfoAsset (bravoCaseName),
            12f,
            KnifeType.NORMAL,
            false,
            false));

        // cs:go Weapon Case #3

        string csgoCaseName = "weaponcase3";

        // csgoCaseName is reassigned before each remaining case, so its value at each Add is only
        // the name set just above it.
        cases.Add (new Case (
            "CS:GO Weapon Case 3",
            csgoCaseName,
            getImage (csgoCaseName),
            getKeyImage ("key"),
            getInfoAsset (csgoCaseName),
            2.4f,
            KnifeType.NORMAL,
            false,
            false));

        // cs:go Weapon Case #2

        csgoCaseName = "weaponcase2";

        cases.Add (new Case (
            "CS:GO Weapon Case 2",
            csgoCaseName,
            getImage (csgoCaseName),
            getKeyImage ("key"),
            getInfoAsset (csgoCaseName),
            2.75f,
            KnifeType.NORMAL,
            false,
            false));

        // cs:go Weapon Case #1

        csgoCaseName = "weaponcase1";

        cases.Add (new Case (
            "CS:GO Weapon Case",
            csgoCaseName,
            getImage (csgoCaseName),
            getKeyImage ("key"),
            getInfoAsset (csgoCaseName),
            8.25f,
            KnifeType.NORMAL,
            false,
            false));
        
        // The souvenir packages close the list: they take their key image from an "<name>Icon"
        // asset, use KnifeType.NO_KNIVES and set the first flag. getRandomCase skips the last four
        // entries, so where a case is placed relative to this block decides whether random picks
        // can reach it.
        csgoCaseName = "cobblestone";
        
        cases.Add (new Case (
            "Cobblestone Souvenir Package",
            csgoCaseName,
            getImage (csgoCaseName),
            getKeyImage ("cobblestoneIcon"),
            getInfoAsset (csgoCaseName),
            40,
            KnifeType.NO_KNIVES,
            true,
            false));

        csgoCaseName = "overpass";
        
        cases.Add (new Case (
            "Overpass Souvenir Package",
            csgoCaseName,
            getImage (csgoCaseName),
            getKeyImage ("overpassIcon"),
            getInfoAsset (csgoCaseName),
            8,
            KnifeType.NO_KNIVES,
            true,
            false));

        csgoCaseName = "cache";
        
        cases.Add (new Case (
            "Cache Souvenir Package",
            csgoCaseName,
            getImage (csgoCaseName),
            getKeyImage ("cacheIcon"),
            getInfoAsset (csgoCaseName),
            3.5f,
            KnifeType.NO_KNIVES,
            true,
            false));

        csgoCaseName = "mirage";
        
        cases.Add (new Case (
            "Mirage Souvenir Package",
            csgoCaseName,
            getImage (csgoCaseName),
            getKeyImage ("mirageIcon"),
            getInfoAsset (csgoCaseName),
            3,
            KnifeType.NO_KNIVES,
            true,
            false));

        csgoCaseName = "dust2";
        cases.Add (new Case (
            "Dust II Souvenir Package",
            csgoCaseName,
            getImage (csgoCaseName),
            getKeyImage ("dust2Icon"),
            getInfoAsset (csgoCaseName),
            4.5f,
            KnifeType.NO_KNIVES,
            true,
            false));

        csgoCaseName = "nuke";
        
        cases.Add (new Case (
            "Nuke Souvenir Package",
            csgoCaseName,
            getImage (csgoCaseName),
            getKeyImage ("nukeIcon"),
            getInfoAsset (csgoCaseName),
            6,
            KnifeType.NO_KNIVES,
            true,
            false));
        

        // Lists are created only after the whole catalogue exists, one case at a time in list
        // order.
        foreach (Case cs in cases) {

            cs.createList ();
        }

    }

    /// <summary>
    /// Dictionary.Add throws on a repeated ID, so each skin ID may be registered only once; for a
    /// duplicate, SkinsRegistration.apply is never reached.
    /// </summary>
    public void addSkinToGlobalList (Skin skin, Case cs) {

        globalSkins.Add (skin.getID (), cs);

        SkinsRegistration.apply (skin);
    }

    /// <summary>
    /// Returns null for IDs never registered, instead of throwing.
    /// </summary>
    public Case getCaseBySkinID (string id) {

        if (globalSkins.ContainsKey (id)) {
            return globalSkins [id];
        }
        return null;
    }

    /// <summary>
    /// The three lookups below scan their list front to back, skip empty slots, and return the
    /// first asset whose Unity name equals the argument exactly, case-sensitive; they return null
    /// when none matches.
    /// </summary>
    private Sprite getImage (string name) {

        for (int i = 0; i < images.Count; i++) {

            if (images [i] != null && name == images [i].name) {
                return images [i];
            }
        }

        return null;
    }

    private Sprite getKeyImage (string name) {

        for (int i = 0; i < keyImages.Count; i++) {

            if (keyImages [i] != null && name == keyImages [i].name) {
                return keyImages [i];
            }
        }

        return null;
    }

    private TextAsset getInfoAsset (string name) {

        for (int i = 0; i < infoFiles.Count; i++) {

            if (infoFiles [i] != null && name == infoFiles [i].name) {
                return infoFiles [i];
            }
        }

        return null;
    }

    // <summary> Returns the instance of CaseManager class attached to a GameObject named "GameManager" in the current active scene. </summary>
    public static CaseManager getInstance () {

        // The object is searched by name on every call and nothing is cached, so each call repeats
        // a scene search.
        return GameObject.Find ("GameManager").GetComponent<CaseManager> ();
    }

    /// <summary> Chooses Case from list by index. Sets it as the active Case and then open screen before opening tab where skin is displayed. </summary>
    /// <param name="id">Index of Case (corresponds to the index in the Inspector).</param>
    public void setupOpening (int id) {

        // id is the position in the list built by Start, so 0 is the Mystery Case; an id outside
        // 0..Count-1 throws ArgumentOutOfRangeException.
        Case target = cases [id];
        setupOpening (target);
    }

    /// <summary> Chooses Case from list by name. Sets it as the active Case and then open screen before opening tab where skin is displayed. </summary>
    /// <param name="shortName">Shortened name of Case (usually the same as the name of directory where images are saved).</param>
    public void setupOpening (string shortName) {

        // An unknown short name does not fail: getCaseByName falls back to the first case, which
        // opens the mystery tab.
        Case target = getCaseByName (shortName);
        setupOpening (target);
    }


    /// <summary> Opens the preparation tab that matches the Case. </summary>
    /// <param name="cs">Reference to Case object</param>
    public void setupOpening (Case cs) {

        // The Mystery Case check comes before isCustom, so it always goes to the mystery tab
        // whatever isCustom returns.
        if (cs.shortName == "mysteryCase") {
            
            // Each branch opens the tab before GameObject.Find. Find returns only active objects,
            // so the prepare object has to be active by the time it is searched.
            gameObject.GetComponent<TabManager> ().openTab (TabManager.MYSTERY);
            GameObject.Find ("MysteryOpeningPrepare").GetComponent<MysteryOpeningPrepare> ().setupTab (cs);
            return;
        }


        if (cs.isCustom ()) {
            gameObject.GetComponent<TabManager> ().openTab (TabManager.CUSTOM_CASE);
            GameObject.Find ("CustomCasePrepare").GetComponent<CustomCaseOpeningPrepare> ().setupTab (cs);
        } else {
            
            gameObject.GetComponent<TabManager> ().openTab (TabManager.OPENING_PREPARE);
            GameObject.Find ("OpeningPrepare").GetComponent<OpeningPrepare> ().setupTab (cs);
        }

      }

    /// <summary>Display skin in OpeningResult list and proceed to OpeningResult tab.</summary> <param name="skin">Skin to display</param>
    public void showResult (Skin skin, Case cs) {

        // Same order as setupOpening: the tab is opened first, then OpeningResult is found and
        // given the skin and its case.
        gameObject.GetComponent<TabManager> ().openTab (TabManager.OPENING_RESULT);
        GameObject.Find ("OpeningResult").GetComponent<ResultsManager> ().setupResult (skin, cs);
    }

    public Case getCaseByName (string name) {

        foreach (Case cs in cases) {

            // Both sides are lower-cased and spaces are removed from the argument only, so
            // "Spectrum 2" matches the short name "spectrum2". The first match in list order wins,
            // and no match returns cases[0], the Mystery Case.
            if (cs.shortName.ToLower () == name.ToLower ().Replace (" ", string.Empty)) {
                return cs;
            }
        }
        return cases [0];
    }

    private Case getCaseByLongName (string name) {

        foreach (Case cs in cases) {

            // Unlike getCaseByName, this compares the display name exactly, with no case folding
            // or space removal, and also falls back to cases[0].
            if (cs.name == name) {
                return cs;
            }
        }
        return cases [0];
    }

    public Case getRandomCase () {

        // Random.Range with ints excludes the upper bound. With the 32 cases built in Start,
        // Range(0, 28) yields 0..27: the Mystery Case and the Cobblestone and Overpass packages
        // can be picked, while Cache, Mirage, Dust II and Nuke cannot.
        Case randomCase = cases [Random.Range (0, cases.Count - 4)];
        return randomCase;
    }

    public Sprite getHolder(SkinRarity r)
    {
        // Any rarity without a case here returns null, so callers must handle a missing frame.
        switch (r)
        {
            case SkinRarity.WHITE:
                return whiteHolder;
            case SkinRarity.LIGHT_BLUE:
                return lightBlueHolder;
            case SkinRarity.BLUE:
                return blueHolder;
            case SkinRarity.VIOLET:
                return violetHolder;
            case SkinRarity.PINK:
                return pinkHolder;
            case SkinRarity.RED:
                return redHolder;
            case SkinRarity.GOLD:
                return goldHolder;
        }

        return null;
    }

}
