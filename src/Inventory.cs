/*
 * Holds the player's skins in memory and persists them with BinaryFormatter, plus timestamped file
 * copies, per-ID backup files and a PlayerPrefs copy. Awake chooses the save path and loads;
 * adding and removing can save at once or leave saving to a later call. A SkinCache per unique ID
 * holds the new, casino and tradeup flags that the deposit methods read. For cloud sync,
 * getEQString and getValuesString encode the inventory and the coins, cases and exp into compact
 * strings, and ParseServerEQ and setInventoryAndValues decode them, waiting first until
 * SkinsRegistration is ready.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;
using System.Text;
using System.Xml.Serialization;
using MiniJSON;
using System;
using System.Xml.Schema;
using System.Collections;
using Unity.IO.Compression;

public class Inventory : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; saveToFile switches it to persistentDataPath when the storage exception
    /// occurs.
    /// </summary>
    private string path;
    private string backupPath;
    /// <summary>
    /// PlayerPrefs key whose presence makes Awake use persistentDataPath instead of the fixed
    /// device path.
    /// </summary>
    private string emergencyPathLabel = "emergencyPath";
    /// <summary>
    /// When set, loadFromFile empties the inventory and saves right after loading.
    /// </summary>
    public bool CLEAR_EQ;
    public Text skinCounter;
    /// <summary>
    /// Unique IDs of skins removed from the inventory; addSkin takes an ID out again when a skin
    /// with it comes back.
    /// </summary>
    public List<string> toRemove = new List<string>();
    private List<Skin> skins = new List<Skin>();
    /// <summary>
    /// Keyed by unique ID; entries are made on demand by getSkinCache.
    /// </summary>
    private Dictionary<string, SkinCache> cachesDictionary = new Dictionary<string, SkinCache>();

    /// <summary>
    /// Skins picked for the jackpot deposit, kept in step with SkinCache.toCasino by the jackpot
    /// list methods.
    /// </summary>
    private List<Skin> toJackpot = new List<Skin>();
    private InventoryWrap invWrap = new InventoryWrap();
    /// <summary>
    /// Shared cap compared in isLimitReached and shown in the counter text.
    /// </summary>
    public static int limit = 1200;

    private string fileName = "eqdata.save";

    /// <summary>
    /// These record which tab opened the inventory; inventoryBackPressed reads them and resets them
    /// all.
    /// </summary>
    public bool eqOpenedFromJackpot = false;
    public bool eqOpenedFromRoulette = false;
    public bool eqOpenedFromExchange = false;
    public bool eqOpenedFromTrade = false;

    private void Awake()
    {

        eqOpenedFromJackpot = false;
        eqOpenedFromRoulette = false;
        eqOpenedFromTrade = false;

        // The emergency key wins over both other cases, so a path saved after a storage error is
        // used on every later start.
        if (PlayerPrefs.HasKey(emergencyPathLabel))
        {
            path = Application.persistentDataPath + "/eq.save";
            backupPath = Application.persistentDataPath + "/backup/eq.save";
            Debug.LogWarning("Using emergency path");
        }
        else if(Application.isEditor)
        {
            path = Application.persistentDataPath + "/eq.save";
            backupPath = Application.persistentDataPath + "/backup/eq.save";
        }
        else
        {
            // On a device without the key a fixed absolute path under the app's data folder is
            // used.
            path = "/data/data/com.obrivio.casesimulator/files/eq.save";
            backupPath = "/data/data/com.obrivio.casesimulator/files/backup/eq.save";

        }

        print(path);
        // Loading runs last, after path and backupPath are set, since both are used inside it.
        loadFromFile();
    }

    /// <summary>
    /// Looks the object up by name on every call, so a GameObject named "GameManager" carrying
    /// Inventory must exist.
    /// </summary>
    public static Inventory getInstance()
    {
        return GameObject.Find("GameManager").GetComponent<Inventory>();
    }

    public bool createBackup()
    {
        try
        {
            // With no skins nothing is backed up and false is returned, so loadFromFile leaves its
            // one-time flag unset.
            if (skins.Count == 0)
            {
                Debug.Log("Skins count is 0");
                return false;
            }

            // The coroutine writes the PlayerPrefs copy later, once registration is ready; its
            // outcome does not affect the return value.
            StartCoroutine( saveBackupToPlayerPrefs() );

            // The folder is backupPath without its file name part, created when missing.
            string folder = backupPath.Replace("/eq.save", string.Empty);

            print("Folder: " + folder);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }


            if (File.Exists(path))
            {
                string currentTimeString = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                // A timestamp down to milliseconds is put into the name so repeated backups get
                // distinct files; File.Copy here does not overwrite.
                string newBackupPath = backupPath.Replace("eq.save", "eq" + currentTimeString + ".save");
                File.Copy(path, newBackupPath);

                print("Backup created. Bytes: " + File.ReadAllBytes(newBackupPath).Length); 
            }

            return true;
        }
        catch (IOException e)
        {
            Debug.LogError("Failed to create backup");
            Debug.LogError(e.Message + " " + e.StackTrace);
        }

        return false;
    }

    /// <summary>
    /// Waits for SkinsRegistration because getEQString looks up each skin's code there; skins
    /// without data would be dropped.
    /// </summary>
    public IEnumerator saveBackupToPlayerPrefs()
    {
        yield return new WaitUntil(SkinsRegistration.isReady);

        Debug.Log("Creating backup " + getEQString() + ", " + getValuesString());

        PlayerPrefs.SetString("backup_eq", getEQString());
        PlayerPrefs.SetString("backup_values", getValuesString());

        PlayerPrefs.Save();
    }

    public void loadFromFile()
    {
        try
        {
            if (File.Exists(path))
            {
                BinaryFormatter bf = new BinaryFormatter();
                using (FileStream file = File.Open(path, FileMode.Open))
                {
                    // The whole list is replaced; with no file on disk the current list stays as
                    // it is.
                    skins = (List<Skin>)bf.Deserialize(file);
                    file.Close();
                }
            }
        }
        catch (IOException e)
        {
            Debug.LogError(e.Message + " " + e.StackTrace);
            InfoToast.showToast("Error while reading inventory from file. Backup created.", 3f);
            try
            {
                // The unreadable file is copied aside so it is kept; this copy throws if
                // backupPath already exists, which the inner catch logs.
                File.Copy(path, backupPath);
                Debug.LogError("backup created");
            }
            catch (IOException ex)
            {
                Debug.LogError("failed to create backup");
                Debug.LogError(ex.Message + " " + ex.StackTrace);
            }
        }

        // A one-time backup guarded by a PlayerPrefs key; the key is written only when
        // createBackup succeeds, so it is tried again on the next load otherwise.
        if (!PlayerPrefs.HasKey("newsystembackupdone3"))
        {
            if (createBackup())
            {
                PlayerPrefs.SetInt("newsystembackupdone3", 1);
                PlayerPrefs.Save();
            }
        }

        if (CLEAR_EQ)
        {
            skins.Clear();
            saveToFile();
        }

    }

    public void saveToFile()
    {
        // An empty inventory deletes the save file instead of writing one, so the next load finds
        // no file and keeps the empty list.
        if (skins.Count == 0)
        {
            if (File.Exists(GetEqPath()))
            {
                File.Delete(GetEqPath());
            }

            return;
        }

        try
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Create(path))
            {
                bf.Serialize(file, skins);
                file.Close();
            }
        }
        catch (System.IO.IsolatedStorage.IsolatedStorageException e)
        {
            Debug.LogWarning("IsolatedStorageException: " + e.ToString());
            // The fallback path is kept in PlayerPrefs so Awake picks it on every later start,
            // then the save is retried there.
            path = Application.persistentDataPath + "/eq.save";
            PlayerPrefs.SetString(emergencyPathLabel, path);
            PlayerPrefs.Save();
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Create(path))
            {
                bf.Serialize(file, skins);
                file.Close();
            }
        }
    }

    public string serializeSkins(InventoryWrap wrap)
    {
        // Writes the wrapper as XML using the element names set on InventoryWrap.
        XmlSerializer serializer = new XmlSerializer(typeof(InventoryWrap));

        using (StringWriter textWriter = new StringWriter())
        {
            serializer.Serialize(textWriter, wrap);
            return textWriter.ToString();
        }
    }

    public void SetSkins(List<Skin> skins)
    {
        // Saving and then reloading sends the new list through the same file round trip as a
        // normal start.
        this.skins = skins;
        saveToFile();
        loadFromFile();

        // The list on screen is only refreshed when the new inventory tab is the active one.
        if (TabManager.getInstance().getActiveTab() == TabManager.NEW_INVENTORY)
        {
            InventorySupplierUpgraded.getInstance().supply();
        }
    }

    public void addSkin(Skin skin, bool save)
    {
        skins.Add(skin);

        // A skin coming back under a unique ID marked for removal is no longer treated as removed.
        if (this.toRemove.Contains(skin.getUniqueID()))
        {
            print("Ten skin zostal przeznaczony do usuniecia");
            this.toRemove.Remove(skin.getUniqueID());
        }

        // Passing false lets callers add many skins and save once at the end.
        if (save)
        {
            saveToFile();
        }

        // Marks the skin as new in its cache entry, made here if it did not exist.
        getSkinCache(skin).isNew = true;
    }

    public void addSkin(Skin skin)
    {
        addSkin(skin, true);
    }

    public void addNewSkin(Skin skin)
    {
        // Adds a copy made with the Skin copy constructor rather than the given instance.
        addSkin(new Skin(skin));
    }

    public bool containsSkin(Skin skin)
    {
        return skins.Contains(skin);
    }

    public void removeSkin(Skin skin)
    {
        removeSkin(skin, true);
    }

    public void removeSkin(Skin skin, bool save)
    {
        skins.Remove(skin);

        if (save)
        {
            saveToFile();
        }

        updateCounterInfo();
        // The unique ID is recorded and the skin flagged so other code can see it has left the
        // inventory.
        this.toRemove.Add(skin.getUniqueID());

        print("Added to list 'to remove' skin " + skin.getUniqueID());
        skin.shouldBeRemoved = true;
    }

    public void quickRemoveDeposit()
    {
        // Each skin is removed without saving, then the file is written once after the loop.
        foreach (var skin in toJackpot)
        {
            this.removeSkin(skin, false);
        }

        toJackpot.Clear();
        saveToFile();
    }

    public float getInventoryValue()
    {
        // Sum of getPrice over all skins; an empty inventory gives 0.
        float val = 0f;
        foreach (var s in skins)
        {
            val += s.getPrice();
        }
        return val;
    }

    public void updateCounterInfo()
    {
        if (skinCounter != null)
        {
            // Example: 37 skins show as "37/1200" followed by the translated word for skins.
            skinCounter.text = skins.Count + "/" + limit + " " + Translator.getInstance().getTranslation(Strings.SKINS); 
        }
    }

    public Skin getSkinByID(string id)
    {
        foreach (var s in skins)
        {
            if (s.getUniqueID() == id)
            {
                return s;
            }
        }
        return null;
    }

    public List<Skin> getSkins()
    {
        return skins;
    }

    public bool isLimitReached()
    {
        if (this.skins.Count >= Inventory.limit)
        {
            return true;
        }
        else
            return false;
    }

    public Skin[] getCasinoDeposit()
    {
        List<Skin> casinoDeposit = new List<Skin>();

        // Gathers skins whose cache entry has toCasino set; IDs no longer in the inventory are
        // skipped.
        foreach (var entry in this.cachesDictionary)
        {
            if (entry.Value.toCasino)
            {
                Skin s = this.getSkinByID(entry.Key);

                if (s != null)
                {
                    casinoDeposit.Add(s);
                }
            }

        }
        return casinoDeposit.ToArray();
    }

    public string getCasinoDepostiChecksum()
    {
        string result = string.Empty;
        Skin[] deposit = this.getCasinoDeposit();


        foreach (var casinoSkin in deposit)
        {
            // Concatenates the MD5 of each deposited skin's unique ID, in dictionary order, then
            // hashes the joined string.
            result = result + SecuredData.toMD5( casinoSkin.getUniqueID() );
        }

        return SecuredData.toMD5( result );

    }

    public Skin[] getTradeupDeposit()
    {
        List<Skin> tradeupDeposit = new List<Skin>();

        // Same walk as getCasinoDeposit but over the toTradeup flag.
        foreach (var entry in this.cachesDictionary)
        {
            if (entry.Value.toTradeup)
            {
                Skin s = this.getSkinByID(entry.Key);

                if (s != null)
                {
                    tradeupDeposit.Add(s);
                }
            }

        }
        return tradeupDeposit.ToArray();
    }

    public Skin getRandomSkin()
    {
        // Returns null for an empty inventory; otherwise Range picks an index from 0 to Count-1.
        if (skins.Count < 1)
        {
            return null;
        }

        return skins[UnityEngine.Random.Range(0, skins.Count)];
    }

    public bool isSetToRemove(string id)
    {
        return toRemove.Contains(id);
    }

    public void addToJackpotList(Skin skin)
    {
        // The list and the cache flag are set together so getCasinoDeposit and the jackpot list
        // agree.
        this.toJackpot.Add(skin);
        this.getSkinCache(skin).toCasino = true;
    }

    public void removeFromJackpotList(Skin skin)
    {
        this.toJackpot.Remove(skin);
        this.getSkinCache(skin).toCasino = false;
    }

    public void clearJackpotList()
    {
        // Clears the toCasino flag of every listed skin before emptying the list.
        foreach (var s in getJackpotList())
        {
            this.getSkinCache(s).toCasino = false;
        }

        toJackpot.Clear();
    }

    public List<Skin> getJackpotList()
    {
        return toJackpot;
    }

    public bool isInJackpotList(Skin skin)
    {
        return toJackpot.Contains(skin);
    }

    public float getJackpotDepositValue()
    {
        float val = 0f;
        foreach (var s in toJackpot)
        {
            val += s.getPrice();
        }
        return val;
    }

    public bool isLegendaryInDeposit()
    {
        bool legendaryFound = false;
        foreach (var s in toJackpot)
        {
            // A deposit counts as holding a legendary when any skin is priced above 5000.
            if (s.getPrice() > 5000f)
            {
                legendaryFound = true;
            }
        }
        return legendaryFound;
    }

    public SkinCache getSkinCache(Skin skin)
    {
        // Returns the existing entry for the skin's unique ID, otherwise adds and returns a new
        // one.
        if (cachesDictionary.ContainsKey(skin.getUniqueID()))
        {
            return cachesDictionary[skin.getUniqueID()];
        }

        SkinCache cache = new SkinCache();
        cachesDictionary.Add(skin.getUniqueID(), cache);

        return cache;
    }

    public void inventoryBackPressed()
    {
        // Checked in a fixed order (jackpot, roulette, exchange, trade); with none set the profile
        // tab opens.
        if (eqOpenedFromJackpot)
        {
            TabManager.getInstance().openTab(TabManager.JACKPOT);
        }
        else
        if (eqOpenedFromRoulette)
        {
            TabManager.getInstance().openTab(TabManager.ROULETTE);
        }
        else
        if (eqOpenedFromExchange)
        {
            TabManager.getInstance().openTab(TabManager.EXCHANGE_COINS);
        }
        else
        if (eqOpenedFromTrade)
        {
            TabManager.getInstance().openTab(TabManager.TRADE_EXCHANGE);
        }
        else
        {
            TabManager.getInstance().openTab(TabManager.PROFILE);
        }

        this.eqOpenedFromJackpot = false;
        this.eqOpenedFromRoulette = false;
        this.eqOpenedFromExchange = false;
        this.eqOpenedFromTrade = false;        
    }

    public string GetEqPath()
    {
        return path;
    }

    public void ClearSkins(bool withBackup = false, string GoogleID = "")
    {
        List<Skin> backupList = new List<Skin>();

        if (withBackup)
        {

            // The ID is placed in the file name, so ".../eq.save" becomes
            // ".../eq_backup_<ID>.save".
            string backupPath = GetEqPath().Replace("eq.save", "eq_backup_"+GoogleID+".save");

            if (File.Exists(backupPath))
            {
                BinaryFormatter bf = new BinaryFormatter();

                using (FileStream file = File.Open(backupPath, FileMode.Open))
                {
                    backupList = (List<Skin>)bf.Deserialize(file);
                    file.Close();
                }
            }

            // The backup file is only overwritten when the current inventory has more skins than
            // the stored one.
            if (skins.Count > backupList.Count)
            {
                Debug.Log("[SkinsBackup] " + skins.Count + " skins saved to backup file: " + backupPath );

                BinaryFormatter bf = new BinaryFormatter();
                using (FileStream file = File.Create(backupPath))
                {
                    bf.Serialize(file, skins);
                    file.Close();
                }
            }

            // Each stored value is raised to the current exp, coins or case count, never lowered.
            if (PlayerPrefs.GetInt("Exp_backup_" + GoogleID, 0) < LevelSystem.getInstance().getExp())
            {
                PlayerPrefs.SetInt("Exp_backup_" + GoogleID, LevelSystem.getInstance().getExp());
            }
            if (PlayerPrefs.GetInt("Coins_backup_" + GoogleID, 0) < RouletteManager.getInstance().getCoins())
            {
                PlayerPrefs.SetInt("Coins_backup_" + GoogleID, RouletteManager.getInstance().getCoins());
            }
            if (PlayerPrefs.GetInt("Cases_backup_" + GoogleID, 0) < MysteryOpeningPrepare.getCasesCount())
            {
                PlayerPrefs.SetInt("Cases_backup_" + GoogleID, MysteryOpeningPrepare.getCasesCount());
            }
        }

        skins.Clear();
        // With the list now empty, saveToFile deletes the save file.
        saveToFile();       
    }

    public bool LoadSkinsFromBackup(string GoogleID)
    {
        // The PlayerPrefs copy takes priority: it replaces the skins and values outright and is
        // committed as the current cloud state.
        if (PlayerPrefs.HasKey("backup_eq") && PlayerPrefs.HasKey("backup_values"))
        {
            print("Backup data: " + PlayerPrefs.GetString("backup_eq") + " " + PlayerPrefs.GetString("backup_values"));

            skins.Clear();
            setInventoryAndValues(PlayerPrefs.GetString("backup_eq"), PlayerPrefs.GetString("backup_values"), true);

            this.CommitImportantEQChange();
            this.CommitImportantValuesChange();

            return true;
        }

        string backupPath = GetEqPath().Replace("eq.save", "eq_backup_" + GoogleID + ".save");
        string backupPath2 = GetEqPath().Replace("eq.save", "eq_backup.save");
        

        // Stored values are restored before any file is checked, so they can change even when
        // false is returned.
        if (PlayerPrefs.HasKey("Exp_backup_" + GoogleID))
        {
            LevelSystem.getInstance().setExp(PlayerPrefs.GetInt("Exp_backup_" + GoogleID, 0));
            LevelSystem.getInstance().setCurrentLevel();
        }

        if (PlayerPrefs.HasKey("Coins_backup_" + GoogleID))
        {
            RouletteManager.getInstance().setCoins(PlayerPrefs.GetInt("Coins_backup_" + GoogleID, 0));
        }
        if (PlayerPrefs.HasKey("Cases_backup_" + GoogleID))
        {
            MysteryOpeningPrepare.ClearCases();
            MysteryOpeningPrepare.addCases(PlayerPrefs.GetInt("Cases_backup_" + GoogleID, 0));
        }


        // The per-ID file is tried first, then "eq_backup.save"; the copy overwrites the save file
        // and is then loaded.
        if (File.Exists(backupPath))
        {
            File.Copy(backupPath, this.path, true);
            loadFromFile();
            return true;
        }
        else
        if (File.Exists(backupPath2))
        {
            File.Copy(backupPath2, this.path, true);
            loadFromFile();
            return true;
        }

        return false;
    }

    public void ConcatSkinsLists(List<Skin> newSkins)
    {
        // Appends without saving; the caller must save afterwards.
        this.skins.AddRange(newSkins);
    }

    public void CommitImportantEQChange()
    {
        // Stores the string without calling PlayerPrefs.Save, so it is written when PlayerPrefs is
        // next saved.
        PlayerPrefs.SetString(AppSettings.EQDATA_TAG, this.getEQString());
    }

    public string getEQString()
    {

        string serializedEQ = string.Empty;


        // Each skin becomes its registered code, a condition digit and a flags digit; skins with
        // no registered data are left out and logged.
        foreach( Skin s in this.skins )
        {
            SkinData eqElem = SkinsRegistration.getSkinDataByID(s.getID());
            if (eqElem != null)
            {
                serializedEQ = serializedEQ + SkinsRegistration.getSkinDataByID(s.getID()).code;
                serializedEQ = serializedEQ + (int)s.getCondition();
                // Flags are read as a 3-bit number: StatTrak, souvenir, jackpot. Example: StatTrak
                // and jackpot give "101", appended as 5.
                serializedEQ = serializedEQ + Convert.ToInt32((s.isStatTrak() ? "1" : "0") + (s.isSouvenir() ? "1" : "0") + (s.isFromJackpot() ? "1" : "0"), 2);
            }
            else
            {
                Debug.LogError("Skin data for " + s.getID() + " is null");
            }
        }

        try
        {
            // If wrapping fails, the unwrapped string is returned.
            serializedEQ = CompressString(serializedEQ);
        }
        catch (Exception exc)
        {
            Debug.LogError("[CloudSync] Compress exception: " + exc.StackTrace);
        }

        return serializedEQ;
    }

    public void CommitImportantValuesChange()
    {
        PlayerPrefs.SetString(AppSettings.DATA_TAG, this.getValuesString());
    }

    public string getValuesString()
    {
        string data = string.Empty;
        // Example: 150 coins, 3 cases and 2000 exp give "150;3;2000" before ReverseString is
        // applied.
        data = RouletteManager.getInstance().getCoins() + ";" + MysteryOpeningPrepare.getCasesCount() + ";" + LevelSystem.getInstance().getExp();

        data = SecuredData.ReverseString(data);

        return data;
    }

    public IEnumerator ParseServerEQ(string wwwText)
    {
        Debug.Log("[CloudSync] ParseServerEQ enter with parameter (wwwText): " + wwwText);
        yield return new WaitUntil(SkinsRegistration.isReady); // the skin codes of the EQ string

        // Usuwam dane z playerprefs, aby później ew. wysłać poprzedni EQ
        PlayerPrefs.DeleteKey(AppSettings.EQDATA_TAG);
        PlayerPrefs.DeleteKey(AppSettings.DATA_TAG);

        // A reply not starting with '[' or '{' is not parsed; only the "user not found" and "no
        // eq" replies lead to the new-account path.
        if (!(wwwText[0] == '[' || wwwText[0] == '{'))
        {
            Debug.Log("[CloudSync] Downloaded EQ is not valid JSON!");

            if (wwwText.Contains("user not found") || wwwText.Contains("no eq"))
            {
                string message = Translator.getInstance().getTranslation(Strings.CLOUD_ACCOUNT_CREATED).Replace("%", PlayerPrefs.GetString(AppSettings.PLAYERNAME_TAG));
                if (Application.platform != RuntimePlatform.Android) // We don't want it to say Google Play on Apple product (even if Game Center is on)
                {
                    message = message.Replace("GooglePlay", "GameCenter").Replace("Google Play", "GameCenter");
                }
                InfoToast.showToast(message, 5f);

                // Takes a backup, then commits the local inventory and values as this user's first
                // cloud state.
                createBackup();

                Debug.Log("[CloudSync] New user, saving offline EQ or empty state!");
                this.CommitImportantEQChange();
                this.CommitImportantValuesChange();
            }
            

            yield break;
        }

        // The brackets are stripped so a reply holding a one-element array parses as a single
        // object.
        Dictionary<string, object> data = Json.Deserialize(wwwText.Replace("[", string.Empty).Replace("]", string.Empty)) as Dictionary<string, object>;
        string eqString = JsonHelper.fetchString(data,"eqdata");
        string valuesString = JsonHelper.fetchString(data, "data");

        // The raw cloud EQ string is kept in PlayerPrefs under CLOUD_EQ_STATE.
        PlayerPrefs.SetString(AppSettings.CLOUD_EQ_STATE, eqString);

        // overwrite is false, so cloud skins are added to the local ones and cloud values are
        // added to local values.
        this.setInventoryAndValues(eqString, valuesString, false);

        InfoToast.showToast(Translator.getInstance().getTranslation(Strings.EQ_DOWNLOAD_SUCCESS).Replace("%", (PlayerPrefs.GetString(AppSettings.PLAYERNAME_TAG))), 5f);

        this.saveToFile();

        yield break;
    }

    public void setInventoryAndValues(string eqdata, string data, bool overwrite)
    {
            if (eqdata != null)
            {
                // Set EQ
                try
                {
                    // A failed unwrap leaves the string as received and parsing goes on with it.
                    eqdata = DecompressString(eqdata);
                }
                catch (Exception exc)
                {
                    Debug.Log("[CloudSync] Decompress exception: " + exc.StackTrace);
                }

                // Each entry takes 4 characters: a 2-character code, a condition digit and a flags
                // digit, e.g. "xy25" is code "xy", condition 2, flags 5.
                for (int i = 0; i < eqdata.Length; i += 4)
                {
                    string keyFromCloud = eqdata.Substring(i, 2);
                    Skin s = new Skin();
                    SkinData skd = SkinsRegistration.getSkinDataByCode(keyFromCloud);
                    Debug.Log("[CloudSync] Adding SkinData: " + (skd == null ? null : skd.weapon));
                    if (skd == null)
                    {
                        // Codes unknown to SkinsRegistration are skipped, dropping that skin.
                        continue;
                    }
                    s.weapon = skd.weapon;
                    s.skinName = skd.name;
                    s.setCaseName(skd.caseName);
                    s.setSkinRarity((SkinRarity)skd.rarity);
                    int condition = StringUtils.parseInt(eqdata.Substring(i + 2, 1));
                    s.setCondition((SkinCondition)condition);
                    int statTrak_Souv_Jackpot = StringUtils.parseInt(eqdata.Substring(i + 3, 1));
                    // The flags digit is padded to three binary digits: 5 gives "101" (StatTrak,
                    // jackpot), 1 gives "1" then "001" (jackpot only).
                    string statTrak_Souv_Jackpot_Binary = System.Convert.ToString(statTrak_Souv_Jackpot, 2);
                    if (statTrak_Souv_Jackpot_Binary.Length == 1)
                    {
                        statTrak_Souv_Jackpot_Binary = "00" + statTrak_Souv_Jackpot_Binary;
                    }
                    if (statTrak_Souv_Jackpot_Binary.Length == 2)
                    {
                        statTrak_Souv_Jackpot_Binary = "0" + statTrak_Souv_Jackpot_Binary;
                    }
                    char statTrak = statTrak_Souv_Jackpot_Binary[0];
                    char souvenir = statTrak_Souv_Jackpot_Binary[1];
                    char jackpot = statTrak_Souv_Jackpot_Binary[2];
                    s.setStatTrak(statTrak == '1');
                    s.setSouvenir(souvenir == '1');
                    s.setFromJackpot(jackpot == '1');

                    // The compact string holds no date, so setDate and setTimestamp are called on
                    // the new skin.
                    s.setDate();
                    s.setTimestamp();

                    this.skins.Add(s);
                }
                Debug.Log("[CloudSync] setInventoryAndValues(): eqdata and data properly set!");
                this.saveToFile();
            }

        if (data != null)
        {

                // The values string is passed through ReverseString before it is split on ';' into
                // coins, cases and exp.
                data = SecuredData.ReverseString(data);

            // With overwrite the three values replace local ones; a negative case count becomes 0.
            if (overwrite)
            {
                RouletteManager.getInstance().setCoinsFromCloud(int.Parse(data.Split(';')[0]));

                int cases = int.Parse(data.Split(';')[1]);
                MysteryOpeningPrepare.setCasesFromCloud(cases < 0 ? 0 : cases);

                LevelSystem.getInstance().setExp(int.Parse(data.Split(';')[2]));
                LevelSystem.getInstance().setCurrentLevel();
            }
            else
            {
                // Otherwise each value is added to the local one: 100 local coins and 50 from the
                // cloud give 150.
                RouletteManager.getInstance().setCoinsFromCloud(RouletteManager.getInstance().getCoins() + int.Parse(data.Split(';')[0]));

                int cases = int.Parse(data.Split(';')[1]) + MysteryOpeningPrepare.getCasesCount();
                MysteryOpeningPrepare.setCasesFromCloud(cases < 0 ? 0 : cases);
  
                LevelSystem.getInstance().addExpFromCloud(int.Parse(data.Split(';')[2]));
            }
        }
    }

    public static string CompressString(string text)
    {
        // Wraps the text between a "=2" prefix and its reversed MD5 string; the text itself is not
        // shrunk.
        return "=2" + text + SecuredData.ReverseString( SecuredData.toMD5(text) );
    }

    public static string DecompressString(string compressedText)
    {

        if (compressedText.StartsWith("=2"))
        {
            // Drops the two-character prefix and the last 32 characters, the length taken for the
            // appended hash string.
            string parsed = compressedText.Substring(2, compressedText.Length - 2 - 32);
            return parsed;
        }

        // Other input is read as Base64: an Int32 length in the first four bytes, then GZip data
        // inflated into a buffer of that length.
        byte[] gZipBuffer = Convert.FromBase64String(compressedText);
        using (var memoryStream = new MemoryStream())
        {
            int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
            memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

            var buffer = new byte[dataLength];

            memoryStream.Position = 0;
            using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
            {
                int read = 0, n;
                while (read < buffer.Length && (n = gZipStream.Read(buffer, read, buffer.Length - read)) > 0) read += n;
            }

            // The bytes are turned into text as ASCII.
            return Encoding.ASCII.GetString(buffer);
        }
    }
}
