/*
 * Builds the about screen and the support mail. Start appends the translated version label and
 * build version to the header text, and swaps English role words in the credits text for their
 * translations. openPrivacy opens the privacy page only when a network is reachable, and otherwise
 * shows a toast. sendMail gathers device, app and game statistics into a block, gives it an ID
 * made from the current time plus three random letters, and opens the mail client with that block
 * URL-escaped.
 */
using UnityEngine;
using UnityEngine.UI;

using PoqXert.MessageBox;

public class AuthorsTab : MonoBehaviour
{
	private Translator translator;
	// Use this for initialization
	void Start()
	{
		translator = Translator.getInstance();
		// Appends to the text already in the header rather than replacing it, so the header keeps
		// whatever label it starts with.
		transform.GetChild(0).GetComponent<Text>().text += " " + translator.getTranslation(Strings.VERSION) + " " + Application.version;
		var credTextField = transform.GetChild(1).GetChild(1).GetComponent<Text>();
		credTextField.text = credTextField.text.Replace("Artist", translator.getTranslation(Strings.CREDITS_ARTIST))
						   .Replace("Assistance", translator.getTranslation(Strings.CREDITS_ASSISTANCE))
						   .Replace("Translators", translator.getTranslation(Strings.CREDITS_TRANSLATORS))
						   .Replace("Developer", translator.getTranslation(Strings.CREDITS_DEVELOPER));

	}

	public void openPrivacy()
	{
		if(Application.internetReachability != NetworkReachability.NotReachable)
			Application.OpenURL("http://games.example/privacy.html");
		else
			InfoToast.showToast(translator.getTranslation(Strings.NO_CONNECTION), 2f);
	}

	public void sendMail()
	{
		string allowedChars = "ABCDEFGHIJKLMNOPRSTUWXYZQV";
		var time = TimeManager.getInstance().getTime();
		// Random.Range with int bounds excludes the upper bound, so each pick is an index from 0
		// to 25, covering all 26 characters.
		string ticketID = time.ToString("ddMMM-hh.mm.ss.ff-") + allowedChars[UnityEngine.Random.Range(0, 26)] + allowedChars[UnityEngine.Random.Range(0, 26)] + allowedChars[UnityEngine.Random.Range(0, 26)];

		string message = string.Empty;
		message += "---------------------------------\n";
		message += "Ticket Informations. Don't remove or edit this part.\n ";
		message += "Ticket ID: " + ticketID + " . ";
		message += "App version: " + Application.version + " . ";
		message += "Device: " + SystemInfo.deviceModel + " . ";
		message += "System: " + SystemInfo.operatingSystem + " . ";
		message += "Internet: " + Application.internetReachability + " . ";
		message += "Language: " + Application.systemLanguage + " . ";
		message += "Skins amount: " + Inventory.getInstance().getSkins().Count + " . ";
		message += "Cases opened: " + StatsManager.getInstance().getTotalCasesDropped() + " . ";
		// GetTotalMemory returns bytes, so two divisions by 1024 give megabytes to match
		// systemMemorySize; for example 52428800 bytes becomes 50.
		float memory = System.GC.GetTotalMemory(false) / 1024f / 1024f;
		message += "Memory: " + memory + "/" + SystemInfo.systemMemorySize;
		// Bracketed values are, in order, the current jackpot lose streak, jackpots won and
		// jackpots played.
		message += "[" + JackpotManager.loseStreak + "/" + StatsManager.getInstance().getInt(StatsManager.getInstance().jackpotsWon) + "/" + StatsManager.getInstance().getInt(StatsManager.getInstance().jackpotsPlayed) + "]";
		message += "---------------------------------\n";
		message += "Describe your problem here:";
		string mail = "contact@games.example";

		string subject = MyEscapeURL("Case Opener Support. Ticket ID: " + ticketID);

		string body = MyEscapeURL(message);

		Application.OpenURL("mailto:" + mail + "?subject=" + subject + "&body=" + body);
	}

	string MyEscapeURL(string url)
	{
		// EscapeURL encodes spaces as '+', which mail clients show literally in mailto subjects
		// and bodies, so each '+' becomes %20; a literal plus in the input is already encoded as
		// %2B and is left alone.
		return WWW.EscapeURL(url).Replace("+", "%20");
	}
}
