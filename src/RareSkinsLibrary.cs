/*
 * Downloads a JSON dictionary of rare-skin prices through WebQuery and answers price lookups from
 * it. The lookup tries the exact condition first, then Field-Tested, then Factory New, and caps
 * the result at 7500. A successful download also triggers RareSkins to recalculate its jackpot
 * prices.
 */
using System.Collections.Generic;
using UnityEngine;

public class RareSkinsLibrary {

    private static RareSkinsLibrary instance = null;

    private Dictionary<string, System.Object> data;

    public RareSkinsLibrary()
    {
    }

    public static RareSkinsLibrary getInstance()
    {
        if (instance == null)
        {
            instance = new RareSkinsLibrary();
        }
        return instance;
    }

    /// <summary>
    /// RareSkins.initList runs before the request is sent. The request passes false for
    /// blockMultiTask, so it is never skipped.
    /// </summary>
    public void downloadData()
    {
        RareSkins.initList();
        WebQuery.getInstance().sendQuery(AppSettings.rareSkinsLibraryURL, respond, queryFail, false);
    }

    private void respond(string text)
    {
        data = MiniJSON.Json.Deserialize(text) as Dictionary<string, System.Object>;
        Debug.Log("Rare skins count: " + data.Count);
        // Recalculation runs only after data is set, so it can see the new prices.
        RareSkins.recalculateJackpotSkinPrices();
    }

    private void queryFail(string text)
    {
        Debug.LogError("Error during downloading RareSkins. " + text);
    }

    public float getPrice(Skin skin)
    {
        // Returns 0 until a download has succeeded.
        if (data == null)
            return 0f;
        
        string newKey = skin.getFormattedTitle() + " | " + skin.getSkinName() + " (" + WeaponUtils.getConditionString(skin.getCondition()) + ")";
        // The trademark symbol and the star prefix are removed so the key matches the dictionary's
        // naming.
        newKey = newKey.Replace("™", string.Empty).Replace("★ ", string.Empty);
        float result = JsonHelper.fetchInt(data, newKey);
        if (result > 0)
            return Mathf.Min(result, 7500);

        // Fallback order, for example "X (Minimal Wear)", then "X (Field-Tested)", then "X
        // (Factory New)". Each step returns early when its lookup is positive.
        newKey = newKey.Replace(WeaponUtils.getConditionString(skin.getCondition()), "Field-Tested");
        result = JsonHelper.fetchInt(data, newKey);
        if (result > 0)
            return Mathf.Min(result, 7500);
        
        newKey = newKey.Replace("Field-Tested", "Factory New");
        result = JsonHelper.fetchInt(data, newKey);
        // The last lookup is returned whatever its value, still capped at 7500.
        return Mathf.Min(result, 7500);
    }
}
