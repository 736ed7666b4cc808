/*
 * Runs the jackpot draw. startDraw weights each bot by its share of the pool, fills a strip of 35
 * avatar tiles from that weighting, takes tile 31 as the winner and scrolls the strip with
 * LeanTween. Ten seconds later, end announces the result and moves every staked skin to the
 * inventory when the player's bot won. It also updates JackpotManager's static streaks and clears
 * the round. poolValue and winner are set by startDraw and read by end, so startDraw must run
 * first.
 */
using UnityEngine;
using System.Collections.Generic;

public class JackpotDraw : MonoBehaviour {
    public GameObject example;
    private float poolValue;
    private JackpotBot winner;
    public JackpotManager jackpot;

    List<JackpotBot> poolBots = new List<JackpotBot>();
    System.Random random = new System.Random();

    private Inventory eq;


	// Use this for initialization
	void Start () {
        eq = Inventory.getInstance();
	}
	
	/// <summary>
	/// Linear search by getID that returns null when no bot matches.
	/// </summary>
	public JackpotBot getBotByID(List<JackpotBot> list, string id) {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].getID() == id)
            {
                return list[i];
            }
        }
        return null;
    }
    
    public void startDraw(List<JackpotBot> bots)
    {
        random = new System.Random();
        poolBots = bots;
        
        poolValue = getPoolValue(bots);

        // Each entry is a ticket, and a bot appears round(chance) times. For example, 250 of a
        // 1000 pool gives 25 tickets, so a random entry is a draw weighted by stake.
        List<string> chances = new List<string>();

        //CALCULATE CHANCES FOR BOTS
        foreach (JackpotBot bot in bots)
        {
            int chance = Mathf.RoundToInt(getChanceForBot(bot));
            print("Bot " + bot.getNick() + " entered Jackpot by chance " + chance + "%");

            for (int i = 0; i < chance; i++)
            {
                chances.Add(bot.getID());
            }
        }

        example.SetActive(true);
        for (int i = 0; i < 35; i++)
        {
            GameObject o = Instantiate(example);
            o.transform.SetParent(example.transform.parent);
            o.name = "avatar_" + i;

            string id = chances[random.Next(0, chances.Count)];
            JackpotBot bot = getBotByID(bots, id);

            // Tile 31 is the winning slot. After more than five straight losses, the player's own
            // bot takes it with 80% chance if the player joined.
            if (i == 31 && JackpotManager.loseStreak > 5 && Random.value > 0.2f && jackpot.joined && jackpot.getPlayerBot() != null)
            {
                bot = jackpot.getPlayerBot();
            }

            o.GetComponent<UnityEngine.UI.Image>().sprite = bot.avatar;
            o.transform.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Text>().text = bot.getNick();
            
            o.transform.localScale = Vector3.one;

            if (i == 31)
            {
                winner = bot;
            }
        }

        example.SetActive(false);
        
        int finalX = Random.Range(-1100, -1300);
        RectTransform listpanel = transform.GetChild(0).GetChild(0).gameObject.GetComponent<RectTransform>();
        // The strip starts at x 5250 and eases to a random end offset over 9 seconds. end runs one
        // second after the motion stops.
        listpanel.anchoredPosition = new Vector2(5250f, 0);

        SoundPlayer.getInstance().playOpening();

        LeanTween.move(listpanel, new Vector3(finalX, 0), 9).setEase(LeanTweenType.easeOutQuad);
        LeanTween.delayedCall(10, end);
    }

    private void end()
    {
        Transform panel = transform.GetChild(0).GetChild(0);
        // Index 0 is the hidden example tile, so only the cloned tiles are destroyed.
        for (int i = 1; i < panel.childCount; i++){
            Destroy(panel.GetChild(i).gameObject);
        }

        string message = Translator.getInstance().getTranslation(Strings.JACKPOT_WINNER_INFO);
        
            // %1, %2 and %3 become the winner's nick, chance and pool value, and each period
            // starts a new line.
            message = message.Replace(".", ".\n").Replace("%1", winner.getNick()).Replace("%2", getChanceForBot(winner) + "%").Replace("%3", CurrencyManager.getPrice(poolValue) + CurrencyManager.getSign());

        float chance = getChanceForBot(winner);
        print("The winner had chance: " + chance + "%");

        if (winner.playerDeputy)
        {
            JackpotManager.loseStreak = 0;
            JackpotManager.winStreak++;

            print("Our player wins the pool!");
            int count = 0;
            int goldCount = 0;
            // Every bot's skins go to the inventory, the player's own included. Only bot-owned
            // ones are marked as from the jackpot and counted toward the gold total.
            foreach (JackpotBot bot in poolBots)
            {
                foreach (Skin skin in bot.skins)
                {
                    if (skin.isBotOwnership())
                    {
                        skin.setFromJackpot(true);
                        if (skin.getSkinRarity() == SkinRarity.GOLD)
                            goldCount++;
                    }
                    skin.setBotOwnership(false);
                    eq.addSkin(skin,false);
                    count++;
                }
            }
            eq.saveToFile();
            print("Added " + count + " skins");

            PoqXert.MessageBox.MsgBox.Show(PoqXert.MessageBox.MsgBox.BoxType.POLISH, message, Translator.getInstance().getTranslation(Strings.JACKPOT_WINNER_YOU), click, false, "  OK  ", string.Empty, string.Empty);
            StatsManager.getInstance().jackpotWinner(poolValue);

            // A win at 10% chance or less, or with 12 or more gold skins from bots, unlocks an
            // achievement.
            if (chance <= 10)
            {
                SocialWrapper.getInstance().unlockAchievement("YOUR_LUCK_BANDIT_ACHIEVEMENT_ID");
            }

            if (goldCount >= 12)
            {
                SocialWrapper.getInstance().unlockAchievement("YOUR_DIZZY_ACHIEVEMENT_ID");
            }
            SoundPlayer.getInstance().playWin();
            if(poolValue > 1000f){
                Inventory.getInstance().CommitImportantEQChange();
            }
        }
        else
        {
            
            // Streaks change only when the player had a bot in this round.
            if (jackpot.getPlayerBot() != null)
            {
                JackpotManager.winStreak = 0;
                JackpotManager.loseStreak++;
            }
            PoqXert.MessageBox.MsgBox.Show(PoqXert.MessageBox.MsgBox.BoxType.POLISH, message, string.Empty, click, false, string.Empty, string.Empty, string.Empty);
        }
        print("ws: " + JackpotManager.winStreak + ", ls:" + JackpotManager.loseStreak);

        // poolBots is the same list passed to startDraw, so this also empties the caller's list.
        poolBots.Clear();
        TabManager.getInstance().openTab(TabManager.MENU);
        Inventory.getInstance().clearJackpotList();
    }

    public void click(int id, PoqXert.MessageBox.DialogResult btn)
    {
        PoqXert.MessageBox.MsgBox.Close();
        AdHub.getInstance().reportInterstitalPlace();
    }

    public float getPoolValue(List<JackpotBot> bots)
    {
        float value = 0;
        foreach(JackpotBot bot in bots)
        {
            value += bot.getSkinsValue();
        }
        return value;
    }

    public float getChanceForBot(JackpotBot bot)
    {
        float chance = bot.getSkinsValue() / poolValue * 100;
        // Rounds to a whole percent. For example, one of three equal stakes gives 33.33, returned
        // as 33.
        return Mathf.Round(chance) * 100 / 100;
    }
}
