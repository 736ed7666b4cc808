/*
 * Runs one round of an item pool: simulated bots join on a fixed timer, the player may join once
 * with a deposit from the inventory, and the pool is then filled to 25 items before a countdown
 * hands every participant to the draw screen. Each bot, including the player's, goes through
 * addBot, which keeps the bots list, the entry panel, the pool circle, the cached counts and the
 * pool value in step. Once the player joins, FixedUpdate stops adding bots and fillBots takes
 * over. reset clears all round state, and OnEnable calls it when the previous round had a join or
 * had entered its ending phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JackpotManager : MonoBehaviour {
	public GameObject poolCircle;
	public List<JackpotBot> bots = new List<JackpotBot> ();
	public GameObject playerPanel;
	/// <summary>
	/// Target item count for a round; the fill, ending-phase and pool-full checks are all measured
	/// against 25 items.
	/// </summary>
	public readonly int poolSize = 25;
	public Text valueRange;
    public GameObject[] disabledGameobjects;
	/// <summary>
	/// Streak counters are static, so they survive scene reloads and are shared by every instance;
	/// they are read and written only through the loseStreak and winStreak properties.
	/// </summary>
	static int wStreak;
	static int lStreak;

	bool ready;
	bool endingPhase;
	public bool joined;
	SoundPlayer sounds;
	Inventory eq;
	JackpotBot playerBot;
	readonly float minimalBetValue = 10F;
	/// <summary>
	/// Static and writable, so other code can change the limit; OnEnable reads it each time to
	/// build the range label.
	/// </summary>
	public static float maximumBet = 7500F;
	public bool dragonloreAdded;
    public float poolValue;
    /// <summary>
    /// Static copy of bots.Count, refreshed in addBot and cleared in reset, so other classes can
    /// read it without an instance.
    /// </summary>
    public static int botsCount;
	float internalTimer;
	//24h counter
	private static readonly String dailyJackpotsLabel = "todayJackpots";
	private static readonly String todayLabel = "today";
	public static readonly int jackpotDailyLimit = 1000;
	/// <summary>
	/// Loaded by initDate and incremented in joinToPool, which also writes it to PlayerPrefs under
	/// dailyJackpotsLabel.
	/// </summary>
	public static int todayJackpots;

	/// <summary>
	/// Item counts for the first bots of a round, indexed by the current bot count; reset shuffles
	/// it in place before the opening bots are drawn.
	/// </summary>
	List<int> countList = new List<int> {5,5,4,3,2 };
	void Start () {
		ready = true;
		sounds = SoundPlayer.getInstance();
        reset();
		CustomProfile.getInstance ().getAvatar ();
	}

	/// <summary>
	/// GameObject.Find only returns active objects, so this gives null and logs a warning while the
	/// Jackpot screen is hidden.
	/// </summary>
	public static JackpotManager getInstance(){
		GameObject obj = GameObject.Find ("Jackpot");
		if (obj == null) {
			Debug.LogWarning ("Jackpot object is not active!");
			return null;
		}
		return obj.GetComponent<JackpotManager>();
	}

	public static int loseStreak{
		get { return lStreak; }
		set { lStreak = value;}	
	}

	public static int winStreak{
		get { return wStreak; }
		set { wStreak = value;}	
	}
	/// <summary>
	/// Day-based counter: when the stored date matches today's date string the saved count is
	/// loaded, otherwise it is set to 0. When no date is stored yet the count keeps its current
	/// value. The date is always rewritten at the end.
	/// </summary>
	public static void initDate(){
		DateTime t = TimeManager.getInstance().getTime();
		string today = t.ToString("d-MMM-yyyy");
		print("Today is "+today);
		if (PlayerPrefs.HasKey(todayLabel)){
			if (PlayerPrefs.GetString(todayLabel)==today){
				if (PlayerPrefs.HasKey(dailyJackpotsLabel)){
					todayJackpots = PlayerPrefs.GetInt(dailyJackpotsLabel);
				}else{
					todayJackpots = 0;
				}
			}else{
				todayJackpots = 0;
				PlayerPrefs.SetInt(dailyJackpotsLabel,0);
			}
		}
		PlayerPrefs.SetString(todayLabel,today);
		PlayerPrefs.Save();
	}
	/// <summary>
	/// Under FixedUpdate, Time.deltaTime returns the fixed step, so internalTimer advances by game
	/// time and a bot check runs about every 13 seconds until the player joins.
	/// </summary>
	void FixedUpdate(){
		if (gameObject.activeSelf && !joined) {
            if (internalTimer > 13f)
            {
                internalTimer = 0F;
                // Each early bot takes its item count from countList at the current bot index,
                // e.g. with 2 bots present and a shuffled list {4,5,2,5,3} the next bot gets 2
                // items.
                if (getSkinsCount() < 18)
                {
                    addBot(countList[getBotsCount()]);
                }
                else
                {
                    // endingPhase keeps a second coroutine from starting on later ticks; reset
                    // clears it.
                    if (getSkinsCount() >= 18 && !endingPhase)
                    {
                        print("Jackpot: ending phase");
                        endingPhase = true;
                        StartCoroutine(endPhase());
                    }
                }
            }
        }
		internalTimer += Time.deltaTime;
	}

	public IEnumerator endPhase(){
		// The int overload of Random.Range excludes the upper bound, so the wait is 3, 4 or 5
		// seconds.
		yield return new WaitForSeconds(UnityEngine.Random.Range(3, 6));
		// From exactly 19 items a 5-item bot brings the pool to 24, and the next step tops it up
		// with a 1-item bot.
		if (getSkinsCount() == 19) {
			addBot (5);
		}
		yield return new WaitForSeconds(1f);
		if (getSkinsCount() < poolSize) {
			addBot (poolSize - getSkinsCount ());
			List<JackpotBot> list = new List<JackpotBot> ();
			// The empty list means startJackpot skips straight to the announcement and countdown.
			StartCoroutine (startJackpot (list));
		}
	}
		
	void OnEnable(){
		// A finished or ending round is cleared when the screen reopens; a round that is only half
		// filled without the player is kept.
		if (joined || endingPhase) {
			reset ();
		}
		eq = Inventory.getInstance ();
		GameObject mainBtn = transform.GetChild(2).GetChild (1).gameObject;
		mainBtn.transform.GetChild (0).gameObject.GetComponent<Text> ().text = eq.getJackpotList().Count + "";
		gameObject.transform.GetChild (2).GetChild (2).GetChild (0).gameObject.GetComponent<Text> ().text = CurrencyManager.getPrice (eq.getJackpotDepositValue()) + "" + CurrencyManager.getSign ();
		valueRange.text = "Min: " + CurrencyManager.getPrice (minimalBetValue) + CurrencyManager.getSign () + "  Max: " + CurrencyManager.getPrice (maximumBet) + CurrencyManager.getSign ();
		gameObject.transform.GetChild (1).GetChild(0).GetChild (0).GetComponent<Text> ().text = Translator.getInstance().getTranslation(Strings.SHOW_PLAYERS)  +"("+bots.Count+")";
	}
	public void addBot(){
		JackpotBot bot = GetComponent<BotCreator> ().generateBot ();
		addBot (bot);
	}

	public void addBot(int items){
		JackpotBot bot = GetComponent<BotCreator> ().generateBot (items);
        addBot(bot);
	}

	/// <summary>
	/// The player's own bot also passes through here, and because joinToPool sets joined first, the
	/// join toast and the chance label update for it too.
	/// </summary>
	public void addBot(JackpotBot bot){
		bots.Add (bot);
		gameObject.transform.GetChild (1).GetChild(0).GetChild (0).GetComponent<Text> ().text = Translator.getInstance().getTranslation(Strings.SHOW_PLAYERS)  +"("+bots.Count+")";
		playerPanel.GetComponent<BotDisplay> ().addBotPanel (bot);
		updateCircle ();
        botsCount = bots.Count;
		sounds.playContract (1);
		// Any gold-rarity item priced under 30 has its price multiplied by 6. This runs after
		// updateCircle, so the circle's price text was computed from the old price.
		foreach (Skin skin in bot.skins) {
			if (skin.getSkinRarity () == SkinRarity.GOLD && skin.getPrice () < 30F) {
				Debug.LogError ("Bugged knife price. Fixing...");
                skin.setPrice (skin.getPrice () * 6F);
			}
		}

		if (joined) {
			string info = Translator.getInstance().getTranslation(Strings.JACKPOT_JOIN_INFO).Replace("%",bot.getNick());
			InfoToast.showToast (info+" "+CurrencyManager.getPrice(bot.getSkinsValue()) + CurrencyManager.getSign (), 2F);
			transform.GetChild (2).GetChild (3).GetChild (0).GetComponent<Text> ().text = getChanceForBot (playerBot) + "%";
		}
		// poolValue adds up every bot's value as it is added, while getPoolValue recomputes the
		// total from the list and skips bots whose value is not positive.
		poolValue += bot.getSkinsValue ();
        GameObject butList = GameObject.Find("ShowPlayers");
        // The scale-up and the delayed scale-down together take 0.5 seconds; checking isTweening
        // stops rapid joins from stacking pulses.
        if (!LeanTween.isTweening(butList))
        {
            LeanTween.scale(butList, new Vector2(1.25F, 1.25F), 0.25F).setEase(LeanTweenType.easeOutBounce);
            LeanTween.scale(butList, Vector2.one, 0.25F).setEase(LeanTweenType.easeOutBounce).setDelay(0.25F);
        }
    }

	public float getChanceForBot(JackpotBot bot){
		if (bots.IndexOf (bot) > -1) {
			// Share of the pool rounded to two decimals, e.g. a bot worth 50 in a pool of 200
			// gives 25.
			float chance = bot.getSkinsValue () / getPoolValue () * 100F;
			return Mathf.Round (chance * 100F) / 100F;
		} else {
			return 0F;
		}

	}

	public void fillBots(){
		int remaining = poolSize - getSkinsCount ();
		List<JackpotBot> botsToAdd = new List<JackpotBot> ();
		int counter = 0;
		// Bots of 2 to 4 items, never more than still remain, are generated until the items added
		// reach the remaining count, e.g. 7 remaining could become bots of 3 and 4, 1 remaining a
		// 1-item bot, which holds a reserve skin if there is one.
		while (remaining>counter) {
            JackpotBot bot = GetComponent<BotCreator>().generateBot(Mathf.Min(UnityEngine.Random.Range (2, 5), remaining - counter));
            if (bot.skins.Count == 0)
                break;
            counter += bot.skins.Count;
			botsToAdd.Add (bot);
		}
		StartCoroutine (startJackpot(botsToAdd));
	}

	/// <summary>
	/// Bots are revealed 5 seconds apart, then a 2-second pause and a 10-to-1 countdown at one
	/// toast per second run before the player's items leave the inventory and the draw starts.
	/// </summary>
	IEnumerator startJackpot(List<JackpotBot> botsToAdd){
		yield return new WaitForSeconds (1f);
		foreach (JackpotBot bot in botsToAdd) {
			yield return new WaitForSeconds (5);
			addBot (bot);
		}
		print ("Staring Jackpot!");
		InfoToast.showToast (Translator.getInstance ().getTranslation (Strings.JACKPOT_STARTING), 2);
		CasinoSkinDownloader.getInstance ().downloadList ();
		yield return new WaitForSeconds (2f);
		int cd = 10;
		while (cd>0) {
			InfoToast.showToast(cd + "",1);
			cd--;
			yield return new WaitForSeconds (1f);
		}
		showWindow (false);
		// The player's items are removed only at the end of the countdown, and the inventory is
		// saved once after the loop rather than per item.
		if (playerBot != null && joined) {
			int count = 0;
			foreach (Skin s in playerBot.skins) {
				count++;
				eq.removeSkin (s, false);
			}
			eq.saveToFile ();
			print ("Removed " + count + " skins");

		}
		// The inventory value is read after the removal above. The change counts as important when
		// the stake is over a tenth of that value or over 1000.
		if (playerBot != null && (playerBot.getSkinsValue () > 0.1F * Inventory.getInstance ().getInventoryValue () || playerBot.getSkinsValue ()>1000F)) {
			Inventory.getInstance ().CommitImportantEQChange ();
		}
		GetComponent<BotCreator> ().resetReservedAvatars ();
		TabManager.getInstance ().openTab (TabManager.JACKPOT_DRAW);
		GameObject.Find ("roller").GetComponent<JackpotDraw> ().startDraw (bots);
	}

    /// <summary>
    /// Restores the state before a join: it re-enables the controls hidden on joining, empties the
    /// panels and circle, and seeds 0 to 3 opening bots with item counts from the freshly shuffled
    /// countList.
    /// </summary>
    public void reset(){
        bots.Clear();
        botsCount = 0;
		poolValue = 0;
        playerBot = null;
		shuffleCountList ();
		playerPanel.GetComponent<BotDisplay>().clearPanels();
		foreach(GameObject go in disabledGameobjects){
			go.SetActive(true);
		}
		joined = false;
		dragonloreAdded = false;
		endingPhase = false;
    	updateCircle();
        int botsN = UnityEngine.Random.Range(0, 4);
        for (int i = 0; i < botsN; i++) {
            addBot(countList[getBotsCount()]);
        }
    }


    public float getPlayerBet(){
        if (playerBot!=null)return playerBot.getSkinsValue();
        return 0F;
    }

    public JackpotBot getPlayerBot()
    {
        if (playerBot != null) return playerBot;
        return null;
    }
    
    public int getSkinsCount(){
       int counter = 0;
		foreach(JackpotBot bot in bots){
            foreach (Skin skin in bot.skins)
            {
                counter++;
            }
        }
        return counter;
    }

    public float getPoolValue(){
        float total = 0;
        foreach (JackpotBot bot in bots){
            if (bot.getSkinsValue() > 0)
            {
                total += bot.getSkinsValue();
            }
        }
        return total;
    }
    
	public void changeDeposit(){
        eq.eqOpenedFromJackpot = true;
        TabManager.getInstance().openTab(TabManager.INVENTORY);
    }

    public bool isNickAvailable(string nick)
    {
        foreach (JackpotBot bot in bots)
        {
            if (bot.getNick() == nick)
            {
                return false;
            }
        }
        return true;
    }

	/// <summary>
	/// Checks run in order: already joined, offline (which returns to the menu), pool full or closing, more
	/// than 6 deposited items (rejected without a message), and a deposit below the minimum bet.
	/// </summary>
	public void joinToPool(){
		if (joined)
			return;
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			InfoToast.showToast (Translator.getInstance ().getTranslation (Strings.OFFLINE_WARNING), 3);
            TabManager.getInstance().openTab(TabManager.MENU);
            return;
		}

		if (getSkinsCount()>=poolSize || endingPhase) {
			InfoToast.showToast (Translator.getInstance ().getTranslation (Strings.JACKPOT_POOL_FULL), 2);
			return;
		}

		List<Skin> deposit = eq.getJackpotList ();
		if (deposit.Count > 6)
			return;
		
		if (eq.getJackpotDepositValue () < minimalBetValue) {
			string minimalBet = CurrencyManager.getPrice (minimalBetValue)  +"" + CurrencyManager.getSign ();
			InfoToast.showToast (Translator.getInstance ()
				.getTranslation (Strings.JACKPOT_DEPOSIT_TOO_CHEAP)+" "+minimalBet, 2);
			return;
		}
		if (eq.getJackpotDepositValue () > maximumBet-100f) {
			SocialWrapper.getInstance ().unlockAchievement ("ACHIEVEMENT_ID_PLACEHOLDER");
		}
		// joined is set before addBot, so FixedUpdate stops adding timed bots and the player's own
		// join produces the toast.
		joined = true;
		JackpotBot bot = new JackpotBot ();
		bot.setNick (CustomProfile.getInstance().getNick());
        bot.avatar = CustomProfile.getInstance().getAvatar();
		bot.playerDeputy = true;
		foreach (Skin skin in eq.getJackpotList()) {
			bot.addSkin (skin);
		}
		playerBot = bot; 
		addBot (bot);
        // These controls stay hidden until reset turns them back on.
        foreach (GameObject go in disabledGameobjects)
        {
            go.SetActive(false);
        }

		// The chance is checked right after the player's bot is added, while the pool still holds
		// only the earlier bots.
		if (getChanceForBot (bot) > 50F) {
			GetComponent<BotCreator> ().bigBotEnter = true;
		}
		fillBots ();
		// The daily counter is saved at once, so the count persists even if the round never
		// reaches the draw.
		todayJackpots++;
		PlayerPrefs.SetInt(dailyJackpotsLabel,todayJackpots);
		PlayerPrefs.Save();

		StatsManager.getInstance().jackpotEnter(bot.getSkinsValue(),getChanceForBot(bot));
	}

	public void showWindow(bool show){
		if (show) {
			transform.GetChild (4).GetComponent<MenuWindow> ().open ();
            transform.GetChild(4).GetComponent<MenuWindow>().open();
            // Scrolls the entry list back to the top each time the window opens.
            playerPanel.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        } else {
			transform.GetChild (4).GetComponent<MenuWindow> ().close ();
            transform.GetChild(4).GetComponent<MenuWindow>().close();
        }
	}

	public void updateCircle(){
		int counter = getSkinsCount ();
        Image slider = poolCircle.transform.GetChild(0).GetComponent<Image>();
		poolCircle.transform.GetChild (0).GetChild(0).GetComponent<Text> ().text = counter + "/" + poolSize + " " + Translator.getInstance ().getTranslation(Strings.SKINS);
		poolCircle.transform.GetChild (0).GetChild(1).GetComponent<Text> ().text = "~"+CurrencyManager.getPrice(getPoolValue ()) + CurrencyManager.getSign ();
        // Fill is items over poolSize, e.g. 10 items gives 0.4; when the target is below the
        // current fill, as after reset, the bar snaps to 0 before tweening up over one second.
        float val = (float)counter / poolSize;
        if (slider.fillAmount > val)
        {
            slider.fillAmount = 0;
        }
        LeanTween.value(gameObject, slider.fillAmount, val, 1f).
            setEase(LeanTweenType.easeInOutBounce).
                setOnUpdate((float f) => {
                    slider.fillAmount = f;
                    return;
                }).
        setOnComplete(() => {
            return;
        });
    }

	public void updatePrice(float value){
		string str = "~"+CurrencyManager.getPrice(value) + CurrencyManager.getSign ();
		poolCircle.transform.GetChild (0).GetChild(1).GetComponent<Text> ().text = str;
	}

	public int getBotsCount(){
		return bots.Count;
	}

	/// <summary>
	/// Fisher–Yates shuffle in place, so later rounds start from the previous order and the same
	/// five counts.
	/// </summary>
	public void shuffleCountList()
	{
		System.Random rng = new System.Random();
		int n = countList.Count;
		while (n > 1)
		{
			n--;
			int k = rng.Next(n + 1);
			int value = countList[k];
			countList[k] = countList[n];
			countList[n] = value;
		}
	}
}
