/*
 * Checks real internet access by fetching test pages in turn, on top of Unity's reachability flag.
 * A check runs shortly after Start, and its result is kept in isPingAvailable.
 * runActionIfInternetIsAvailable runs a callback at once when both that flag and reachability
 * agree. Otherwise it reruns the checks with the callback as the success action, or reports
 * failure with a toast.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

public class ConnectionVerifier : MonoBehaviour
{

    //Test Criterias
    string[] checkURLs = { "https://www.google.com/blank.html", "https://www.apple.com/library/test/success.html" };
    bool isPingAvailable = false;
    bool initialPingTested = false;

    //Singleton
    private static ConnectionVerifier instance;

    //Private Constructor
    private ConnectionVerifier()
    {
        // getInstance returns this field, so it gives null until the component has been created.
        instance = this;
    }

    //Static method to get the current instance
    public static ConnectionVerifier getInstance()
    {
        return instance;
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.05f);
        StartCoroutine(checkLinkAvailability(0, pingSuccess, pingFailed));
    }

    private void pingSuccess()
    {
        print("Internet is available");
        isPingAvailable = true;
        initialPingTested = true;
    }

    private void pingFailed()
    {
        isPingAvailable = false;
        initialPingTested = true;
        print("Internet is not available");
        InfoToast.showToast(Translator.getInstance().getTranslation(Strings.NO_CONNECTION));
    }

    public bool isInternetAvailable()
    {
        // This only asks whether the device has a network route; no request is sent.
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return false;

        return true;
    }

    public void runActionIfInternetIsAvailable(Action callback)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable && isPingAvailable)
        {
            callback.Invoke();
        }
        else if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // A success here runs the callback directly and does not set isPingAvailable, so later
            // calls go through the URL checks again.
            StartCoroutine(checkLinkAvailability(0, callback, pingFailed));
        }
        else
        {
            pingFailed();
        }
    }

    IEnumerator checkLinkAvailability(int id, Action success, Action failed)
    {
        // An id past the last URL means every URL returned a request error.
        if (id >= checkURLs.Length)
        {
            failed.Invoke();
            yield break;
        }

        print("Checking " + checkURLs[id]);

        UnityWebRequest www = UnityWebRequest.Get(checkURLs[id]);
        yield return  www.Send();

        if (www.isError)
        {
            print("Failed check for " + checkURLs[id]);
            // A request error moves on to the next URL in a new coroutine, so failed runs only
            // when all of them error. For example, if the first URL errors and the second answers
            // "Success", success is invoked.
            StartCoroutine(checkLinkAvailability(id + 1, success, failed));
        }
        else if (www.downloadHandler.text == string.Empty || www.downloadHandler.text.Contains("Success"))
        {
            // An empty body or one containing "Success" counts as success. Any other body fails at
            // once without trying the next URL.
            success.Invoke();
        }
        else
        {
            failed.Invoke();
        }
        www.Dispose();
    }
}
