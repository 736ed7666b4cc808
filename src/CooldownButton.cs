/*
 * Disables its Button on each click and, while the object is active, re-enables it after cooldown
 * seconds; enabling the object always makes the button interactable again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent (typeof(Button))]
public class CooldownButton : MonoBehaviour
{
    private Button button;
    public float cooldown = 1f;

    private void OnEnable()
    {
        button = GetComponent<Button>();
        button.interactable = true;
    }

    void Start()
    {
        button.onClick.AddListener(() => {
            buttonClicked();
        });
    }

    public void buttonClicked()
    {
        button.interactable = false;

        // An inactive object cannot start the coroutine, so the button stays disabled until the
        // next OnEnable.
        if(gameObject.activeSelf)
        {
            StartCoroutine(delayedActivation());
        }
    }

    private IEnumerator delayedActivation()
    {
        yield return new WaitForSeconds(cooldown);
        button.interactable = true;
    }
}
