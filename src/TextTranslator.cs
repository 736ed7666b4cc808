/*
 * Sets the sibling Text to the translation of enumString on Start or whenever updateText is
 * called. The colon, upper-casing and fixed suffix are applied in that order.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Text))]
public class TextTranslator : MonoBehaviour {
    public Strings enumString;
    public bool addColon = false;
    public bool upperCase = false;
    public string endingFixedText = string.Empty;

    void Start()
    {
        updateText();
    }

    public void updateText()
    {
        string text = Translator.getInstance().getTranslation(enumString);

        if(enumString == Strings.WATCH_AD)
            text = Translator.getInstance().getTranslation(Strings.WATCH_AD).Replace("%", MysteryOpeningPrepare.casesInReward.ToString());

        if (addColon)
            text = text + ":";
        if (upperCase)
            text = text.ToUpper();
        if (endingFixedText != string.Empty)
        {
            text = text + endingFixedText;
        }

        GetComponent<Text>().text = text;
    }

}
