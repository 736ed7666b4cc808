/*
 * Drives the screen where a player inspects one custom case and opens it. setupTab fills this
 * object's fixed child layout from a CustomCase. The count of owned cases is kept per case in
 * PlayerPrefs, encrypted through SecuredData under a key derived from the case id. Receive options
 * call addCases to credit that count, startOpening spends one case and hands the case to the
 * roller's OpeningManager, and a FixedUpdate tick keeps the offer countdown current. setupTab has
 * to run before the other members, since cs, translator and countTag are set only there.
 */
using PoqXert.MessageBox;
using WelteBex;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomCaseOpeningPrepare : MonoBehaviour {

    public PreviewSupplier previewSupplier;
    private CustomCase cs;
    private int opened = 0;
    private Translator translator;
    private string countTag;
    /// <summary>
    /// Starting count taken from the case's FREE_SAMPLE option; getCasesCount writes it to
    /// PlayerPrefs only when it finds no stored count yet.
    /// </summary>
    private int casesOnStart;
    /// <summary>
    /// Counts FixedUpdate steps between countdown refreshes.
    /// </summary>
    private int internalCounter = 0;

    /// <summary>
    /// Refreshes the countdown when the tab is shown again; before the first setupTab cs is still
    /// null and nothing happens.
    /// </summary>
    void OnEnable() {
        if (cs != null) {
            updateTime();
        }
    }

    public void setupTab(Case normalcs) {		
        // Maps a regular Case to its custom counterpart by using shortName as the custom case id;
        // a failed lookup lands in the null branch below.
        setupTab(CustomCasesManager.getInstance().getCustomCaseByID(normalcs.shortName));
	}

    public void setupTab(CustomCase customcs) {
        // No matching case: log it and fall back to the main menu rather than leave the tab half
        // filled.
        if (customcs == null) {
            Debug.LogError("Custom Case not found");
            TabManager.getInstance().openTab(TabManager.MENU);
            return;
        }
        cs = customcs;
        cs.getCase().createList();
        translator = Translator.getInstance();
        // Per-case storage tag, e.g. id "abc" gives toBase("abc_count"); getCasesCount applies
        // toBase to this tag once more to form the PlayerPrefs key.
        countTag = SecuredData.toBase(customcs.id + "_count");

        // if first start - grab amount of cases
        casesOnStart = 0;
        try {
            // A FREE_SAMPLE option that is not a FreeSampleReceive makes this cast throw, and the
            // catch turns that into a start of zero.
            FreeSampleReceive freeSample = (FreeSampleReceive)customcs.FindReceiveOptionByType(ReceiveType.FREE_SAMPLE);
            if (freeSample != null) {
                casesOnStart = freeSample.amount;
            }
        } catch (InvalidCastException) {
            casesOnStart = 0;
        }
        print("Cases on start value is " + casesOnStart);
        // toggle banner
        if (customcs.sideBanner == null) {
            // Child 6 holds the side banner, hidden when the case has no banner sprite.
            transform.GetChild(6).gameObject.SetActive(false);
        } else {
            transform.GetChild(6).gameObject.SetActive(true);
            transform.GetChild(6).GetComponent<Image>().sprite = customcs.sideBanner;
        }
        // set header name
        transform.GetChild(0).gameObject.GetComponent<Text>().text = Translator.getInstance().getTranslation(Strings.INSPECTING) + " <color=#e8ebf0><i>" + cs.name + "</i></color>";
        //set opened value
        transform.GetChild(4).GetChild(1).GetChild(0).gameObject.GetComponent<Text>().text = StatsManager.getInstance().getCaseOpened(cs.getCase()).ToString();
        // key image
        if (customcs.getCase().keyImage == null) {
            // Without a key image only the single case frame (child 2/1) is shown; otherwise child
            // 2/0 shows the case and its key side by side.
            transform.GetChild(2).GetChild(1).gameObject.SetActive(true);
            transform.GetChild(2).GetChild(0).gameObject.SetActive(false);
            transform.GetChild(2).GetChild(1).GetComponentInChildren<ItemFrame>().setIconAndName(customcs.getCase().image, customcs.getCase().name);
        } else {
            transform.GetChild(2).GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).GetChild(0).gameObject.SetActive(true);
            transform.GetChild(2).GetChild(0).GetChild(1).GetComponentInChildren<ItemFrame>().setIconAndName(customcs.getCase().image, customcs.getCase().name);
            transform.GetChild(2).GetChild(0).GetChild(0).GetComponentInChildren<ItemFrame>().setIconAndName(customcs.getCase().keyImage, customcs.getCase().name + " Key");
        }
        // set corner label
        transform.GetChild(1).GetComponent<Text>().text = customcs.cornerLabel;
        updateCount();
        updateTime();

        // Warns without blocking the tab when the inventory already holds Inventory.limit skins or
        // more; the click callback just closes the dialog.
        if (Inventory.getInstance().getSkins().Count >= Inventory.limit) {
            MsgBox.Show(0, Translator.getInstance().getTranslation(Strings.SKINS_LIMIT), Translator.getInstance().getTranslation(Strings.WARNING), click, false);
        }
    }

    public void updateCount() {
        // Every "%" in the translated text is replaced by the highlighted count.
        transform.GetChild(0).GetChild(0).GetComponent<Text>().text = translator.getTranslation(Strings.MYSTERY_INFO).Replace("%", "<color=#e8ebf0>" + getCasesCount() + "</color>");
    }

    /// <summary>
    /// Reads the stored count and seeds it with casesOnStart on the first read for this case, so
    /// the free sample is credited once per case rather than on every setupTab. A stored value
    /// above 500000 is reported as 0: "500001" gives 0, while "500000" is returned as is.
    /// </summary>
    public int getCasesCount() {
        string safeTag = SecuredData.toBase(countTag);
        if (PlayerPrefs.HasKey(safeTag)) {
            string tempCount = SecuredData.simpleDecrypt(PlayerPrefs.GetString(safeTag));
            int count = StringUtils.parseInt(tempCount);
            if(count > 500000) {
                return 0;
            }
            return count;
        } else {
            PlayerPrefs.SetString(safeTag, SecuredData.simpleEncrypt(casesOnStart.ToString()));
            PlayerPrefs.Save();
            return casesOnStart;
        }
    }

    /// <summary>
    /// Stores the current count plus c, so c is whatever the option grants (1 for coins, its amount
    /// for the others). It then shows a toast with "Mystery Case" in the translation swapped for
    /// the case name, plays the win sound, and refreshes both the count label and the coin display
    /// of the child CustomCaseOptionsCreator.
    /// </summary>
    public void addCases(int c) {
        PlayerPrefs.SetString(SecuredData.toBase(countTag), SecuredData.simpleEncrypt((getCasesCount() + c).ToString()));
        PlayerPrefs.Save();
        InfoToast.showToast(Translator.getInstance().getTranslation(Strings.MYSTERY_ADDED).Replace("Mystery Case", cs.name), 2.0f);
        SoundPlayer.getInstance().playWin();
        updateCount();
        GetComponentInChildren<CustomCaseOptionsCreator>().updateCoinsDisplay();
    }

    /// <summary>
    /// Decrements with no lower bound; startOpening calls it only after checking that the count is
    /// above zero.
    /// </summary>
    public void removeCase() {
        PlayerPrefs.SetString(SecuredData.toBase(countTag), SecuredData.simpleEncrypt((getCasesCount() - 1).ToString()));
        PlayerPrefs.Save();
    }

    public void previewSkins() {
        TabManager.getInstance().openTab(TabManager.SKINS_PREVIEW);
        previewSupplier.showCase(cs.getCase());
    }

    /// <summary>
    /// Order: record the open in stats, switch to the opening tab, start the roller found by the
    /// GameObject name "roller", then spend the case. With a count of 0 nothing changes and a toast
    /// is shown.
    /// </summary>
    public void startOpening() {
        if (getCasesCount() > 0) {
            StatsManager.getInstance().addCaseOpened(cs.getCase());
            TabManager.getInstance().openTab(TabManager.OPENING);
            GameObject.Find("roller").GetComponent<OpeningManager>().startOpening(cs.getCase());
            opened++;
            removeCase();
        } else {
            InfoToast.showToast(translator.getTranslation(Strings.NO_CASES), 3.0f);
        }
    }

    /// <summary>
    /// The counter runs 1 to 51, so the countdown refreshes on every 51st fixed step, about once a
    /// second at the default 0.02 s fixed timestep.
    /// </summary>
    void FixedUpdate() {
        internalCounter++;
        if (internalCounter > 50) {
            internalCounter = 0;
            updateTime();
        }
    }

    /// <summary>
    /// Hides the countdown (child 4/2) when more than 365 days remain, which covers cases without
    /// an end time because CustomCasesManager gives those now plus ten years. Otherwise spans of
    /// one day or more show rounded days, right-aligned: 2.6 days gives "3" followed by the DAYS
    /// translation. Shorter spans show hh:mm:ss, left-aligned: 5 h 3 min 9 s gives "05:03:09". An
    /// expired case shows "00:00:00".
    /// </summary>
    public void updateTime() {
        TimeSpan time = cs.endTime - DateTime.Now;
        if (time.TotalDays > 365) {
            transform.GetChild(4).GetChild(2).gameObject.SetActive(false);
            return;
        }
        transform.GetChild(4).GetChild(2).gameObject.SetActive(true);
        string beauty = string.Empty;
        if (time.TotalSeconds > 0) {
            // The (int) cast truncates, so 0.9 days takes the clock branch and 1.0 days takes the
            // days branch.
            if ((int)time.TotalDays > 0) {
                beauty = beauty + time.TotalDays.ToString("0") + " " + translator.getTranslation(Strings.DAYS);
                transform.GetChild(4).GetChild(2).GetChild(0).GetComponent<Text>().alignment = TextAnchor.MiddleRight;
            } else {
                beauty += time.Hours.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
                transform.GetChild(4).GetChild(2).GetChild(0).GetComponent<Text>().alignment = TextAnchor.MiddleLeft;
            }
        } else {
            beauty = "00:00:00";
        }
        transform.GetChild(4).GetChild(2).GetChild(0).GetComponent<Text>().text = beauty;
    }

    public CustomCase getCurrentCase() {
        return cs;
    }

    /// <summary>
    /// Opens the banner's target only when one is set, logging a per-case click event first.
    /// </summary>
    public void bannerClick() {
        if (cs.sideBannerTarget != string.Empty) {
            AnalyticsWrapper.logEvent("clickBanner" + cs.id);
            Application.OpenURL(cs.sideBannerTarget);
        }
    }

    /// <summary>
    /// Callback for the skin-limit dialog; any button just closes it.
    /// </summary>
    void click(int id, DialogResult btn) {
        MsgBox.Close();
    }
}
