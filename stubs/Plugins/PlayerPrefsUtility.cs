// Replacement for PlayerPrefsUtility (the encrypted player preferences plugin, outside code).
// Works on UnityEngine.PlayerPrefs with its own reversible scheme: the key and a type-tagged value
// ("int:5", "float:0.5", "string:v.1", "bool:1") are each encrypted with AES (fixed key and IV,
// so the same key always maps to the same stored name) and stored as Base64 strings.
// A key never written, or one holding a value of another type, reads as the default.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class PlayerPrefsUtility
{
	const string IntTag = "int";
	const string FloatTag = "float";
	const string StringTag = "string";
	const string BoolTag = "bool";

	static readonly byte[] cipherKey = SHA256.HashData(Encoding.UTF8.GetBytes("BirdGame player preferences"));
	static readonly byte[] cipherIV = MD5.HashData(Encoding.UTF8.GetBytes("BirdGame preferences IV"));

	public static bool HasEncryptedKey(string key)
	{
		return PlayerPrefs.HasKey(Encrypt(key));
	}

	public static void SetEncryptedInt(string key, int value)
	{
		Store(key, IntTag, value.ToString(CultureInfo.InvariantCulture));
	}

	public static void SetEncryptedFloat(string key, float value)
	{
		Store(key, FloatTag, value.ToString("R", CultureInfo.InvariantCulture));
	}

	public static void SetEncryptedString(string key, string value)
	{
		Store(key, StringTag, value ?? "");
	}

	public static void SetEncryptedBool(string key, bool value)
	{
		Store(key, BoolTag, value ? "1" : "0");
	}

	public static int GetEncryptedInt(string key, int defaultValue = 0)
	{
		int value;
		string text = Read(key, IntTag);
		if (text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			return value;
		return defaultValue;
	}

	public static string GetEncryptedString(string key, string defaultValue = "")
	{
		string text = Read(key, StringTag);
		return text ?? defaultValue;
	}

	static void Store(string key, string tag, string value)
	{
		PlayerPrefs.SetString(Encrypt(key), Encrypt(tag + ":" + value));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The stored text of key when it holds a value of type tag; null otherwise (never written,
	/// another type, or not readable).
	/// </summary>
	static string Read(string key, string tag)
	{
		string storedKey = Encrypt(key);
		if (!PlayerPrefs.HasKey(storedKey))
			return null;

		string plain = Decrypt(PlayerPrefs.GetString(storedKey, ""));
		if (plain == null || !plain.StartsWith(tag + ":", StringComparison.Ordinal))
			return null;

		return plain.Substring(tag.Length + 1);
	}

	static string Encrypt(string plainText)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = cipherKey;
			byte[] data = Encoding.UTF8.GetBytes(plainText);
			return Convert.ToBase64String(aes.EncryptCbc(data, cipherIV));
		}
	}

	static string Decrypt(string cipherText)
	{
		try
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = cipherKey;
				byte[] data = aes.DecryptCbc(Convert.FromBase64String(cipherText), cipherIV);
				return Encoding.UTF8.GetString(data);
			}
		}
		catch (FormatException)
		{
			return null;
		}
		catch (CryptographicException)
		{
			return null;
		}
	}
}
