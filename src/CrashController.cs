/*
 * Runs a repeating crash-betting round on a Unity UI: a countdown, a multiplier that rises until a
 * random crash point, then the result and a restart. OnEnable starts CrashCoroutine, and each
 * round starts the next one when it ends. The round and the button handlers share the fields
 * currentBet, BetPlaced, CancelAvailable and PrizeWon. AddCoinsToBet sets the stake.
 * BetButtonClick places a bet, cancels it during the countdown, or cashes out while the multiplier
 * rises; PrizeCheck and CancelBet settle the bet. getCrashPoint draws each crash multiplier from
 * HMAC-SHA256 output.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class CrashController : MonoBehaviour {

	//UIs
	public Text AccountBalance;
	public Text Bet;
	public Text RoundState;
	public Text BetButtonText;
	public Transform BetButtons;
	/// <summary>
	/// Recent crash points, newest at index 0; PushNewResult shifts them along.
	/// </summary>
	public Text[] Results;
	public UIMeshLine Plot;
	/// <summary>
	/// Y-axis labels of the plot, rewritten as the multiplier grows.
	/// </summary>
	public Text[] PlotScalesY;
	//

	//Managers
	RouletteManager RM;
	Translator translator;
	StatsManager stats;
	//

	int currentBet;
	/// <summary>
	/// Crash point of the coming round, drawn in Start and again after each crash.
	/// </summary>
	float RandomCrash;
	float CurrentMultiplier = 1;
	/// <summary>
	/// Countdown in seconds, lowered by 0.1 on each tick.
	/// </summary>
	float PreparationWaitTime = 5.0f;
	/// <summary>
	/// Delay per multiplier step; it shrinks by 1% each step so the rise speeds up.
	/// </summary>
	float CurrentWaitTime = 0.1f;

	/// <summary>
	/// True from PlaceBet until PrizeCheck or CancelBet.
	/// </summary>
	bool BetPlaced = false;
	/// <summary>
	/// Allows a refund only until the countdown locks the bet.
	/// </summary>
	bool CancelAvailable = false;
	/// <summary>
	/// Marks a cash-out in this round so the crash does not settle the bet again.
	/// </summary>
	bool PrizeWon = false;

	SoundPlayer sounds;

	IEnumerator CrashCoroutine()
	{
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.OFFLINE_WARNING), 3f);

            // get your money back if you've placed bet
            if (BetPlaced) { CancelBet(); }

            TabManager.getInstance().openTab(TabManager.MENU);

            yield return null;
        }

        // Ready State
        RoundState.color = new Color(151f / 255f, 178f / 255f, 195f / 255f);
		// Resets the labels to 3, 2.5, 2 and so on, in steps of 0.5.
		for(int i = 0; i < PlotScalesY.Length; i++)
		{
			string NewAmmount = (3 - i*0.5f).ToString();
			PlotScalesY[i].text = NewAmmount;
		}
		print("Crash - starting new round");


		AdHub.getInstance().reportInterstitalPlace(15f);

		// While a bet is placed, the button is still interactable on the first tick after the bet,
		// so stats.CrashEnter records the stake once. The same tick disables the button, which
		// removes the cancel option.
		while (PreparationWaitTime > 0)
		{
			LinePoint lp = new LinePoint();
			lp.isPrvCurve = true;
			Plot.points[Plot.points.Count - 1] = lp;
			Plot.color = new Color(151f / 255f, 178f / 255f, 195f / 255f);
			if (BetPlaced)
			{
				if (BetButtonText.GetComponentInParent<Button>().interactable)
					stats.CrashEnter(currentBet);
				BetButtonText.text = translator.getTranslation(Strings.CRASH_BETTING);
				BetButtonText.GetComponentInParent<Button>().interactable = false;
				CancelAvailable = false;
			}
			RoundState.text = translator.getTranslation(Strings.CRASH_NEXTROUND) + " " + PreparationWaitTime.ToString("0.0");
			yield return new WaitForSeconds(0.1f);
			PreparationWaitTime -= 0.1f;
		}
		// A bet placed after this point counts only for the next round, because the crash loop
		// checks this snapshot rather than BetPlaced.
		bool CurrentRoundBetPlaced = BetPlaced;

        // Stops possible currency cheat.
        if (currentBet > 0.1f * RM.getCoins() ||
            currentBet > 0.1f * Mathf.RoundToInt(Inventory.getInstance().getInventoryValue() * AppSettings.coinsInOneEuro))
        {
            Inventory.getInstance().CommitImportantValuesChange();
        }

        // Crash State
        while (CurrentMultiplier < RandomCrash)
		{
			LinePoint lpoint = Plot.points[Plot.points.Count - 1];
			lpoint.point.x += CurrentWaitTime * 65;
			if (lpoint.point.x > 445)
				lpoint.point.x = 445;
			lpoint.point.y = (CurrentMultiplier - 1) * 130;
			if (lpoint.point.y > 270)
				lpoint.point.y = 270;
			lpoint.prvCurveOffset.x = -lpoint.point.x * CurrentWaitTime * 10;
			lpoint.prvCurveOffset.y = -lpoint.point.y;

			Plot.points[Plot.points.Count - 1] = lpoint;
			// Above 3x the labels become multiplier*(1 - i/6); at 6x they read 6.00, 5.00, 4.00
			// and so on.
			if (CurrentMultiplier > 3)
			{
				for (int i = 0; i < PlotScalesY.Length; i++)
				{
					string NewAmmount = (CurrentMultiplier - i * CurrentMultiplier / 6.0f).ToString("0.00");
					PlotScalesY[i].text = NewAmmount;
				}
			}
			RoundState.text = CurrentMultiplier.ToString("0.00") + "x";
			yield return new WaitForSeconds(CurrentWaitTime);
			CurrentMultiplier += 0.01f;
			CurrentWaitTime *= 0.99f;
			CurrentMultiplier = Mathf.Round(CurrentMultiplier * 100f) / 100f;
			if (CurrentRoundBetPlaced && !PrizeWon)
			{
				BetButtonText.GetComponentInParent<Button>().interactable = true;
				// Example: a bet of 40 at 2.37x shows a cash-out of RoundToInt(94.8) = 95.
				BetButtonText.text = translator.getTranslation(Strings.CRASH_CASHOUT) + Environment.NewLine + "@ " + Mathf.RoundToInt(currentBet * CurrentMultiplier).ToString();
			}	
		}
		
		// The stake was already taken in PlaceBet, so a bet that was not cashed out is only
		// reported as lost.
		if (CurrentRoundBetPlaced && !PrizeWon)
		{
			PrizeCheck(false);
		}
		CurrentRoundBetPlaced = false;
		PrizeWon = false;

		// Win State
		SoundPlayer.getInstance().playCrash();
		RoundState.color = new Color(201f / 255f, 48f / 255f, 44f / 255f);
		RoundState.text = translator.getTranslation(Strings.CRASH_CRASHED) + "\n@ " + RandomCrash.ToString("0.00");
		Plot.color = new Color(201f / 255f, 48f / 255f, 44f / 255f);

		PushNewResult(RandomCrash);

		// Resets the round state before the 4 s pause. The next round then runs in a new
		// coroutine, and this one ends.
		PreparationWaitTime = 5.0f;
		RandomCrash = getCrashPoint();
		CurrentMultiplier = 1;
		CurrentWaitTime = 0.1f;

		yield return new WaitForSeconds(4.0f);
		StartCoroutine(CrashCoroutine());

	}

	// Use this for initialization
	void Start () {
		// OnEnable runs before Start, but RandomCrash is only read after the 5 s countdown, so the
		// value set here is in place in time.
		RandomCrash = getCrashPoint();
		for (int i = 0; i < 4; i++)
			PushNewResult(getCrashPoint());
	}

	/// <summary>
	/// Clears the stake and starts a round each time the object is enabled.
	/// </summary>
	void OnEnable () {
		currentBet = 0;
		Bet.text = currentBet.ToString();
		RM = RouletteManager.getInstance();
		AccountBalance.text = RM.getCoins().ToString();
		sounds = SoundPlayer.getInstance();
		translator = Translator.getInstance();
		stats = StatsManager.getInstance();
		StartCoroutine(CrashCoroutine());
	}

	/// <summary>
	/// ids 1 to 4 add 1, 10, 100 or 1000, refusing anything over 10000. id 5 halves with integer
	/// division (7 becomes 3), id 6 doubles, and id 7 takes the whole balance up to 10000. Any
	/// result above the balance is clamped, e.g. balance 250, bet 200, id 3 gives 300, then 250.
	/// </summary>
	public void AddCoinsToBet(int id)
	{
		if (id == 0)
			currentBet = 0;
		else if (id == 1)
		{
			if (currentBet + 1 > 10000)
				InfoToast.showToast(translator.getTranslation(Strings.CRASH_BETLIMIT), 3f);
			else
				currentBet += 1;
		}
		else if (id == 2)
		{
			if (currentBet + 10 > 10000)
				InfoToast.showToast(translator.getTranslation(Strings.CRASH_BETLIMIT), 3f);
			else
				currentBet += 10;
		}
		else if (id == 3)
		{
			if (currentBet + 100 > 10000)
				InfoToast.showToast(translator.getTranslation(Strings.CRASH_BETLIMIT), 3f);
			else
				currentBet += 100;
		}
		else if (id == 4)
		{
			if (currentBet + 1000 > 10000)
				InfoToast.showToast(translator.getTranslation(Strings.CRASH_BETLIMIT), 3f);
			else
				currentBet += 1000;
		}
		else if (id == 5)
			currentBet = currentBet / 2;
		else if (id == 6)
		{
			if (currentBet * 2 > 10000)
				InfoToast.showToast(translator.getTranslation(Strings.CRASH_BETLIMIT), 3f);
			else
				currentBet *= 2;
		}
		else if (id == 7)
		{
			if (RM.getCoins() > 10000)
			{
				InfoToast.showToast(translator.getTranslation(Strings.CRASH_BETLIMIT), 3f);
				currentBet = 10000;
			}
			else
				currentBet = RM.getCoins();
		}
		if (currentBet > RM.getCoins())
		{
			currentBet = RM.getCoins();
			MenuAnimation.bounce(AccountBalance.gameObject, 0.05f);
		}
		Bet.text = currentBet.ToString();
		MenuAnimation.bounce(Bet.gameObject, 0.04f);
		sounds.playContract(1);
	}

	/// <summary>
	/// Leaving is refused while a bet is pending.
	/// </summary>
	public void BackButton()
	{
		if (!BetPlaced)
			TabManager.getInstance().openTab(TabManager.MENU);
		else
			InfoToast.showToast(translator.getTranslation(Strings.CRASH_FINISHBET), 3f);
	}

	public void ExchangeButton()
	{
		if (!BetPlaced)
			TabManager.getInstance().openExchange(2);
		else
			InfoToast.showToast(translator.getTranslation(Strings.CRASH_FINISHBET), 3f);
	}

	void ToggleBetButtons(bool state)
	{
		for (int i = 0; i < BetButtons.childCount; i++)
		{
			BetButtons.GetChild(i).GetComponent<Button>().interactable = state;
		}
	}

	/// <summary>
	/// The parameter shadows the field and is copied into it below. Coins are deducted here, before
	/// the round is decided, and the stake buttons stay locked until settlement.
	/// </summary>
	void PlaceBet(bool CancelAvailable)
	{
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.OFFLINE_WARNING), 3f);
            TabManager.getInstance().openTab(TabManager.MENU);

            return;
        }

        BetPlaced = true;
		RM.changeCoins(-currentBet);
		AccountBalance.text = RM.getCoins().ToString();
		ToggleBetButtons(false);
		this.CancelAvailable = CancelAvailable;
		if (CancelAvailable)
		{
			BetButtonText.text = translator.getTranslation(Strings.CRASH_BETTING) + Environment.NewLine + translator.getTranslation(Strings.CANCEL);
			BetButtonText.GetComponentInParent<Button>().interactable = true;
		}
		else
		{
			BetButtonText.text = translator.getTranslation(Strings.CRASH_BETTING);
			BetButtonText.GetComponentInParent<Button>().interactable = false;
		}
		SoundPlayer.getInstance().playJoin();
	}

	/// <summary>
	/// A win pays the gross amount currentBet*multiplier, because the stake is already gone, and
	/// records only the profit. Example: 40 at 2.37x pays 95 and records 55. A payout above 25% of
	/// the balance or of the inventory value in coins triggers a commit.
	/// </summary>
	void PrizeCheck(bool acquire)
	{
		BetPlaced = false;
		BetButtonText.GetComponentInParent<Button>().interactable = true;
		BetButtonText.text = translator.getTranslation(Strings.CRASH_PLACEBET);
		if (acquire)
		{
			PrizeWon = true;
			RM.changeCoins(Mathf.RoundToInt(currentBet * CurrentMultiplier));
			stats.CrashWinner(Mathf.RoundToInt(currentBet * CurrentMultiplier) - currentBet);
			InfoToast.showToast(translator.getTranslation(Strings.ROULETTE_WON).Replace("%", Mathf.RoundToInt(currentBet * CurrentMultiplier).ToString()), 3f);

            // Forbids from exploiting currency cheats via crash.

            if (Mathf.RoundToInt(currentBet * CurrentMultiplier) > 0.25f * RM.getCoins() ||
                Mathf.RoundToInt(currentBet * CurrentMultiplier) > 0.25f * Mathf.RoundToInt(Inventory.getInstance().getInventoryValue() * AppSettings.coinsInOneEuro))
            {
                Inventory.getInstance().CommitImportantValuesChange();
            }
		}
		else
		{
			PrizeWon = false;
			InfoToast.showToast(translator.getTranslation(Strings.ROULETTE_LOST).Replace("%", currentBet.ToString()), 3f);
		}
		AccountBalance.text = RM.getCoins().ToString();
		currentBet = 0;
		Bet.text = "0";
		ToggleBetButtons(true);
	}

	/// <summary>
	/// Returns the full stake taken by PlaceBet.
	/// </summary>
	void CancelBet()
	{
		CancelAvailable = false;
		BetPlaced = false;
		BetButtonText.GetComponentInParent<Button>().interactable = true;
		BetButtonText.text = translator.getTranslation(Strings.CRASH_PLACEBET);
		RM.changeCoins(Mathf.RoundToInt(currentBet));
		AccountBalance.text = RM.getCoins().ToString();
		ToggleBetButtons(true);
	}

	public void BetButtonClick()
	{
		if (!BetPlaced && currentBet > 0)
		{
			PlaceBet(true);
		}
		else if (BetPlaced)
		{
			if (CancelAvailable)
				CancelBet();
			else
				PrizeCheck(true);
		}
	}

	/// <summary>
	/// Builds a random string of uppercase letters (byte % 26 added to 'A') and hashes it to hex.
	/// That hex is used as the HMAC key for a constant message. The first two result bytes are read
	/// as r in 0..65535, giving floor((6553600 - r)/(65536 - r))/100. So r = 0 gives 1.00, r =
	/// 32768 gives 1.99 and r = 65535 gives 64880.65.
	/// </summary>
	float getCrashPoint()
	{
		StringBuilder TicketNumberBuilder = new StringBuilder();
		
		using (RandomNumberGenerator random = RandomNumberGenerator.Create())
		{
			byte[] randomByte = new byte[1];
			char ch;
			for (int j = 0; j < UnityEngine.Random.Range(10, 30); j++)
			{
				random.GetBytes(randomByte);
				ch = Convert.ToChar(65 + randomByte[0] % 26);
				TicketNumberBuilder.Append(ch);
			}
		}
		string seed = sha256_hash(TicketNumberBuilder.ToString());
		byte[] hmacResult = hmac(Encoding.Default.GetBytes(seed), Encoding.Default.GetBytes("4a2788094b8192dfbd40d22b3f84e2327b0789c49468bbfd6c81fab1a5672321"));
		byte[] resultResult = SubArray(hmacResult, 0, 4);

		float resultInt = BitConverter.ToUInt16(resultResult, 0);
		float pw = Mathf.Pow(2, 16);
		float crash = Mathf.Floor((100 * pw - resultInt) / (pw - resultInt)) / 100;
		return crash;
	}
	/// <summary>
	/// Returns the SHA-256 digest of the UTF-8 bytes as 64 lowercase hex characters.
	/// </summary>
	string sha256_hash(string value)
	{
		StringBuilder Sb = new StringBuilder();

		using (SHA256 hash = SHA256Managed.Create())
		{
			Encoding enc = Encoding.UTF8;
			byte[] result = hash.ComputeHash(enc.GetBytes(value));
			foreach (byte b in result)
				Sb.Append(b.ToString("x2"));
		}

		return Sb.ToString();
	}
	byte[] hmac(byte[] key, byte[] message)
	{
		HMACSHA256 hmac = new HMACSHA256(key);
		return hmac.ComputeHash(message);
	}
	/// <summary>
	/// Array.Copy throws if index + length runs past the end of data.
	/// </summary>
	private static byte[] SubArray(byte[] data, int index, int length)
	{
		var result = new byte[length];
		Array.Copy(data, index, result, 0, length);
		return result;
	}
	/// <summary>
	/// Shifts every entry one slot toward the end, dropping the last, and writes the new result at
	/// the front. Results above 2 are green; 2.00 and below are red.
	/// </summary>
	void PushNewResult(float result)
	{
		for (int i = Results.Length - 1; i > 0; i--)
		{
			Results[i].text = Results[i - 1].text;
			Results[i].color = Results[i - 1].color;
		}
		Results[0].text = result.ToString("0.00");
		if (result > 2)
		{
			Results[0].color = new Color(68f / 255f, 157f / 255f, 68f / 255f);
		}
		else
		{
			Results[0].color = new Color(201f / 255f, 48f / 255f, 44f / 255f);
		}	
	}	
}
