/*
 * Set encrypts each value with AES in CBC mode under a fixed 256-bit key, puts the random IV in
 * front of the ciphertext and stores the Base64 text under a SHA-256 hex name; Get reverses those
 * steps in the same order. The typed pairs go through invariant-culture text, so saved values read
 * back the same on any locale, and text that will not parse falls to the caller's default.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Protected store over PlayerPrefs: each value is saved under a hashed key and encrypted, so the saved
/// prefs show neither names nor numbers. A Get of a key never saved, or one that can't be read, returns
/// the default.
/// </summary>
public static class SecurityPlayerPrefs
{
    /// <summary>
    /// These two names are kept in memory only; this class never writes them to the prefs.
    /// </summary>
    public static string UserID = string.Empty;
    public static string UserName = string.Empty;

    static readonly byte[] s_Key = SHA256.HashData(Encoding.UTF8.GetBytes("SecurityPlayerPrefs.Key"));

    static string HashKey(string key)
    {
        // The prefix keeps a name from hashing as its bare self, so "Coin" is stored under the
        // 64-character hex hash of "SecurityPlayerPrefs.Coin".
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("SecurityPlayerPrefs." + key)));
    }

    static void Set(string key, string value)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = s_Key;
            // EncryptCbc pads with PKCS7, so even an empty value gives one 16-byte block after the
            // IV.
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);
            byte[] data = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(data, 0);
            cipher.CopyTo(data, aes.IV.Length);
            PlayerPrefs.SetString(HashKey(key), Convert.ToBase64String(data));
        }
    }

    static string Get(string key)
    {
        string stored = PlayerPrefs.GetString(HashKey(key), null);
        if (stored == null)
            return null;
        try
        {
            byte[] data = Convert.FromBase64String(stored);
            using (Aes aes = Aes.Create())
            {
                aes.Key = s_Key;
                // The first 16 bytes are the IV, one AES block, as Set writes them; data shorter
                // than that throws an ArgumentException subtype, which the filter below catches.
                byte[] iv = data[..16];
                return Encoding.UTF8.GetString(aes.DecryptCbc(data[16..], iv));
            }
        }
        catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
        {
            // Text that is not Base64, or that does not decrypt, reads as never saved.
            return null;
        }
    }

    public static void SetInt(string key, int value)
    {
        Set(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static int GetInt(string key, int defaultValue)
    {
        int value;
        return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetFloat(string key, float value)
    {
        // The "R" format keeps enough digits for GetFloat to give back the same float.
        Set(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue)
    {
        float value;
        return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public static void SetBool(string key, bool value)
    {
        Set(key, value ? "1" : "0");
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        string value = Get(key);
        // Any stored text other than "1" reads as false, not as the default.
        return value == null ? defaultValue : value == "1";
    }

    public static void SetString(string key, string value)
    {
        Set(key, value);
    }

    public static string GetString(string key, string defaultValue)
    {
        return Get(key) ?? defaultValue;
    }
}
