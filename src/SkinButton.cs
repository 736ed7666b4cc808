/*
 * Binds one inventory frame to a skin: a click checks that the skin is still in the inventory,
 * then either adds it to the trade-up or opens the inspector. The ribbon methods keep the skin's
 * cache flags and the badge objects under child 1 in step.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class SkinButton : MonoBehaviour {

    private Skin skin;
    private SkinCache cache;
    private WeaponInspect weaponInspect;
    private TradeupManager tradeUpManager;
    private Inventory eq;

    private bool registered = false;

    void Start()
    {
    }

	public void registerClick() {
        // Earlier listeners are removed so repeated rebuilds do not stack handlers, and the scene
        // objects that inspect needs are cached; this must run before any click.
        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().onClick.AddListener(() => inspect());
        weaponInspect = GameObject.Find("SkinInspect").GetComponent<WeaponInspect>();
        tradeUpManager = TradeupManager.getInstance();
        eq = Inventory.getInstance();
    }

    /**
     * When clicked on this game object, WeaponInspect should open
     */
    public void inspect() {
        if (Inventory.getInstance().containsSkin(skin))
        {
            // The stored cache is set only here, so setToTradeup and setJackpotRibbon(bool) need a
            // prior click.
            cache = Inventory.getInstance().getSkinCache(skin);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.GetChild(3).gameObject.SetActive(false);

            setNewRibbon(false);
            if (TradeupManager.fastMode)
            {
                tradeUpManager.addSkin(this);
            }
            else
            {
                weaponInspect.inspect(this);

            }
        }
        else
        {
            print("This skin is not valid");
            InfoToast.showToast("Error", 2);
        }
    }

    /**
     * Sets skin which will be linked to this button on creating inventory
     */
    public void setSkin(Skin s) {
        skin = s;
    }

    /**
     * Returns skin which is linked to this button
     */
    public Skin getSkin() {
        return skin;
    }

    /**
     * Sets skin tradeup mode
     */
    public void setToTradeup(bool b) {
        // A casino mark is cleared before the trade-up flag is set.
        if (cache.toCasino) {
            cache.toCasino = false;
            setJackpotRibbon(false);
        }
        cache.toTradeup = b;
        updateBadges(cache);
    }

    public void updateBadges(SkinCache cache) {
        setContractRibbon(cache.toTradeup, cache);
        setJackpotRibbon(cache.toCasino, cache);
        setNewRibbon(cache.isNew);

    }

    public void setContractRibbon(bool b, SkinCache cacheVar) {
        cacheVar.toTradeup = b;
        transform.GetChild(1).GetChild(0).gameObject.SetActive(b);
    }

    public void setJackpotRibbon(bool b) {
        setJackpotRibbon(b, cache);
    }

    public void setJackpotRibbon(bool b, SkinCache cacheVar)
    {
        cacheVar.toCasino = b;
        transform.GetChild(1).GetChild(1).gameObject.SetActive(b);
    }

    public void setNewRibbon(bool b) {
        // cache is still null before the first click, so then only the skin's own flag changes.
        if(cache != null) {
            cache.isNew = b;
        }
        skin.isNew = b;
        transform.GetChild(1).GetChild(2).gameObject.SetActive(b);
    }

}
