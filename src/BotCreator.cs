/*
 * Builds computer opponents for a jackpot round. OnEnable loads the nick list and the
 * JackpotManager and JackpotItemsQuery references once. After that, generateBot picks a nick,
 * reserves an avatar and fills the bot's stake through generateEQ. The items generateEQ picks
 * follow the player's current bet and deposit value. Avatar ids stay reserved until
 * resetReservedAvatars clears them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BotCreator : MonoBehaviour {
    private string[] nicks;
    public TextAsset nicksAsset;
    private JackpotManager jackpot;
    public int avatars;
    public bool bigBotEnter = false;
    public GameObject playerPanel;

    private List<int> usedAvatars = new List<int>(); 

    private bool initialized = false;

    private Skin processingSkin;
    private JackpotBot processingBot;

    private JackpotItemsQuery jackpotItems;

    private void OnEnable()
    {
        print("INITIALIZING BOTCREATOR");
        if (!initialized)
        {
            nicks = nicksAsset.text.Split('\n');
            jackpot = GetComponent<JackpotManager>();
            jackpotItems = JackpotItemsQuery.Instance;
        }
        initialized = true;
    }

    public JackpotBot generateBot(){

        // When the player has not joined and the manager reports 16 skins, the bot gets at most
        // three items instead of four.
        if (!jackpot.joined && jackpot.getSkinsCount() == 16)
            return generateBot(3);
        else
            return generateBot(4);
    }

    public JackpotBot generateBot(int maxItems)
    {
        JackpotBot bot = new JackpotBot();
        processingBot = bot;
        string nick = nicks[Random.Range(0, nicks.Length)];
        while (!jackpot.isNickAvailable(nick))
        {
            nick = nicks[Random.Range(0, nicks.Length)];
            print("This nick is already in usage. Choosing the new one.");
        }
        bot.setNick(nick);
        bot.avatar = getAvatar();

        generateEQ(bot, maxItems);

        print("Created bot " + nick);

        return bot;
    }

    public Sprite getAvatar()
    {
        // Ids run from 1 to avatars inclusive. The loop only ends on an id not yet reserved, so at
        // most avatars calls can succeed before resetReservedAvatars is called.
        int avatarID = Random.Range(1, avatars+1);
        while(usedAvatars.Contains(avatarID))
        {
            avatarID = Random.Range(1, avatars+1);
        }
        usedAvatars.Add(avatarID);
        return Resources.Load<Sprite>("BotAssets/avatars/avatar" + avatarID);
    }

    public void resetReservedAvatars()
    {
        usedAvatars.Clear();
    }

    public void generateEQ(JackpotBot bot, int maxItems)
    {

        float playerDepositValue = Inventory.getInstance().getJackpotDepositValue();

        // With maxItems of 1 or less the loop is skipped, and the bot can only get the reserve
        // skin added below.
        if (maxItems > 1)
        {

            for (int i = 0; i < maxItems; i++)
            {
                Skin skin = null;
                print("player bet to " + jackpot.getPlayerBet() + " a wartosc bota: " + bot.getSkinsValue());

                if(bot.getSkinsValue() > JackpotManager.maximumBet)
                {
                    print("Koniec skinow");
                    break;
                }

                // Bets over 5000 draw high-value items until this bot's own stake reaches 5000.
                // With no Dragon Lore added yet, one is picked with about 90% chance, and
                // jackpot.dragonloreAdded blocks further ones while the flag stays set.
                if (jackpot.getPlayerBet() > 5000 && bot.getSkinsValue() < 5000)
                {
                    if (!jackpot.dragonloreAdded && Random.value*100 > 10f)
                    {
                        skin = RareSkins.getDragonLore();
                        jackpot.dragonloreAdded = true;
                    }
                    else if(Random.value*100 > 50f)
                        skin = jackpotItems.getJackpotSkin();
                    else
                        skin = RareSkins.getRandomExpensiveSkin();

                }
                else if (((jackpot.poolValue + bot.getSkinsValue()) * 0.5f < jackpot.getPlayerBet()) && jackpot.getBotsCount() > 2 && jackpot.getPlayerBet() > 200)
                {
                    // This branch is reached when the player's bet exceeds half of the pool plus
                    // this bot's stake, there are more than two bots and the bet is over 200. For
                    // example, pool 400, bot 0 and bet 250 give 200 < 250.
                    print("Player has over 50% chance for winning. Adding rare skin");
                    skin = RareSkins.getRandomExpensiveSkin();
                }
                else if (jackpot.getPlayerBet() > 700 || playerDepositValue > 3000)
                {
                    int chance = Random.Range(0, 2);
                    if (chance == 0)
                        skin = RareSkins.getRandomExpensiveSkin();
                    else
                        skin = jackpotItems.getJackpotSkin();
                }
                else
                {
                    skin = jackpotItems.getJackpotSkin();
                }

                if (skin == null)
                    skin = new Skin("AWP", "Redline", SkinRarity.PINK, SkinCondition.MINIMAL_WEAR, false, false, "winterOffensive", 11.7f);

                // Stops before the next item would lift the bot's total past
                // JackpotManager.maximumBet.
                if (bot.getSkinsValue() + skin.getPrice() > JackpotManager.maximumBet){
                    print("Limit jackpota przekroczony.");
                    break;
                }

                // On a fifth slot where the total would still stay under 10, a reserve skin
                // replaces the drawn one.
                if (maxItems == 5 && bot.skins.Count == 4 && bot.getSkinsValue() + skin.getPrice() < 10) {
                    skin = jackpotItems.getReserveSkin();
                }

                skin.setBotOwnership(true);    
                bot.addSkin(new Skin(skin));
            }
        }

        // A bot still worth under 10 with fewer than five items gets one reserve skin, and a null
        // reserve is skipped.
        if(bot.getSkinsValue() < 10 && bot.skins.Count < 5)
        {
            Skin reserveSkin = jackpotItems.getReserveSkin();
            if(reserveSkin != null)
            {
                reserveSkin.setBotOwnership(true);    
                bot.addSkin(reserveSkin);
            }
        }
    }

    public void checkPrice(JackpotBot bot, Skin skin)
    {
        PriceSetter.getInstance().SetPrice(skin, null, null, null);
    }

    public void priceResponseHandler(float price)
    {
        if (processingSkin != null && processingBot != null)
        {
            if(processingSkin.getPrice() > 0)
                processingBot.skins.Add(processingSkin);
        }
    }

    public void errorHandler(string info)
    {
        
    }

    /// <summary>
    /// Maps a roll in [0,100) to a condition. Under 20 gives Factory New (20%), 20 to 24
    /// Battle-Scarred (4%), 24 to 40 Well-Worn (16%), 40 to 60 Minimal Wear (20%), and the rest
    /// Field-Tested (40%).
    /// </summary>
    public static SkinCondition getRandomCondition()
    {
        float chance = Random.value * 100;
        if (chance < 20){
            return SkinCondition.FACTORY_NEW;
        }
        else if (chance < 24){
            return SkinCondition.BATTLE_SCARRED;
        }
        else if (chance < 40){
            return SkinCondition.WELL_WORN;
        }
        else if (chance < 60){
            return SkinCondition.MINIMAL_WEAR;
        }
        else return SkinCondition.FIELD_TESTED;
    }
}
