/*
 * Drives the trade lobby screen. The player can invite a partner by nick, either typed or picked
 * from four remembered recent partners, or can browse invitations fetched from the server and join
 * one. Sending an invite makes a random room password and posts it with the nick. On HTTP 200 it
 * puts the nick at the front of the recent-partners list in PlayerPrefs and asks TradeMatchMaker
 * to create a room with that password. Each fetched invitation becomes a button that hands its
 * nick and password to TradeMatchMaker to join that room. Both requests send token and uuid
 * headers, and an "invalid token" reply deletes the stored token and starts re-authentication.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using MiniJSON;

public class TradeLobbyController : MonoBehaviour {

	/// <summary>
	/// Set in OnEnable, so GetInstance returns the most recently enabled controller, or null before
	/// any has been enabled.
	/// </summary>
	private static TradeLobbyController instance;

	public GameObject InviteTab;
	public GameObject InvitationsTab;

	public Text partnerNick;

	public RectTransform invitationsScrollrectContent;
	public GameObject invitationObject;

	public Animation refreshAnimation;

	public InputField inviteNickInput;

	public Animation waitForPartnerPanel;
	public Text waitForPartnerTimeleft;

	/// <summary>
	/// Holds (nick, password) pairs in the same order as the invitation rows after the content's
	/// first child. RemoveInvitation relies on this order to turn a list index into a child index.
	/// </summary>
	private List<KeyValuePair<string, string>> invitations = new List<KeyValuePair<string, string>>();

	/// <summary>
	/// Needs at least four entries, since SetLastConnectionsTexts writes indices 0 to 3.
	/// </summary>
	public Text[] LastConnectionsTexts;


	public static TradeLobbyController GetInstance(){
		return instance;
	}

	void OnEnable(){
		instance = this;
		// The default "#;#;#;#" splits into four "#" pieces, so all four slots get text before any
		// invite has succeeded.
		SetLastConnectionsTexts(PlayerPrefs.GetString(AppSettings.LAST_TRADE_PARTNERS_TAG, "#;#;#;#"));
	}

	public void OpenInviteTab(){
		InviteTab.SetActive(true);
		InvitationsTab.SetActive(false);
	}
	public void OpenInvitationsTab(){
		InviteTab.SetActive(false);
		InvitationsTab.SetActive(true);
	}

	/// <summary>
	/// Adds one row and grows the content height by the layout spacing plus the template's height.
	/// For example, with a spacing of 10 and a row height of 80, each invitation adds 90.
	/// </summary>
	public void AddInvitation(string nick, string password){
		invitations.Add(new KeyValuePair<string, string>(nick, password));

		GameObject obj = Instantiate(invitationObject);
		obj.transform.parent = invitationsScrollrectContent.transform;
		obj.transform.GetChild(0).GetComponent<Text>().text = nick;
		// Assigning transform.parent keeps the world scale, so the local scale is reset to one to
		// match the template's size.
		obj.GetComponent<RectTransform>().localScale = Vector3.one;

		invitationsScrollrectContent.sizeDelta = new Vector2(invitationsScrollrectContent.sizeDelta.x, invitationsScrollrectContent.sizeDelta.y 
																										+ invitationsScrollrectContent.GetComponent<VerticalLayoutGroup>().spacing 
																										+ invitationObject.GetComponent<RectTransform>().sizeDelta.y);

		obj.SetActive(true);

		// The lambda captures this call's nick and password, so each button joins its own room.
		obj.GetComponent<Button>().onClick.AddListener(()=>{
			partnerNick.text = nick + "'s skins";
			TradeMatchMaker.GetInstance().JoinTradeRoom(nick, password);
		});

	}

	/// <summary>
	/// Removes the first pair matching both nick and password, together with the row at child i +
	/// 1, since child 0 is skipped just as in ClearPreviousInvitations. The height then shrinks by
	/// the same amount AddInvitation added.
	/// </summary>
	public void RemoveInvitation(string nick, string password){
		int i = invitations.FindIndex(x => x.Key == nick && x.Value == password);

		invitations.RemoveAt(i);

		Destroy(invitationsScrollrectContent.transform.GetChild(i + 1).gameObject);

		invitationsScrollrectContent.sizeDelta = new Vector2(invitationsScrollrectContent.sizeDelta.x, invitationsScrollrectContent.sizeDelta.y 
																										- invitationsScrollrectContent.GetComponent<VerticalLayoutGroup>().spacing 
																										- invitationObject.GetComponent<RectTransform>().sizeDelta.y);
	}

	public void ClearPreviousInvitations(){
		// Destroy takes effect at the end of the frame, so childCount stays constant during the
		// loop and every child from index 1 on is removed.
		for(int i=1; i < invitationsScrollrectContent.transform.childCount; i++){
			Destroy(invitationsScrollrectContent.transform.GetChild(i).gameObject);
			invitationsScrollrectContent.sizeDelta = new Vector2(invitationsScrollrectContent.sizeDelta.x, 0f);
		}
		invitations.Clear();
	}

	/// <summary>
	/// The list is emptied before the download, so afterwards it shows only what the server
	/// returned.
	/// </summary>
	public void RefreshButton(){
		refreshAnimation.Play();
		ClearPreviousInvitations();
		StartCoroutine(GetInvites());
	}

	IEnumerator GetInvites(){
		string url = AppSettings.GET_INVITES_URL + "?playerID=" + PlayerPrefs.GetString(AppSettings.PLAYERID_TAG);

		using(UnityWebRequest www = UnityWebRequest.Get(url)){
			www.SetRequestHeader("Content-type", "application/x-www-form-urlencoded");
			www.SetRequestHeader("token", PlayerPrefs.GetString(AppSettings.TOKEN_TAG));
			www.SetRequestHeader("uuid", SystemInfo.deviceUniqueIdentifier);

			Debug.Log("[TradeLog] getInvites" +
						  "\nURL: " + www.url +
						  "\nForm params" + 
						  "\nplayerID: " + PlayerPrefs.GetString(AppSettings.PLAYERID_TAG) +
						  "\nHeaders" + 
						  "\nContent-type: " + www.GetRequestHeader("Content-type") +
						  "\ntoken " + "***" +
						  "\nuuid: " + www.GetRequestHeader("uuid")
			);

			yield return www.Send();

			// A 401 never takes this branch, so it falls through to the body-text checks, where
			// "invalid token" can trigger re-authentication.
			if(www.responseCode != 401L && www.isError){
				Debug.Log("[TradeLog] Getting invites error: " + www.error);
			}
			else if(www.responseCode == 200L){
				string responseText = www.downloadHandler.text;
				// Only text starting with '[' or '{' is given to the parser. An empty or other
				// body is logged, and the coroutine ends without adding any rows.
				if(responseText.Length == 0 || (responseText[0] != '[' && responseText[0] != '{')){
					Debug.Log("[TradeLog] Getting invites error: downloaded text is not valid JSON (" + responseText + ")");
					yield break;
				}
				// Expects an object whose "invites" array holds objects with string "nick" and
				// "password" fields. For example, {"invites":[{"nick":"ann","password":"x"}]} adds
				// one row for ann.
				Dictionary<string, System.Object> response =  Json.Deserialize(responseText) as Dictionary<string, System.Object>;
				List<System.Object> invites = (List<System.Object>) response["invites"];

				for(int j=0; j<invites.Count; j++){
					Dictionary<string, System.Object> invite = (Dictionary<string, System.Object>) invites[j];

					AddInvitation((string)invite["nick"], (string)invite["password"]);
				}

			}
			else{
				Debug.Log("[TradeLog] Getting invites error: " + www.downloadHandler.text);
				// Substring checks on the response body choose a translated toast. Any body
				// matching none of them gets the generic unknown-error toast.
				if(www.downloadHandler.text.Contains("player not found")){
					InfoToast.showToast(Translator.getInstance().getTranslation(Strings.TRADE_PLAYER_NOT_FOUND), 3f);
				}
				else if(www.downloadHandler.text.Contains("invalid token")){
					Debug.Log("[TradeLog] Invalid token. ReAuthenticating user.");
					PlayerPrefs.DeleteKey(AppSettings.TOKEN_TAG);
					StartCoroutine(SocialWrapper.getInstance().ReAuth());
				}
				else{
					InfoToast.showToast(Translator.getInstance().getTranslation(Strings.TRADE_UNKNOWN_ERROR), 3f);
				}
			}
		}
	}

	/// <summary>
	/// Expects at least four ';'-separated pieces, which both the default and SendInvite always
	/// produce.
	/// </summary>
	private void SetLastConnectionsTexts(string lastConnectionsString){
		string[] nicks = lastConnectionsString.Split(';');

		LastConnectionsTexts[0].text = nicks[0];
		LastConnectionsTexts[1].text = nicks[1];
		LastConnectionsTexts[2].text = nicks[2];
		LastConnectionsTexts[3].text = nicks[3];
	}

	/// <summary>
	/// A non-negative index picks a recent-partner slot, and a negative one uses the typed nick.
	/// Nicks shorter than three characters are ignored, and that includes the "#" placeholder.
	/// </summary>
	public void InviteButton(int btnIndex){
		string invitedNick = btnIndex >= 0 ? LastConnectionsTexts[btnIndex].text : inviteNickInput.text;
		if(invitedNick.Length < 3){
			return;
		}

		partnerNick.text = invitedNick + "'s skins";

		StartCoroutine(SendInvite(invitedNick));
	}

	IEnumerator SendInvite(string invitedNick){
		// Sixteen random bytes are formatted by BitConverter as hyphenated hex and passed through
		// SecuredData.toMD5. The same value goes to the server and to CreateTradeRoom, so the
		// invitee can join with the password the server gives them.
		byte[] seedBytes = new byte[16];
		using(RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()){
			rng.GetBytes(seedBytes);
		}
		string roomPass = SecuredData.toMD5(System.BitConverter.ToString(seedBytes));

		WWWForm form = new WWWForm();
		form.AddField("playerID", PlayerPrefs.GetString(AppSettings.PLAYERID_TAG));
		form.AddField("invitedNick", invitedNick);
		form.AddField("password", roomPass);

		using(UnityWebRequest www = UnityWebRequest.Post(AppSettings.SEND_INVITE_URL, form)){
			www.SetRequestHeader("Content-type", "application/x-www-form-urlencoded");
			www.SetRequestHeader("token", PlayerPrefs.GetString(AppSettings.TOKEN_TAG));
			www.SetRequestHeader("uuid", SystemInfo.deviceUniqueIdentifier);

			Debug.Log("[TradeLog] sendInvite" +
						  "\nURL: " + www.url +
						  "\nForm params" + 
						  "\nplayerID: " + PlayerPrefs.GetString(AppSettings.PLAYERID_TAG) +
						  "\ninvitedNick: " + invitedNick +
						  "\npassword: " + "***" +
						  "\nHeaders" + 
						  "\nContent-type: " + www.GetRequestHeader("Content-type") +
						  "\ntoken: " + "***" +
						  "\nuuid: " + www.GetRequestHeader("uuid")
			);

			yield return www.Send();

			// As in GetInvites, a 401 skips this branch and reaches the body-text checks.
			if(www.responseCode != 401L && www.isError){
				Debug.Log("[TradeLog] Send invite error: " + www.error);
			}
			else if(www.responseCode == 200L){
				Debug.Log("[TradeLog] Send invite success: " + www.downloadHandler.text);

				// Puts the new nick first and keeps the first three old entries, so the list stays
				// four long. For example, "#;#;#;#" becomes "bob;#;#;#" after inviting bob, and
				// inviting the same nick twice stores it twice.
				string[] invitedNickPrefTextArr = PlayerPrefs.GetString(AppSettings.LAST_TRADE_PARTNERS_TAG, "#;#;#;#").Split(';');
				string invitedNickPrefText = invitedNick + ";"
											+ invitedNickPrefTextArr[0] + ";"
											+ invitedNickPrefTextArr[1] + ";"
											+ invitedNickPrefTextArr[2];

				PlayerPrefs.SetString(AppSettings.LAST_TRADE_PARTNERS_TAG, invitedNickPrefText);
				SetLastConnectionsTexts(invitedNickPrefText);

				// The room is named after the player's stored name, because the invitee's
				// JoinTradeRoom looks the match up by the nick attached to the invitation.
				TradeMatchMaker.GetInstance().CreateTradeRoom(PlayerPrefs.GetString(AppSettings.PLAYERNAME_TAG), roomPass);
			}
			else{
				Debug.Log("[TradeLog] Send invite error: " + www.downloadHandler.text);
				if(www.downloadHandler.text.Contains("player not found")){
					InfoToast.showToast(Translator.getInstance().getTranslation(Strings.TRADE_PLAYER_NOT_FOUND), 3f);
				}
				else if(www.downloadHandler.text.Contains("player blocked invitations")){
					InfoToast.showToast(Translator.getInstance().getTranslation(Strings.TRADE_PLAYER_BLOCKED_INVITATIONS), 3f);
				}
				else if(www.downloadHandler.text.Contains("you are banned")){
					InfoToast.showToast(Translator.getInstance().getTranslation(Strings.TRADE_YOU_ARE_BANNED), 3f);
				}
				else if(www.downloadHandler.text.Contains("your guest is banned")){
					InfoToast.showToast(Translator.getInstance().getTranslation(Strings.TRADE_YOUR_GUEST_IS_BANNED), 3f);
				}
				else if(www.downloadHandler.text.Contains("another invitation is active")){
					InfoToast.showToast(Translator.getInstance().getTranslation(Strings.TRADE_ANOTHER_INVITATION_IS_ACTIVE), 3f);
				}
				else if(www.downloadHandler.text.Contains("invalid token")){
					Debug.Log("[TradeLog] Invalid token. ReAuthenticating user.");
					PlayerPrefs.DeleteKey(AppSettings.TOKEN_TAG);
					StartCoroutine(SocialWrapper.getInstance().ReAuth());
				}
				else{
					InfoToast.showToast(Translator.getInstance().getTranslation(Strings.TRADE_UNKNOWN_ERROR), 3f);
				}
			}
		}
	}
}
