using System.Collections.Generic;

// Gives every skin of the game a SkinData with a 2-character code for the cloud save and trades. Codes follow the
// sorted skin IDs, so the same skins get the same codes on every run and device.
public static class SkinsRegistration
{
    private static readonly string codeCharacters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
    private static Dictionary<string, SkinData> byID = new Dictionary<string, SkinData>();
    private static Dictionary<string, SkinData> byCode = new Dictionary<string, SkinData>();
    private static bool ready = false;

    public static void apply(Skin skin)
    {
        string id = skin.getID();
        if (byID.ContainsKey(id))
        {
            return;
        }
        byID[id] = new SkinData(skin.getWeapon(), skin.getSkinName(), (int)skin.getSkinRarity(), skin.getCaseName(), null, skin.stashID);
        if (ready)
        {
            giveCode(byID[id]);
        }
    }

    public static void startRegistration()
    {
        if (ready)
        {
            return;
        }
        List<string> ids = new List<string>(byID.Keys);
        ids.Sort(System.StringComparer.Ordinal);
        foreach (string id in ids)
        {
            giveCode(byID[id]);
        }
        ready = true;
    }

    private static void giveCode(SkinData data)
    {
        int n = byCode.Count;
        data.code = "" + codeCharacters[n / codeCharacters.Length % codeCharacters.Length] + codeCharacters[n % codeCharacters.Length];
        byCode[data.code] = data;
    }

    public static bool isReady()
    {
        return ready;
    }

    public static SkinData getSkinDataByID(string id)
    {
        SkinData data;
        return byID.TryGetValue(id, out data) ? data : null;
    }

    public static SkinData getSkinDataByCode(string code)
    {
        SkinData data;
        return byCode.TryGetValue(code, out data) ? data : null;
    }
}
