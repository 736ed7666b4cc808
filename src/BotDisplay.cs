/*
 * Shows the round's bots as a list of panels cloned from the first child. Start hides that first
 * child and clearPanels keeps it, so every child from index 1 on is a bot panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class BotDisplay : MonoBehaviour {

    public GameObject panelExample;
    // Use this for initialization
    void Start () {
        panelExample = transform.GetChild(0).gameObject;
        panelExample.SetActive(false);
    }

    public void clearPanels () {
        for(int i=1; i<transform.childCount; i++){
            Destroy(transform.GetChild(i).gameObject);
        }
	}

    public void addBotPanel(JackpotBot bot)
    {
        RectTransform size = gameObject.GetComponent<RectTransform>();
        size.offsetMax = new Vector2(size.offsetMax.x, 0);
        // Counts children before the new panel is added. Three children give -390 + 250 = -140 as
        // the bottom offset, which extends the area downward, while one child gives 120 and is
        // clamped to 0.
        float minY = Mathf.Min(0, -130 * transform.childCount + 250);
        size.offsetMin = new Vector2(size.offsetMin.x, minY);

        print("Adding bot " + bot.getNick() + " to panel");
        GameObject panel = Instantiate(panelExample);
        panel.transform.SetParent(transform);
        // Index 1 puts the newest bot first, right after the hidden template.
        panel.transform.SetSiblingIndex(1);
        panel.transform.localScale = Vector3.one;

        //setAvatar
        Image avatarImage = panel.transform.GetChild(0).GetComponent<Image>();
        avatarImage.sprite = bot.avatar;
        //setNick
        Text nick = panel.transform.GetChild(1).GetComponent<Text>();
        nick.text = bot.getNick();
        //setSkins icon
        GameObject skinIconExample = panel.transform.GetChild(2).GetChild(0).gameObject;
        // Clones the row's first icon once per skin, then hides that original so only the clones
        // show.
        foreach (Skin skin in bot.skins)
        {
            GameObject icon = Instantiate(skinIconExample);
            icon.transform.SetParent(panel.transform.GetChild(2));
            icon.transform.localScale = Vector3.one;
            icon.GetComponent<Image>().sprite = skin.getImage();
        }
        skinIconExample.SetActive(false);
        //setSkinsValue
        
            panel.transform.GetChild(3).GetComponent<Text>().text = CurrencyManager.getPrice(bot.getSkinsValue()) + CurrencyManager.getSign();
        panel.SetActive(true);
    }
}
