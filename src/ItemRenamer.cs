/*
 * Runs the rename dialog for a skin. open shows the dialog prefilled with the current custom name,
 * and setName validates the input, charges AppSettings.nametagCost coins and saves the inventory.
 * Clearing the name resets it for free. window is found in OnEnable, so the component must have
 * been enabled before open is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class ItemRenamer : MonoBehaviour
{  
    public ItemRenamer()
    {
    }

    // Use this for initialization
    void Start()
    {
        eq = Inventory.getInstance();
    }

    void OnEnable()
    {
        window = transform.GetChild(9).GetChild(0);
        window.parent.gameObject.SetActive(false);
    }

    public void open(Skin skin)
    {
        openedSkin = skin;
        window.parent.gameObject.SetActive(true);
        if (skin.customName != null && skin.customName != string.Empty)
        {
            window.transform.GetChild(1).GetComponent<InputField>().text = skin.customName;
            window.transform.GetChild(1).GetComponent<InputField>().textComponent.text = skin.customName;
        }
        else
        {
            window.transform.GetChild(1).GetComponent<InputField>().text = string.Empty;
            window.transform.GetChild(1).GetComponent<InputField>().textComponent.text = string.Empty;
        }
    }

    public void setName()
    {
        if (openedSkin != null)
        {
            string name = window.transform.GetChild(1).GetComponent<InputField>().text;

            // if name empty - reset!
            if (string.IsNullOrEmpty(name))
            {
                openedSkin.customName = string.Empty;
                // Clearing costs no coins.
                eq.saveToFile();
                close();
                InventorySupplierUpgraded.getInstance().supply();
                return;
            }

            // IsMatch succeeds if the pattern matches anywhere in the name, unless
            // AppSettings.customNameFilter anchors it.
            Regex allowedRegex = new Regex(AppSettings.customNameFilter);
            
            if (allowedRegex.IsMatch(name))
            {
                // Accepts 1 to 20 characters; a 21-character name goes to showError.
                if (name.Length > 0 && name.Length < 21)
                {
                    // Coins are checked again at confirm time, and the cost is deducted only after
                    // the name is saved.
                    if (RouletteManager.getInstance().getCoins() >= AppSettings.nametagCost)
                    {
                        openedSkin.customName = name;
                        eq.saveToFile();
                        InventorySupplierUpgraded.getInstance().supply();
                        RouletteManager.getInstance().changeCoins(-AppSettings.nametagCost);
                    }
                    else
                    {
                        InfoToast.showToast(Translator.getInstance().getTranslation(Strings.WITHDRAW_NOT_ENOUGH), 2f);
                        close();
                    }
                }
                else
                {
                    showError();
                    return;
                }
            }
            else
            {
                showError();
                return;
            }            
        }

        // The success path and the not-enough-coins path both reach this close; closing twice only
        // repeats the same reset.
        close();
    }

    public void showError()
    {
        InfoToast.showToast("Wrong input", 1f);
        close();
    }

    public void close()
    {
        // Clearing openedSkin makes a later setName without open do nothing but close.
        openedSkin = null;
        window.parent.gameObject.SetActive(false);
    }

    private Transform window;
    private Skin openedSkin;
    private Inventory eq;
}
