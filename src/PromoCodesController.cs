/*
 * Redeems promo codes typed into an input field. A fixed list of local codes triggers a one-time
 * skins recovery on Android or in the editor, with each code's use tracked in an
 * underscore-separated string saved in PlayerPrefs. One particular code turns on the debug
 * reporter. Any other code of the configured length passes a PlayerPrefs rate limit and is then
 * posted to the server by the CodeCheck coroutine. A successful reply either runs the same
 * recovery or grants skins, coins, experience and mystery cases, then commits the inventory
 * changes.
 */
using System.Collections;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using MiniJSON;

using UnityEngine;
using UnityEngine.UI;
public class PromoCodesController : MonoBehaviour
{

	public InputField codeInput;
    private Translator trans;
    /// <summary>
    /// Editable in the Inspector; once the stored request counter exceeds this value, further
    /// requests are refused until AllowedRequestsInterval seconds have passed since the last
    /// recorded request.
    /// </summary>
    public int AllowedRequestsCount = 5;
    public int AllowedRequestsInterval = 120;
    public int PromoCodeLength = 12;
    /// <summary>
    /// Shared by every instance; it stays empty until setApiUrl is called, and CodeCheck posts to
    /// whatever value it holds when it starts.
    /// </summary>
    private static string API_URL = string.Empty;
    private readonly string recoveryTag = "rcvry_tag";
    
    /// <summary>
    /// A code's index in this list is its slot in serializedCodeUsages, so the two must keep the
    /// same order and length.
    /// </summary>
    List<string> AndroidPromoCodes = new List<string>(new string[]{"06N9TNFJjxtE", "D3EGkVFCNE4f", "uCZaxFHkJYBH", "Bt6vac3MUVff",
            "T9m22N7U2iYP", "M8JXCPwcXJGB", "msGSXKwpuTtK", "jSh8zhSAk8Qg", "xMgDEve5o9yZ", "XBWLd6ZsQSZ4"});
   
    /// <summary>
    /// One slot per local code: "0" means unused and "1" means redeemed; replaced by the saved copy
    /// under recoveryTag when one exists.
    /// </summary>
    string serializedCodeUsages = "0_0_0_0_0_0_0_0_0_0";

    void Start()
    {
        // Must run before any code is checked, because the error toasts read their text through
        // the translator.
        this.trans = Translator.getInstance();
    }

    public static void setApiUrl(string url)
    {
        API_URL = url;
    }

