/*
 * Encrypts and decrypts strings with RijndaelManaged, using a key and IV passed in as text. Each
 * is UTF-8 encoded, so its byte length sets the key size. Encrypt writes the UTF-8 plaintext
 * through a CryptoStream into memory and returns it as Base64. Decrypt reverses both steps, so a
 * string comes back only with the same key and IV.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class AES {

	public static string Encrypt(string originalStr, string key, string iv)
	{
		var savedKey = Encoding.UTF8.GetBytes (key);
		var savedIV = Encoding.UTF8.GetBytes (iv);
		var originalBytes = Encoding.UTF8.GetBytes (originalStr);
		var encryptedBytes = new byte[0]{};
		// The capacity is only the starting size. The stream grows to hold the padded ciphertext,
		// which is always a whole number of blocks.
		using (var memoryStream = new MemoryStream (originalBytes.Length)) 
		{
			using (var rijndaelManaged = new RijndaelManaged ())
			{
				if (savedKey == null || savedIV == null)
				{
					throw new System.NullReferenceException("savedKey and savedIV must be non-null.");
				}

				using (var encryptor = rijndaelManaged.CreateEncryptor((byte[])savedKey.Clone(), (byte[])savedIV.Clone()))
				{
					using (var cryptoStream = new CryptoStream (memoryStream, encryptor, CryptoStreamMode.Write))
					{
						cryptoStream.Write (originalBytes, 0, originalBytes.Length);
						// FlushFinalBlock writes the padded last block. Calling ToArray before it
						// would return the ciphertext without that block.
						cryptoStream.FlushFinalBlock ();
						encryptedBytes = memoryStream.ToArray ();
					}
				}
			}
		}
		var encryptedStr = System.Convert.ToBase64String (encryptedBytes);
		return encryptedStr;
	}

	public static string Decrypt(string encryptedStr, string key, string iv)
	{
		var savedKey = Encoding.UTF8.GetBytes (key);
		var savedIV = Encoding.UTF8.GetBytes (iv);
		var encryptedBytes = System.Convert.FromBase64String (encryptedStr);
		// Padding only adds bytes, so the plaintext is never longer than the ciphertext and this
		// buffer is large enough. decryptedLength records how much of it is real data.
		var decryptedBytes = new byte[encryptedBytes.Length];
		var decryptedLength = 0;
		using (var rijndaelManaged = new RijndaelManaged ()) 
		{
			using (var memoryStream = new MemoryStream (encryptedBytes))
			{
				if (savedKey == null || savedIV == null)
				{
					throw new System.NullReferenceException("savedKey and savedIV must be non-null.");
				}

				using (var decryptor = rijndaelManaged.CreateDecryptor((byte[])savedKey.Clone(), (byte[])savedIV.Clone()))
				{
					using (var cryptoStream = new CryptoStream (memoryStream, decryptor, CryptoStreamMode.Read))
					{
						// With throwOnEndOfStream false, ReadAtLeast reads until the buffer is
						// full or the stream ends and returns the count, so shorter plaintext does
						// not throw. For example, 32 ciphertext bytes holding 20 text bytes return
						// 20.
						decryptedLength = cryptoStream.ReadAtLeast (decryptedBytes, decryptedBytes.Length, false);
					}
				}
			}
		}
		var decryptedStr = Encoding.UTF8.GetString (decryptedBytes, 0, decryptedLength);
		return decryptedStr;
	}

}
