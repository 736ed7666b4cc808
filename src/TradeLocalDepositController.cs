/*
 * Rebuilds the on-screen list of the local player's casino deposit from Inventory and shows the
 * total price. Each UpdateDeposit call removes the old rows, clones the template once per skin,
 * fills in the image, weapon, name and a holder sprite chosen by rarity, then sums the prices.
 */
using UnityEngine;
using UnityEngine.UI;

public class TradeLocalDepositController : MonoBehaviour {
	private static TradeLocalDepositController instance;

	public GameObject skinGameObject;

	public Sprite blueHolder, goldHolder, lightBlueHolder, pinkHolder, redHolder, violetHolder, whiteHolder;

	public Skin[] deposit;

	public Text depositValueText;

	public static TradeLocalDepositController GetInstance(){
		return instance;
	}

	void OnEnable(){
		instance = this;
	}

	public void UpdateDeposit(){
		// Starts at 1 so the first child of the shared parent is left in place. Because Destroy is
		// deferred to the end of the frame, childCount does not shrink during the loop.
		for(int j=1; j<skinGameObject.transform.parent.childCount; j++){
			Destroy(skinGameObject.transform.parent.GetChild(j).gameObject);
		}

		deposit = Inventory.getInstance().getCasinoDeposit();

		foreach(Skin skin in deposit){
			GameObject obj = Instantiate(skinGameObject);
			obj.transform.parent = skinGameObject.transform.parent;
			obj.transform.GetChild(1).GetComponent<Image>().sprite = skin.getImage();
			obj.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = skin.weapon;
			obj.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = skin.skinName;
			obj.transform.localScale = Vector3.one;

			// Blue is kept as the holder for any rarity the switch does not list.
			Sprite bg = blueHolder;
			switch(skin.rarity){
				case SkinRarity.BLUE: bg = blueHolder; break;
				case SkinRarity.GOLD: bg = goldHolder; break;
				case SkinRarity.LIGHT_BLUE: bg = lightBlueHolder; break;
				case SkinRarity.PINK: bg = pinkHolder; break;
				case SkinRarity.RED: bg = redHolder; break;
				case SkinRarity.VIOLET: bg = violetHolder; break;
				case SkinRarity.WHITE: bg = whiteHolder; break;
			}

			obj.transform.GetChild(2).GetComponent<Image>().sprite = bg;

			obj.SetActive(true);
		}

		// For example, prices of 1.5 and 2.25 display as "3.75$". float.ToString follows the
		// current culture.
		float price = 0.0f;
		foreach(Skin skin in deposit){
			price += skin.price;
		}

		depositValueText.text = price.ToString() + "$";
	}
}
