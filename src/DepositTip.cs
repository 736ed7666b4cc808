/*
 * Hides the deposit tip and a related sibling element, and remembers in PlayerPrefs that it was
 * closed so later Starts dismiss it at once.
 */
using UnityEngine;

public class DepositTip : MonoBehaviour
{
    private readonly string prefsTag = "depositTipShowedTag";

	void Start ()
    {
        if(PlayerPrefs.HasKey(prefsTag))
        {
            close();
        }
	}

    public void close()
    {
        transform.parent.GetChild(5).GetChild(2).gameObject.SetActive(false);
        gameObject.SetActive(false);
        PlayerPrefs.SetInt(prefsTag, 1);
        PlayerPrefs.Save();
    }
}
