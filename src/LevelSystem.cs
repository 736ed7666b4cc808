/*
 * Tracks the player's experience total and derives a rank index from it by scanning a sorted
 * threshold table. Start loads the stored total and computes the rank. addExp, setExp and their
 * cloud variants change the total and save it at once through saveExp. Only addExp grants rewards
 * on a rank change. The rank readers all depend on currentLevel matching exp, and the setters do
 * not refresh it, so setCurrentLevel must follow them.
 */
using UnityEngine;

public class LevelSystem : MonoBehaviour
{
    int exp;
    int currentLevel;
    private readonly string expTag = "xp";
    /// <summary>
    /// Ascending thresholds, one per entry of levelsName; getLevel relies on this order to stop at
    /// the first threshold above the total.
    /// </summary>
    int[] levels = { 0, 30, 100, 200, 350, 550, 800, 1100, 1500, 2000, 3000, 4500, 7000, 10000, 15000, 20000, 27500, 40000 };
    string[] levelsName = { "Silver I", "Silver II", "Silver III", "Silver IV", "Silver V", "Silver VI", "Gold I", "Gold II", "Gold III", "Gold IV", "Gold V", "Gold VI", "Captain", "Major", "Commander", "Colonel", "Supreme General", "Global General" };

    /// <summary>
    /// Searches the scene by object name on every call rather than caching the component.
    /// </summary>
    public static LevelSystem getInstance()
    {
        return GameObject.Find("GameManager").GetComponent<LevelSystem>();
    }

	void Start ()
    {
        exp = getSavedExp();
        currentLevel = getLevel(exp);
	}

    /// <summary>
    /// Returns the highest index whose threshold is at or below xp. For example, 250 passes 0, 30,
    /// 100 and 200 and stops at 350, giving 3; negative totals give 0.
    /// </summary>
    public int getLevel(int xp)
    {
        int result = 0;
        for (int i = 0; i < 18; i++)
        {
            if (xp >= levels[i])
                result = i;
            else
                break;
        }
        return result;
    }

    public void setCurrentLevel()
    {
        currentLevel = getLevel(exp);
    }

    public void setCurrentLevelFromCloud()
    {
        currentLevel = getLevel(exp);
    }

    /// <summary>
    /// Amounts above 10000 are rejected with no change. Any rank change after saving shows a toast,
    /// adds two mystery cases and commits inventory values.
    /// </summary>
    public void addExp(int count)
    {
        if (count > 10000)
        {
            print("nope.exe");
            return;
        }
        exp += count;
        saveExp();
        int newLevel = getLevel(exp);
        if(newLevel != currentLevel)
        {
            currentLevel = newLevel;
            InfoToast.showToast("Level up - " + getLevelName() +"! 2 Mystery Cases added!", 3.0f);
            MysteryOpeningPrepare.addCases(2);
            Inventory.getInstance().CommitImportantValuesChange();
        }
    }
    /// <summary>
    /// Same update as addExp, but with no size limit and no rewards or toast.
    /// </summary>
    public void addExpFromCloud(int count)
    {
        exp += count;
        saveExp();
        int newLevel = getLevel(exp);
        if (newLevel != currentLevel)
        {
            currentLevel = newLevel;
        }
    }

    public int getExp()
    {
        return exp;
    }

    /// <summary>
    /// Leaves currentLevel unchanged, so setCurrentLevel is needed afterwards for the rank readers
    /// to match the new total.
    /// </summary>
    public void setExp(int experience)
    {
        exp = experience;
        saveExp();
    }

    public void setExpFromCloud(int experience)
    {
        exp = experience;
        saveExp();
    }

    /// <summary>
    /// At rank 3 with 250 experience, the next threshold 350 gives 100. At the top rank, or at or
    /// past the last threshold, it returns 0.
    /// </summary>
    public int getRemainingExp()
    {
        if (exp >= levels[17] || currentLevel == 17)//global general
            return 0;
        return levels[currentLevel + 1] - exp;
    }

    public string getLevelName()
    {
        return levelsName[currentLevel];
    }

    public string getLevelName(int querylevel)
    {
        return levelsName[querylevel];
    }

    public int getCurrentReachedTreshold()
    {
        return levels[currentLevel];
    }

    public int nextLevelTreshold()
    {
        if(currentLevel >= 17) //global general
            return 0;
        return levels[currentLevel + 1];
    }

    public int getCurrentLevel()
    {
        return currentLevel;
    }

    /// <summary>
    /// Stored values above 50000000 load as 0, and a missing entry is created holding an encrypted
    /// "0".
    /// </summary>
    private int getSavedExp()
    {
        string tag = SecuredData.toBase(expTag);
        if (PlayerPrefs.HasKey(tag))
        {
            string value = SecuredData.simpleDecrypt(PlayerPrefs.GetString(tag));
            int parsed = StringUtils.parseInt(value);
            if (parsed > 50000000)
                return 0;
            else
                return parsed;
        }
        else
        {
            PlayerPrefs.SetString(tag, SecuredData.simpleEncrypt("0"));
            PlayerPrefs.Save();
            return 0;
        }
    }

    private void saveExp()
    {
        PlayerPrefs.SetString(SecuredData.toBase(expTag), SecuredData.simpleEncrypt(exp.ToString()));
        PlayerPrefs.Save();
    }
}
