/*
 * Hands out random skins from two static pools shared by every instance: the main pool is drawn
 * without replacement for jackpot bots, and the reserve pool is sampled without removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JackpotItemsQuery : MonoBehaviour
{
    public static List<Skin> items = new List<Skin>();
    public static List<Skin> reserveSkins = new List<Skin> ();
    public int currentBotsCount;
    private CasinoSkinDownloader casinoDownloader;

    IEnumerator Start(){
	    casinoDownloader = CasinoSkinDownloader.getInstance();
        // The download and the jackpot date setup run only after the network settings flag turns
        // true.
        yield return new WaitUntil(() => AppManager.NetworkSettingsState);
        casinoDownloader.downloadList();
        JackpotManager.initDate();
    }
    public static JackpotItemsQuery Instance
    {
        get
        {
            // Searches the scene by object name on every access.
            return GameObject.Find("GameManager").GetComponent<JackpotItemsQuery>();
        }
    }



    public Skin getReserveSkin()
    {
        if (reserveSkins.Count > 0)
        {
            // The integer Range excludes its maximum, so indices run from 0 to Count-1.
            return reserveSkins[UnityEngine.Random.Range(0, reserveSkins.Count)];
        }
        else
            return null;
    }

    public int getSkinsCount()
    {
        return items.Count;
    }

    public Skin getJackpotSkin()
    {
        if (items.Count < 1)
        {
            Debug.LogWarning("There is no items in skinQueue for Jackpot Bots. Taking from player's Inventory.");
            return new Skin(Inventory.getInstance().getRandomSkin());
        }
        else
        {
            Skin resultSkin = items[UnityEngine.Random.Range(0, items.Count)];
            // Removing the drawn skin means each pooled skin is handed out at most once.
            items.Remove(resultSkin);
            return resultSkin;
        }
    }
}
