/*
 * Keeps player statistics and settings in PlayerPrefs under the string keys declared as fields.
 * Gameplay events report here: they bump counters, record the highest bets, award experience and
 * forward results to leaderboards, achievements and analytics. Win counts live in SecuredData,
 * seeded once from the older PlayerPrefs value. Start copies saved sound, animation, notification
 * and page-size settings into AppSettings and the UI toggles, and fetches the translator, level
 * system and social wrapper that later calls depend on.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsManager : MonoBehaviour {

	private Translator translator;
	/// <summary>
	/// These labels are PlayerPrefs keys; some also serve as SecuredData keys or analytics event
	/// names.
	/// </summary>
	readonly public string soundlabel = "settings_sound";
	readonly public string animationlabel = "settings_animation";
	readonly public string caselabel = "cases_opened";
	readonly public string stattraklabel = "stattraks_dropped";
	readonly public string moneySpend = "money_spend";
	readonly public string moneyEarned = "money_earned";
	readonly public string contractsCreated = "contracts_created";
	readonly public string jackpotsPlayed = "jackpotsPlayed";
	readonly public string jackpotsWon = "jackpotsWon";
	readonly public string doublesPlayed = "doublesPlayed";
	readonly public string doublesWon = "doublesWon";
	readonly public string crashPlayed = "crashPlayed";
	readonly public string crashWon = "crashWon";
	readonly public string highestBet = "highestBet";
	readonly public string highestDoubleBet = "highestDoubleBet";
	readonly public string highestCrashBet = "highestCrashBet";
	readonly public string tradesCount = "tradesCount";
	readonly public string notificationsSet = "notificationsSet";
	readonly public string notificationsLabel = "notifications";
    readonly public string tutorial = "tutorial";
    private LevelSystem levelsystem;
    readonly public string itemsOnPageLabel = "itemsOnPage";

    /// <summary>
    /// Caches only a true result, so until the tutorial is completed every check reads PlayerPrefs
    /// again.
    /// </summary>
    private bool tempTut = false;

	public Toggle soundtoggle;
	public Toggle animationToggle;
	public Toggle notificationsToggle;
	[HideInInspector]
	public bool notifications;
    private SocialWrapper socialWrapper;

    // Use this for initialization
    void Start () {

        PlayerPrefs.SetString("vrsnCode", Application.version);

		AppSettings.sound = isSound();
		soundtoggle.isOn = AppSettings.sound;
		AppSettings.inventoryAnimation = isAnimated();
		animationToggle.isOn = AppSettings.inventoryAnimation;
		// The notification toggle is touched only after the player has answered the notification
		// prompt; otherwise it keeps its scene value.
		if (PlayerPrefs.HasKey (notificationsSet)) {
			notifications = getNotifications();
			notificationsToggle.isOn = notifications;
		}
        AppSettings.itemsOnPage = getItemsOnPage();

        this.translator = Translator.getInstance();
        this.levelsystem = LevelSystem.getInstance();
        // Event methods use these references, so they must not be called before Start has run.
        this.socialWrapper = SocialWrapper.getInstance();

        PlayerPrefs.Save();
    }

    public static StatsManager getInstance(){
		// Searches the scene for the GameManager object on every call rather than caching it.
		return GameObject.Find ("GameManager").GetComponent<StatsManager> ();
	}

	public void addCaseOpened(Case cs){
		// Each case type gets its own counter, keyed by its formatted name plus "_opened".
		string label = cs.getNameFormat() + "_opened";
		int aux = PlayerPrefs.GetInt (label);
		aux++;
		PlayerPrefs.SetInt (label, aux);


		int globalCaseOpened = getInt(caselabel);
		globalCaseOpened++;
		PlayerPrefs.SetInt(caselabel, globalCaseOpened);
		// Every freeMysteryDelay-th case opened in total adds a free mystery case; with a delay of
		// 10, the 10th and 20th cases qualify.
		if(globalCaseOpened % MysteryOpeningPrepare.freeMysteryDelay == 0)
			MysteryOpeningPrepare.addAdditionalCase();

		PlayerPrefs.SetFloat(moneySpend, (getFloat(moneySpend) + cs.keyPrice));
		PlayerPrefs.Save();

		socialWrapper.postToLeaderboard("GPGS_LEADERBOARD_CASES_OPENED_ID", globalCaseOpened);
        if (cs.souvenir) socialWrapper.increaseAchievement("GPGS_ACHIEVEMENT_OPERATOR_ID");
        else if (cs.shortName == "mysteryCase") socialWrapper.increaseAchievement("GPGS_ACHIEVEMENT_COLLECTOR_ID");

		AnalyticsWrapper.logEvent(("opened_" + cs.shortName));
	}

	public void reportDrop(Skin skin, Case cs){
		// The key comes from the lowercase rarity name, matching getDroppedByRarity.
		string label = "dropped_" + skin.getSkinRarity().ToString().ToLower();
		PlayerPrefs.SetInt (label, getInt(label) + 1);
		if (skin.isStatTrak()) {
			PlayerPrefs.SetInt(stattraklabel, getInt(stattraklabel) + 1);
		}
		PlayerPrefs.Save();

				
				// Experience grows with rarity: 1 below violet, then 3, 5, 15 and 40 for violet,
				// pink, red and gold; any rarity matched by no branch adds nothing.
				if(skin.getSkinRarity() < SkinRarity.VIOLET){
					levelsystem.addExp(1);
				}
				else if(skin.getSkinRarity() == SkinRarity.VIOLET){
					levelsystem.addExp(3);
				}
				else if(skin.getSkinRarity() == SkinRarity.PINK){
					levelsystem.addExp(5);
				}
				else if(skin.getSkinRarity() == SkinRarity.RED){
					levelsystem.addExp(15);
				}
				else if(skin.getSkinRarity() == SkinRarity.GOLD){
					levelsystem.addExp(40);
				}
	}

    public void jackpotWinner(float value)
    {
        levelsystem.addExp(5);
        socialWrapper.unlockAchievement("GPGS_ACHIEVEMENT_THAT_PAYDAY_ID");
        AnalyticsWrapper.logEvent("jackpotWinner", value);
        // A SecuredData value of 0 is treated as never initialized and is seeded from the
        // PlayerPrefs count. Example: a stored count of 4 seeds 4, the leaderboard receives 5, and
        // SecuredData is then asked to increase its value.
        int winOffset = SecuredData.getSecuredData(jackpotsWon);
        if (winOffset == 0)
        {
            winOffset = getInt(jackpotsWon);
            SecuredData.setSecuredData(jackpotsWon, winOffset);
        }
        int winCount = ++winOffset;
        SecuredData.increaseSecuredData(jackpotsWon);
        socialWrapper.postToLeaderboard("GPGS_LEADERBOARD_JACKPOT_WINS_ID", winCount);
        
    }

    public void jackpotEnter(float value, float chances)
    {
        PlayerPrefs.SetInt(jackpotsPlayed, (getInt(jackpotsPlayed) + 1));
        // The highest jackpot bet is kept as a running maximum, overwritten only by a strictly
        // larger bet.
        if (value > getHighestBet())
        {
            PlayerPrefs.SetFloat(highestBet, value);
        }
        PlayerPrefs.Save();
        levelsystem.addExp(1);
        AnalyticsWrapper.logEvent("jackpotEnter", value);
        AnalyticsWrapper.logEvent("jackpotEnterChances", chances);
    }

    public void doubleEnter(float value)
    {
        PlayerPrefs.SetInt(doublesPlayed, (getInt(doublesPlayed) + 1));
        if (value > getHighesDoubleBet())
        {
            PlayerPrefs.SetFloat(highestDoubleBet, value);
        }
        PlayerPrefs.Save();
        levelsystem.addExp(1);
        AnalyticsWrapper.logEvent(doublesPlayed, value);
    }

    public void doubleWinner(float value)
    {
        levelsystem.addExp(3);
        socialWrapper.unlockAchievement("GPGS_ACHIEVEMENT_KNOW_WHEN_TO_FOLD_ID");
        AnalyticsWrapper.logEvent(doublesWon, value);
        int winOffset = SecuredData.getSecuredData(doublesWon);
        if (winOffset == 0)
        {
            winOffset = getInt(doublesWon);
            SecuredData.setSecuredData(doublesWon, winOffset);
        }
        int winCount = ++winOffset;
        SecuredData.increaseSecuredData(doublesWon);
        socialWrapper.postToLeaderboard("GPGS_LEADERBOARD_DOUBLE_WINS_ID", winCount);
    }

    public void CrashEnter(float value)
    {
        PlayerPrefs.SetInt(crashPlayed, (getInt(crashPlayed) + 1));
        if (value > getHighesCrashBet())
        {
            PlayerPrefs.SetFloat(highestCrashBet, value);
        }
        PlayerPrefs.Save();
        levelsystem.addExp(1);
        AnalyticsWrapper.logEvent(crashPlayed, value);
    }

    public void CrashWinner(float value)
    {
        levelsystem.addExp(3);
        AnalyticsWrapper.logEvent(crashWon, value);
        // Uses the same seeding from PlayerPrefs as the other win counters, but posts nothing to a
        // leaderboard.
        int winOffset = SecuredData.getSecuredData(crashWon);
        if (winOffset == 0)
        {
            winOffset = getInt(crashWon);
            SecuredData.setSecuredData(crashWon, winOffset);
        }
        int winCount = winOffset++;
        SecuredData.increaseSecuredData(crashWon);
    }

	public void tradeCompleted(int itemsCount){
		PlayerPrefs.SetInt(tradesCount, (getInt(tradesCount) + 1));
		PlayerPrefs.Save();
        AnalyticsWrapper.logEvent(tradesCount, itemsCount);
		socialWrapper.unlockAchievement ("GPGS_ACHIEVEMENT_THE_FIRM_ID");
	}

	public int getTradesCount(){
		return getInt(tradesCount);
	}

	public void reportContract(SkinRarity r){
		PlayerPrefs.SetInt(contractsCreated, (getInt(contractsCreated) + 1));
		PlayerPrefs.Save();
		// The analytics value is the rarity enum's hash code.
		AnalyticsWrapper.logEvent ("contractCreated", r.GetHashCode());
	}

	public int getDroppedByRarity(SkinRarity r){
		string label = "dropped_" + r.ToString().ToLower();
		return getInt (label);
	}

	public int getTotalCasesDropped(){
		return getInt(caselabel);
	}

	public float getHighestBet(){
		return getFloat (highestBet);
	}

	public float getHighesDoubleBet(){
		return getFloat (highestDoubleBet);
	}

	public float getHighesCrashBet(){
		return getFloat (highestCrashBet);
	}

    public int getItemsOnPage(){
        int count = getInt(itemsOnPageLabel, 10);
        // A stored 0 passes this check because 0 % 5 is 0, so it is returned as is.
        if(count % 5 != 0) return 10;   //when for example 18 items are on page, open new page with 10 and normal items too
        return count;
    }

    public void setItemsOnPage(int items){
        print("Setting items count to "+items);
        PlayerPrefs.SetInt(itemsOnPageLabel, items);
        PlayerPrefs.Save();
        AppSettings.itemsOnPage = items;
    }

	public void addMoneyEarned(float cash){
		PlayerPrefs.SetFloat(moneyEarned, (getFloat(moneyEarned) + cash));
		PlayerPrefs.Save();
	}

	public int getInt(string label){
        return getInt(label, 0);
	}

    /// <summary>
    /// Reading a missing key also creates it with the default and saves, so lookups have the side
    /// effect of writing PlayerPrefs.
    /// </summary>
    public int getInt(string label, int defValue)
    {
        if (PlayerPrefs.HasKey(label))
        {
            return PlayerPrefs.GetInt(label, defValue);
        }
        else
        {
            PlayerPrefs.SetInt(label, defValue);
            PlayerPrefs.Save();
            return defValue;
        }
    }

	/// <summary>
	/// Works like getInt with a fixed default of 0.
	/// </summary>
	public float getFloat(string label){
		if (PlayerPrefs.HasKey(label)) {
			return PlayerPrefs.GetFloat (label);
		} else {
			PlayerPrefs.SetFloat(label, 0);
			PlayerPrefs.Save();
			return 0;
		}
	}

	public int getCaseOpened(Case cs){
		string label = cs.getNameFormat() + "_opened";
		if (PlayerPrefs.HasKey (label)) {
			return PlayerPrefs.GetInt (label);
		} else {
			PlayerPrefs.SetInt(label, 0);
			PlayerPrefs.Save();
			return 0;
		}
	}

    public bool isTutorialCompleted(){
        if(tempTut) return true;
        bool value = getBool(tutorial);
        tempTut = value;
        return value;
    }

    public void setTutorialCompleted(){
        setBool(tutorial, true);
        tempTut = true;
    }

	public void setBool(string label, bool value){
		int aux = 0;
		if (value) {
			aux = 1;
		}
		PlayerPrefs.SetInt (label, aux);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Unlike getInt, a missing key is not written; any stored value other than 1 reads as false.
	/// </summary>
	public bool getBool(string label, bool defaultValue){
		if (PlayerPrefs.HasKey (label)) {
			int aux = PlayerPrefs.GetInt(label);
			if(aux == 1){	return true;		}
			else{	return false;		}
		} else {
			return defaultValue;
		}
	}

	public bool getBool(string label){
		return getBool (label, false);
	}

	public void setNotifications(bool b){
        OneSignal.SetSubscription(b); //set flag for future onesignal pushes generation
        setBool(notificationsLabel, b);
		// The notificationsSet key is stored even when b is false, because only its presence
		// matters to checkNotification and Start.
		setBool(notificationsSet, b);
		print ("Setting Notifications to " + b);
        notifications = b;
		notificationsToggle.isOn = b;
	}

	public void checkNotification(){
		// The prompt appears only while no answer has been stored, and its result arrives in
		// reminderDecision.
		if (!PlayerPrefs.HasKey (notificationsSet)) {
			print ("notyfikacje nie zostaly okreslone");
			string question = translator.getTranslation(Strings.REMINDER_QUESTION);
			PoqXert.MessageBox.MsgBox.Show(0, question, translator.getTranslation(Strings.NOTIFICATIONS),
			                               PoqXert.MessageBox.MsgBoxButtons.YES_NO, PoqXert.MessageBox.MsgBoxStyle.Question, reminderDecision,
                                           true, translator.getTranslation (Strings.YES), translator.getTranslation (Strings.NO), "");
		} else {
			print ("notyfikacje zostaly juz okreslone");
		}
	}

	public void reminderDecision(int id, PoqXert.MessageBox.DialogResult btn){
		PoqXert.MessageBox.MsgBox.Close ();
		// A result that is neither YES nor NO stores nothing, so the prompt appears again on the
		// next check.
		if (btn == PoqXert.MessageBox.DialogResult.YES) {
			setNotifications(true);
			MysteryOpeningPrepare.getInstance().showNotification();
		} else if (btn == PoqXert.MessageBox.DialogResult.NO) {
			setNotifications(false);
		}
	}

	public bool getNotifications(){
		if (PlayerPrefs.HasKey (notificationsLabel)) {
			int aux = PlayerPrefs.GetInt(notificationsLabel);
			if(aux == 1){ return true; }
			else{ return false; }
		}
		else{ 
		    // A missing key is stored as -1 to mark it as unanswered; since only 1 reads as true,
		    // -1 is reported as false.
		    PlayerPrefs.SetInt(notificationsLabel, -1);
		    print("Setting Notifications to "+-1);
            PlayerPrefs.Save();
            return false;
        }
	}

	public void setSound(bool b){
		AppSettings.sound = b;
		setBool (soundlabel, b);
	}

	public bool isSound(){
		// Sound and animation default to on when no setting has been saved yet.
		return getBool (soundlabel, true);
	}

	public void setAnimation(bool b){
		AppSettings.inventoryAnimation = b;
		setBool (animationlabel, b);
	}

	public bool isAnimated(){
		return getBool (animationlabel, true);
	}

}
