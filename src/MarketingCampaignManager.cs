/*
 * Downloads campaign JSON on Start and parses it with MiniJSON into MarketingCampaign objects
 * appended to the public campaigns list. Null or empty responses are skipped, errors are logged,
 * and timed-out transactions are removed.
 */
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
		// The as-cast turns a non-object top level into null, which is ignored. A missing
		// "campaigns" key or wrong element types throw instead.
		Dictionary<string, object> json = MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;

		if(json != null) {

			List<object> packages = new List<object> ();
			packages = (List<object>)json ["campaigns"];

			for (int i = 0; i < packages.Count; i++) {

				Dictionary < string, object > campaignsByName = (Dictionary<string, object>)packages [i];

				// Every key of every element becomes one campaign; [{"a":{...},"b":{...}}] yields
				// campaigns named a and b.
				foreach (KeyValuePair<string, object> campaign in campaignsByName) {
					
					MarketingCampaign cp = new MarketingCampaign ();

					cp.name = campaign.Key;



					Dictionary<string, object> campaignData = (Dictionary<string, object>)campaign.Value;

					cp.platform = JsonHelper.fetchInt(campaignData, "platform");
					cp.buttonText = JsonHelper.fetchString(campaignData, "buttonText");
					cp.targetURL = JsonHelper.fetchString(campaignData, "targetURL");
					cp.imageURL = JsonHelper.fetchString(campaignData, "imageURL");
					cp.cases = JsonHelper.fetchInt(campaignData, "cases");
					cp.action = JsonHelper.fetchInt(campaignData, "action");
					cp.appPackage = JsonHelper.fetchString(campaignData, "appPackage");

					// The list is only appended to, so parsing twice adds duplicate entries.
					campaigns.Add (cp);

				}
			}
		}
	}
}
