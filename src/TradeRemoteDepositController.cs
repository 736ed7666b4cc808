/*
 * Rebuilds the partner's deposit list from the compressed string received through TradeMessenger.
 * The decompressed text is a series of 4-character records: a 2-character skin code, a condition
 * digit and a flags digit. Every record is parsed into a Skin before any row is created. A
 * malformed record therefore returns early and leaves the list empty. The rows are then built as
 * for the local deposit, and the given value is shown as the total.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TradeRemoteDepositController : MonoBehaviour {
	private static TradeRemoteDepositController instance;

	public GameObject skinGameObject;

	public Sprite blueHolder, goldHolder, lightBlueHolder, pinkHolder, redHolder, violetHolder, whiteHolder;

	public Skin[] deposit;

	public Text depositValueText;

	public static TradeRemoteDepositController GetInstance(){
		return instance;
	}

	void OnEnable(){
		instance = this;
	}
	
	public void UpdateDeposit(string compressedDeposit, string depositValue){
		// Old rows are removed first, so every early return below leaves the list empty.
		for(int j=1; j<skinGameObject.transform.parent.childCount; j++){
			Destroy(skinGameObject.transform.parent.GetChild(j).gameObject);
		}

		if(compressedDeposit.Length == 0){
			return;
		}

		string decompressedDepositString = Inventory.DecompressString(compressedDeposit);

		// A null result or a length that is not a multiple of 4 cannot be split into records.
		if(decompressedDepositString == null || decompressedDepositString.Length % 4 != 0){
			return;
		}

		InfoToast.showToast(decompressedDepositString, 5f);

		List<Skin> tmpReceivedDeposit = new List<Skin>();

		// The record at i = 4 spans characters 4 to 7: the code is at 4 to 5, the condition at 6
		// and the flags at 7.
		for (int i=0; i<decompressedDepositString.Length; i+= 4)
		{
			string key = decompressedDepositString.Substring(i , 2);
			Skin tmpSkin = new Skin();

			SkinData tmpData = SkinsRegistration.getSkinDataByCode(key);
			// An unknown code ends parsing.
			if(ReferenceEquals(tmpData, null)){
				return;
			}
			tmpSkin.weapon = tmpData.weapon;
			tmpSkin.skinName = tmpData.name;
			tmpSkin.setCaseName(tmpData.caseName);
			tmpSkin.setSkinRarity((SkinRarity)tmpData.rarity);

			int convert;
			if(!int.TryParse(decompressedDepositString.Substring (i + 2, 1), out convert)){
				return;
			}
			tmpSkin.setCondition((SkinCondition)convert);


			if(!int.TryParse(decompressedDepositString.Substring(i+3 , 1), out convert)){
				return;
			}
			// The flags digit is written in binary and left-padded to three bits, and only the
			// first three bits are read. For example, 5 becomes "101", setting StatTrak and
			// from-jackpot but not souvenir. A digit of 8 gives "1000", which sets only StatTrak.
			string binSpl = System.Convert.ToString(convert, 2);

			if (binSpl.Length == 1) {
				binSpl = "00" + binSpl;
			}

			if (binSpl.Length == 2) {
				binSpl = "0" + binSpl;
			} 

			tmpSkin.setStatTrak(binSpl[0] == '1');
			tmpSkin.setSouvenir(binSpl[1] == '1');
			tmpSkin.setFromJackpot(binSpl[2] == '1');

			tmpSkin.setDate();
			tmpSkin.setTimestamp();

			tmpReceivedDeposit.Add( tmpSkin );
		}
		
		foreach(Skin skin in tmpReceivedDeposit){
			GameObject obj = Instantiate(skinGameObject);
			obj.transform.parent = skinGameObject.transform.parent;
			obj.transform.GetChild(1).GetComponent<Image>().sprite = skin.getImage();
			obj.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = skin.weapon;
			obj.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = skin.skinName;
			obj.transform.localScale = Vector3.one;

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

		// The deposit array is replaced only after every record has parsed.
		deposit = tmpReceivedDeposit.ToArray();
		depositValueText.text = depositValue + "$";
	}

}
