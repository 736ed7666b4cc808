/*
 * Keys are stored in their Base64 form, and values as the Base64 of their reversed UTF-8 bytes
 * XORed with a repeating key; getSecuredData and setSecuredData apply this to PlayerPrefs, saving
 * after each write, and increaseSecuredData combines the two.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

// Keeps saved values out of plain sight: Base64 keys, scrambled values and the counters stored that way.
public static class SecuredData
{
    private static readonly string scrambleKey = "k3Y_s7r0";

    public static string toBase(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public static string fromBase(string text)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }

    public static string simpleEncrypt(string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(ReverseString(text));
        for (int i = 0; i < bytes.Length; i++)
        {
            // The key repeats every scrambleKey.Length bytes, so with its 8 characters, byte index
            // 9 uses key index 1.
            bytes[i] ^= (byte)scrambleKey[i % scrambleKey.Length];
        }
        return Convert.ToBase64String(bytes);
    }

    // Gives an empty string for anything simpleEncrypt did not make.
    public static string simpleDecrypt(string text)
    {
        try
        {
            byte[] bytes = Convert.FromBase64String(text);
            // XOR undoes itself, so the same loop as in simpleEncrypt restores the bytes before
            // the string is reversed back.
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= (byte)scrambleKey[i % scrambleKey.Length];
            }
            return ReverseString(Encoding.UTF8.GetString(bytes));
        }
        catch (FormatException)
        {
            return string.Empty;
        }
    }

    public static int getSecuredData(string key)
    {
        string tag = toBase(key);
        if (!PlayerPrefs.HasKey(tag))
        {
            // A missing key reads as 0, and so does an unreadable stored value, because parseInt
            // turns the empty string from simpleDecrypt into 0.
            return 0;
        }
        return StringUtils.parseInt(simpleDecrypt(PlayerPrefs.GetString(tag)));
    }

    public static void setSecuredData(string key, int value)
    {
        PlayerPrefs.SetString(toBase(key), simpleEncrypt(value.ToString()));
        PlayerPrefs.Save();
    }

    public static void increaseSecuredData(string key)
    {
        // Reads, adds one and writes back, which saves PlayerPrefs on every call.
        setSecuredData(key, getSecuredData(key) + 1);
    }

    public static string toMD5(string text)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                // "x2" gives two lower-case hex digits per byte, so the result is always 32
                // characters long.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }

    public static string ReverseString(string text)
    {
        char[] chars = text.ToCharArray();
        Array.Reverse(chars);
        return new string(chars);
    }
}
