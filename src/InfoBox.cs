/*
 * Picks the first entry of a parsed JSON list that matches the device language, the app version
 * and the ad setting, fills a popup panel (child 0) with its background, title, text and one or
 * two buttons, then shows it. Button clicks go through onButtonClick to doAction, which reads that
 * button's stored action string. It then opens a page, tab, case preview or shop panel, quits the
 * app, or plays the hide animation. The background image loads asynchronously through WebQuery, so
 * it may appear after the panel is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class InfoBox : MonoBehaviour
{
    /// <summary>
    /// Action strings of the two buttons, kept from analyzeJSON until a click; button2Action is
    /// assigned only when the entry lists two buttons.
    /// </summary>
    private string button1Action;
    private string button2Action;

    void Start()
    {
    }

    public void analyzeJSON(List<object> data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            Dictionary<string, object> item = (Dictionary<string, object>)data[i];

            string versions = JsonHelper.fetchString(item, "versions");
            string lang = JsonHelper.fetchString(item, "lang");
            
            // systemLanguage is an enum name in lower case, so English gives "english"; lang must
            // match that or be "all".
            if (Application.systemLanguage.ToString().ToLower() == lang || lang == "all")
            {
                // Substring test: any versions string that contains Application.version matches,
                // so one entry can list several versions.
                if (versions == "all" || versions.Contains(Application.version))
                {
                    bool isAd = JsonHelper.fetchBool(item, "isAd");

                    // Ad entries are skipped unless the SHOW_ADS pref is 1; a missing pref counts
                    // as 1.
                    if (isAd && PlayerPrefs.GetInt("SHOW_ADS", 1) != 1)
                    {
                        continue;
                    }

                    string backgroundImg = JsonHelper.fetchString(item, "backgroundImg");
                    setBackgroundImage(backgroundImg);
                    
                    string title = JsonHelper.fetchString(item, "title");
                    setTitle(title);

                    string desc = JsonHelper.fetchString(item, "information");
                    setDescription(desc);

                    List<object> buttonsList = new List<object>();
                    buttonsList = (List<object>)item["buttons"];
                    // Only the first one or two buttons are read; with exactly one button the
                    // second is hidden.
                    setButtonCount(buttonsList.Count);

                    Dictionary<string, object> button1 = (Dictionary<string, object>)buttonsList[0];
                    string button1Name = (string)button1["text"];
                    setButtonText(0, button1Name);
                    button1Action = (string)button1["action"];

                    if (buttonsList.Count == 2)
                    {
                        Dictionary<string, object> button2 = (Dictionary<string, object>)buttonsList[1];
                        string button2Name = (string)button2["text"];
                        setButtonText(1, button2Name);
                        button2Action = (string)button2["action"];
                    }

                    show();
                    // Only the first matching entry is shown.
                    break;
                }
            }
        }
    }

    private void show()
    {
        gameObject.transform.GetChild(0).gameObject.SetActive(true);
    }

    /// <summary>
    /// An instant hide sets alpha to 0, deactivates the panel and scales it to zero; otherwise the
    /// default clip of this object's Animation plays.
    /// </summary>
    private void hide(bool instant = false)
    {
        if (instant)
        {
            transform.GetChild(0).GetComponent<CanvasGroup>().alpha = 0;
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(0).localScale = Vector3.zero;
        }
        else
        {
            GetComponent<Animation>().Play();
        }
    }

    private void setTitle(string title)
    {
        print("Title: " + title);
        gameObject.transform.GetChild(0).GetChild(2).GetComponent<Text>().text = title;
    }

    private void setDescription(string desc)
    {
        print("Desc: " + desc);
        gameObject.transform.GetChild(0).GetChild(3).GetComponent<Text>().text = desc;
    }

    private void setBackgroundImage(string url)
    {
        WebQuery.getInstance().downloadSprite(url, setBackgroundImage, setBackgroundImageError, false);
    }

    private void setBackgroundImage(Sprite sprite)
    {
        gameObject.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = sprite;
    }

    private void setBackgroundImageError(string err)
    {
        Debug.Log("BG image setting error: " + err);
    }

    /// <summary>
    /// Hides the second button only for a count of 1; other counts leave its active state
    /// unchanged.
    /// </summary>
    private void setButtonCount(int c)
    {
        if (c == 1)
        {
            transform.GetChild(0).GetChild(4).GetChild(1).gameObject.SetActive(false);
        }
    }

    private void setButtonText(int id, string text)
    {
        gameObject.transform.GetChild(0).GetChild(4).GetChild(id).GetChild(0).GetComponent<Text>().text = text;
    }

    public void onButtonClick(int buttonID)
    {
        if (buttonID == 0)
        {
            doAction(button1Action);
        }
        else if (buttonID == 1)
        {
            doAction(button2Action);
        }
    }

    private void doAction(string action)
    {
        // Prefixes are tested in order, and Replace strips every occurrence of the prefix: "tab:3"
        // gives tab 3, and "customcase:abc" opens the custom preview of "abc".
        if (action.StartsWith("webpage:"))
        {
            hide(true);
            string url = action.Replace("webpage:", string.Empty);

            // Opening a page needs a network; otherwise a translated toast shows for 2 seconds.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                Application.OpenURL(url);
            }
            else
            {
                InfoToast.showToast(Translator.getInstance().getTranslation(Strings.NO_CONNECTION), 2f);
            }
        }
        else if (action.StartsWith("tab:"))
        {
            hide(true);
            int tab = StringUtils.parseInt(action.Replace("tab:", string.Empty));
            TabManager.getInstance().openTab(tab);
        }
        else if (action.StartsWith("case:"))
        {
            hide(true);
            string paramString = action.Replace("case:", string.Empty);
            TabManager.getInstance().openCasePreview(paramString, false);
        }
        else if (action.StartsWith("customcase:"))
        {
            hide(true);
            string paramString = action.Replace("customcase:", string.Empty);
            TabManager.getInstance().openCasePreview(paramString, true);
        }
        else if (action.StartsWith("shop"))
        {
            hide(true);
            TabManager.getInstance().openCasePreview("mysterycase", false);
            // The shop action opens the mysterycase preview first and opens the mystery panel 0.3
            // seconds later.
            FunctionUtils.getInstance().delayed(openPanel, 0.3f);
        }
        else if (action == "closeApp")
        {
            print("Closing app");
            Application.Quit();
        }
        else
        {
            // Any other action string just plays the closing animation.
            hide(false);
        }
    }

    private void openPanel()
    {
        MysteryOpeningPrepare.getInstance().openPanel();
    }
}
