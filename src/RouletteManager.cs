/*
 * Keeps the player's coin balance in a lazily created singleton, loading it from PlayerPrefs once
 * at construction and writing it back, encrypted under an encoded key, after every change through
 * changeCoins, setCoins or setCoinsFromCloud.
 */
using UnityEngine;
using System.Collections.Generic;
public class RouletteManager {
  private static RouletteManager instance = null;
  private static readonly string coinsTag = "coins";
  private int coins;
  private List<Skin> skins = new List<Skin>();

  public static RouletteManager getInstance() {
    if (instance == null) {
      instance = new RouletteManager();
    }

    return instance;
  }

  public RouletteManager()
  {
    coins = getSavedCoinsCount();
  }

  public int getSavedCoinsCount() {
    string tag = SecuredData.toBase(coinsTag);
    if (PlayerPrefs.HasKey(tag)) {
      string savedCoins = SecuredData.simpleDecrypt(PlayerPrefs.GetString(tag));
      int coinsCount = StringUtils.parseInt(savedCoins);
      // Stored values above this limit are clamped; a missing key is instead created as zero and
      // saved immediately.
      if (coinsCount > 214748364) { // cap, since someone could change the playerprefs
        return 214748364;
      }
      return coinsCount;
    } else {
      int count = 0;
      PlayerPrefs.SetString(tag, SecuredData.simpleEncrypt(count.ToString()));
      PlayerPrefs.Save();
      return count;
    }
  }

  public void changeCoins(int amount) {
    // Clamps at zero, e.g. 30 coins plus -50 leaves 0 rather than -20.
    if (coins + amount < 0) {
      coins = 0;
    } else {
      coins += amount;
    }

    saveCoins();
  }

  public int getCoins() {
    // Negative balances can still arrive through setCoins or setCoinsFromCloud, which store the
    // amount unchecked.
    if (coins < 0) {
      coins = 0;
      InfoToast.showToast("Error - negative amount of coins. Setting to 0", 2);
    }
    return coins;
  }

    public void setCoins(int amount)
    {
        coins= amount;
        saveCoins();
    }
    public void setCoinsFromCloud(int amount)
    {
        coins = amount;
        saveCoins();
    }
    public void saveCoins() {
    string tag = SecuredData.toBase(coinsTag);
    string value = SecuredData.simpleEncrypt(coins.ToString());
    PlayerPrefs.SetString(tag, value);
    PlayerPrefs.Save();
  }
}
