/*
 * Wraps Unity's UNET matchmaker for a two-player trade. The inviter calls CreateTradeRoom, which
 * on success starts a host and waits up to TRADE_INVITATION_VALID_TIME seconds for a second
 * connection. If one arrives it opens the exchange tab; otherwise the match is destroyed and the
 * profile tab opens. The invitee calls JoinTradeRoom, which lists matches by nick, joins the one
 * with exactly that name using the password, and starts a client. The name and password wait in
 * fields between the asynchronous list request and its callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

public class TradeMatchMaker : MonoBehaviour {

	private static TradeMatchMaker instance;

	public Animation TradeWaitingPanel;
	public Text timeleftText;

	private string joinMatchName;
	private string joinMatchPassword;

	public static TradeMatchMaker GetInstance(){
		return instance;
	}

	void OnEnable(){
		instance = this;
		NetworkManager.singleton.StartMatchMaker();
	}

	public void CreateTradeRoom(string nickname, string password){
		// Creates an advertised match with room for two players, protected by the given password.
		NetworkManager.singleton.matchMaker.CreateMatch(nickname, 2, true, password, "", "", 0, 0, OnMatchCreate);
	}

	private void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo){
		Debug.Log("OnMatchCreate\nsuccess: " + success + 
					"\nnetID: " + (matchInfo != null ? matchInfo.networkId.ToString() : "none") + 
					"\n");
		if (success) {
			MatchInfo hostInfo = matchInfo;
			// The server listens on port 9000 before the host is started.
			NetworkServer.Listen(hostInfo, 9000);
			NetworkManager.singleton.StartHost(hostInfo);
			StartCoroutine(WaitForClient(matchInfo));
		}
		else{
			// A zero-second countdown goes straight to hiding the waiting panel.
			StartCoroutine(WaitForClientCancellation(0));
		}
	}

	private IEnumerator WaitForClient(MatchInfo matchInfo){
		TradeWaitingPanel.Play("TradeWaitingIn");
		Coroutine cancelCoroutine = StartCoroutine(WaitForClientCancellation(AppSettings.TRADE_INVITATION_VALID_TIME));
		// Waits until the server's connection list has more than one entry.
		yield return new WaitUntil(()=>NetworkServer.connections.Count > 1);
		// Stopping the countdown keeps the match from being destroyed. The StopAllCoroutines call
		// after it then also ends this coroutine.
		StopCoroutine(cancelCoroutine);
		TabManager.getInstance().openTradeExchangeTab();
		TradeWaitingPanel.GetComponent<CanvasGroup>().alpha = 0;
		TradeWaitingPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
		StopAllCoroutines();
	}

	private IEnumerator WaitForClientCancellation(int waitTime){
		
		// With a wait time of 30, the text shows 30 down to 1, one number per second, before the
		// panel fades out.
		for(int t=waitTime; t>0; t--){
			yield return new WaitForSeconds(1f);
			timeleftText.text = t.ToString();
		}
		TradeWaitingPanel.Play("TradeWaitingOut");
		yield return new WaitWhile(()=>TradeWaitingPanel.isPlaying);
		if(NetworkManager.singleton.matchInfo != null) // no match to destroy when its creation failed
			NetworkManager.singleton.matchMaker.DestroyMatch(NetworkManager.singleton.matchInfo.networkId,0, OnMatchDestroy);
		StopAllCoroutines();
	}

	public void OnMatchDestroy(bool success, string extendedInfo){
		Debug.Log("OnMatchDestroy" +
					"\nsuccess: " + success +
					"info: " + extendedInfo
		);
		// Only a successful destroy stops the matchmaker and the server and returns to the profile
		// tab.
		if(success){
			NetworkManager.singleton.StopMatchMaker();
			NetworkManager.singleton.StopServer();
			TabManager.getInstance().openTab(TabManager.PROFILE);
		}
	}

	public void JoinTradeRoom(string nickname, string password){
		joinMatchName = nickname;
		joinMatchPassword = password;

		NetworkManager.singleton.matchMaker.ListMatches(0, 1000, nickname, false, 0, 0, OnMatchList);
	}

	private void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matches){
		Debug.Log("OnMatchList" +
					"\nsuccess: " + success +
					"\nmatches count: " + matches.Count +
					"\n"
		);
		// Find keeps only a match whose name equals the invitation's nick exactly.
		MatchInfoSnapshot match = matches.Find(x => x.name == joinMatchName);

		if(match != null){
			NetworkManager.singleton.matchMaker.JoinMatch(match.networkId, joinMatchPassword, string.Empty, string.Empty, 0, 0, OnMatchJoined);		
		}
		else{
			InfoToast.showToast("Trade not found...", 3f);
		}
	}

	private void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo){
		Debug.Log("OnMatchJoined\nsuccess: " + success + 
					"\nnetID: " + (matchInfo != null ? matchInfo.networkId.ToString() : "none") + 
					"\n");

		// Cleared whether or not the join succeeded.
		joinMatchName = string.Empty;
		joinMatchPassword = string.Empty;

		if(success){
			NetworkManager.singleton.StartClient(matchInfo);
			TabManager.getInstance().openTradeExchangeTab();
		}	
	}

}
