/*
 * Hides the panel through an added CanvasGroup at zero alpha and plays the IN or OUT clip to open
 * or close it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuWindow : MonoBehaviour
{

    private Animation anim;

    public AnimationClip IN;

    public AnimationClip OUT;

    private void Start()
    {
        CanvasGroup group = gameObject.AddComponent<CanvasGroup>();
        group.alpha = 0f;
        transform.GetChild(1).name = "Panel";
        anim = gameObject.AddComponent<Animation>();
        // The names registered here are the keys that open and close pass to Play, so both need
        // Start to have run first.
        anim.AddClip(IN, "IN");
        anim.AddClip(OUT, "OUT");
    }

    private void OnEnable()
    {
        if (anim != null && isOpened())
        {
        }
    }

    public void close(){
        anim.Play("OUT");
    }

	public void open(){
		anim.Play ("IN");
		SoundPlayer.getInstance().playClick();
	}

	public bool isOpened(){
		// Reads child 0's active flag, not the animation state.
		return transform.GetChild (0).gameObject.activeSelf;
	}
}