    public void CheckCodeButton()
    {
        string code = codeInput.text;
        codeInput.text = string.Empty;
        
        // The saved usage string is reloaded on every attempt, so a code redeemed earlier stays
        // blocked across sessions.
        if(PlayerPrefs.HasKey(recoveryTag))   serializedCodeUsages = PlayerPrefs.GetString(recoveryTag);
        string[] codeUsage = serializedCodeUsages.Split('_');

        if (AndroidPromoCodes.Contains(code))
        {
            // On other platforms a local code falls through to the checks below, and if its length
            // equals PromoCodeLength it is sent to the server like any other code.
            if(Application.platform == RuntimePlatform.Android || Application.isEditor)
            {
                if (codeUsage[AndroidPromoCodes.IndexOf(code)] == "0")    SkinsRecovery(false, code);
                else    InfoToast.showToast("Code used already!", 3);
                return;
            }
        }

        if (code == "pM5N3Hdfp0Xs")
        {
            GameObject.Find("GameManager").GetComponent<AppManager>().activateDebugReporter(true);
            InfoToast.showToast("Ready", 3);
        }
        else if (code.Length == PromoCodeLength)
        {
            // The stored value is "time#count". Example with the defaults: the first request
            // stores 1, and the next five raise it to 6. At the seventh request 6 > 5, so it is
            // refused if it comes within 120 seconds of the last stored time. Otherwise the
            // counter resets to 1 and the request goes through.
            if (PlayerPrefs.HasKey("CODES_FREQUENCY_CHECK"))
            {
                string lastTime = PlayerPrefs.GetString("CODES_FREQUENCY_CHECK", string.Empty).Split('#')[0];
                string countRequests = PlayerPrefs.GetString("CODES_FREQUENCY_CHECK", string.Empty).Split('#')[1];
                DateTime lastReq = DateTime.Parse(lastTime);
                int howManyRequests = int.Parse(countRequests);
                if (howManyRequests > AllowedRequestsCount)
                {
                    if (DateTime.UtcNow.Subtract(lastReq).TotalSeconds < AllowedRequestsInterval)
                        InfoToast.showToast(trans.getTranslation(Strings.PROMOCODES_REQUESTS_ERROR), 3);
                    else
                    {
                        // Resetting to 1 here starts a new window; the timestamp is rewritten on
                        // every accepted request, so the interval counts from the latest one.
                        PlayerPrefs.SetString("CODES_FREQUENCY_CHECK", DateTime.UtcNow.ToString() + "#" + 1);
                        StartCoroutine(CodeCheck(code));
                    }
                }
                else
                {
                    howManyRequests++;
                    PlayerPrefs.SetString("CODES_FREQUENCY_CHECK", DateTime.UtcNow.ToString() + "#" + howManyRequests);
                    StartCoroutine(CodeCheck(code));
                }
            }
            else
            {
                PlayerPrefs.SetString("CODES_FREQUENCY_CHECK", DateTime.UtcNow.ToString() + "#" + 1);
                StartCoroutine(CodeCheck(code));
            }
        }
        else
        {
            // Codes of the wrong length never reach the server or the rate counter.
            InfoToast.showToast(trans.getTranslation(Strings.PROMOCODES_INCORRECT_CODE), 3);
        }
    }
    IEnumerator CodeCheck(string code)
    {

        WWWForm form = new WWWForm();
        form.AddField("CODE", code);

        WWW respond = new WWW(API_URL, form);
        // Yielding the WWW suspends the coroutine until the POST finishes or fails.
        yield return respond;

        if (!string.IsNullOrEmpty(respond.error))
        {
            print("[PromoCodes] Error downloading: " + respond.error);
            InfoToast.showToast(trans.getTranslation(Strings.PROMOCODES_REQUESTS_ERROR), 3);
        }
        else
        {
            Debug.Log("[PromoCodes] Respond: " + respond.text);
            // The outer reply carries a numeric status plus a "respond" field whose string is
            // itself JSON describing the reward.
            Dictionary<string, object> json = Json.Deserialize(respond.text) as Dictionary<string, object>;
            
            //Getting response payload
            int status = JsonHelper.fetchInt(json, "status");
            //200 OK
            if (status == 200)
            {
                string CipheredReward = JsonHelper.fetchString(json, "respond");
                Debug.Log("[PromoCodes] Received cipher: " + CipheredReward);
                string RewardJSON = CipheredReward;
                Debug.Log("[PromoCodes] Received json: " + RewardJSON);

                Dictionary<string, object> Reward = Json.Deserialize(RewardJSON) as Dictionary<string, object>;

                // A backup flag of 1 runs the recovery and skips any reward granting.
                if (Reward.ContainsKey("backup") && JsonHelper.fetchInt(Reward, "backup") == 1)
                {
                    SkinsRecovery(true, string.Empty);
                    yield break;
                }

                //Unserializing awards
                List<object> Weapons = (List<object>)Reward["weapons"];
                // Coins, experience and mystery cases are optional and default to 0, while the
                // weapons list above must be present.
                int Coins = 0;
                int Exp = 0;
                int MysteryCases = 0;
                if (Reward.ContainsKey("coins")) Coins = JsonHelper.fetchInt(Reward, "coins");
                if (Reward.ContainsKey("exp")) Exp = JsonHelper.fetchInt(Reward, "exp");
                if (Reward.ContainsKey("mystery")) MysteryCases = JsonHelper.fetchInt(Reward, "mystery");
                // Each entry must be a dictionary; rarity and condition arrive as numbers cast
                // directly to their enums.
                foreach (Dictionary<string, object> wpn in Weapons)
                {
                    Skin skin = new Skin();
                    skin.weapon = JsonHelper.fetchString(wpn, "weaponName");
                    skin.skinName = JsonHelper.fetchString(wpn, "skinName");
                    skin.rarity = (SkinRarity)JsonHelper.fetchInt(wpn, "skinRarity");
                    skin.con = (SkinCondition)JsonHelper.fetchInt(wpn, "skinCondition");
                    skin.stattrak = JsonHelper.fetchBool(wpn, "stattrak");
                    skin.souvenir = JsonHelper.fetchBool(wpn, "souvenir");
                    Inventory.getInstance().addNewSkin(skin);
                }

                // Example: coins 100, exp 0 and mystery 2 produce "Added |100 Coins||2 Mystery
                // Cases|".
                string RewardInfo = "Added ";
                if (Coins > 0)
                {
                    RouletteManager.getInstance().changeCoins(Coins);
                    RewardInfo += "|" + Coins + " Coins|";
                }
                if (Exp > 0)
                {
                    LevelSystem.getInstance().addExp(Exp);
                    RewardInfo += "|" + Exp + " Exp|";
                }
                if (MysteryCases > 0)
                {
                    MysteryOpeningPrepare.addCases(MysteryCases);
                    RewardInfo += "|" + MysteryCases + " Mystery Cases|";
                }

                InfoToast.showToast(RewardInfo, 3f);
                SoundPlayer.getInstance().playWin();
                TabManager.getInstance().openTab(TabManager.OPTIONS);

                Inventory.getInstance().CommitImportantValuesChange();
                // Value changes are always committed, but equipment is committed only when at
                // least one skin was added.
                if (Weapons.Count > 0) Inventory.getInstance().CommitImportantEQChange();
            }

            //Some errors
            else if (status == 400)
            {
                // 400 reports an unknown code, 401 reuses the request-limit message, and any other
                // status shows nothing.
                InfoToast.showToast(trans.getTranslation(Strings.PROMOCODES_INCORRECT_CODE), 3);
            }
            else if (status == 401)
            {
                InfoToast.showToast(trans.getTranslation(Strings.PROMOCODES_REQUESTS_ERROR), 3);
            }
        }
    }

