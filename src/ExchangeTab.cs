/*
 * Coin exchange tab that turns the jackpot deposit into roulette coins at the AppSettings rate
 * after a confirmation dialog. The static flags record which screen opened the tab so back() can
 * return there, and are cleared afterward. Any open window under child 2 is closed whenever the
 * tab is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

using PoqXert.MessageBox;

public class ExchangeTab : MonoBehaviour
{
	private RouletteManager rouletteManager;
	private Translator translator;

	static public bool openedFromRoulette = false;
	static public bool openedFromCrash = false;
	// Use this for initialization
	void Start()
	{
		rouletteManager = RouletteManager.getInstance();
		translator = Translator.getInstance();
	}

	void OnEnable()
	{
		refreshCoins();
		if(transform.GetChild(2).GetComponent<MenuWindow>().isOpened())
			transform.GetChild(2).GetComponent<MenuWindow>().close();
	}

	public void changeDeposit()
	{
		Inventory.getInstance().eqOpenedFromExchange = true;
		TabManager.getInstance().openTab(TabManager.INVENTORY);
	}

	public void exchangeToCoins()
	{
		// Rounds deposit value times the rate; with a rate of 100, a 12.34 deposit gives 1234
		// coins. Zero or less sends the player to the inventory to pick a deposit instead.
		int val = Mathf.RoundToInt(Inventory.getInstance().getJackpotDepositValue() * AppSettings.coinsInOneEuro);
		if(val > 0)
		{
			MsgBox.Show(0, translator.getTranslation(Strings.ROULETTE_EXCHANGE).Replace("%", val.ToString()), translator.getTranslation(Strings.WARNING), MsgBoxButtons.YES_NO, MsgBoxStyle.Warning,
				new DialogResultMethod(exchangeDecision), true, translator.getTranslation(Strings.YES), translator.getTranslation(Strings.CANCEL), string.Empty);
		}
		else
		{
			changeDeposit();
		}
	}

	/// <summary>
	/// Callback from the dialog; the box is closed whichever button was pressed.
	/// </summary>
	private void exchangeDecision(int id, DialogResult btn)
	{
		MsgBox.Close();
		if(btn == DialogResult.YES)
		{
			exchangeAccept();
		}
	}

	private void exchangeAccept()
	{
		// Both values are read before the deposit is removed, since quickRemoveDeposit changes
		// them.
		float depositValue = Inventory.getInstance().getJackpotDepositValue();
		float inventoryValue = Inventory.getInstance().getInventoryValue();
		int value = Mathf.RoundToInt(Inventory.getInstance().getJackpotDepositValue() * AppSettings.coinsInOneEuro);
		addCoins(value);
		Inventory.getInstance().quickRemoveDeposit();
		SoundPlayer.getInstance().playResult(false);
		transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<ExchangeButton>().refreshCount();
		refreshCoins();
		if(value > 10000)
		{
			SocialWrapper.getInstance().unlockAchievement("YOUR_GAMBLER_ACHIEVEMENT_ID");
		}
		// Commits only when the deposit exceeded 10% of the inventory value; with an inventory
		// worth 200, a 25 deposit commits and a 15 deposit does not.
		if(depositValue > 0.1f * inventoryValue)
		{
			Inventory.getInstance().CommitImportantValuesChange();
			Inventory.getInstance().CommitImportantEQChange();
		}
	}

	public void addCoins(int count)
	{
		rouletteManager.changeCoins(count);
	}

	public void refreshCoins()
	{
		transform.GetChild(3).GetChild(0).GetComponent<Text>().text = RouletteManager.getInstance().getCoins().ToString();
	}

	public void back()
	{
		if(openedFromRoulette)
		{
			TabManager.getInstance().openDoubleTab();
		}
		else if(openedFromCrash)
		{
			TabManager.getInstance().openCrashTab();
		}
		else
		{
			TabManager.getInstance().openTab(TabManager.MENU);
		}
		// Both flags are reset even when the first one decided the target, so the next opening
		// starts with no origin.
		openedFromRoulette = false;
		openedFromCrash = false;
	}
}
