using System.Collections.Generic;
using UnityEngine;

public class MarketingCampaignManager : MonoBehaviour {


	private readonly string url = string.Empty;

	public List<MarketingCampaign> campaigns = new List<MarketingCampaign>();

	// Use this for initialization
	void Start () {
		Ucss.UCSS.HTTP.GetString(url, OnTextDownloaded, OnHTTPError, OnHTTPTimeOut, 10);
	}

	void OnTextDownloaded(string text, string transactionId) {
		if (!string.IsNullOrEmpty(text)) {
			parseJSON (text);
		}
	}

	void OnHTTPError(string error, string transactionId) {
		Debug.LogError("[OnHTTPError] error = " + error + " (transaction [" + transactionId + "])"); 
	}

	void OnHTTPTimeOut(string transactionId) {
		Ucss.UCSS.HTTP.RemoveTransaction(transactionId);
	}

	public void parseJSON(string text) {
		Dictionary<string, object> json = MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;

		if(json != null) {

			List<object> packages = new List<object> ();
			packages = (List<object>)json ["campaigns"];

			for (int i = 0; i < packages.Count; i++) {

				Dictionary < string, object > uh = (Dictionary<string, object>)packages [i];

				foreach (KeyValuePair<string, object> campaign in uh) {
					
					MarketingCampaign cp = new MarketingCampaign ();

					cp.name = campaign.Key;



					Dictionary<string, object> ap = (Dictionary<string, object>)campaign.Value;

					cp.platform = JsonHelper.fetchInt(ap, "platform");
					cp.buttonText = JsonHelper.fetchString(ap, "buttonText");
					cp.targetURL = JsonHelper.fetchString(ap, "targetURL");
					cp.imageURL = JsonHelper.fetchString(ap, "imageURL");
					cp.cases = JsonHelper.fetchInt(ap, "cases");
					cp.action = JsonHelper.fetchInt(ap, "action");
					cp.appPackage = JsonHelper.fetchString(ap, "appPackage");

					campaigns.Add (cp);

				}
			}
		}
	}
}
