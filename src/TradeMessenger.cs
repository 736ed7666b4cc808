/*
 * Carries trade events between the two peers over UNET using paired message IDs. OnEnable
 * registers handlers by role: a host listens for the client's IDs and a client for the server's,
 * so on both sides the same five events reach the same Receive methods. Each Send method also
 * chooses its ID by role. A host broadcasts with SendToAll, and a client sends to its server. Only
 * the deposit message carries a payload; the other events send an empty StringMessage.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class TradeMessenger : MonoBehaviour {

	/// <summary>
	/// Even IDs are sent by the host and odd IDs by the client, and each side registers only the
	/// IDs the other side sends.
	/// </summary>
	private const short serverDeposit 	= 90;
	private const short clientDeposit 	= 91;
	
	private const short serverReject 	= 92;
	private const short clientReject 	= 93;
	
	private const short serverAccept 	= 94;
	private const short clientAccept 	= 95;
	
	private const short serverConfirmed	= 96;
	private const short clientConfirmed	= 97;

	private const short serverExit		= 98;
	private const short clientExit		= 99;

	/// <summary>
	/// The role is read once here, so this component must be enabled after the host or client has
	/// started.
	/// </summary>
	void OnEnable(){
		if(NetworkServer.active){
			NetworkServer.RegisterHandler(clientDeposit, ReceiveDeposit);
			NetworkServer.RegisterHandler(clientReject, ReceiveReject);
			NetworkServer.RegisterHandler(clientAccept, ReceiveAccept);
			NetworkServer.RegisterHandler(clientConfirmed, ReceiveConfirmed);
			NetworkServer.RegisterHandler(clientExit, ReceiveExit);
		}
		else{
			NetworkManager.singleton.client.RegisterHandler(serverDeposit, ReceiveDeposit);
			NetworkManager.singleton.client.RegisterHandler(serverReject, ReceiveReject);
			NetworkManager.singleton.client.RegisterHandler(serverAccept, ReceiveAccept);
			NetworkManager.singleton.client.RegisterHandler(serverConfirmed, ReceiveConfirmed);
			NetworkManager.singleton.client.RegisterHandler(serverExit, ReceiveExit);
		}
	}

	private void ReceiveDeposit(NetworkMessage message){
		InfoToast.showToast("ReceiveDeposit", 1f);
		// The received deposit value is always passed as "0", so the partner's total shows "0$".
		TradeRemoteDepositController.GetInstance().UpdateDeposit(message.ReadMessage<StringMessage>().value, "0");
	}

	private void ReceiveReject(NetworkMessage message){
		InfoToast.showToast("ReceiveReject", 1f);
		TradeExchangeController.GetInstance().ResetState();
	}

	private void ReceiveAccept(NetworkMessage message){
		InfoToast.showToast("ReceiveAccept", 1f);
		TradeExchangeController.GetInstance().SetPartnerReady();
	}

	private void ReceiveConfirmed(NetworkMessage message){
		InfoToast.showToast("ReceiveConfirmed", 1f);
		TradeExchangeController.GetInstance().TradeDone();
	}

	private void ReceiveExit(NetworkMessage message){
		InfoToast.showToast("ReceiveExit", 1f);
		// Disconnect is a coroutine, so it runs on this component.
		StartCoroutine(TradeExchangeController.GetInstance().Disconnect());
	}

	public void SendDeposit(string msg){
		StringMessage newMsg = new StringMessage();
		newMsg.value = msg;
		if(NetworkServer.active){
			NetworkServer.SendToAll(serverDeposit, newMsg);
		}
		else{
			NetworkManager.singleton.client.Send(clientDeposit, newMsg);
		}
	}

	public void SendReject(){
		if(NetworkServer.active){
			NetworkServer.SendToAll(serverReject, new StringMessage());
		}
		else{
			NetworkManager.singleton.client.Send(clientReject, new StringMessage());
		}
	}


	public void SendAccept(){
		if(NetworkServer.active){
			NetworkServer.SendToAll(serverAccept, new StringMessage());
		}
		else{
			NetworkManager.singleton.client.Send(clientAccept, new StringMessage());
		}
	}

	public void SendConfirmed(){
		if(NetworkServer.active){
			NetworkServer.SendToAll(serverConfirmed, new StringMessage());
		}
		else{
			NetworkManager.singleton.client.Send(clientConfirmed, new StringMessage());
		}
	}

	public void SendExit(){
		if(NetworkServer.active){
			NetworkServer.SendToAll(serverExit, new StringMessage());
		}
		else{
			NetworkManager.singleton.client.Send(clientExit, new StringMessage());
		}
	}

}
