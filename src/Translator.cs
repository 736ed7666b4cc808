/*
 * Loads interface translations once on enable, using the saved language name or else the system
 * language, into a dictionary keyed by the Strings enum. setLanguage reads the matching bundled
 * text asset, stores the choice in PlayerPrefs, falls back to English when no asset matches, and
 * then makes every TextTranslator under the Canvas redraw. Other code reaches the component
 * through getInstance and reads text with getTranslation, which returns the enum name for any
 * missing entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Translator : MonoBehaviour
{
    bool ready;
    public Dictionary<Strings, string> strings = new Dictionary<Strings,string>();
    SystemLanguage language = SystemLanguage.English;
    readonly string langTag = "lang";

    [Header("Languages")]
    public List<TextAsset> langAssets = new List<TextAsset>(); 

    void OnEnable()
    {
        // The flag keeps the seeding and loading to the first enable, so disabling and re-enabling
        // the component does not add duplicate keys.
        if(ready == false)
        {
            // Seeds every key with its own enum name. These entries survive only if no language
            // asset is found, because a successful load clears the dictionary.
            foreach (Strings str in Enum.GetValues(typeof(Strings)))
            {
                strings.Add(str, str.ToString());
            }
            if(PlayerPrefs.HasKey(langTag))
            {
                // The stored value is the enum name written by setLanguage, such as "Polish",
                // which resolves back through its lowercased English name.
                this.setLanguage(resolveLang(PlayerPrefs.GetString(langTag)));
            }
            else
            {
                this.setLanguage(Application.systemLanguage);
            }
            ready = true;
        }
    }

    public SystemLanguage resolveLang(String name)
    {
        // Matching ignores case, and any unrecognised name resolves to English.
        name = name.ToLower();
        if(name == "english")
        {
            return SystemLanguage.English;
        }
        if(name == "polish" || name == "polski")
        {
            return SystemLanguage.Polish;
        }

        if(name == "german" || name == "deutsch")
        {
            return SystemLanguage.German;
        }
        if (name == "russian" || name == "русский")
        {
            return SystemLanguage.Russian;
        }
        if(name == "french" || name == "français")
        {
            return SystemLanguage.French;
        }
        if(name == "turkish" || name == "türkçe")
        {
            return SystemLanguage.Turkish;
        }
        if(name == "romanian" || name == "română")
        {
            return SystemLanguage.Romanian;
        }
        if(name == "dutch"|| name == "nederlands")
        {
            return SystemLanguage.Dutch;
        }
        return SystemLanguage.English;
    }

    public static Translator getInstance()
    {
        // Searches the scene by object name on every call, so callers need a GameObject named
        // GameManager that carries this component.
        return GameObject.Find("GameManager").GetComponent<Translator>();
    }

    public void setLanguage(string lang)
    {
        this.setLanguage(resolveLang(lang));
    }

    public SystemLanguage getLanguage()
    {
        return language;
    }

    public string getLanguageCode()
    {
        // Languages without a case here, including any fallback, report EN.
        string retval = "EN";
        switch(language)
        {
            case SystemLanguage.English:
                retval = "EN";
                break;
            case SystemLanguage.Polish:
                retval = "PL";
                break;
            case SystemLanguage.Russian:
                retval = "RU";
                break;
            case SystemLanguage.German:
                retval = "DE";
                break;
            case SystemLanguage.French:
                retval = "FR";
                break;
            case SystemLanguage.Turkish:
                retval = "TR";
                break;
            case SystemLanguage.Romanian:
                retval = "RO";
                break;
            case SystemLanguage.Dutch:
                retval = "NL";
                break;
        }
        return retval;
    }

    public void setLanguage(SystemLanguage lang)
    {
        print("Setting language: " + lang);
        language = lang;
        // The preference is written before the asset is found. If the fallback to English runs, it
        // overwrites this value with "English".
        PlayerPrefs.SetString(langTag, lang.ToString());
        bool hasLanguage = false;
        foreach (TextAsset asset in langAssets)
        {
            // Asset names match enum names without regard to case, so an asset named "polish"
            // serves SystemLanguage.Polish.
            if(asset.name.ToLower() == lang.ToString().ToLower())
            {
                hasLanguage = true;
                strings.Clear();
                String[] lines = asset.text.Split('\n');
                foreach(String line in lines)
                {
                    // Text before the first colon is the key and the text after it is the
                    // translation. For example, "HELLO:Hi=there&nyou" becomes "Hi:there", a
                    // newline, then "you".
                    String[] split = line.Split(':');
                    Strings str = new Strings();
                    try
                    {
                        str = (Strings)Enum.Parse(typeof(Strings), split[0]);
                    }
                    catch(Exception e)
                    {
                        print("String error: " + e.Message);
                        // A line whose key is not a Strings name, such as a trailing blank line,
                        // is skipped.
                        continue;
                    }
                    if (split.Length < 2)
                        continue;
                    string translation = split[1].Replace("&n", "\n").Replace("=", ":");
                    strings.Add(str, translation);
                }
            }
        }
        if (!hasLanguage)
        {
            Debug.LogWarning("Language " + lang + " not found!");
            // load default language if not already EN
            if (lang != SystemLanguage.English)
            {
                // The recursive call loads English and refreshes the texts itself. Because English
                // is never retried, the recursion stops there.
                setLanguage(SystemLanguage.English);
            }
        } else
        {
            PlayerPrefs.Save();
        }

        // Passing true also reaches inactive children, so hidden panels show the new language when
        // they open.
        TextTranslator[] translateText = GameObject.Find("Canvas").transform.GetComponentsInChildren<TextTranslator>(true);
        foreach(TextTranslator t in translateText)
        {
            t.updateText();
        }
    }

    public string getTranslation(Strings str)
    {
        if (strings.ContainsKey(str))
        {
            return strings[str];
        }
        return str.ToString();
    }

    public string getTranslatedCondition(SkinCondition con)
    {
        if (con == SkinCondition.FACTORY_NEW)
            return getTranslation(Strings.FACTORY_NEW);
        if (con == SkinCondition.MINIMAL_WEAR)
            return getTranslation(Strings.MINIMAL_WEAR);
        if (con == SkinCondition.FIELD_TESTED)
            return getTranslation(Strings.FIELD_TESTED);
        if (con == SkinCondition.WELL_WORN)
            return getTranslation(Strings.WELL_WORN);
        if (con == SkinCondition.BATTLE_SCARRED)
            return getTranslation(Strings.BATTLE_SCARRED);
        // A condition without a branch here yields an empty string rather than a key name.
        return string.Empty;
    }
}
