/*
 * Fetches a skin's market price, writes it into the skin and optionally shows it in a Text while a
 * preloader and button reflect the loading state. SetPrice first drops cache entries older than
 * CachedPriceValidTimeInSeconds and reuses a fresh entry with the same query URL. Otherwise it
 * starts a coroutine that tries a Steam-format endpoint and then a backend endpoint. The first
 * non-empty result is converted from euros to the game currency through CurrencyManager and cached
 * when positive. Each exit path restores the preloader, button and text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;

public class PriceSetter : MonoBehaviour
{
    /// <summary>
    /// Set by the constructor when Unity creates the component; getInstance returns null until a
    /// PriceSetter exists in the scene.
    /// </summary>
    private static PriceSetter instance = null;

    /// <summary>
    /// Lifetime of a cached price in seconds, editable in the Inspector.
    /// </summary>
    [SerializeField]
    private int CachedPriceValidTimeInSeconds = 300;

    //Storage for cached prices
    private List<CachedSkinPrice> cachedPrices = new List<CachedSkinPrice>();


    private PriceSetter()
    {
        instance = this;
    }

    public static PriceSetter getInstance()
    {
        return instance;
    }

    /// <summary>
    /// The three UI arguments are optional. Each one supplied is put into its loading state here
    /// and restored on whichever path finishes: a cache hit, either source, or failure.
    /// </summary>
    public void SetPrice(Skin skin, Text priceText = null, GameObject preloader = null, Button button = null)
    {
        //Activate preloader until the price will be downloaded
        if (preloader != null)
        {
            preloader.SetActive(true);
        }
        if (button != null)
        {
            button.interactable = false;
        }
        if (priceText != null)
        {
            priceText.enabled = false;
        }

        //Remove outdated prices. This prices are downloaded too long ago.
        cachedPrices.RemoveAll(x => (System.DateTime.UtcNow - x.downloadTime).TotalSeconds > CachedPriceValidTimeInSeconds);

        //Try to find price for current skin in cache
        CachedSkinPrice cachedSkinPrice = cachedPrices.Find(x => x.skin.getQueryURL() == skin.getQueryURL());
        // Entries are matched by query URL, so skins that share a URL share one cached price. An
        // entry downloaded 301 seconds ago with the default of 300 was already removed above.
        if (cachedSkinPrice != null)
        {
            //Get price from cache
            if (priceText != null)
            {
                // The cache stores the euro float, so the displayed text reflects the current
                // currency setting on every hit.
                priceText.text = CurrencyManager.getPrice(cachedSkinPrice.priceFloat) + " " + CurrencyManager.getSign();
            }
            skin.setPrice(cachedSkinPrice.priceFloat);

            if (preloader != null)
            {
                preloader.SetActive(false);
            }
            if (button != null)
            {
                button.interactable = true;
            }
            if (priceText != null)
            {
                priceText.enabled = true;
            }

            Debug.Log("[PriceSetter] Price loaded from cache: " + cachedSkinPrice.priceFloat + " €");
            return;
        }

        //Download prices
        StartCoroutine(SetPriceCoroutine(skin, priceText, preloader, button));
    }

    /// <summary>
    /// Two sources are tried in order. Each success path sets the skin price, caches it if
    /// positive, restores the UI and stops with yield break. If both sources fail, only the UI is
    /// restored and the skin price is left unchanged.
    /// </summary>
    private IEnumerator SetPriceCoroutine(Skin skin, Text priceText = null, GameObject preloader = null, Button button = null)
    {
        //Downloading from custom host in SteamAPI format
        string downloadedPriceString = string.Empty;
        float downloadedPriceFloat = 0f;
        // The using block disposes the request even when the coroutine leaves through yield break
        // inside it.
        using (UnityWebRequest wwwSteam = UnityWebRequest.Get(skin.getQueryURL()))
        {
            Debug.Log("[PriceSetter] Started fetching from SteamAPI: " + skin.getQueryURL());
            yield return wwwSteam.Send();

            if (!wwwSteam.isError && wwwSteam.downloadHandler.text != null)
            {
                Debug.Log("[PriceSetter] SteamAPI response: " + wwwSteam.downloadHandler.text);

                // A response that is not a JSON object becomes an empty dictionary, so neither key
                // is found and the price string stays empty.
                var dict = MiniJSON.Json.Deserialize(wwwSteam.downloadHandler.text) as Dictionary<string, System.Object> ?? new Dictionary<string, System.Object>();
                if (dict.ContainsKey("median_price"))
                {
                    //Get median price
                    downloadedPriceString = JsonHelper.fetchString(dict, "median_price", string.Empty);
                }
                else if (dict.ContainsKey("lowest_price"))
                {
                    //Median price is not available. Use lowest price.
                    downloadedPriceString = JsonHelper.fetchString(dict, "lowest_price", string.Empty);
                }

                //Make some formatting to downloaded price string
                downloadedPriceString = downloadedPriceString.Replace("&#8364;", "€").Replace("--", "00").Replace(",", ".").Replace("€", " €").Replace(" ", string.Empty);
                // The replacements above normalise the text, for example "1,--€" becomes "1,00€",
                // then "1.00€", then "1.00 €", and finally "1.00€" once spaces are removed. The
                // string is empty only when neither key existed or its value was empty.
                if (downloadedPriceString.Length > 0)
                {
                    //Price in float format (eur)
                    downloadedPriceFloat = StringUtils.priceToFloat(downloadedPriceString);
                    //Price in formatted format (game currency)
                    downloadedPriceString = CurrencyManager.getPrice(downloadedPriceFloat) + " " + CurrencyManager.getSign();

                    //Show downloaded price on screen
                    if (priceText != null)
                    {
                        priceText.text = downloadedPriceString;
                    }
                    // The skin receives the price even when it is zero.
                    skin.setPrice(downloadedPriceFloat);
                    //Cache downloaded price
                    if(downloadedPriceFloat > 0)
                    {
                        // Only positive prices are cached, so a zero result is fetched again on
                        // the next call.
                        cachedPrices.Add(new CachedSkinPrice(skin, downloadedPriceFloat, System.DateTime.UtcNow));
                    }

                    //Deactivate preloader
                    if (preloader != null)
                    {
                        preloader.SetActive(false);
                    }
                    //Deactivate loading button show
                    if (button != null)
                    {
                        button.interactable = true;
                    }
                    if (priceText != null)
                    {
                        priceText.enabled = true;
                    }

                    Debug.Log("[PriceSetter] Price loaded from SteamAPI: " + downloadedPriceFloat + " €");
                    yield break;
                }
            }
        }

        //Downloading from backend
        string skinName = string.Empty;
        // Sticker names carry no condition suffix; other skins end with the condition string in
        // parentheses.
        if (skin.isSticker())
        {
            skinName = skin.getFormattedTitle(false) + " | " + skin.getSkinName();
        }
        else
        {
            skinName = skin.getFormattedTitle(false) + " | " + skin.getSkinName() + " (" + WeaponUtils.getConditionString(skin.con) + ")";
        }
        // The encoded name goes into the query string, and its decoded form is the key looked up
        // in each returned item.
        skinName = SecuredData.toBase(skinName);

        string url = "https://api.skinprices.example/endpoints/getPrices.php?skins=" + skinName;
        using (UnityWebRequest wwwBackend = UnityWebRequest.Get(url))
        {
            Debug.Log("[PriceSetter] Started fetching from Backend: " + url);

            // Uses the stored token when PlayerPrefs has one; otherwise it sends an MD5 of a
            // random seven-digit number.
            wwwBackend.SetRequestHeader("Token", PlayerPrefs.GetString(AppSettings.TOKEN_TAG, SecuredData.toMD5(UnityEngine.Random.Range(1000000, 9999999).ToString())));
            yield return wwwBackend.Send();

            if (!wwwBackend.isError && wwwBackend.downloadHandler.text != null)
            {
                Debug.Log("[PriceSetter] Backend response: " + wwwBackend.downloadHandler.text);

                var dict = MiniJSON.Json.Deserialize(wwwBackend.downloadHandler.text) as Dictionary<string, System.Object> ?? new Dictionary<string, System.Object>();
                // A missing "prices" key yields an empty list, which leaves the price string empty
                // and falls through to the failure path.
                var list = dict.ContainsKey("prices") ? (List<object>)dict["prices"] : new List<object>();

                foreach (Dictionary<string, System.Object> item in list)
                {
                    // The stored integer is divided by 100, so 1234 becomes "12.34". A float's
                    // ToString is never empty, so the loop always stops after the first item.
                    downloadedPriceString = (JsonHelper.fetchInt(item, SecuredData.fromBase(skinName)) / 100f).ToString();
                    if (downloadedPriceString.Length > 0)
                    {
                        break;
                    }
                }

                //Make some formatting to downloaded price string
                downloadedPriceString = downloadedPriceString.Replace("&#8364;", "€").Replace("--", "00").Replace(",", ".").Replace("€", string.Empty).Replace("€", " €").Replace(" ", string.Empty);

                // Reaching this point with text requires a non-empty prices list; the Steam path
                // either returned already or left the string empty.
                if (downloadedPriceString.Length > 0)
                {
                    // Appends the euro suffix the parser is given on this path, for example
                    // "12.34" becomes "12.34 €".
                    if(!downloadedPriceString.Contains("€"))
                    {
                        downloadedPriceString = downloadedPriceString + " €";
                    }
                    
                    //Price in float format (eur)
                    downloadedPriceFloat = StringUtils.priceToFloat(downloadedPriceString);
                    //Price in formatted format (game currency)
                    downloadedPriceString = CurrencyManager.getPrice(downloadedPriceFloat) + " " + CurrencyManager.getSign();

                    //Show downloaded price on screen
                    if (priceText != null)
                    {
                        priceText.text = downloadedPriceString;
                    }
                    skin.setPrice(downloadedPriceFloat);
                    //Cache downloaded price
                    if (downloadedPriceFloat > 0)
                    {
                        cachedPrices.Add(new CachedSkinPrice(skin, downloadedPriceFloat, System.DateTime.UtcNow));
                    }

                    //Deactivate preloader
                    if (preloader != null)
                    {
                        preloader.SetActive(false);
                    }
                    //Deactivate loading button show
                    if (button != null)
                    {
                        button.interactable = true;
                    }
                    if (priceText != null)
                    {
                        priceText.enabled = true;
                    }

                    Debug.Log("[PriceSetter] Price loaded from Backend: " + downloadedPriceFloat + " €");
                    yield break;
                }
            }
        }

        //Cannot get price by any of sources.
        //Close preloader.
        if (preloader != null)
        {
            // Both sources failed. The UI is re-enabled and any previous text is shown unchanged.
            preloader.SetActive(false);
        }

        //Allow to click button
        if (button != null)
        {
            button.interactable = true;
        }
        if (priceText != null)
        {
            priceText.enabled = true;
        }

        Debug.Log("[PriceSetter] Price fetching failed!");
        yield break;
    }

    /// <summary>
    /// A cache entry holding the skin reference, its euro price and the UTC time it was stored,
    /// which drives expiry in SetPrice.
    /// </summary>
    private class CachedSkinPrice
    {
        public Skin skin;
        public float priceFloat;
        public System.DateTime downloadTime;

        public CachedSkinPrice(Skin skin, float priceFloat, System.DateTime downloadTime)
        {
            this.skin = skin;
            this.priceFloat = priceFloat;
            this.downloadTime = downloadTime;
        }
    }
}
