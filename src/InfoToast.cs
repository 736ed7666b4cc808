/*
 * Shows a message on the scene object named "Toast" by fading its text in, holding it, then fading
 * it out while sliding it down. A static flag lets a priority message block later messages until
 * its slide-out completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoToast
{
    private static bool priority = false; //Simple boolean that prevents any other toasts from displaying if they're not as important as what's already tweening
    public static void showToast(string msg, float time, float delay, bool prior)
    {
        GameObject obj = GameObject.Find("Toast");
        if (obj != null)
        {
            // A running tween means a toast is still showing. A priority one blocks every new
            // call, even one marked priority. A non-priority one is cancelled and replaced.
            if(LeanTween.isTweening(obj))
            {
                if (priority)
                    return;
                else
                    LeanTween.cancel(obj); //Stop the current toast animation
            }
            priority = prior;
            RectTransform trans = obj.GetComponent<RectTransform>();
            // Resets position and alpha so each toast starts the same way, wherever a cancelled
            // toast stopped.
            trans.anchoredPosition = new Vector2(0, 58);
            Text txt_toast = obj.GetComponent<Text>();
            txt_toast.color = new Color(1f, 1f, 1f, 0f);
            txt_toast.text = msg;
            LeanTween.value(obj, 0f, 1f, 0.5f).setDelay(delay).setOnUpdate(
                (float pos) =>
                {
                    txt_toast.color = new Color(1f, 1f, 1f, pos);
                }
                ).setOnComplete(() =>
                {
                    // Worked example for showToast(msg): 0.5s fade-in, a 2s hold, then a 0.1s
                    // fade-out and a 0.25s slide from y 58 to 0. The priority flag clears only
                    // when the slide ends.
                    LeanTween.value(obj, 1f, 0f, 0.1f).setOnUpdate(
                        (float pos) =>
                        {
                            txt_toast.color = new Color(1f, 1f, 1f, pos);
                        }).setDelay(time);
                    LeanTween.value(obj, 58f, 0f, 0.25f).setOnUpdate((float pos) =>
                        {
                            trans.anchoredPosition = new Vector2(0, pos);
                        }).setDelay(time).setOnComplete(()=> { priority = false; });
                }).setDelay(delay);
        }
    }
    public static void showToast(string msg, float time)
    {
        showToast(msg, time, 0f, false);
    }
    public static void showToast(string msg)
    {
        showToast(msg, 2f, 0f, false);
    }
}
