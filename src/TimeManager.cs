/*
 * Keeps a clock set from a Unix timestamp and advanced with Unity's Time.time, so once set it no
 * longer reads the device clock. TimeManager wraps the single NetworkTime for scene code.
 */
using System;
using UnityEngine;

class NetworkTime
{
    private static NetworkTime instance = null;

    public Boolean OnlineTime = false;
    private DateTime CurrentTime = DateTime.Now;
    private float CurrentTimeSetMoment = Time.time;

    public static NetworkTime GetInstance()
    {
        if (instance == null)
        {
            instance = new NetworkTime();
        }
        return instance;
    }


    public void SetDateTime(string timestamp, bool online)
    {
        CurrentTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // The timestamp is in seconds; for example, "86400" gives 2 January 1970 UTC, shown in
        // local time. int.Parse throws on non-numeric text.
        CurrentTime = CurrentTime.AddSeconds(int.Parse(timestamp)).ToLocalTime();
        CurrentTimeSetMoment = Time.time;
        OnlineTime = online;
    }

    public DateTime GetDateTime()
    {
        // Adds game time elapsed since the set. For example, set at 10 s and read at 70 s gives
        // the stored time plus 60 seconds.
        return CurrentTime.AddSeconds(Time.time - CurrentTimeSetMoment);
    }

}

public class TimeManager : MonoBehaviour
{

    NetworkTime networkTime;
    DateTime date = DateTime.Now;

    public void Awake()
    {
        networkTime = NetworkTime.GetInstance();
    }

    public static TimeManager getInstance()
    {
        return GameObject.Find("GameManager").GetComponent<TimeManager>();
    }

    public DateTime getTime()
    {
        return networkTime.GetDateTime();
    }

    public string getHashedDate()
    {
        // The "d" short date pattern follows the current culture, so the hashed string depends on
        // the locale.
        return SecuredData.toBase(networkTime.GetDateTime().ToString("d"));
    }


}
