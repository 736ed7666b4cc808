/*
 * In Start, keeps its GameObject active only on the platforms whose flags are set and deactivates
 * it elsewhere; with allowEditor set, the Unity Editor always leaves it active.
 */
using UnityEngine;

public class SinglePlatfromObject : MonoBehaviour
{
    public bool activeOnANDROID;
    public bool activeOnIOS;
    public bool activeOnWINDOWS;
    public bool activeOnTizen;
    public bool allowEditor = true;

	void Start ()
    {
        if ((Application.platform == RuntimePlatform.Android && activeOnANDROID) ||
            (Application.platform == RuntimePlatform.IPhonePlayer && activeOnIOS) ||
            (PlatformUtils.isWindows() && activeOnWINDOWS) ||
            (Application.platform == RuntimePlatform.TizenPlayer && activeOnTizen))
            gameObject.SetActive(true);
        else
            gameObject.SetActive(false);

        // Runs after the platform check, so in the Editor it overrides a deactivation made just
        // above.
        if (allowEditor && Application.isEditor)
            gameObject.SetActive(true);
	}
}
