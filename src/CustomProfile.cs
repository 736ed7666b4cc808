/*
 * Lazily created singleton holding the player's display name and avatar, stored in PlayerPrefs. A
 * stored social-platform name takes precedence over a custom nickname, and the custom nickname
 * falls back to a default.
 */
using UnityEngine;

public class CustomProfile
{
	private static CustomProfile instance = null;
	
	//Save
	private string defaultNick = "Player";
	private string nick = string.Empty;
	private string nickTag = "customNick";
	
	public CustomProfile()
	{
	}
	
	
	public static CustomProfile getInstance()
	{
		if (instance == null) {
			instance = new CustomProfile();
		}
		return instance;
	}
	
	public string getNick() {
		// The cache is filled on the first call from the platform name, then the saved custom
		// nick, then the default.
		if(nick == string.Empty) {
			if (PlayerPrefs.HasKey(AppSettings.PLAYERNAME_TAG))
			{
				nick = PlayerPrefs.GetString(AppSettings.PLAYERNAME_TAG);
			} else if (PlayerPrefs.HasKey(nickTag))
			{
				nick = PlayerPrefs.GetString(nickTag, defaultNick);
			}
			else
			{
				nick = defaultNick;
			}
		}
		// Whenever a platform name is stored, the social wrapper's nick is returned instead of the
		// cache.
		return PlayerPrefs.HasKey(AppSettings.PLAYERNAME_TAG) ? SocialWrapper.getInstance().getNick() : nick;
	}
	
	public void setNick(string nick) {
		PlayerPrefs.SetString(nickTag, nick);
		PlayerPrefs.Save();
		this.nick = nick;
		Debug.Log("Setting new nick: "+nick);
	}
	
	public Sprite getAvatar() {
		return SocialWrapper.getInstance().getAvatar();
	}
	
	/// <summary>
	/// Saves the sprite's texture as Base64-encoded PNG; EncodeToPNG requires a texture readable
	/// from script.
	/// </summary>
	public void setAvatar(Sprite avatarSprite) {
		
		//Save Avatar to a texture
		Texture2D srcTexture = avatarSprite.texture;
		
		byte[] avatarBytes = srcTexture.EncodeToPNG();
		
		string textureBase64 = System.Convert.ToBase64String(avatarBytes);
		
		PlayerPrefs.SetString("AvatarString", textureBase64);
	}
}
