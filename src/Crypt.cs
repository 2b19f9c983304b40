using System;
using System.Text;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

/// <summary>
/// Text codecs of the game: Base64 of UTF-8 text, the SHA1 signature, and Rijndael with a 256-bit
/// block (CBC, PKCS7 padding, Base64 of the cipher text). The session key and IV are set by
/// ModelManager.SetSessionKey after the login; the shipped data files use Extern.SAVE_KEY/SAVE_IV.
/// </summary>
public static class Crypt
{
	// Rijndael block size in bits; .NET's Aes only has the 128-bit block, so BouncyCastle's engine is used.
	private const int RIJNDAEL_BLOCK_BITS = 256;

	private static string m_Key = string.Empty;
	private static string m_Iv = string.Empty;

	public static void SetKey(string key)
	{
		m_Key = key ?? string.Empty;
	}

	public static void SetIv(string iv)
	{
		m_Iv = iv ?? string.Empty;
	}

	//-----------------------------------------------
	// Base64
	//-----------------------------------------------
	public static string EncodeTo64(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
	}

	public static string DecodeFrom64(string text)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String((text ?? string.Empty).Trim()));
	}

	//-----------------------------------------------
	// SHA1: lower-case hex of the SHA1 of the UTF-8 bytes, e.g. "abc" -> "a9993e36..."
	//-----------------------------------------------
	public static string SHA1_HASH(string text)
	{
		byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));

		StringBuilder sb = new StringBuilder(hash.Length * 2);
		for (int i = 0; i < hash.Length; i++)
		{
			sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}

	//-----------------------------------------------
	// Rijndael 256 with the session key and IV
	//-----------------------------------------------
	public static string EncryptRJ256(string text)
	{
		return Convert.ToBase64String(RJ256(true, Encoding.UTF8.GetBytes(text ?? string.Empty), m_Key, m_Iv));
	}

	public static string DecryptRJ256(string text)
	{
		return DecryptRJ256FromKey(text, m_Key, m_Iv);
	}

	public static string DecryptRJ256FromKey(string text, string key, string iv)
	{
		byte[] cipher = Convert.FromBase64String((text ?? string.Empty).Trim());
		return Encoding.UTF8.GetString(RJ256(false, cipher, key, iv));
	}

	// The key is the key string's UTF-8 bytes (16, 20, 24, 28 or 32 of them); the IV must be 32 bytes, one block.
	private static byte[] RJ256(bool encrypt, byte[] input, string key, string iv)
	{
		IBufferedCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(RIJNDAEL_BLOCK_BITS)), new Pkcs7Padding());
		cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(Encoding.UTF8.GetBytes(key ?? string.Empty)), Encoding.UTF8.GetBytes(iv ?? string.Empty)));
		return cipher.DoFinal(input);
	}
}
