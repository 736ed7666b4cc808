/*
 * Runs one side of a two-party skin trade. A coroutine watches the checksum of the local casino
 * deposit, and whenever it changes it encodes the deposit, compresses it and sends it through
 * TradeMessenger. Each side's ready state is kept in a flag, and when both flags are set a
 * confirmation popup with id 99 appears. Confirming moves the skins between inventories, while
 * leaving uses a popup with id 97. Both paths end in Disconnect, which tears down the match and
 * returns the user to the profile tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PoqXert.MessageBox;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.UI;

public class TradeExchangeController : MonoBehaviour
{
	/// <summary>
	/// Set in OnEnable, so GetInstance returns null until this component has been enabled once.
	/// </summary>
	private static TradeExchangeController instance;

	private TradeMessenger messenger;

	public Button setReadyButton;
	public Image partnerReadyStateIcon;
	public Image thisReadyStateIcon;
	public Button editDepositButton;

	public Sprite readyIcon;
	public Sprite notReadyIcon;
	public Color greenColor;
	public Color redColor;

	private bool partnerReady;
	private bool thisReady;

	public static TradeExchangeController GetInstance ()
	{
		return instance;
	}

	/// <summary>
	/// Each enable takes over the static instance, looks up the messenger before the transmitter
	/// needs it, and clears any earlier ready state.
	/// </summary>
	void OnEnable ()
	{
		instance = this;
		messenger = GetComponent<TradeMessenger> ();
		StartCoroutine (TradeSkinsTransmitter ());
		ResetState ();
	}

	/// <summary>
	/// After a short start delay the loop runs forever. It wakes only when the deposit checksum
	/// differs from the last one sent. Because previousChecksum starts empty, the first pass sends
	/// the current deposit unless the checksum is itself empty.
	/// </summary>
	IEnumerator TradeSkinsTransmitter ()
	{
		yield return new WaitForSeconds (0.5f);
		string previousChecksum = string.Empty;

		while (true) {
			yield return new WaitUntil (() => Inventory.getInstance ().getCasinoDepostiChecksum () != previousChecksum);
			TradeLocalDepositController.GetInstance ().UpdateDeposit ();

			Skin[] skins = Inventory.getInstance ().getCasinoDeposit ();
			// The checksum is recorded before sending, so the same deposit is not sent twice.
			previousChecksum = Inventory.getInstance ().getCasinoDepostiChecksum ();
			string eqdata = string.Empty;
			// 1 string
			foreach (Skin skin in skins) {
				SkinData skinData = SkinsRegistration.getSkinDataByID (skin.getID ());
				if (skinData != null) {
					eqdata += SkinsRegistration.getSkinDataByID (skin.getID ()).code;
				}

				eqdata += (int)skin.getCondition();
				eqdata += Convert.ToInt32((skin.isStatTrak() ? "1" : "0") + (skin.isSouvenir() ? "1" : "0") + (skin.isFromJackpot() ? "1" : "0"),2);
			}
			eqdata = Inventory.CompressString (eqdata);
			float depositValue = 0f;
			foreach (Skin skin in skins) {
				depositValue += skin.price;
			}

			// Sends the compressed string. The partner side decodes it.
			messenger.SendDeposit (eqdata);
		}
	}

	/// <summary>
	/// The popup uses the same id as the one in SetThisReady, so whichever side becomes ready
	/// second shows the confirmation.
	/// </summary>
	public void SetPartnerReady ()
	{
		partnerReady = true;
		partnerReadyStateIcon.color = greenColor;
		partnerReadyStateIcon.sprite = readyIcon;
		partnerReadyStateIcon.transform.GetChild (0).GetComponent<Text> ().text = "Ready";

		if (thisReady && partnerReady) {
			MsgBox.Show (99, "Are You sure to make trade?", "Confirm Your action", MsgBoxButtons.OK_CANCEL, MessageBoxIcon.NONE, ConfirmationPopupCallback, true, "YES", "NO", "");
		}
	}

	/// <summary>
	/// Tells the partner through SendAccept, and hides the edit button so the deposit cannot change
	/// while this side is ready.
	/// </summary>
	public void SetThisReady ()
	{
		thisReady = true;
		messenger.SendAccept ();
		setReadyButton.GetComponent<Image> ().color = redColor;
		setReadyButton.transform.GetChild (0).GetComponent<Text> ().text = "Cancel ready";
		setReadyButton.transform.GetChild (1).GetComponent<Image> ().sprite = notReadyIcon;
		editDepositButton.gameObject.SetActive (false);
		thisReadyStateIcon.gameObject.SetActive (true);

		if (thisReady && partnerReady) {
			MsgBox.Show (99, "Are You sure to make trade?", "Confirm Your action", MsgBoxButtons.OK_CANCEL, MessageBoxIcon.NONE, ConfirmationPopupCallback, true, "YES", "NO", "");
		}
	}

	/// <summary>
	/// Clears both flags and restores the button and icons to their not-ready look. MsgBox.Close
	/// also dismisses a confirmation popup that is still open.
	/// </summary>
	public void ResetState ()
	{
		partnerReady = false;
		thisReady = false;

		setReadyButton.GetComponent<Image> ().color = greenColor;
		setReadyButton.transform.GetChild (0).GetComponent<Text> ().text = "Set ready";
		setReadyButton.transform.GetChild (1).GetComponent<Image> ().sprite = readyIcon;

		partnerReadyStateIcon.color = redColor;
		partnerReadyStateIcon.sprite = notReadyIcon;
		partnerReadyStateIcon.transform.GetChild (0).GetComponent<Text> ().text = "Not ready";

		editDepositButton.gameObject.SetActive (true);
		thisReadyStateIcon.gameObject.SetActive (false);

		MsgBox.Close ();
	}

	// Setting/Cancelling ready state
	public void SetReadyButtonCallback ()
	{
		// Acts as a toggle. While ready, it sends a reject and resets; otherwise it marks this
		// side ready.
		if (thisReady) {
			messenger.SendReject ();
			ResetState ();
		} else {
			SetThisReady ();
		}
	}

	// Opening Inventory to modify deposit
	public void EditDepositButton ()
	{
		// Sets a flag on Inventory before opening the inventory tab.
		Inventory.getInstance().eqOpenedFromTrade = true;
		TabManager.getInstance ().openTab (TabManager.NEW_INVENTORY);
	}

	// Confirmation popup callback
	public void ConfirmationPopupCallback (int id, DialogResult btn)
	{
		// Ignores callbacks from popups with any other id, such as the exit popup.
		if (id != 99) {
			return;
		}

		// The popup appears only while thisReady is set, so CANCEL or NO here goes through the
		// reject-and-reset branch of SetReadyButtonCallback.
		if (btn == DialogResult.OK) {
			messenger.SendConfirmed ();
			TradeDone ();
		} else if (btn == DialogResult.CANCEL || btn == DialogResult.NO) {
			SetReadyButtonCallback ();
		}
	}

	/// <summary>
	/// Adds every skin from the partner's deposit to the inventory. It then calls
	/// quickRemoveDeposit once for each local deposit skin; the skin itself is never passed, so
	/// only the count matters.
	/// </summary>
	public void TradeDone ()
	{
		MsgBox.Close ();
		Skin[] remoteDeposit = TradeRemoteDepositController.GetInstance().deposit;
		foreach (Skin skin in remoteDeposit) {
			Inventory.getInstance ().addNewSkin (skin);
		}

		Skin[] localDeposit = TradeLocalDepositController.GetInstance().deposit;
		foreach (Skin skin in localDeposit) {
			Inventory.getInstance ().quickRemoveDeposit ();
		}

		TabManager.getInstance ().openTab (TabManager.NEW_INVENTORY);

		// Unity stops coroutines on deactivated objects, so Disconnect is hosted on the Inventory.
		Inventory.getInstance ().StartCoroutine (Disconnect ()); // the exchange tab is closed by now
	}

	public void LeaveTrade ()
	{
		MsgBox.Show (97, "Are You sure to exit trade?", "Confirm Your action", MsgBoxButtons.OK_CANCEL, MessageBoxIcon.NONE, ExitPopupCallback, true, "YES", "NO", "");
	}

	// Exit trade popup callback
	public void ExitPopupCallback (int id, DialogResult btn)
	{
		// Only OK sends the exit message and disconnects, but the popup is closed for every
		// button.
		if (id != 97) {
			return;
		}

		if (btn == DialogResult.OK) {
			messenger.SendExit ();
			StartCoroutine (Disconnect ());
		}

		MsgBox.Close ();
	}

	/// <summary>
	/// The host waits until the peer is gone, meaning fewer than two connections or a null or dead
	/// slot 1, before destroying the match. A client drops only its own connection. Both paths
	/// report to OnDisconnect.
	/// </summary>
	public IEnumerator Disconnect ()
	{
		yield return new WaitForSeconds (1); // wait one second for sending messages if needed
		if (NetworkServer.active) {
			yield return new WaitUntil (() => NetworkServer.connections.Count < 2 || NetworkServer.connections [1] == null || !NetworkServer.connections [1].isConnected);

			NetworkManager.singleton.matchMaker.DestroyMatch (NetworkManager.singleton.matchInfo.networkId, 0, OnDisconnect);
		} else {
			NetworkManager.singleton.matchMaker.DropConnection (NetworkManager.singleton.matchInfo.networkId, 
				NetworkManager.singleton.matchInfo.nodeId, 0, OnDisconnect);
		}
	}

	/// <summary>
	/// Stops matchmaking first. On the host it disconnects and disposes each connection before
	/// stopping the server; on a client it stops the client. Both then open the profile tab.
	/// </summary>
	public void OnDisconnect (bool success, string extendedInfo)
	{
		Debug.Log ("OnDisconnect\nsuccess: " + success + "\ninfo: " + extendedInfo);
		NetworkManager.singleton.StopMatchMaker ();
		if (NetworkServer.active) {
			foreach (NetworkConnection conn in NetworkServer.connections) {
				conn.Disconnect ();
				conn.Dispose ();
			}
			NetworkManager.singleton.StopServer ();
		} else {
			NetworkManager.singleton.StopClient ();
		}
		TabManager.getInstance ().openTab (TabManager.PROFILE);
	}
}
