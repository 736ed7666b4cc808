/*
 * Hides the credits panel at start and, when shown, replaces the English role words in its text
 * with translations; once replaced, later showings find no English words left to swap.
 */
using UnityEngine;
using UnityEngine.UI;

using PoqXert.MessageBox;

public class CreditsWindow : MonoBehaviour
{
	private Translator translator;
	// Use this for initialization
	void Start()
	{
		translator = Translator.getInstance();
		show(false);
	}

	public void show(bool b)
	{
		transform.GetChild(0).gameObject.SetActive(b);
		transform.GetChild(1).gameObject.SetActive(b);
		if(b)
		{
			var credTextField = transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<Text>();
			credTextField.text = credTextField.text.Replace("Artist", translator.getTranslation(Strings.CREDITS_ARTIST))
						   .Replace("Assistance", translator.getTranslation(Strings.CREDITS_ASSISTANCE))
						   .Replace("Translators", translator.getTranslation(Strings.CREDITS_TRANSLATORS));
		}
	}
}
