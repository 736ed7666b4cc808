/*
 * Plays interface and result effects through the AudioSource on the same object. Each play method
 * checks AppSettings.sound first, so nothing plays while sound is off. Most effects use
 * PlayOneShot with fixed volumes so they can overlap. playContract instead assigns its clip to the
 * source and schedules playback, and stop halts the source.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    public AudioClip openSound;
    public AudioClip resultSound;
    public AudioClip goodResultSound;
    public AudioClip clickSound;
    public AudioClip contractSound;
    public AudioClip joinSound;
    public AudioClip timeSound;
    public AudioClip winSound;
    public AudioClip crashSound;
    AudioSource source;

    // Use this for initialization
    void Start()
    {
        source = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Found by the object name "Main Camera" on every call.
    /// </summary>
    public static SoundPlayer getInstance()
    {
        return GameObject.Find("Main Camera").GetComponent<SoundPlayer>();
    }

    public void playOpening()
    {
        if (AppSettings.sound)
            source.PlayOneShot(openSound);
    }

    /// <summary>
    /// Good results play at the louder 0.45 volume, others at 0.3.
    /// </summary>
    public void playResult(bool good)
    {
        if (AppSettings.sound)
        {
            if (good)
                source.PlayOneShot(goodResultSound, 0.45f);
            else
                source.PlayOneShot(resultSound, 0.3f);
        }
    }

    public void playClick()
    {
        if (AppSettings.sound)
            source.PlayOneShot(clickSound, 0.5f);
    }

    public void playCrash()
    {
        if (AppSettings.sound)
            source.PlayOneShot(crashSound, 1.0f);
    }

    /// <summary>
    /// Each call delays by 0.2 seconds times the loop index, so times 3 issues delays of 0, 0.2 and
    /// 0.4. Zero or negative times plays nothing.
    /// </summary>
    public void playContract(int times)
    {
        if (AppSettings.sound)
        {
            source.clip = contractSound;
            for (int i = 0; i < times; i++)
                source.PlayDelayed((0.2f * i));
        }
    }

    public void playJoin()
    {
        if (AppSettings.sound)
            source.PlayOneShot(joinSound, 0.5f);
    }

    public void playTime()
    {
        if (AppSettings.sound)
            source.PlayOneShot(timeSound, 0.5f);
    }

    public void playWin()
    {
        if (AppSettings.sound)
            source.PlayOneShot(winSound, 0.5f);
    }
    /// <summary>
    /// Stops the source even when sound is disabled.
    /// </summary>
    public void stop()
    {
        source.Stop();
    }
}
