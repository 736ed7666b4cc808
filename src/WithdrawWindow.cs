/*
 * Drives the coin-withdrawal dialog. Start waits for network settings, may trigger one skin-list
 * download, and then marks the window ready so OnEnable can reset the amount on later openings.
 * The amount buttons adjust toWithdraw within the coin balance. withdraw checks the amount,
 * exchanges it for a skin set from CasinoSkinDownloader, adds those skins to the inventory and
 * charges coins based on the prices of the skins added.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class WithdrawWindow : MonoBehaviour
{
    /// <summary>
    /// This is the amount chosen in the dialog, in coins.
    /// </summary>
    int toWithdraw;
    RouletteManager rouletteManager;

    /// <summary>
    /// This guard makes sure the fallback list download happens at most once for this component.
    /// </summary>
    bool emergencyDownloaded;
    CasinoSkinDownloader downloader;

    Transform textObject;

    /// <summary>
    /// Set only after Start finishes, so OnEnable does nothing before the text object and manager
    /// references exist.
    /// </summary>
    bool initialiazed;

    IEnumerator Start()
    {
        rouletteManager = RouletteManager.getInstance();
        downloader = CasinoSkinDownloader.getInstance();

        textObject = transform.GetChild(1).GetChild(0);
        yield return new WaitUntil(() => AppManager.NetworkSettingsState == true);
        if (!emergencyDownloaded)
        {
            // The skin list is downloaded only when it holds fewer than 10 entries.
            if (downloader.getListSize() < 10)
            {
                emergencyDownloaded = true;
                downloader.downloadList();
            }

        }

        initialiazed = true;
    }

    void OnEnable()
    {
        if (initialiazed)
        {
            toWithdraw = 0;
            updateAmount();
        }
    }

    public void modifyAmount(int optionID)
    {
        int newValue = toWithdraw;

        // Option 0 resets the amount, options 1 to 3 add a fixed step, and option 4 jumps to the
        // full balance. Any other ID keeps the current value.
        switch (optionID)
        {
            case 0: newValue = 0; break;
            case 1: newValue += 50; break;
            case 2: newValue += 500; break;
            case 3: newValue += 5000; break;
            case 4: newValue = rouletteManager.getCoins(); break;
        }

        // When the new value exceeds the balance, the old amount stays and the field shakes. The
        // sound below plays in both cases.
        if (newValue > rouletteManager.getCoins())
        {
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.WITHDRAW_NOT_ENOUGH));
            MenuAnimation.shake(textObject.gameObject);
        }
        else
        {
            toWithdraw = newValue;
            updateAmount();
        }

        SoundPlayer.getInstance().playContract(1);
    }
    void updateAmount()
    {
        // The balance can drop while the window is closed, so a stale amount above it falls back
        // to zero.
        if (toWithdraw > RouletteManager.getInstance().getCoins())
        {
            toWithdraw = 0;
        }

        textObject.GetComponent<Text>().text = toWithdraw.ToString();
        MenuAnimation.bounce(textObject.gameObject);
    }
    public void withdraw()
    {
        // The window closes before validation, so a rejected withdrawal only shows a toast.
        transform.parent.GetComponent<MenuWindow>().close();

        if (toWithdraw < 0)
        {
            InfoToast.showToast("Nope");
            return;
        }

        if (toWithdraw > RouletteManager.getInstance().getCoins())
        {
            InfoToast.showToast("You don't have this amount");
            return;
        }

        // The minimum is five euros' worth of coins; at 100 coins per euro, any amount under 500
        // is refused. The early returns here leave toWithdraw unchanged.
        if (toWithdraw < 5 * AppSettings.coinsInOneEuro)
        {
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.WITHDRAW_MINIMAL).Replace("%", (5 * AppSettings.coinsInOneEuro).ToString()));
            return;
        }

        var skins = downloader.getSkinsSet(toWithdraw);

        print("Withdraw");
        if (skins != null && skins.Count > 0)
        {
            float ivBefore = Inventory.getInstance().getInventoryValue();
            float withdrawn = 0;
            int withdrawnCount = 0;

            foreach (var skin in skins)
            {
                // For amounts above 100 coins, skins priced under 1 are left out and are neither
                // added nor charged.
                if (toWithdraw > 100 && skin.getPrice() < 1 )
                    continue;

                print(skin.getSkinName() + " " + skin.getPrice());
                withdrawn += skin.getPrice();
                withdrawnCount++;
                Inventory.getInstance().addNewSkin(skin);
            }

            // The charge comes from the prices of the skins actually added, not from toWithdraw.
            // With 100 coins per euro, skins totalling 12.34 cost 1234 coins.
            int coinsPrice = Mathf.RoundToInt(withdrawn * AppSettings.coinsInOneEuro);
            rouletteManager.changeCoins(-coinsPrice);

            InventorySupplier.showDown = true;

            TabManager.getInstance().openTab(TabManager.INVENTORY);
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.ROULETTE_NEW_SKINS).Replace("%", "" + withdrawnCount), 3f);
            SoundPlayer.getInstance().playResult(false);

            // The inventory commits run only when the added value exceeds 10% of the inventory
            // value measured before the skins were added.
            if(withdrawn > 0.1f * ivBefore)
            {
                Inventory.getInstance().CommitImportantValuesChange();
                Inventory.getInstance().CommitImportantEQChange();
            }
        }
        else
        {
            InfoToast.showToast("An error occured");
        }


        toWithdraw = 0;
    }
}
