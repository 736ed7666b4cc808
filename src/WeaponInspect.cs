/*
 * Runs the inspect window for one inventory skin. inspect stores the clicked SkinButton in
 * inspected, fills the window's labels and button captions, and toggles the action buttons by
 * rarity and type. It then opens the MenuWindow and asks PriceSetter for a live price. The action
 * methods (jackpot, rename, trade-up, removal, preview) all act on inspected, so inspect must run
 * first. The fullscreen preview downloads the skin image through UCSS and keeps the last loaded
 * URL in cachedUrl, so reopening the same skin reuses the sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PoqXert.MessageBox;
using Ucss;

public class WeaponInspect : MonoBehaviour
{
	public GameObject window;
	public GameObject background;
	public GameObject loadingCircle;
    private SoundPlayer player;
    private Translator translator;
    private Inventory inventory;
	/// <summary>
	/// The skin button being shown; set by inspect and cleared after a confirmed removal.
	/// </summary>
	private SkinButton inspected;
	private Button priceButton;
	private string priceMemory = string.Empty;
    
    public Animation FullScreenPreview;
    public Image FullScreenImage;
    public Animation CloseFullscreenPreview;
    public CanvasGroup MainCanvasGroup;
    public GameObject FullscreenPreviewGameobject;
    public Camera FullscreenPreviewCamera;
    public Animation preloader;

    /// <summary>
    /// A "&lt;#NO#&gt;" prefix marks a URL whose download has not finished or has failed; after a
    /// successful load only the plain URL remains.
    /// </summary>
    private string cachedUrl = "<#NO#>";
    private float delay = 0f;

	void Start ()
	{
		player = SoundPlayer.getInstance();
        translator = Translator.getInstance();
        inventory = Inventory.getInstance();
        priceButton = window.transform.GetChild(4).GetChild(1).GetComponent<Button>();

        Button button = window.transform.GetChild(1).GetComponent<Button>();
        // Existing listeners are removed so the icon button runs only preview.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => { preview(); });
	}

	public void inspect(SkinButton skinbutton)
	{
		Skin skin = skinbutton.getSkin();
		inspected = skinbutton;

		window.transform.GetChild(1).GetComponent<ItemFrame>().setSkin(skin);

		window.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = WeaponUtils.getWeaponType(skin.getWeapon());
		// loadingCircle is read from the window each time, replacing any value set in the
		// inspector.
		loadingCircle = window.transform.GetChild(2).GetChild(9).GetChild(0).gameObject;
		loadingCircle.SetActive(false);
		window.transform.GetChild(2).GetChild(3).GetComponent<Text>().text = Translator.getInstance().getTranslatedCondition(skin.getCondition());
		window.transform.GetChild(2).GetChild(5).GetComponent<Text>().text = skin.getDropDate();
		Text textComponent = window.transform.GetChild(2).GetChild(7).GetComponent<Text>();
		// Knives and gloves show a fixed collection label; other skins show their case name with a
		// capital first letter.
		if (WeaponUtils.getWeaponType(skin.getWeapon()) == "Knife")
		{
			textComponent.text = "Knives";
		}
		else if (skin.isGloves())
        {
        	textComponent.text = "Gloves";
        }
        else
		{
			textComponent.text = StringUtils.firstUpper(skin.getCaseName());
		}
        setPrice(skin.getPrice());

		// Trade-up and jackpot captions switch between add and remove depending on whether the
		// skin is already in that list.
		if (inventory.getSkinCache(skin).toTradeup)
        {
        	window.transform.GetChild(4).GetChild(0).GetChild(0).GetComponent<Text>().text = translator.getTranslation(Strings.TRADEUP_REMOVE);
        }
        else
        {
        	window.transform.GetChild(4).GetChild(0).GetChild(0).GetComponent<Text>().text = translator.getTranslation(Strings.TRADEUP_ADD);
        }
        
        if (inventory.isInJackpotList(skin))
        {
        	window.transform.GetChild(4).GetChild(5).GetChild(0).GetComponent<Text>().text = translator.getTranslation(Strings.JACKPOT_REMOVE);
        }
        else
        {
        	window.transform.GetChild(4).GetChild(5).GetChild(0).GetComponent<Text>().text = translator.getTranslation(Strings.JACKPOT_ADD);
        }

        window.transform.GetChild(3).gameObject.SetActive(skin.isFromJackpot());

		// re name button
        window.transform.GetChild(4).GetChild(3).GetChild(1).GetComponent<Text>().text = "-"+AppSettings.nametagCost+" "+translator.getTranslation(Strings.COINS);

		// new skin marker
		inventory.getSkinCache(skin).isNew = false;
		// Cleared on both the cache entry and the Skin object so either copy reads as seen.
		skin.isNew = false;

		// These toggles use this object's transform, not window: child 0 is hidden for gold, red
		// and sticker items, and child 3 for stickers only.
		if (skin.getSkinRarity() == SkinRarity.GOLD || skin.getSkinRarity() == SkinRarity.RED || skin.isSticker())
        {
        	transform.GetChild(1).GetChild(4).GetChild(0).gameObject.SetActive(false);
        }
        else
        {
        	transform.GetChild(1).GetChild(4).GetChild(0).gameObject.SetActive(true);
        }

        if (skin.isSticker())
        {
            transform.GetChild(1).GetChild(4).GetChild(3).gameObject.SetActive(false);
        }
        else
        {
            transform.GetChild(1).GetChild(4).GetChild(3).gameObject.SetActive(true);
        }

		gameObject.GetComponent<MenuWindow>().open();
		player.playClick();

        closeFilters();

        // Same sticker-or-gloves rule as preview, which returns early for these items.
        if (skin.isSticker() || skin.isGloves())
        {
        	window.transform.GetChild(1).GetChild(3).gameObject.SetActive(false);
        }
        else
        {
        	window.transform.GetChild(1).GetChild(3).gameObject.SetActive(true);
        }

        // The price lookup runs last, after the window is open and the loading circle is set.
        checkPriceButton();
	}

	public void checkPriceButton()
	{
		PriceSetter.getInstance().SetPrice(inspected.getSkin(), window.transform.GetChild(2).GetChild(9).GetComponent<Text>(), loadingCircle, priceButton);
	}

    public void closeFilters()
    {
        GameObject filters = GameObject.Find("filters");
        if (filters != null)
        {
            foreach (CustomDropdownList dropDownList in filters.transform.GetComponentsInChildren<CustomDropdownList>())
            {
                dropDownList.displayPanel(false);
            }
        }
    }

    public void addToJackpot()
    {
        Skin skin = inspected.getSkin();

        // Using this action on a listed skin removes it and clears its ribbon.
        if (inventory.isInJackpotList(skin))
        {
            inspected.setJackpotRibbon(false);
            inventory.removeFromJackpotList(skin);
            close();
        }
        else
        {
            // Checked first, even for zero-priced skins: price 30 with 80 already deposited and a
            // maximum of 100 gives 110, which is refused.
            if (skin.getPrice() + inventory.getJackpotDepositValue() > JackpotManager.maximumBet)
            {
                // max bet exceeded
                InfoToast.showToast(translator.getTranslation(Strings.JACKPOT_MAXIMUM_INFO) + " " + CurrencyManager.getPrice(JackpotManager.maximumBet) + CurrencyManager.getSign(), 3f);
                close();
                return;
            }

            // Accepts only a positive price while fewer than 6 skins are listed; adding clears any
            // trade-up selection first.
            if (skin.getPrice() > 0 && inventory.getJackpotList().Count < 6)
            {
                TradeupManager.getInstance().clearAll(false);
                inventory.addToJackpotList(skin);
                InfoToast.showToast(translator.getTranslation(Strings.JACKPOT_DEPOSIT_ADDED), 2f);
                close();
                inspected.setJackpotRibbon(true);
            }
            else if (skin.getPrice() <= 0)
            {
                InfoToast.showToast(translator.getTranslation(Strings.JACKPOT_REJECT_INFO), 2f);
                close();
                // This return and the max-bet one skip refreshDepositButton; the remove, add and
                // list-full paths reach it.
                return;
            }
            else
            {
                InfoToast.showToast(translator.getTranslation(Strings.JACKPOT_LIST_FULL), 2f);
                close();
            }
        }

        InventorySupplierUpgraded.getInstance().refreshDepositButton();
    }

	public void close()
	{
		gameObject.GetComponent<MenuWindow>().close();
	}

	public void removeSkin()
	{
		// Opens a Yes/No warning dialog; the answer arrives in removalConfirm.
		MsgBox.Show(0, translator.getTranslation(Strings.REMOVE_CONFIRM), translator.getTranslation(Strings.WARNING), MsgBoxButtons.YES_NO, MsgBoxStyle.Warning, removalConfirm, false, translator.getTranslation(Strings.REMOVE), translator.getTranslation(Strings.CANCEL), string.Empty);
	}

    public void preview()
    {
        // return if the item is a sticker or gloves
        if (inspected.getSkin().isSticker() || inspected.getSkin().isGloves())
        {
            return;
        }

        string url = inspected.getSkin().getPreviewURL();
        StartCoroutine(OpenFullscreenPreviewCoroutine(url));
    }

    private IEnumerator OpenFullscreenPreviewCoroutine(string url)
    {
        // The camera is reset to its default position, rotation and size before each opening.
        FullscreenPreviewCamera.transform.position = new Vector3(0, 0, -10);
        FullscreenPreviewCamera.transform.eulerAngles = Vector3.zero;
        FullscreenPreviewCamera.orthographicSize = 5;

        FullScreenPreview.Play("FadeIn");
        yield return new WaitWhile(() => FullScreenPreview.isPlaying);

        // The preview object appears and the main canvas is hidden only after the first fade
        // finishes.
        FullscreenPreviewGameobject.SetActive(true);
        MainCanvasGroup.alpha = 0;
        MainCanvasGroup.blocksRaycasts = false;
        CloseFullscreenPreview.Play("FadeIn");

        // Downloads when nothing has loaded yet, when the last load did not finish, or when the
        // URL changed. Trace: the first open of u sets cachedUrl to "<#NO#>u", HandleTexture turns
        // it into "u", and the next open of u just fades in the existing sprite.
        if (cachedUrl.Contains("<#NO#>") || cachedUrl != url)
        {
            preloader.Play("FadeIn");
            UCSS.HTTP.GetTexture(url, HandleTexture, OnHTTPError, OnHTTPTimeOut, 10);
            cachedUrl = "<#NO#>" + url;
        }
        else
        {
            FullScreenImage.GetComponentInParent<Animation>().Play("FadeIn");
        }
    }

    public void ClosePreview()
    {
        StartCoroutine(CloseFullscreenPreviewCoroutine());
    }

    private IEnumerator CloseFullscreenPreviewCoroutine()
    {
        CloseFullscreenPreview.Play("FadeOut");

        // The preloader fades out only if it is mostly visible (alpha above 0.75).
        if(preloader.GetComponent<CanvasGroup>().alpha > 0.75f)
        {
            preloader.Play("FadeOut");
        }

        FullScreenImage.GetComponentInParent<Animation>().Play("FadeOut");
        // Waits for both fade-outs before disabling the preview and giving input back to the main
        // canvas.
        yield return new WaitWhile(() => CloseFullscreenPreview.isPlaying || FullScreenImage.GetComponentInParent<Animation>().isPlaying);

        FullscreenPreviewGameobject.SetActive(false);
        MainCanvasGroup.alpha = 1;
        MainCanvasGroup.blocksRaycasts = true;
        FullScreenPreview.Play("FadeOut");
    }

    private void HandleTexture(Texture texture, string transactionId)
    {
        // The texture is cast to Texture2D and used whole with a centred pivot.
        FullScreenImage.sprite = Sprite.Create((Texture2D)texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        FullScreenImage.GetComponentInParent<Animation>().Play("FadeIn");
        preloader.Play("FadeOut");
        // Stripping the marker records the URL as fully loaded for the cache check.
        cachedUrl = cachedUrl.Replace("<#NO#>", string.Empty);
    }

    // Error callback
    public void OnHTTPError(string error, string transactionId)
    {
        // Failure leaves the marker in cachedUrl, so the next preview downloads again.
        preloader.Play("FadeOut");
        InfoToast.showToast("Preview download error! Check Your internet connection!");
    }

    // Timeout callback
    public void OnHTTPTimeOut(string transactionId)
    {
        preloader.Play("FadeOut");
        InfoToast.showToast("Preview download error! Check Your internet connection!");
    }

    public void priceChanged(float price)
    {
    	// Called with a fetched price. The cache entry is flagged priceUpdated even when price is
    	// not positive, but only a positive price is shown and saved.
    	loadingCircle.SetActive(false);
    	print("Got price callback: " + price);
    	inventory.getSkinCache(inspected.getSkin()).priceUpdated = true;

    	if(price > 0)
    	{
    		setPrice(price);
    		Inventory.getInstance().saveToFile();
    	}
    }

    public void setPrice(float price)
    {
        // The text is CurrencyManager's price string, a space and its sign.
        window.transform.GetChild(2).GetChild(9).GetComponent<Text>().text = CurrencyManager.getPrice(price) + " " + CurrencyManager.getSign();
    }

	public void renameSkin()
	{
		// Coins are checked before opening the renamer, which is found by the object name
		// NewInventory; with too few coins the window stays open.
		if (RouletteManager.getInstance().getCoins() >= AppSettings.nametagCost)
		{	
			GameObject.Find("NewInventory").GetComponent<ItemRenamer>().open(inspected.getSkin());
			close();
		}
		else
		{
			InfoToast.showToast(Translator.getInstance().getTranslation(Strings.WITHDRAW_NOT_ENOUGH), 2f);
		}
	}

    public void tradeup()
    {
        TradeupManager.getInstance().addSkin(inspected);
    }

	public void removalConfirm(int id, DialogResult btn)
	{
        // The dialog closes for either answer; only YES removes anything.
        MsgBox.Close();

		if (btn == DialogResult.YES)
        {
        	// The skin leaves the jackpot list, the inventory and the trade-up selection. The list
        	// is then rebuilt and re-supplied before inspected is cleared.
        	inventory.removeFromJackpotList(inspected.getSkin());
			inventory.removeSkin(inspected.getSkin());
			TradeupManager.getInstance().removeSkin(inspected);
            InventorySupplierUpgraded supplier = InventorySupplierUpgraded.getInstance();
			supplier.fillSkinList();
			supplier.supply();
			inspected = null;
			close();
        }
	}
}
