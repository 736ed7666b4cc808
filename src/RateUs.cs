/*
 * Decides when to ask for an app-store rating and records the answer in PlayerPrefs. The
 * constructor restores the saved state, checkForRate shows the dialog based on that state and the
 * day, and playerRespond stores the chosen button through setState.
 */
using UnityEngine;
using System;

public class RateUs
{
	/// <summary>
	/// PlayerPrefs keys for the saved answer and for the day of year of the last check.
	/// </summary>
	private readonly string state = "rateState";
	private readonly string lastDay = "lastDay";


	private RateState rateState;
	private Translator translator;


	public RateUs()
	{
		translator = Translator.getInstance();
		// Saved values 1, 2 and 3 map to LATER, RATED and NO; any other value, or a missing key
		// (then saved as 0), leaves rateState at the enum's default.
		if (PlayerPrefs.HasKey(state))
		{
			int s = PlayerPrefs.GetInt(state);
			if (s == 1)
			{
				rateState = RateState.LATER;
			}
			else if(s == 2)
			{
				rateState = RateState.RATED;
			}
			else if(s == 3)
			{
				rateState = RateState.NO;			
			}
		}
		else
		{
			PlayerPrefs.SetInt(state, 0);
			PlayerPrefs.Save();
		}
		Debug.Log("RateState: "+rateState);
	}

	private static RateUs instance = null;

	public static RateUs getInstance()
	{
		if (instance == null) {
			instance = new RateUs();
		}
		return instance;
	}


	private void setState(RateState st)
	{
		rateState = st;
		// The enum's integer value is saved, so the constructor's 1/2/3 mapping has to match these
		// values.
		PlayerPrefs.SetInt(state, (int)st);
		PlayerPrefs.Save();
	}

	public void checkForRate()
	{
		Debug.Log("Checking for rate");
		// The first prompt needs more than 100 dropped cases: 100 does not trigger it, 101 does.
		if (rateState == RateState.NOT_YET) 
		{
			if (StatsManager.getInstance().getTotalCasesDropped() > 100) 
			{
				showDialog();
			}
		} 
		else if (rateState == RateState.LATER) 
		{
			// After "later", the dialog comes back on the first check made on a different day of
			// year; the day is written at every check, so the comparison is with the previous
			// check.
			if (PlayerPrefs.GetInt(lastDay) != DateTime.Now.DayOfYear) 
			{
				showDialog();
			}
		}
		PlayerPrefs.SetInt(lastDay, DateTime.Now.DayOfYear);
		PlayerPrefs.Save();
	}

	public void showDialog()
	{
		string message = Translator.getInstance().getTranslation(Strings.RATE_US_TEXT);
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// The % in the translated text is replaced by the store name for the platform.
			message = message.Replace("%", "AppStore");
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			message = message.Replace("%", "GooglePlay");
		}
		else if (PlatformUtils.isWindows()) 
		{
			message = message.Replace ("%", "Windows Store");
		}
		else {
			message = message.Replace ("%", "app market");
		}
		PoqXert.MessageBox.MsgBox.Show(0, message, 
		                              translator.getTranslation(Strings.RATE_US_TITLE), 
		                              PoqXert.MessageBox.MsgBoxButtons.YES_NO_CANCEL, 
		                              PoqXert.MessageBox.MsgBoxStyle.Information, 
		                              new PoqXert.MessageBox.DialogResultMethod(playerRespond), 
		                              false,
		                              translator.getTranslation(Strings.RATE_US_ANSWER_YES),
		                              translator.getTranslation(Strings.RATE_US_ANSWER_LATER),
		                              translator.getTranslation(Strings.RATE_US_ANSWER_NO));
	}

	/// <summary>
	/// YES saves RATED and opens the store, NO saves LATER and CANCEL saves NO; any other button
	/// changes nothing. Every response is logged to analytics as the button's numeric value.
	/// </summary>
	public void playerRespond(int id, PoqXert.MessageBox.DialogResult btn)
	{
		PoqXert.MessageBox.MsgBox.Close();
		if(btn == PoqXert.MessageBox.DialogResult.YES)
		{
			setState(RateState.RATED);
			Debug.Log("Result- rated");
			PlatformUtils.openStore();
		}
		else if(btn == PoqXert.MessageBox.DialogResult.NO)
		{
			setState(RateState.LATER);
			Debug.Log("Result- later");
		}
		else if(btn == PoqXert.MessageBox.DialogResult.CANCEL)
		{
			setState(RateState.NO);
			Debug.Log("Result- never");
		}
		AnalyticsWrapper.logEvent("rateRespond", (float)btn.GetHashCode());
	}
}
