/*
 * Starts an HTTP text request on Start with a timeout argument of 10, whose success handler
 * ignores the text. Errors are logged and timed-out transactions removed. The rest keeps an active
 * flag set by setCampaignActive and returns the image field.
 */
using UnityEngine;

public class CrossPromotionManager : MonoBehaviour
{
    private bool initialized = false;

    private readonly string url = string.Empty;

    // Use this for initialization
    void Start()
    {
        initialized = true;
        Ucss.UCSS.HTTP.GetString(url, OnTextDownloaded, OnHTTPError, OnHTTPTimeOut, 10);
    }

    void OnTextDownloaded(string text, string transactionId)
    {
    }

    void OnHTTPError(string error, string transactionId)
    {
        Debug.LogError("[OnHTTPError] error = " + error + " (transaction [" + transactionId + "])");
    }

    void OnHTTPTimeOut(string transactionId)
    {
        Ucss.UCSS.HTTP.RemoveTransaction(transactionId);
    }

    string marketingTitle;
    string packageID;
    Sprite image;

    public Sprite getMarketingImage()
    {
        return image;
    }

    public void parseJSON(string text)
    {
		
    }

    bool active = false;

    public void setCampaignActive()
    {
        active = true;
    }

    public bool isActive()
    {
        return active;
    }

    public void refreshAd()
    {
        // Throws if no GameObject named "AdManager" exists or it lacks a MarketingCampaign
        // component.
        int action = GameObject.Find("AdManager").GetComponent<MarketingCampaign>().action;

		print(action);
		print(gameObject.name + " reported value: " + action);
    }
}
