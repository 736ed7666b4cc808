using UnityEngine;

// Fetches the settings JSON once at start; DownloadedJson stays empty when the query fails.
public class ApiConnector : MonoBehaviour
{
    private static ApiConnector instance;

    public bool QueryCompleted = false;
    public string DownloadedJson = string.Empty;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        WebQuery.getInstance().sendQuery(AppSettings.API_URL, respond, fail, false);
    }

    private void respond(string json)
    {
        DownloadedJson = json;
        QueryCompleted = true;
    }

    private void fail(string error)
    {
        DownloadedJson = string.Empty;
        QueryCompleted = true;
    }

    public static ApiConnector getInstance()
    {
        return instance;
    }
}
