/*
 * Builds a trade-up contract of up to ten skins and turns it into one skin of the next rarity.
 * addSkin acts as a toggle: tapping a skin already in the contract removes it. A new skin must
 * match the first skin's rarity and its StatTrak and souvenir flags, and adding it narrows the
 * inventory filter to match. updateInfo redraws the counter panel after every change.
 * createContract picks one of the ten at random as the model for the case, condition and flags,
 * then removes all ten from the inventory and shows the result. The skins list holds all contract
 * state and is emptied whenever the object is enabled.
 */
using System.Collections.Generic;
using System;
using PoqXert.MessageBox;
using UnityEngine;
using UnityEngine.UI;

public class TradeupManager : MonoBehaviour {
    public Sprite multipleModeIcon;
    public Sprite singleModeIcon;
    /// <summary>
    /// This is static so TradeupModeController can set it. It is reset to false whenever the
    /// contract becomes empty.
    /// </summary>
    public static bool fastMode = false;

    /// <summary>
    /// skins[0] sets the rarity and type that every later addition must match.
    /// </summary>
    private List<Skin> skins = new List<Skin>();

    private SoundPlayer player;
    private Inventory inv;
    private Translator translator;
    private InventorySupplierUpgraded supplier;

    /// <summary>
    /// Needs a scene object named "contracts" carrying this component, and looks it up on every
    /// call.
    /// </summary>
    public static TradeupManager getInstance() {
        return GameObject.Find("contracts").GetComponent<TradeupManager>();
    }

    void Start() {
        inv = Inventory.getInstance();
        player = SoundPlayer.getInstance();
        translator = Translator.getInstance();
        supplier = InventorySupplierUpgraded.getInstance();
    }

    /// <summary>
    /// On the first enable this runs before Start, which is harmless because the list is empty, so
    /// neither inv nor translator is touched.
    /// </summary>
    void OnEnable() {
        clearAll(false);
    }

    public void addSkin(SkinButton button) {
        if (button.getSkin().isSticker()) {
            InfoToast.showToast("You can't add sticker to contract");
            return;
        }
        // A jackpot mark is cleared before any check, so it is lost even if the skin is then
        // rejected.
        if (Inventory.getInstance().isInJackpotList(button.getSkin())) {
            Inventory.getInstance().removeFromJackpotList(button.getSkin());
            button.setJackpotRibbon(false);
        }
        // The removal toggle comes before validation, so a skin can always be taken back out.
        if (skins.Contains(button.getSkin())) {
            print("Removing skin " + button.getSkin().toInfoString());
            button.setToTradeup(false);
            skins.Remove(button.getSkin());
            updateInfo();
            return;
        }
        if (skins.Count > 0) {
            // Every accepted skin passed these same checks, so comparing against skins[0] is
            // enough to keep the whole list uniform.
            if (skins[0].getSkinRarity() != button.getSkin().getSkinRarity()) {
                MsgBox.Show(0, "You can create contract only from skins with the same rarity.", "Wrong rarity", click, false, string.Empty, string.Empty, string.Empty);
                return;
            }
            if (skins[0].isStatTrak() != button.getSkin().isStatTrak()) {
                if (skins[0].isStatTrak()) {
                    MsgBox.Show(0, "You cant add non-stattrak skin to stattrak contract", "Wrong type", click, false, string.Empty, string.Empty, string.Empty);
                } else {
                    MsgBox.Show(0, "You cant add stattrak skin to non-stattrak contract", "Wrong type", click, false, string.Empty, string.Empty, string.Empty);
                }
                return;
            }
            if (skins[0].isSouvenir() != button.getSkin().isSouvenir()) {
                if (skins[0].isSouvenir()) {
                    MsgBox.Show(0, "You cant add non-souvenir skin to souvenir contract", "Wrong type", click, false, string.Empty, string.Empty, string.Empty);
                } else {
                    MsgBox.Show(0, "You cant add souvenir skin to non-souvenir contract", "Wrong type", click, false, string.Empty, string.Empty, string.Empty);
                }
                return;
            }
        }
        // The size limit is checked after the type checks, so a mismatched skin reports its type
        // error even when the contract is full.
        if (skins.Count >= 10) {
            MsgBox.Show(0, translator.getTranslation(Strings.CONTRACT_FULL_INFO), translator.getTranslation(Strings.CONTRACT_FULL), click, false, string.Empty, string.Empty, string.Empty);
            return;
        }
        button.setToTradeup(true);
        skins.Add(button.getSkin());
        updateInfo();
        print("Adding skin " + button.getSkin().toInfoString());
        player.playContract(1);
        // Narrows the inventory view to the contract's rarity and type without clearing any other
        // filters.
        if (ItemsFilter.getInstance().getQualityFilter() != button.getSkin().getSkinRarity().ToString().ToLower()) {
            ItemsFilter.getInstance().addFilter(Filter.QUALITY, button.getSkin().getSkinRarity().ToString().Replace("_", " "), false);
        }
        if (button.getSkin().isStatTrak()) {
            ItemsFilter.getInstance().addFilter(Filter.TYPE, "stattrak", false);
        } else if (button.getSkin().isSouvenir()) {
            ItemsFilter.getInstance().addFilter(Filter.TYPE, "souvenir", false);
        } else {
            ItemsFilter.getInstance().addFilter(Filter.TYPE, "nost", false);
        }
    }
    public void clearAll() {
        clearAll(true);
    }

