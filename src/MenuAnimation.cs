/*
 * Each effect is skipped while the object is already tweening, so repeated triggers don't stack or
 * shift its resting scale or position.
 */
using UnityEngine;

// Small LeanTween effects that draw the eye to a changed value.
public static class MenuAnimation
{
    public static void bounce(GameObject obj)
    {
        bounce(obj, 0.1f);
    }

    public static void bounce(GameObject obj, float scale)
    {
        if (LeanTween.isTweening(obj))
        {
            return;
        }
        LeanTween.scale(obj, Vector3.one * (1f + scale), 0.1f).setEase(LeanTweenType.easeOutQuad);
        // Starts as the growth ends.
        LeanTween.scale(obj, Vector3.one, 0.1f).setEase(LeanTweenType.easeOutQuad).setDelay(0.1f);
    }

    public static void shake(GameObject obj)
    {
        if (LeanTween.isTweening(obj))
        {
            return;
        }
        Vector3 start = obj.transform.localPosition;
        LeanTween.value(obj, 0f, 1f, 0.3f).setOnUpdate((float t) =>
        {
            // Three sine cycles of up to 10 local units that shrink linearly to nothing, so the
            // object ends back at start.
            obj.transform.localPosition = start + Vector3.right * Mathf.Sin(t * Mathf.PI * 6f) * 10f * (1f - t);
        });
    }
}
