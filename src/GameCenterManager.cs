using UnityEngine;
using System;
using System.Collections.Generic;

public class GameCenterManager : MonoBehaviour
{
	private static GameCenterManager instance;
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
	
	public void IOSGameGameCenterVerifySuccess(string result)
	{
		print("IOSGameGameCenterVerifySuccess: "+result);
		try {
			Dictionary<string, object> x = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			string signature = JsonHelper.fetchString(x, "signature");
			string salt = JsonHelper.fetchString(x, "salt");
			string timestamp = JsonHelper.fetchString(x, "timestamp");
			string publicKeyUrl = JsonHelper.fetchString(x, "publicKeyUrl");
			string playerID = JsonHelper.fetchString(x, "playerID");
			print("Got GameCenter parameters: "+signature+", "+salt+", "+timestamp+", "+publicKeyUrl+", "+playerID);
			timestamp = StringUtils.ToBigEndian(timestamp);
			CloudSync.getInstance().SocialMediumVerificationCallback(playerID, signature, timestamp, publicKeyUrl, salt);
		} catch (Exception) {
			Debug.LogError("Missing GameCenter parameters");
			InfoToast.showToast("Can't login using GameCenter. Missing informations.",3f);
		}
	}
}
