/*
 * Receives Game Center verification results and passes them on to cloud sync. The success handler
 * parses a JSON payload, converts the timestamp with StringUtils.ToBigEndian and calls
 * CloudSync.SocialMediumVerificationCallback; an exception anywhere in that sequence shows a toast
 * instead. GetInstance creates a host GameObject carrying this component on first use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameCenterManager : MonoBehaviour
{
	private static GameCenterManager instance;
	/// <summary>
	/// Lock object for the double-checked creation in GetInstance.
	/// </summary>
	private static object _lock = new object();

	private GameCenterManager()
	{
	}

	public static GameCenterManager GetInstance()
	{
		if (instance == null)
		{
			lock (_lock)
			{
				if (instance == null)
				{
					var obj = new GameObject("_GameCenterManager_");
					instance = obj.AddComponent<GameCenterManager>();
				}
			}
		}
		return instance;
	}
	
	public void VerifyUser()
	{
	}
	
	public void IOSGameGameCenterVerifyFail(string errorMsg)
	{
		print("IOSGameGameCenterVerifyFail" + errorMsg);
	}
	
	/// <summary>
	/// Reads the keys signature, salt, timestamp, publicKeyUrl and playerID; the callback takes
	/// them in a different order, with playerID first and salt last.
	/// </summary>
	public void IOSGameGameCenterVerifySuccess(string result)
	{
		print("IOSGameGameCenterVerifySuccess: "+result);
		try {
			Dictionary<string, object> json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			string signature = JsonHelper.fetchString(json, "signature");
			string salt = JsonHelper.fetchString(json, "salt");
			string timestamp = JsonHelper.fetchString(json, "timestamp");
			string publicKeyUrl = JsonHelper.fetchString(json, "publicKeyUrl");
			string playerID = JsonHelper.fetchString(json, "playerID");
			print("Got GameCenter parameters: "+signature+", "+salt+", "+timestamp+", "+publicKeyUrl+", "+playerID);
			timestamp = StringUtils.ToBigEndian(timestamp);
			CloudSync.getInstance().SocialMediumVerificationCallback(playerID, signature, timestamp, publicKeyUrl, salt);
		} catch (Exception) {
			Debug.LogError("Missing GameCenter parameters");
			InfoToast.showToast("Can't login using GameCenter. Missing informations.",3f);
		}
	}
}
