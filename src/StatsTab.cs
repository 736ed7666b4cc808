/*
 * Fills a two-column stats table. Child 0 of this object holds the labels and child 1 the values,
 * each row a clone of the hidden example object. insertStats clears both columns and rebuilds them
 * from StatsManager, Inventory and CurrencyManager, on Start and on each later enable. ready keeps
 * OnEnable from building before Start has fetched translator and stats. Label and value calls must
 * alternate, because only createValue flips the shading flag that both use.
 */
using UnityEngine;
using UnityEngine.UI;
using PoqXert.MessageBox;
using GooglePlayGames.BasicApi;
using GooglePlayGames;

public class StatsTab : MonoBehaviour {

    public GameObject example;
    StatsManager stats;
    Translator translator;
    /// <summary>
    /// When true, the next rows get the color0 background. It flips once per label/value pair, so
    /// every second pair is shaded.
    /// </summary>
    bool color = false;
    bool ready = false;

    Color color0 = new Color(0.074f, 0.109f, 0.149f);

    void Start()
    {
        translator = Translator.getInstance();
        // The template stays hidden; only its clones are activated.
        example.SetActive(false);
        stats = StatsManager.getInstance();
        insertStats();
        ready = true;
    }

    private void OnEnable()
    {
        if (ready)
        {
            insertStats();
        }
    }

   

    public void insertStats()
    {
        // Reset so the first pair is always unshaded, whatever the last build left.
        color = false;
        for (int i = 0; i < transform.GetChild(0).childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount does not shrink during
            // the loop and i still reaches every old row.
            Destroy(transform.GetChild(0).GetChild(i).gameObject);
        }
        for (int i = 0; i < transform.GetChild(1).childCount; i++)
        {
            Destroy(transform.GetChild(1).GetChild(i).gameObject);
        }

        createKey(translator.getTranslation(Strings.TOTAL_CASES_OPENED));
        createValue(stats.getTotalCasesDropped());
        createKey(translator.getTranslation(Strings.BLUE_SKINS));
        createValue(stats.getDroppedByRarity(SkinRarity.BLUE));
        createKey(translator.getTranslation(Strings.VIOLET_SKINS));
        createValue(stats.getDroppedByRarity(SkinRarity.VIOLET));
        createKey(translator.getTranslation(Strings.PINK_SKINS));
        createValue(stats.getDroppedByRarity(SkinRarity.PINK));
        createKey(translator.getTranslation(Strings.RED_SKINS));
        createValue(stats.getDroppedByRarity(SkinRarity.RED));
        createKey(translator.getTranslation(Strings.GOLD_SKINS));
        createValue(stats.getDroppedByRarity(SkinRarity.GOLD));
        createKey(translator.getTranslation(Strings.STATTRAKS));
        createValue(stats.getInt(stats.stattraklabel));
        createKey(translator.getTranslation(Strings.MONEY_TOTAL_SPEND));
        // Money values are converted by getPrice, and then the currency sign is appended.
        createValue(CurrencyManager.getPrice(stats.getFloat(stats.moneySpend)) + CurrencyManager.getSign());
        createKey(translator.getTranslation(Strings.MONEY_TOTAL_EARNED));
        createValue(CurrencyManager.getPrice(stats.getFloat(stats.moneyEarned)) + CurrencyManager.getSign());
        createKey(translator.getTranslation(Strings.INVENTORY_VALUE));
        createValue(CurrencyManager.getPrice(Inventory.getInstance().getInventoryValue()) + CurrencyManager.getSign());
        createKey(translator.getTranslation(Strings.CONTRACTS_CREATED));
        createValue(stats.getInt(stats.contractsCreated));
        createKey(translator.getTranslation(Strings.STATS_JACKPOTS_WON));
        // Shown as won/played, for example "3/10". The won count is read through SecuredData and
        // the played count through stats.getInt.
        createValue(SecuredData.getSecuredData(stats.jackpotsWon) + "/" + stats.getInt(stats.jackpotsPlayed));
        createKey(translator.getTranslation(Strings.STATS_HIGHEST_BET));
        createValue(CurrencyManager.getPrice(stats.getHighestBet()) + CurrencyManager.getSign());
        // This label is fixed text and is not translated.
        createKey("Doubles won");
        createValue(SecuredData.getSecuredData(stats.doublesWon) + "/" + stats.getInt(stats.doublesPlayed));
        createKey(translator.getTranslation(Strings.STATS_HIGHEST_BET_DOUBLE));
        createValue(stats.getHighesDoubleBet().ToString());
        createKey(translator.getTranslation(Strings.STATS_CRASH_WON));
        createValue(SecuredData.getSecuredData(stats.crashWon) + "/" + stats.getInt(stats.crashPlayed));
        createKey(translator.getTranslation(Strings.STATS_HIGHEST_BET_CRASH));
        createValue(stats.getHighesCrashBet().ToString());
    }

    public void setValue(int index, string value)
    {
        // Writes into the Text on the first child under this object's child at index. Index 0 is
        // the label column and 1 is the value column.
        transform.GetChild(index).GetChild(0).GetComponent<Text>().text = value;
    }

    public void setValue(int index, int value)
    {
        setValue(index, value.ToString());
    }

    public void createKey(string value)
    {
        GameObject o = Instantiate(example);
        o.name = "stat";
        // Labels get a trailing colon here, so callers pass the bare translation.
        o.transform.GetChild(0).GetComponent<Text>().text = value + ":";
        o.transform.SetParent(transform.GetChild(0));
        // Scale is reset after reparenting, because SetParent keeps the world scale and can leave
        // a different localScale.
        o.transform.localScale = Vector3.one;
        if (color)
            o.GetComponent<Image>().color = color0;
        o.SetActive(true);
    }

    public void createValue(string value)
    {
        GameObject o = Instantiate(example);
        o.name = "value";
        o.transform.GetChild(0).GetComponent<Text>().text = value;
        // Values are right-aligned against the labels in the left column.
        o.transform.GetChild(0).GetComponent<Text>().alignment = TextAnchor.MiddleRight;
        o.transform.SetParent(transform.GetChild(1));
        o.transform.localScale = Vector3.one;
        if (color)
            o.GetComponent<Image>().color = color0;
        // Toggled only after a value, so a label and the value that follows it share the same
        // shading.
        color = !color;
        o.SetActive(true);
    }

    public void createValue(int value)
    {
        createValue(value.ToString());
    }
}
