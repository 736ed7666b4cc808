/*
 * Defines the ways a player can get more of a custom case, each as a ReceiveOption subclass that
 * ReceiveOptionUIManager drives through onCreate, onShow and onButtonClick. Options that grant
 * cases credit them through CustomCaseOpeningPrepare.addCases, found by walking up from the row's
 * transform. The base class supplies a shared claim timer: the last claim time is stored encrypted
 * in PlayerPrefs under one key per case id, so every option of a case that uses the timer shares
 * it. Delays are in hours and elapsed time is measured in minutes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ReceiveOption {

    public ReceiveType type;
    public string descriptionIcon;
    public string buttonIcon;
    public string caseID;
    /// <summary>
    /// Set only by setCaseID and read by subclasses in their hooks, so setCaseID has to be called
    /// before them.
    /// </summary>
    protected Translator translator;

    /// <summary>
    /// An empty argument keeps the default icon that the subclass constructor set.
    /// </summary>
    public void setIcons(string descriptionIcon, string buttonIcon) {
        if (descriptionIcon != string.Empty) {
            this.descriptionIcon = descriptionIcon;
        }
        if (buttonIcon != string.Empty) {
            this.buttonIcon = buttonIcon;
        }
    }

    public void setCaseID(string id) {
        this.caseID = id;
        this.translator = Translator.getInstance();
    }

    /// <summary>
    /// Works only while the row sits under a CustomCaseOpeningPrepare in the hierarchy.
    /// </summary>
    public CustomCase getParentCustomCase(ReceiveOptionUIManager uiOption) {
        return uiOption.transform.GetComponentInParent<CustomCaseOpeningPrepare>().getCurrentCase();
    }

    /// <summary>
    /// delay is in hours: delay 24 needs more than 1440 minutes since the last claim, so 1441
    /// minutes passes and exactly 1440 does not.
    /// </summary>
    public bool canBeClaimed(int delay) {
        if (getTimeDifference(delay) > delay * 60) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Minutes since the last claim, measured against TimeManager's time. When no date is stored,
    /// or the stored one fails to parse, it returns delay*60+1, which is just enough for
    /// canBeClaimed to succeed.
    /// </summary>
    public int getTimeDifference(int delay) {
        // Load date of last claim
        string tim = PlayerPrefs.GetString("lastTimeClaimed" + caseID);
        if (tim == string.Empty) {
            return delay * 60 + 1;
        }
        string savedDate = SecuredData.simpleDecrypt(tim);
        DateTime oldDate;
        if (!DateTime.TryParse(savedDate, out oldDate)) {
            Debug.LogError("Failed to parse daily custom case date");
            return delay * 60 + 1;
        }
        TimeSpan difference = TimeManager.getInstance().getTime().Subtract(oldDate);
        // Convert.ToInt32 rounds to the nearest minute, e.g. 89.6 gives 90.
        return Convert.ToInt32(difference.TotalMinutes);
    }

    public void updateClaimDate() {
        // Stores the current time as text; getTimeDifference reads it back with DateTime.TryParse.
        PlayerPrefs.SetString("lastTimeClaimed" + caseID, SecuredData.simpleEncrypt(TimeManager.getInstance().getTime().ToString()));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Remaining time as hours:minutes: delay 24 with 90 minutes elapsed leaves 1350 minutes, shown
    /// as "22:30".
    /// </summary>
    public string getTimeLeftString(int delay) {
        int timeLeft = delay * 60 - getTimeDifference(delay);
        TimeSpan estimatedTime = TimeSpan.FromMinutes(timeLeft);
        return (int)estimatedTime.TotalHours + ":" + estimatedTime.Minutes.ToString("00");
    }

    /// <summary>
    /// Hooks called by ReceiveOptionUIManager; the base versions do nothing.
    /// </summary>
    public virtual void onCreate(ReceiveOptionUIManager uiOption) {}

    public virtual void onButtonClick(ReceiveOptionUIManager uiOption) {}

    public virtual void onShow(ReceiveOptionUIManager uiOption) {}

}

[Serializable]
public class InfiniteReceive : ReceiveOption {

    public float virtualCost;

    /// <summary>
    /// Stores only its cost; it sets no text, and addOption gives it no row.
    /// </summary>
    public InfiniteReceive(ReceiveType type, float virtualCost) {
        this.type = type;
        this.virtualCost = virtualCost;
    }

    public override void onCreate(ReceiveOptionUIManager uiOption) {}

    public override void onButtonClick(ReceiveOptionUIManager uiOption) { }

}

[Serializable]
public class DailyReceive : ReceiveOption {

    public int delay;
    public int amount;
    public bool notification;

    public DailyReceive(ReceiveType type, int delay, bool notification, int amount) {
        this.type = type;
        this.delay = delay;
        this.notification = notification;
        this.amount = amount;
        this.descriptionIcon = "fa-clock-o";
        this.buttonIcon = "fa-plus-square";
    }

    public override void onCreate(ReceiveOptionUIManager uiOption) {
        // Every "%" is replaced by the delay in hours.
        uiOption.setDescription(translator.getTranslation(Strings.RECEIVE_DAILY_TEXT).Replace("%", delay.ToString()));
        uiOption.setButtonText(translator.getTranslation(Strings.RECEIVE));
    }

    /// <summary>
    /// Records the claim before crediting amount cases; otherwise it shows the remaining wait.
    /// </summary>
    public override void onButtonClick(ReceiveOptionUIManager uiOption) {
        if (canBeClaimed(delay)) {
            updateClaimDate();
            uiOption.transform.GetComponentInParent<CustomCaseOpeningPrepare>().addCases(amount);
            AnalyticsWrapper.logEvent("caseDailyAcquire_" + getParentCustomCase(uiOption).id);
        } else {
            InfoToast.showToast(translator.getTranslation(Strings.WAIT) + " " + getTimeLeftString(delay), 4.0f);
        }
    }

    /// <summary>
    /// Runs each time the row is enabled, so the wait label is only as current as the last enable.
    /// </summary>
    public override void onShow(ReceiveOptionUIManager uiOption) {
        if (canBeClaimed(delay)) {
            uiOption.setButtonText(translator.getTranslation(Strings.RECEIVE));
        } else {
            uiOption.setButtonText(translator.getTranslation(Strings.WAIT) + " " + getTimeLeftString(delay));
        }
    }
}

[Serializable]
public class FreeSampleReceive : ReceiveOption {

    /// <summary>
    /// Read by CustomCaseOpeningPrepare.setupTab as the case count a player starts with.
    /// </summary>
    public int amount;

    public FreeSampleReceive(ReceiveType type, int amount) {
        this.type = type;
        this.amount = amount;
    }

    public override void onCreate(ReceiveOptionUIManager uiOption) {}

    public override void onButtonClick(ReceiveOptionUIManager uiOption) { }

}

[Serializable]
public class DownloadReceive : ReceiveOption {

    public int amount;
    public string package;
    public string appName;

    public DownloadReceive(ReceiveType type, int amount, string package, string appName) {
        this.type = type;
        this.amount = amount;
        this.package = package;
        this.appName = appName;
        this.descriptionIcon = "fa-download";
        this.buttonIcon = "fa-download";
    }

    public override void onCreate(ReceiveOptionUIManager uiOption) {
        // One flag per package, e.g. package a.b.c gives key "acquireda_b_c".
        string key = "acquired" + package.Replace(".", "_");
        // Installed: credit amount once, guarded by the secured flag moving from 0 to 1, and hide
        // the row whether or not it paid out this time.
        if (CrossPromotionModuleController.isPackageInstalled(package)) {
            if (SecuredData.getSecuredData(key) == 0) {
                uiOption.transform.GetComponentInParent<CustomCaseOpeningPrepare>().addCases(amount);
                SecuredData.setSecuredData(key, 1);
                AnalyticsWrapper.logEvent("caseDownloadCompleted_" + getParentCustomCase(uiOption).id);
            }
            uiOption.gameObject.SetActive(false);
        } else {
            uiOption.setDescription(translator.getTranslation(Strings.INSTALL_LABEL).Replace("%1", appName).Replace("%2", amount.ToString()));
            uiOption.setButtonText(translator.getTranslation(Strings.DOWNLOAD));
        }
    }

    /// <summary>
    /// Opens the store page for the package; the reward comes later, when onCreate finds the
    /// package installed.
    /// </summary>
    public override void onButtonClick(ReceiveOptionUIManager uiOption) {
        AnalyticsWrapper.logEvent("caseDownloadRedirect_" + getParentCustomCase(uiOption).id);
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + package);
    }

}

[Serializable]
public class WatchAdReceive : ReceiveOption {

    public int amount;
    public int delay;
    /// <summary>
    /// Row captured in onShow; adWatched credits cases through it, so onShow must have run first.
    /// </summary>
    private ReceiveOptionUIManager savedUiOption;

    public WatchAdReceive(ReceiveType type, int amount, int delay) {
        this.type = type;
        this.amount = amount;
        this.delay = delay;
        this.descriptionIcon = "fa-video-camera";
        this.buttonIcon = "fa-plus-square";
    }

    public override void onCreate(ReceiveOptionUIManager uiOption) {
        uiOption.setButtonText(translator.getTranslation(Strings.RECEIVE));
    }

    public override void onShow(ReceiveOptionUIManager uiOption) {
        savedUiOption = uiOption;
        // delay 0 makes the ad a one-time reward: once any claim date exists for this case,
        // including one written by another option, the row is hidden.
        if (delay == 0 && PlayerPrefs.HasKey("lastTimeClaimed" + caseID)) {
            uiOption.gameObject.SetActive(false);
        }
        if (canBeClaimed(delay)) {
            uiOption.setButtonText(translator.getTranslation(Strings.WATCH));
        } else {
            uiOption.setButtonText(translator.getTranslation(Strings.WAIT) + " " + getTimeLeftString(delay));
        }
    }

    public override void onButtonClick(ReceiveOptionUIManager uiOption) {
        if (canBeClaimed(delay)) {
            // The case id serves as the ad tag; CustomCasesManager.reportCaseAcquireFromRewardedAd
            // maps it back to this option to call adWatched.
            AdHub.getInstance().showRewardedVideo(caseID, displayingAdCallback);
        } else {
            InfoToast.showToast(translator.getTranslation(Strings.WAIT) + " " + getTimeLeftString(delay), 4.0f);
        }
    }

    /// <summary>
    /// Passed to showRewardedVideo; it only records the claim time, while the cases arrive through
    /// adWatched.
    /// </summary>
    public void displayingAdCallback() {
        updateClaimDate();
    }

    public void adWatched() {
        savedUiOption.transform.GetComponentInParent<CustomCaseOpeningPrepare>().addCases(amount);
    }

}

[Serializable]
public class ActionReceive : ReceiveOption {

    public string url;
    public string text;
    public string buttonText;
    public string verifyURL;
    /// <summary>
    /// 0 means unlimited; otherwise the maximum number of clicks, counted per url.
    /// </summary>
    public int useLimit;

    public int amount;

    public ActionReceive(ReceiveType type, string url, string text, string buttonText, string verifyURL, int useLimit, int amount) {
        this.type = type;
        this.url = url;
        this.text = text;
        this.buttonText = buttonText;
        this.verifyURL = verifyURL;
        this.useLimit = useLimit;
        this.amount = amount;
        this.descriptionIcon = "fa-link";
        this.buttonIcon = "fa-plus-square";
    }

    public override void onCreate(ReceiveOptionUIManager uiOption) {
        // Rows whose limit is used up are hidden; a limited row shows its limit after the text.
        if (!canBeUsed()) {
            uiOption.gameObject.SetActive(false);
            return;
        }
        if (useLimit > 0) {
            uiOption.setDescription(text + " <i><size=20>Limit: " + useLimit + "</size></i>");
        } else { 
            uiOption.setDescription(text);
        }
        uiOption.setButtonText(buttonText);
    }

    public int getUsageCount() {
        // The count key is derived from the url, so options that share a url share one count.
        string key = SecuredData.toBase("action:" + this.url);
        return SecuredData.getSecuredData(key);
    }

    public bool canBeUsed() {
        if (useLimit == 0) {
            return true;
        }
        // With useLimit 3, counts 0, 1 and 2 allow use; after the third click the count is 3 and
        // the option is blocked.
        return getUsageCount() < useLimit;
    }

    public override void onButtonClick(ReceiveOptionUIManager uiOption) {
        if (canBeUsed() == true) {
            // Needs a connection. The use is counted before the url opens, and cases are credited
            // at once only when no verifyURL is set.
            if (Application.internetReachability != NetworkReachability.NotReachable) {
                // Increment 
                SecuredData.increaseSecuredData(SecuredData.toBase("action:" + this.url));
                // Give a box if verify URL wasnt set
                if (verifyURL == string.Empty) {
                    uiOption.transform.GetComponentInParent<CustomCaseOpeningPrepare>().addCases(amount);
                    AnalyticsWrapper.logEvent("caseActionAcquire_" + getParentCustomCase(uiOption).id);
                }
                Application.OpenURL(url);
            } else {
                InfoToast.showToast(Translator.getInstance().getTranslation(Strings.NO_CONNECTION), 2.0f);
            }
        }
    }
}

[Serializable]
public class CoinsReceive : ReceiveOption {

    public int cost;

    public CoinsReceive(ReceiveType type, int cost) {
        this.type = type;
        this.cost = cost;
        this.descriptionIcon = "fa-circle-o";
        this.buttonIcon = "fa-plus-square";
    }

    public override void onCreate(ReceiveOptionUIManager uiOption) {
        uiOption.setDescription(translator.getTranslation(Strings.RECEIVE_BUY_TEXT).Replace("%", cost.ToString()));
        uiOption.setButtonText(translator.getTranslation(Strings.BUY));
    }

    /// <summary>
    /// Buys exactly one case for cost coins; with too few coins nothing is deducted.
    /// </summary>
    public override void onButtonClick(ReceiveOptionUIManager uiOption) {
        RouletteManager manager = RouletteManager.getInstance();
        if (manager.getCoins() >= cost) {
            manager.changeCoins(-cost);
            uiOption.transform.GetComponentInParent<CustomCaseOpeningPrepare>().addCases(1);
            AnalyticsWrapper.logEvent("caseBought_" + getParentCustomCase(uiOption).id);
        } else {
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.WITHDRAW_NOT_ENOUGH), 2.0f);
        }
    }
}
