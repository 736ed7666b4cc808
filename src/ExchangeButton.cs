/*
 * Localizes every child Text label at start, then, on the object named DepositToCoins, writes the
 * jackpot deposit converted to coins into the first child's Text; OnEnable repeats this once Start
 * has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExchangeButton : MonoBehaviour {

  private GameObject text;
  public Strings localizedString; // used in inspector panel
  private bool ready = false;

	void Start () {
    text = transform.GetChild(0).gameObject;

    Text[] texts = GetComponentsInChildren<Text>();
    foreach (Text t in texts)
    {
      t.text = Translator.getInstance().getTranslation(localizedString);
      t.text = t.text.Replace(">>", "<color=#e8ebf0>>></color>");
    }

    ready = true;
    refreshCount();
  }

  public void refreshCount() {
    if (gameObject.name == "DepositToCoins") {
      string count = "+" + Mathf.RoundToInt(Inventory.getInstance().getJackpotDepositValue() * AppSettings.coinsInOneEuro) + " " + Translator.getInstance().getTranslation(Strings.COINS);
      text.GetComponent<Text>().text = count;
    }
  }

  // when moving from roulette to skins panel sometimes label is not refreshed
  void OnEnable() {
    // OnEnable runs before Start on first activation, when text is still unset.
    if (ready)
      refreshCount();
  }
}
