/*
 * Holds one opponent's nick, avatar and staked skins. Its value is the sum of prices in skins, and
 * queuedSkins only count once update moves them over.
 */
using UnityEngine;
using System.Collections.Generic;

public class JackpotBot {

    private string nick = "Bot";
    public Sprite avatar;
    public List<Skin> skins = new List<Skin>();
    public List<Skin> queuedSkins = new List<Skin>();
    private string id = "default";
    public bool playerDeputy = false;

    public void setNick(string nick)
    {
        this.nick = nick;
        // The random suffix below 1000000000 lets bots that share a nick be told apart by their
        // id.
        id = nick + "_" + Random.Range(0, 1000000000);
    }

    public string getNick()
    {
        return nick;
    }

    public string getID()
    {
        return id;
    }

    public float getSkinsValue()
    {
        float value = 0;
        foreach (Skin skin in skins)
        {
            value += skin.getPrice();
        }
        return value;
    }

	public void update () {
        //CHECK IF SOMETHING NEW WAS QUEUED
        foreach(Skin skin in new List<Skin>(queuedSkins))
        {
            if(skin.getPrice() > 0)
            {
                skins.Add(skin);
                queuedSkins.Remove(skin);
            }
        }
	}

    public void addSkin(Skin skin){
        if (skin != null)
        {
            // Unpriced skins get a whole price from 2 to 14, since the int Range excludes 15.
            if (skin.getPrice() == 0)
                skin.setPrice(Random.Range(2, 15));
            skins.Add(skin);
            Debug.Log("Bot " + nick + " got skin " + skin.toInfoString());
        }
    }
}