    /// <summary>
    /// serverCode is true for a server backup reply and false for a local code, which must then be
    /// in AndroidPromoCodes; the two cases differ only in slot marking and in the wording shown
    /// when the user is not signed in.
    /// </summary>
    private void SkinsRecovery(bool serverCode, string code){
        if (Social.localUser.authenticated)
        {
            Inventory inv = Inventory.getInstance();
            // The backup is looked up by the signed-in social user's id, so recovery needs an
            // authenticated user.
            if (inv.LoadSkinsFromBackup(Social.localUser.id))
            {
                InfoToast.showToast("Skins recovery successful!", 3);
                // Only a local code marks its slot as "1"; the usage string is saved only after a
                // successful restore, so a failed attempt leaves the code reusable.
                if (!serverCode) { string[] usage = serializedCodeUsages.Split('_'); usage[AndroidPromoCodes.IndexOf(code)] = "1"; serializedCodeUsages = string.Join("_", usage); }
                PlayerPrefs.SetString(recoveryTag, serializedCodeUsages);
            }
            else InfoToast.showToast("Sorry, there are no skins backuped for this account.", 3);
        }
        else if (serverCode) InfoToast.showToast("Error! Skins recovery failed. You are not logged into Your " + (Application.platform == RuntimePlatform.Android ? "GooglePlay" : "GameCenter") + " account!", 3);
        else InfoToast.showToast ("Login into Your " + (Application.platform == RuntimePlatform.Android ? "GooglePlay" : "GameCenter") + " account to use this code!", 3);
    }

    string AesDecrypt(string toDecrypt)
    {
        string key = "AES_KEY_PLACEHOLDER_0123456789AB";

        RijndaelManaged RijnDel = new RijndaelManaged();
        RijnDel.Mode = CipherMode.CBC;
        RijnDel.KeySize = 256;
        RijnDel.Key = System.Text.Encoding.UTF8.GetBytes(key);
        RijnDel.IV = System.Text.Encoding.UTF8.GetBytes("1234567890123456");
        RijnDel.Padding = PaddingMode.Zeros;

        ICryptoTransform decryptor = RijnDel.CreateDecryptor(RijnDel.Key, RijnDel.IV);

        byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);

        string m = System.Text.Encoding.UTF8.GetString(decryptor.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length));

        return m;
    }
}