    /// <summary>
    /// Each skin's cached entry is unmarked before the list is dropped. Null entries are skipped.
    /// </summary>
    public void clearAll(bool clearFilters) {
        foreach (Skin s in skins) {
            if (s != null) {
                inv.getSkinCache(s).toTradeup = false;
            }
        }
        skins.Clear();
        if (clearFilters) {
            ItemsFilter.getInstance().clearFilters();
        }
        updateInfo();
    }

    /// <summary>
    /// Unlike the toggle in addSkin, this does not reset the button's trade-up flag.
    /// </summary>
    public void removeSkin(SkinButton button) {
        if (skins.Contains(button.getSkin())) {
            skins.Remove(button.getSkin());
            updateInfo();
        }
    }

    public void removeAll() {
        foreach (Skin s in skins) {
            // Each removal passes false, and the inventory is saved once after the loop.
            inv.removeSkin(s, false);
        }
        inv.saveToFile();
        skins.Clear();
        ItemsFilter.getInstance().clearFilters();
        updateInfo();
        supplier.fillSkinList();
        supplier.supply();

    }
    public void updateInfo() {
        // Child 0 is the contract panel and its child 0 is the counter text. The text's child 1 is
        // shown only when the contract holds exactly 10 skins.
        GameObject list = transform.GetChild(0).gameObject;
        GameObject text = transform.GetChild(0).GetChild(0).gameObject;
        if (skins.Count > 0) {
            list.SetActive(true);
            text.GetComponent<Text>().text = translator.getTranslation(Strings.CONTRACT) + ": " + skins.Count + "/10 " + translator.getTranslation(Strings.ITEMS);
        } else {
            list.SetActive(false);
            fastMode = false;
            showMultipleIcon(true);
        }
        if (skins.Count == 10) {
            text.transform.GetChild(1).gameObject.SetActive(true);
        } else {
            text.transform.GetChild(1).gameObject.SetActive(false);
        }
    }

