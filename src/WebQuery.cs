/*
 * Runs HTTP requests as coroutines on a WebQuery component attached to the GameManager object.
 * Text queries and sprite downloads go through WWW with a timeout, and results return through
 * success or error callbacks. Sprites are cached as PNG files in persistentDataPath and served
 * from disk before any network call. A shared running flag lets callers passing blockMultiTask
 * skip a request while another one is in flight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebQuery : MonoBehaviour {

    public WebQuery()
    {
    }

    /// <summary>
    /// Shared by both request kinds. It is set true once a coroutine starts working and cleared on
    /// each exit path.
    /// </summary>
    bool running = false;

    void Start()
    {
    }

    public static WebQuery getInstance()
    {
        // Searches the scene on every call. It needs an active object named GameManager that has
        // this component; otherwise GetComponent is called on null and throws.
        return GameObject.Find("GameManager").GetComponent<WebQuery>();
    }

    public void sendQuery(string url, Action<string> successCallback, Action<string> errorCallback, bool blockMultiTask)
    {
        // A skipped query is silent: neither callback is invoked.
        if (blockMultiTask && running)
        {
            print("Skipping query...");
            return;
        }

        StartCoroutine(webCoroutine(url, successCallback, errorCallback, blockMultiTask));
    }

    public void downloadSprite(string url, Action<Sprite> successCallback, Action<string> errorCallback = null, bool blockMultiTask = false)
    {
        //try to find file in cache
        try
        {
            string fileName = Application.persistentDataPath + "/" + url.Replace('/', '_').Replace('.', '_') + ".png";
            if (System.IO.File.Exists(fileName))
            {
                //Image exists in cache
                Texture2D t2d = new Texture2D(1, 1);
                // LoadImage resizes the 1x1 placeholder texture to the stored image's size.
                t2d.LoadImage(System.IO.File.ReadAllBytes(fileName));
                Sprite sprite = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), new Vector2(0.5f, 0.5f));
                Debug.Log("[DownloadSprite cache reading success]\n" + fileName);
                // A cache hit calls back synchronously and ignores blockMultiTask and the running
                // flag.
                successCallback(sprite);
                return;
            }
        }
        catch (Exception e)
        {
            // Any read error is only logged, and the method falls through to a network download.
            Debug.Log("[DownloadSprite cache reading error]\n" + e.StackTrace);
        }

        if (blockMultiTask && running)
        {
            print("Skipping query...");
            return;
        }

        StartCoroutine(downloadImage(url, successCallback, errorCallback, blockMultiTask));
    }

    IEnumerator webCoroutine(string url, Action<string> successCallback, Action<string> errorCallback, bool blockMultiTask)
    {
        // The short delay means the request begins on a later frame than the call.
        yield return new WaitForSeconds(0.01f);

        running = true;
        // When offline, the error callback receives "internet not available" right away and
        // nothing is sent.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Debug.Log("Sending query " + url);
            
            float startTime = Time.time;
            WWW www = new WWW(url);
            while (!www.isDone)
                {
                    // The timeout is 7 seconds of Time.time, which is scaled game time. It reports
                    // the same message as the offline case.
                    if (Time.time - startTime > 7)
                    {
                        print("Connection timeout - " + url);
                        www.Dispose();
                        www = null;
                        if (errorCallback != null)
                            errorCallback("internet not available");
                        running = false;
                        yield break;
                    }
                    yield return null;
                }
                
                
                // The request is already done here, so this yield adds at most one frame.
                yield return www;

                if (www.error == null)
                {
                    // successCallback must be non-null; errorCallback may be null everywhere.
                    successCallback(www.text);
                }
                else
                {
                    Debug.LogError("Query fail: " + www.error);
                    if(errorCallback != null)
                        errorCallback(www.error);
                    // This delay keeps running true for another 0.1 seconds after a failure, so
                    // blocking callers are skipped during that time.
                    yield return new WaitForSeconds(0.1f); //wait before try again
                }

                www.Dispose();
                www = null;


            running = false;
        }
        else
        {
            Debug.Log("Query fail. Internet is not available.");
            if (errorCallback != null)
                errorCallback("internet not available");
            running = false;
        }
    }

    /// <summary>
    /// Mirrors webCoroutine with an 8-second timeout. It also writes a successful image into the
    /// disk cache before handing back a sprite.
    /// </summary>
    IEnumerator downloadImage(string url, Action<Sprite> successCallback, Action<string> errorCallback, bool blockMultiTask)
    {
        yield return new WaitForSeconds(0.01f);

        print("Downloading image from " + url);
        running = true;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            float startTime = Time.time;
            WWW www = new WWW(url);

            while (!www.isDone)
            {
                if (Time.time - startTime > 8)
                {
                    print("Connection timeout - " + url);
                    www.Dispose();
                    www = null;
                    if (errorCallback != null)
                        errorCallback("internet not available");
                    running = false;
                    yield break;
                }
                yield return null;
            }

            yield return www;

            if (www.error == null)
            {
                // A reply without a decodable texture reports "no image in this url" instead of
                // succeeding.
                if (www.texture != null)
                {
                    Debug.Log("Image downloaded. Time: " + (Time.time - startTime));
                    //save to cache
                    try
                    {
                        string fileName = Application.persistentDataPath + "/" + url.Replace('/', '_').Replace('.', '_') + ".png";
                        // The file is written only when absent, so a cached image is never
                        // overwritten.
                        if (!System.IO.File.Exists(fileName))
                        {
                            // The cache always stores a PNG re-encoding, whatever format was
                            // downloaded.
                            byte[] pngBytes = www.texture.EncodeToPNG();
                            System.IO.File.WriteAllBytes(fileName, pngBytes);
                            Debug.Log("[DownloadSprite cache writing success]\n" + fileName);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[DownloadSprite cache writing error]\n" + e.StackTrace);
                    }

                    // The callback still runs when the cache write fails, because that error is
                    // caught and logged above.
                    successCallback(www.texture.toSprite());
                }
                else if (errorCallback != null)
                {
                    errorCallback("no image in this url");
                }
            }
            else
            {
                Debug.LogError("Query fail: " + www.error);
                if (errorCallback != null)
                    errorCallback(www.error);
                yield return new WaitForSeconds(0.1f); //wait before try again
            }

            www.Dispose();
            www = null;


            running = false;
        }
        else
        {
            Debug.Log("Query fail. Internet is not available.");
            if (errorCallback != null)
                errorCallback("internet not available");
            running = false;
        }
    }
}
