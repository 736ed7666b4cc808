/*
 * Exchanges a platform sign-in signature for a server access token, revokes a token on logout, and
 * lets the player pick a nickname when the server reports none. Login and Logout each raise a busy
 * flag and start a coroutine; each coroutine waits for the other only if that one was already
 * running when it started, so calls are served in the order they were made. Failed requests, apart
 * from 401 responses, are retried after a fixed sleep by starting a new coroutine with the same
 * arguments. Tokens and nicks are stored in PlayerPrefs and shown in the profile tab label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Fabric.Crashlytics;

public class BackendAccessTokenUpdater : MonoBehaviour {

    public Text ProfileTabNickText;
    public MenuWindow setNickPopup;
    public InputField setNickInput;
    public Button setNickButton;

    /// <summary>
    /// True from a Logout call until a deactivation request gets a non-error or 401 response; read
    /// by ActivateToken to decide whether to wait.
    /// </summary>
    private bool deactivatingNow;
    /// <summary>
    /// True from a Login call until an activation response arrives; stays true across retries
    /// because only the success path clears it.
    /// </summary>
    private bool activatingNow;

    /// <summary>
    /// Looks up the GameObject named CloudSync on every call rather than caching it.
    /// </summary>
    public static BackendAccessTokenUpdater getInstance() {
        return GameObject.Find("CloudSync").GetComponent<BackendAccessTokenUpdater>();
    }

    /// <summary>
    /// The flag is raised before the coroutine starts, so a Logout issued right after this call
    /// sees it and waits for activation to finish.
    /// </summary>
    public void Login(string sig, string ts, string pubkeyurl, string salt) {
        activatingNow = true;
        StartCoroutine(ActivateToken(sig, ts, pubkeyurl, salt));
    }

    public void Logout(string currentPlayerID, string currentToken) {
        deactivatingNow = true;
        StartCoroutine(DeactivateToken(currentPlayerID, currentToken));
    }

    IEnumerator ActivateToken(string sig, string ts, string pubkeyurl, string salt) {
        // Captured once at start: if Login comes first and Logout second, this is false and
        // activation does not wait, while the later deactivation does.
        bool logoutFirst = deactivatingNow; // only a logout called before this login is waited for

        if (Application.internetReachability == NetworkReachability.NotReachable) {
            InfoToast.showToast("Error with loading EQ from server, check Your internet connection!", 1f);
        }

        // Blocks until any earlier logout is done and the device is reachable again; the toast
        // above is shown only once, not on each check.
        yield return new WaitWhile (() => {
            return (logoutFirst && deactivatingNow) || Application.internetReachability == NetworkReachability.NotReachable;
        });

        string url = AppSettings.ACCESS_TOKEN_ACTIVATE_URL;
        if (Application.platform == RuntimePlatform.Android) {
            url += "?code=" + sig;
        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            url += "?playerID=" + PlayerPrefs.GetString(AppSettings.PLAYERID_TAG);
        }

        // Uses "&" only when a platform branch already added a query, e.g. on Android
        // base?code=sig&platform=0, elsewhere base?platform=0.
        url += (url.Contains("?") ? "&" : "?") + "platform=" + (Application.platform == RuntimePlatform.IPhonePlayer ? "1" : "0");
        url += "&deviceuuid=" + SystemInfo.deviceUniqueIdentifier;
        url += "&version=" + Application.version;

        var onesignalid = AppSettings.oneSignalUserId;
        // The id is sent only when it is longer than 5 characters; shorter values are omitted.
        if (!string.IsNullOrEmpty(onesignalid) && onesignalid.Length > 5) {
            url += "&onesignalid=" + onesignalid;
        }

        using (UnityWebRequest www = UnityWebRequest.Get(url)) {
            www.SetRequestHeader("timestamp", ts);
            www.SetRequestHeader("publicKeyUrl", pubkeyurl);
            www.SetRequestHeader("salt", salt);
            www.SetRequestHeader("signature", sig);

            Debug.Log("[CloudSync] Getting new AccessToken\nURL: " + AppSettings.ACCESS_TOKEN_ACTIVATE_URL
                + "\nHeaders\ntimestamp: " + www.GetRequestHeader("timestamp") + "\npublicKeyUrl: " + www.GetRequestHeader("publicKeyUrl"));

            yield return www.Send();
            
            // A 401 response is not retried; it continues to the parsing below as if successful.
            if (www.responseCode != 401L && www.isError) {
                Debug.Log("[CloudSync] Getting AccessToken error: " + www.error);
                yield return new WaitForSeconds(AppSettings.ACCESS_TOKEN_FAIL_SLEEP_TIME);
                // A fresh coroutine re-reads deactivatingNow, so a logout requested during the
                // sleep is waited for on the retry.
                StartCoroutine(ActivateToken(sig, ts, pubkeyurl, salt));
                yield break;
            }

            Debug.Log("[CloudSync] Getting AccessToken success response: " + www.downloadHandler.text);
            // Cleared before the body is checked, so a non-JSON reply still releases a waiting
            // DeactivateToken.
            activatingNow = false;
            string responseText = www.downloadHandler.text;
            // Only bodies starting with [ or { are parsed; empty or plain-text replies just log
            // and leave the stored token unchanged.
            if (!string.IsNullOrEmpty(responseText) && (responseText[0] == '[' || responseText[0] == '{')) {
                var resultDictionary = MiniJSON.Json.Deserialize(www.downloadHandler.text) as Dictionary<string, object>;

                //save token to prefs
                var token = JsonHelper.fetchString(resultDictionary, "token");
                var nick = JsonHelper.fetchString(resultDictionary, "nick");
                PlayerPrefs.SetString(AppSettings.TOKEN_TAG, token);

                //if player is new, then give him items
                bool newac = JsonHelper.fetchBoolStandard(resultDictionary, "is_new");
                if (newac) {
                    print("This is new account");
                    MysteryOpeningPrepare.addCases(1);
                } else {
                    print("Registered account");
                }

                // The server's not_set value means no nick exists yet, so the popup is opened,
                // prefilled with the platform user name.
                if (nick == "not_set") {
                    Debug.Log("[CloudSync] Nick not_set, showing SetNick popup!");
                    setNickInput.text = Social.localUser.userName;
                    setNickButton.interactable = true;
                    setNickPopup.open();
                } else {
                    PlayerPrefs.SetString(AppSettings.PLAYERNAME_TAG, nick);
                    ProfileTabNickText.text = nick;
                }
            } else {
                Debug.Log("[CloudSync] Downloaded AccessToken is not valid JSON!");
            }
        }
    }

    IEnumerator DeactivateToken(string currentPlayerID, string currentToken) {
        // Mirrors ActivateToken: waits only for a login that was already in progress when this
        // logout was requested.
        bool loginFirst = activatingNow; // only a login called before this logout is waited for

        if (Application.internetReachability == NetworkReachability.NotReachable) {
            InfoToast.showToast("Error with loading EQ from server, check Your internet connection!", 1f);
        }

        yield return new WaitWhile(() => {
            return (loginFirst && activatingNow) || Application.internetReachability == NetworkReachability.NotReachable;
        });

        // The token is revoked by query parameters only; no request headers are set.
        string url = AppSettings.ACCESS_TOKEN_DEACTIVATE_URL + "?playerID=" + currentPlayerID + "&access_token=" + currentToken;
        url += "&platform=" + (Application.platform == RuntimePlatform.IPhonePlayer ? "1" : "0");

        using (UnityWebRequest www = UnityWebRequest.Get(url)) {

            Debug.Log("[CloudSync] Deactivating AccessToken\nURL: " + AppSettings.ACCESS_TOKEN_DEACTIVATE_URL);

            yield return www.Send();

            // Retries with the same id and token until a non-error or 401 response, which then
            // clears deactivatingNow.
            if (www.responseCode != 401L && www.isError) {
                Debug.Log("[CloudSync] Deactivating AccessToken error: " + www.error);
                yield return new WaitForSeconds(AppSettings.ACCESS_TOKEN_FAIL_SLEEP_TIME);
                StartCoroutine(DeactivateToken(currentPlayerID, currentToken));
                yield break;
            }

            Debug.Log("[CloudSync] Deactivating AccessToken success response: " + www.downloadHandler.text);
            deactivatingNow = false;
        }
    }

    public void SetNickButton() {
        string newNick = setNickInput.text;
        // Matches any character outside ASCII letters and digits, so "a_b" or "abé" is rejected
        // while "ab12" passes.
        Regex rgx = new Regex("[^a-zA-Z0-9]");

        // validation of nick
        // also custom validation on server
        if (newNick.Length < 2) {
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.SET_NICK_TOO_SHORT), 3f);
        } else if (newNick.Length > 30) {
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.SET_NICK_TOO_LONG), 3f);
        } else if (rgx.IsMatch(newNick)) {
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.SET_NICK_WRONG_CHARACTERS), 3f);
        } else if (newNick == "not_set") {
            InfoToast.showToast(Translator.getInstance().getTranslation(Strings.SET_NICK_TAKEN), 3f);
        } else {
            // Disabled to prevent duplicate submissions; SetNick re-enables it on every non-200
            // outcome.
            setNickButton.interactable = false;
            StartCoroutine(SetNick(newNick));
        }
    }

    /// <summary>
    /// Sends the nick with the stored player id and token; only a 200 status counts as success.
    /// </summary>
    IEnumerator SetNick(string newNick) {
        string url = AppSettings.SET_NICK_URL + "?playerID=" + PlayerPrefs.GetString(AppSettings.PLAYERID_TAG) + "&nick=" + newNick;
        url += "&platform=" + (Application.platform == RuntimePlatform.IPhonePlayer ? "1" : "0");

        using (UnityWebRequest www = UnityWebRequest.Get(url)) {

            www.SetRequestHeader("Token", PlayerPrefs.GetString(AppSettings.TOKEN_TAG));

            Debug.Log("[CloudSync] Setting new nick\nURL: " + www.url);

            yield return www.Send();

            if (www.responseCode != 401L && www.isError) {
                Debug.Log("[CloudSync] Setting nick error: " + www.error);
                InfoToast.showToast(Translator.getInstance().getTranslation(Strings.SET_NICK_ERROR), 3f);
            } else {
                Debug.Log("[CloudSync] Setting nick response: " + www.downloadHandler.text);

                // On success the popup is closed and the coroutine exits early, so the button
                // stays disabled until the next not_set login enables it.
                if (www.responseCode == 200L) {
                    InfoToast.showToast(Translator.getInstance().getTranslation(Strings.SET_NICK_SUCCESS), 3f);
                    PlayerPrefs.SetString(AppSettings.PLAYERNAME_TAG, newNick);
                    ProfileTabNickText.text = newNick;
                    setNickPopup.close();
                    Crashlytics.SetUserName(newNick);
                    yield break;
                }

                // The input is cleared for every non-200 reply before the body text is matched
                // against known server messages.
                setNickInput.text = string.Empty;
                if (www.downloadHandler.text.Contains("not unique nick")) {
                    InfoToast.showToast(Translator.getInstance().getTranslation(Strings.SET_NICK_TAKEN), 3f);
                } else if (www.downloadHandler.text.Contains("invalid nick")) {
                    InfoToast.showToast(Translator.getInstance().getTranslation(Strings.SET_NICK_WRONG_NICK), 3f);
                } else if (www.downloadHandler.text.Contains("invalid token")) {
                    InfoToast.showToast(Translator.getInstance().getTranslation(Strings.SET_NICK_ERROR), 3f);
                    // A rejected token closes the popup and marks the label undefined, since
                    // retrying with the same token cannot succeed.
                    ProfileTabNickText.text = "undefined";
                    setNickPopup.close();
                } else {
                    InfoToast.showToast(Translator.getInstance().getTranslation(Strings.SET_NICK_ERROR), 3f);
                }
            }

            // Reached after network errors and non-200 replies, letting the player try another
            // nick.
            setNickButton.interactable = true;
        }
    }
}
