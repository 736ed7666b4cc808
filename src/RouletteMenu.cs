/*
 * Runs one timed wheel round after another. Update counts rouletteTime down once per second of
 * scaled time, and at zero roll() starts a 5.5 second LeanTween slide of the number strip. The
 * tween's completion calls result(), which pays out, records history and calls refresh() to clear
 * bets and restart the timer bar. joinColor takes each stake from the balance straight away, so
 * result() only ever adds winnings back. skipTime raises Time.timeScale to shorten the wait, and
 * setTime or timeReturn puts it back to 1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class RouletteMenu : MonoBehaviour
{
    /// <summary>
    /// Length of a round in seconds. It is used for both the countdown reset and the duration of
    /// the timer bar tween.
    /// </summary>
    public static int roundTime = 30;
    public Transform itemsGO, balanceGO, historyGO, betGO, colorsGO, timerGO;
    public Transform withdrawPopup;
    public GameObject[] locks;

    private Color red, green, black;

    private RouletteManager roulette;
    private Translator translator;
    private SoundPlayer soundPlayer;

    private List<int> gameHistory = new List<int>();
    private List<int> numbers;
    /// <summary>
    /// sliderTaskID holds the LeanTween id of the timer bar so OnEnable and OnDisable can resume or
    /// pause it.
    /// </summary>
    private int currentBet = 0, lastBet, rouletteTime, sliderTaskID = -1;
    /// <summary>
    /// Collects Time.deltaTime until more than one second has passed. Because deltaTime is scaled,
    /// a timeScale of 3 makes the countdown run three times faster.
    /// </summary>
    private float internalSec;
    private int betRed = 0, betGreen = 0, betBlack = 0;
    private bool rolling = false, initialized = false;
    /// <summary>
    /// Position of a bounce sweep over the ten history balls, cycling from 0 to 19.
    /// </summary>
    private int punchBall = 0;

    private float lastInteractionTime;

    /// <summary>
    /// Counts rounds in a row where only green was bet; roll() resets it otherwise.
    /// </summary>
    private int greenSeries = 0;

    // Use this for initialization
    private void Start()
    {
        rouletteTime = roundTime;

        // Order of numbers on the strip, with 0 to 14 repeated. createWheel makes one field per
        // entry, and roll() only lands on indexes 1 to 15.
        numbers = new List<int>
        {
            11, 4, 10, 5, 9, 6, 8, 7, 0, 14, 1, 13, 2, 12, 3,
            11, 4, 10, 5, 9, 6, 8, 7, 0, 14, 1, 13, 2, 12, 3,
            11, 4, 10, 5, 9, 6, 8, 7, 0, 14, 1, 13, 2, 12, 3,
            11, 4, 10, 5, 9
        };

        red = colorFromRgb(184, 53, 44);
        green = colorFromRgb(39, 174, 96);
        black = colorFromRgb(68, 68, 68);

        rouletteTime = roundTime;
        roulette = RouletteManager.getInstance();
        translator = Translator.getInstance();
        soundPlayer = SoundPlayer.getInstance();
        createWheel();
        showLocks(false);

        createHistory();
        rebuildHistory();
        refresh();

        showBalance(roulette.getCoins());

        showBet(0);
        initialized = true;
    }

    /// <summary>
    /// Clears any pending bet amount whenever the screen is shown. The balance is refreshed only
    /// after Start has run, because roulette is assigned there.
    /// </summary>
    private void OnEnable()
    {
        currentBet = 0;
        showBet();
        updateButtons();

        if (initialized)
            showBalance(roulette.getCoins());

        if (sliderTaskID != -1)
            LeanTween.resume(sliderTaskID);
    }

    private void OnDisable()
    {
        LeanTween.pause(sliderTaskID);
    }

    // Update is called once per frame
    private void Update()
    {
        // Any touch counts as interaction for the idle-ad check below.
        if (Input.touchCount > 0)
            lastInteractionTime = Time.time;

        if (rolling)
            return;

        // The countdown is frozen while the wheel is moving.
        internalSec += Time.deltaTime;

        if (internalSec > 1)
        {
            internalSec = 0;

            rouletteTime--;
            setTime(rouletteTime);

            // With 8 seconds left, an interstitial ad is requested if nobody has touched the
            // screen in the last 10 seconds.
            if (rouletteTime == 8 && Time.time - lastInteractionTime > 10)
            {
                print("Ad for bored player");
                AdHub.getInstance().reportInterstitalPlace(15);
            }

            if (punchBall > 19)
                punchBall = 0;

            // Makes the bounce sweep forward and then back, for example punchBall 10 gives id 9
            // and 19 gives id 0, so ids stay within the 10 history children.
            int id = punchBall;
            if (id > 9)
                id = 19 - punchBall;

            MenuAnimation.bounce(historyGO.GetChild(id).gameObject);

            punchBall++;
        }

        if (rouletteTime <= 0)
        {
            rouletteTime = roundTime;
            roll();
        }
    }

    /// <summary>
    /// While rolling, leaving is refused if any bet is placed or the timer reads under 2. Otherwise
    /// the slide is cancelled and the round is settled at once with Random.Range(1, 13), which is 1
    /// to 12 and so always red or black.
    /// </summary>
    public void back()
    {
        if (rolling)
        {
            if (betBlack > 0 || betRed > 0 || betGreen > 0 || rouletteTime < 2)
            {
                InfoToast.showToast("Rolling...", 1);
                return;
            }
            LeanTween.cancel(itemsGO.gameObject);
            result(Random.Range(1, 13));
            TabManager.getInstance().openTab(TabManager.MENU);
            SoundPlayer.getInstance().stop();
            return;
        }
        TabManager.getInstance().openTab(TabManager.MENU);
    }

    /// <summary>
    /// Clones the first child of itemsGO once for each further entry of numbers, labelling and
    /// colouring each clone. The template child itself is left as it is.
    /// </summary>
    private void createWheel()
    {
        GameObject field = itemsGO.GetChild(0).gameObject;

        for (int i = 1; i < numbers.Count; i++)
        {
            GameObject go = Instantiate(field);
            go.name = "field" + i;
            go.transform.SetParent(field.transform.parent);
            go.transform.localScale = Vector3.one;

            int num = numbers[i];
            go.transform.GetChild(0).GetComponent<Text>().text = num + string.Empty;
            go.GetComponent<RawImage>().color = getColor(getDoubleColor(num));
        }
    }

    /// <summary>
    /// With no network, all stakes are refunded and the screen closes without rolling.
    /// </summary>
    private void roll()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.OFFLINE_WARNING), 3);
            roulette.changeCoins(betRed + betBlack + betGreen);
            refresh();
            timerGO.GetChild(2).gameObject.SetActive(true);
            skipped = false;
            TabManager.getInstance().openTab(TabManager.MENU);
            return;
        }

        rolling = true;

        RectTransform rt = itemsGO.GetComponent<RectTransform>();
        // Resets the strip to its start before each slide, so every tween begins from the same
        // place.
        rt.anchoredPosition = new Vector2(2500, 0);

        int index = Random.Range(1, 16);
        int choosen = numbers[index];

        // Each index step moves the strip 100 units further, plus a random 5 to 94 offset. For
        // example, index 3 with small 50 gives end = -226 - 200 - 50 = -476.
        int main = (index - 1) * 100;
        int small = Random.Range(5, 95);
        int end = -226 - main - small;
        print("Number: " + choosen);

        setBetAlpha(0.6f);
        showLocks(true);

        if (betRed + betBlack + betGreen > 0)
            StatsManager.getInstance().doubleEnter(betRed + betBlack + betGreen);

        // Ten green-only rounds in a row unlock the achievement and restart the count. A round
        // with no bets at all also resets it.
        if (betGreen > 0 && betRed == 0 && betBlack == 0)
        {
            greenSeries++;
            if (greenSeries >= 10)
            {
                SocialWrapper.getInstance().unlockAchievement("ACHIEVEMENT_ID_GREEN_COMBO");
                greenSeries = 0;
            }
        }
        else
            greenSeries = 0;

        LeanTween.move(rt, new Vector3(end, 0, 0), 5.5f)
            .setEase(LeanTweenType.easeOutQuad)
            .setOnComplete(() => result(choosen));

        soundPlayer.playOpening();
    }

    /// <summary>
    /// Settles a round. Red and black pay 2x the stake and green pays 14x. For example, betRed 100
    /// and betGreen 10 on number 0 give won 140 and betted 110, so the toast shows a win of 30. If
    /// no bet was placed, no toast is shown.
    /// </summary>
    private void result(int number)
    {
        gameHistory.Add(number);
        rebuildHistory();

        int betted = betRed + betBlack + betGreen;
        int won = 0;

        DoubleColor color = getDoubleColor(number);

        if (color == DoubleColor.BLACK)
            won += betBlack * 2;
        else if (color == DoubleColor.RED)
            won += betRed * 2;
        else if (color == DoubleColor.GREEN)
            won += betGreen * 14;

        // The balance is read before the payout, so the 25% threshold below is measured against
        // the pre-win balance.
        int balance = roulette.getCoins();
        addCoins(won);

        if (betted == 0)
        {
        }
        else if (won > betted)
        {
            string info = translator.getTranslation(Strings.ROULETTE_WON);
            InfoToast.showToast(info.Replace("%", (won - betted) + string.Empty), 2);
            StatsManager.getInstance().doubleWinner(won - betted);
            soundPlayer.playWin();
        }
        else
        {
            string info = translator.getTranslation(Strings.ROULETTE_LOST);
            InfoToast.showToast(info.Replace("%", (betted - won) + string.Empty), 2);
        }

        refresh();

        // A win above a quarter of that balance, or a quarter of the inventory value in coins,
        // triggers CommitImportantValuesChange.
        if (won > 0.25f * balance || won > 0.25f * Mathf.RoundToInt(Inventory.getInstance().getInventoryValue() * AppSettings.coinsInOneEuro))
            Inventory.getInstance().CommitImportantValuesChange();

        setBetAlpha(1f);
        showLocks(false);
        rolling = false;
        // Re-enables the skip button and allows skipTime again for the next round.
        timerGO.GetChild(2).gameObject.SetActive(true);
        skipped = false;

        // StartCoroutine cannot run on an inactive object, so the delayed ad is requested only
        // while the screen is active.
        if (gameObject.activeSelf)
            StartCoroutine(showAdDelayed(2f));
    }

    public IEnumerator showAdDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        AdHub.getInstance().reportInterstitalPlace(15);
    }

    /// <summary>
    /// Bet totals can be zeroed here without refunding, because joinColor has already taken the
    /// stakes from the balance.
    /// </summary>
    private void refresh()
    {
        betRed = 0;
        betGreen = 0;
        betBlack = 0;

        if (gameObject.activeSelf)
            updateButtons();

        GameObject[] balls = GameObject.FindGameObjectsWithTag("ColorSelection");
        foreach (GameObject ball in balls)
            ball.SetActive(false);

        Image timerImg = timerGO.GetChild(0).GetChild(0).GetComponent<Image>();
        timerImg.fillAmount = 0;

        // Fills the timer image from 0 to 1 over roundTime seconds, then empties it. The id is
        // stored for pausing.
        sliderTaskID = LeanTween.value(timerImg.gameObject, 0, 1, roundTime)
            .setOnUpdate(pos => timerImg.fillAmount = pos)
            .setOnComplete(() => timerImg.fillAmount = 0).id;
    }

    private void updateButtons()
    {
        GameObject.Find("ColorBetRed").GetComponent<Text>().text = betRed + string.Empty;
        GameObject.Find("ColorBetGreen").GetComponent<Text>().text = betGreen + string.Empty;
        GameObject.Find("ColorBetBlack").GetComponent<Text>().text = betBlack + string.Empty;
    }

    /// <summary>
    /// Seeds 11 random results from 0 to 14, so rebuildHistory always has the 10 entries it reads.
    /// </summary>
    private void createHistory()
    {
        System.Random r = new System.Random();
        for (int i = 0; i < 11; i++)
            gameHistory.Add(r.Next(0, 15));
    }

    private void setTime(int t)
    {
        timerGO.GetChild(1).GetComponent<Text>().text = t + "s";

        // At 5 seconds left the skip button hides and time speed returns to normal, which ends any
        // skip early.
        if (rouletteTime == 5)
        {
            timerGO.GetChild(2).gameObject.SetActive(false);
            Time.timeScale = 1;
        }

        if (rouletteTime < 4 && rouletteTime > 0)
        {
            MenuAnimation.bounce(timerGO.GetChild(0).gameObject);
            soundPlayer.playTime();
        }
    }

    /// <summary>
    /// Button ids: 0 clears, 1 to 4 add 1, 10, 100 or 1000, 5 halves using integer division (7
    /// becomes 3), 6 doubles and 7 takes the whole balance.
    /// </summary>
    public void changeBet(int id)
    {
        if (rolling)
            return;
        if (id == 0)
            currentBet = 0;
        else if (id == 1)
            currentBet += 1;
        else if (id == 2)
            currentBet += 10;
        else if (id == 3)
            currentBet += 100;
        else if (id == 4)
            currentBet += 1000;
        else if (id == 5)
            currentBet /= 2;
        else if (id == 6)
            currentBet *= 2;
        else if (id == 7)
            currentBet = roulette.getCoins();

        // Caps the bet at the balance. For example, a balance of 500 with a bet of 300 doubled to
        // 600 becomes 500, and the balance bounces.
        if (currentBet > roulette.getCoins())
        {
            currentBet = roulette.getCoins();
            MenuAnimation.bounce(balanceGO.gameObject, 0.05f);
        }

        showBet(currentBet);

        MenuAnimation.bounce(betGO.GetChild(0).gameObject, 0.04f);
        soundPlayer.playContract(1);
    }

    private bool skipped = false;

    /// <summary>
    /// Speeds time up threefold, once per round, and only while more than 5 seconds remain.
    /// </summary>
    public void skipTime()
    {
        if (skipped)
            return;
        if (rolling)
            return;
        if (rouletteTime <= 5)
            return;

        MenuAnimation.bounce(timerGO.GetChild(0).gameObject);
        soundPlayer.playTime();
        skipped = true;
        Time.timeScale = 3;
        timerGO.GetChild(2).gameObject.SetActive(false);
        StartCoroutine(timeReturn());
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so at timeScale 3 this restores normal speed after about
    /// 4 real seconds.
    /// </summary>
    private IEnumerator timeReturn()
    {
        yield return new WaitForSeconds(12);
        Time.timeScale = 1;
    }

    public void changeDeposit()
    {
        Inventory.getInstance().eqOpenedFromRoulette = true;
        TabManager.getInstance().openTab(TabManager.INVENTORY);
    }

    /// <summary>
    /// Converts the jackpot deposit value to coins with AppSettings.coinsInOneEuro, rounded, and
    /// asks for confirmation. If it is worth nothing, the deposit screen opens instead.
    /// </summary>
    public void exchangeToCoins()
    {
        int exCoins = Mathf.RoundToInt(Inventory.getInstance().getJackpotDepositValue() * AppSettings.coinsInOneEuro);

        if (exCoins > 0)
        {
            PoqXert.MessageBox.MsgBox.Show(0, translator.getTranslation(Strings.ROULETTE_EXCHANGE).Replace("%", exCoins.ToString())
                , translator.getTranslation(Strings.WARNING),
                PoqXert.MessageBox.MsgBoxButtons.YES_NO,
                PoqXert.MessageBox.MsgBoxStyle.Warning,
                exchangeDecision, true, translator.getTranslation(Strings.YES), translator.getTranslation(Strings.CANCEL), string.Empty);
        }
        else
            changeDeposit();
    }

    private void exchangeDecision(int id, PoqXert.MessageBox.DialogResult btn)
    {
        PoqXert.MessageBox.MsgBox.Close();
        if (btn == PoqXert.MessageBox.DialogResult.YES)
            exchangeAccept();
    }

    /// <summary>
    /// Recomputes the value when the exchange is confirmed rather than reusing the amount shown in
    /// the dialog. Over 10000 coins unlocks an achievement.
    /// </summary>
    private void exchangeAccept()
    {
        int exCoins = Mathf.RoundToInt(Inventory.getInstance().getJackpotDepositValue() * AppSettings.coinsInOneEuro);
        addCoins(exCoins);
        Inventory.getInstance().quickRemoveDeposit();
        soundPlayer.playResult(false);

        if (exCoins > 10000)
            SocialWrapper.getInstance().unlockAchievement("ACHIEVEMENT_ID_HEALTHY_INCREASE");
    }

    /// <summary>
    /// Dims the bet amount, at 0.6 while rolling, keeping its fixed light grey colour.
    /// </summary>
    public void setBetAlpha(float alpha)
    {
        betGO.GetChild(0).GetComponent<Text>().color = new Color(0.909f, 0.9215f, 0.9411f, alpha);
    }

    /// <summary>
    /// The checks run in order: network, bet not above the balance, no negative amounts, and a
    /// total stake of at most 150000. Only then is a zero bet or a rolling wheel ignored. Colour 0
    /// is red, 1 is green and 2 is black.
    /// </summary>
    public void joinColor(int color)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.OFFLINE_WARNING), 3);
            TabManager.getInstance().openTab(TabManager.MENU);
            return;
        }

        if (currentBet > roulette.getCoins())
        {
            currentBet = 0;
            return;
        }
        else if (currentBet < 0 || betBlack < 0 || betGreen < 0 || betRed < 0)
        {
            currentBet = 0;
            betBlack = 0;
            betGreen = 0;
            betRed = 0;
            showBet();
            return;
        }
        else if (currentBet + betRed + betGreen + betBlack > 150000)
        {
            currentBet = 0;
            showBet();
            InfoToast.showToast("Max total bet: 150 000 coins", 3);
            return;
        }

        if (rolling || currentBet == 0)
            return;

        if (color == 0)
        {
            betRed += currentBet;
            GameObject go = GameObject.Find("ColorBetRed");
            go.GetComponent<Text>().text = betRed + string.Empty;
            MenuAnimation.bounce(go);
            // Turns on the first FlashingElement under the bet's parent, including inactive ones,
            // to mark that colour as chosen.
            go.transform.parent.GetComponentsInChildren<FlashingElement>(true)[0].gameObject.SetActive(true);
        }
        else if (color == 1)
        {
            betGreen += currentBet;
            GameObject go = GameObject.Find("ColorBetGreen");
            go.GetComponent<Text>().text = betGreen + string.Empty;
            MenuAnimation.bounce(go);
            go.transform.parent.GetComponentsInChildren<FlashingElement>(true)[0].gameObject.SetActive(true);
        }
        else if (color == 2)
        {
            betBlack += currentBet;
            GameObject go = GameObject.Find("ColorBetBlack");
            go.GetComponent<Text>().text = betBlack + string.Empty;
            MenuAnimation.bounce(go);
            go.transform.parent.GetComponentsInChildren<FlashingElement>(true)[0].gameObject.SetActive(true);
        }

        int lastBet = currentBet;
        // Balance is read before the deduction. A stake above 10% of it, or 10% of the inventory
        // value in coins, triggers CommitImportantValuesChange.
        int balance = RouletteManager.getInstance().getCoins();

        addCoins(-currentBet);
        currentBet = 0;
        showBet(0);

        if (lastBet > 0.1f * balance || lastBet > 0.1f * Mathf.RoundToInt(Inventory.getInstance().getInventoryValue() * AppSettings.coinsInOneEuro))
            Inventory.getInstance().CommitImportantValuesChange();

        soundPlayer.playJoin();
    }

    public void showLocks(bool b)
    {
        foreach (GameObject go in locks)
            go.SetActive(b);
    }

    #region balance/bet

    private void showBalance(int coins)
    {
        balanceGO.GetComponent<Text>().text = "<color=#e8ebf0>" + coins + "</color>";
    }

    private void showBet(int coins)
    {
        betGO.GetChild(0).GetComponent<Text>().text = coins + string.Empty;
    }

    private void showBet()
    {
        showBet(currentBet);
    }

    #endregion balance/bet

    #region history

    /// <summary>
    /// Shows the last 10 results, with the newest in child 9 and older ones going down to child 0.
    /// </summary>
    private void rebuildHistory()
    {
        for (int i = 0; i < 10; i++)
        {
            int number = gameHistory[gameHistory.Count - 1 - i];
            Transform child = historyGO.GetChild(9 - i);
            child.GetComponent<Image>().color = getColor(getDoubleColor(number));
            child.GetChild(0).GetComponent<Text>().text = number + string.Empty;
        }
    }

    #endregion history

    #region helpers

    private Color colorFromRgb(int r, int g, int b)
    {
        return new Color(rgbToFloat(r), rgbToFloat(g), rgbToFloat(b));
    }

    /// <summary>
    /// Maps a 0–255 channel to 0–1, for example 184 becomes about 0.72.
    /// </summary>
    private float rgbToFloat(int v)
    {
        return (float)v / 255;
    }

    #endregion helpers

    public void openWithdrawWindow()
    {
        // Opens only when online and when CasinoSkinDownloader reports more than 22 entries;
        // otherwise a no-connection toast is shown.
        if (Application.internetReachability != NetworkReachability.NotReachable && CasinoSkinDownloader.getInstance().getListSize() > 22)
            withdrawPopup.GetComponent<MenuWindow>().open();
        else
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.NO_CONNECTION), 2);
    }
	
	/// <summary>
	/// Every balance change goes through here so the displayed balance stays in step with
	/// RouletteManager.
	/// </summary>
	public void addCoins(int count) {

		roulette.changeCoins(count);
		showBalance(roulette.getCoins());
	}
	
	/// <summary>
	/// 1 to 7 is red and 8 to 14 is black. Every other value, including 0, counts as green.
	/// </summary>
	public DoubleColor getDoubleColor(int v)
	{
		if(v >= 1 && v <= 7)
			return DoubleColor.RED;
		if(v >= 8 && v <= 14)
			return DoubleColor.BLACK;
		
		return DoubleColor.GREEN;
	}
	
	public Color getColor(DoubleColor doublecolor) {
		
		if(doublecolor == DoubleColor.RED)
			return red;
		if(doublecolor == DoubleColor.BLACK)
			return black;
		
		return green;
	}
}