    public void createContract() {
        if (skins.Count == 10) {
            // The int overload excludes the upper bound, giving an index from 0 to 9.
            int i = UnityEngine.Random.Range(0, 10);
            Skin model = skins[i];
            SkinRarity oldRarity = model.getSkinRarity();
            // The next rarity is the following enum value.
            SkinRarity rarity = (SkinRarity)((int)model.getSkinRarity() + 1);
            print("Creating " + rarity + " contract. Model is " + model.toInfoString());
            Case c = CaseManager.getInstance().getCaseByName(model.getCaseName());
            c.createList();
            Skin newSkin = c.getSkinByRarity(rarity);
            if (newSkin == null) {
                MsgBox.Show(0, translator.getTranslation(Strings.NO_HIGHER_TIER), translator.getTranslation(Strings.ERROR), click, false, string.Empty, string.Empty, string.Empty);
                return;
            }
            newSkin = new Skin(newSkin);
            // The condition is drawn near the model's condition, and the StatTrak and souvenir
            // flags are copied from it.
            newSkin.setCondition(getNewCondition(model.getCondition()));
            newSkin.setStatTrak(model.isStatTrak());
            newSkin.setSouvenir(model.isSouvenir());
            print("new contracted skin: " + newSkin.toInfoString());
            // The ten inputs are removed before the result is shown. model and rarity were already
            // captured, so clearing the list does not affect them.
            removeAll();
            CaseManager.getInstance().showResult(newSkin, null);
            player.playContract(3);
            AchievementsManager.getInstance().reportContract(rarity, model.isStatTrak());
            StatsManager.getInstance().reportContract(rarity);
            if (oldRarity == SkinRarity.PINK) {
                Inventory.getInstance().CommitImportantEQChange();
            }
        } else {
            // With fewer than 10 skins, the contract and filters are cleared before the error is
            // shown.
            clearAll();
            MsgBox.Show(0, "There aren't 10 items for tradeup.", "Error", click, false, string.Empty, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// This is the shared callback for every message box and closes it whatever button was pressed.
    /// </summary>
    public void click(int id, DialogResult btn) {
        MsgBox.Close();
    }

    /// <summary>
    /// In single mode the multiple-mode sprite is shown, and in fast mode the single-mode sprite.
    /// </summary>
    public void changeMode() {
        if (fastMode) {
            fastMode = false;
            showMultipleIcon(true);
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.MODE_SINGLE), 1);
        } else {
            fastMode = true;
            showMultipleIcon(false);
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.MODE_MULTI), 1);
        }
    }

    public void showMultipleIcon(bool b) {
        Image icon = transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Image>();
        if (b) {
            icon.sprite = multipleModeIcon;
        } else {
            icon.sprite = singleModeIcon;
        }
    }

    /// <summary>
    /// Repeated entries act as weights. From BATTLE_SCARRED the draw gives Battle-Scarred 2/4,
    /// Well-Worn 1/4 and Field-Tested 1/4. From FIELD_TESTED the result is never worse. FACTORY_NEW
    /// gives each of its two options an even chance, and any other value gives FIELD_TESTED.
    /// </summary>
    private SkinCondition getNewCondition(SkinCondition c) {
        List<SkinCondition> conds = new List<SkinCondition>();
        if (c == SkinCondition.BATTLE_SCARRED) {
            conds.Add(SkinCondition.BATTLE_SCARRED);
            conds.Add(SkinCondition.BATTLE_SCARRED);
            conds.Add(SkinCondition.WELL_WORN);
            conds.Add(SkinCondition.FIELD_TESTED);
        } else if (c == SkinCondition.WELL_WORN) {
            conds.Add(SkinCondition.BATTLE_SCARRED);
            conds.Add(SkinCondition.WELL_WORN);
            conds.Add(SkinCondition.WELL_WORN);
            conds.Add(SkinCondition.FIELD_TESTED);
        } else if (c == SkinCondition.FIELD_TESTED) {
            conds.Add(SkinCondition.FIELD_TESTED);
            conds.Add(SkinCondition.FIELD_TESTED);
            conds.Add(SkinCondition.MINIMAL_WEAR);
        } else if (c == SkinCondition.MINIMAL_WEAR) {
            conds.Add(SkinCondition.FIELD_TESTED);
            conds.Add(SkinCondition.MINIMAL_WEAR);
            conds.Add(SkinCondition.MINIMAL_WEAR);
            conds.Add(SkinCondition.FACTORY_NEW);
        } else if (c == SkinCondition.FACTORY_NEW) {
            conds.Add(SkinCondition.MINIMAL_WEAR);
            conds.Add(SkinCondition.FACTORY_NEW);
        } else {
            conds.Add(SkinCondition.FIELD_TESTED);
        }
        int j = UnityEngine.Random.Range(0, conds.Count);
        return conds[j];
    }
}
