/*
 * Pulses the alpha of either a CanvasGroup or an Image on the same object. groupFlash picks which
 * one and must be set before Start. Alpha rises in steps of 0.01 until it reaches 0.9, then falls
 * until it drops to 0.05, and repeats.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashingElement : MonoBehaviour {

    bool isFadeIn = true;
    float stepTimer;
    public bool groupFlash = false;

    Image img;
    CanvasGroup group;

	// Use this for initialization
	void Start ()
    {
        if ( groupFlash )
        {
            group = GetComponent<CanvasGroup>( );
        } else
        {
            img = GetComponent<Image>( );
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Skips the update when the chosen component is missing.
        if ( img == null && group == null ) return;
        float alpha = 0;
        if ( groupFlash )
        {
            alpha = group.alpha;
        } else
        {
            alpha = img.color.a;
        }

        // At 60 fps this adds about 2.67 per frame, so a step fires on every frame. The pulse
        // therefore runs at one 0.01 step per frame unless frames are shorter than 1/160 s. For
        // example, fading from 0.05 up to 0.9 takes about 85 frames.
        stepTimer += Time.deltaTime * 160;
        if ( stepTimer > 1 )
        {
            // The counter resets to zero instead of subtracting 1, so the leftover time is dropped
            // and at most one step happens per frame.
            stepTimer = 0;
            if ( isFadeIn )
            {
                if ( alpha >= 0.9f )
                {
                    isFadeIn = false;
                }
                else
                {
                    setA( alpha + 0.01f );    
                }
            } else
            {
                if ( alpha <= 0.05f )
                {
                    isFadeIn = true;
                }
                else
                {
                    setA( alpha - 0.01f );
                }
            }
        }
    }

    void setA( float a )
    {
        // Alpha is written only while the object itself is active.
        if ( gameObject.activeSelf )
        {
            if ( groupFlash )
            {
                group.alpha = a;
            }
            else
            {
                img.color = new Color( img.color.r , img.color.g , img.color.b , a );
            }
        }
    }
}
