using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Every call derives the same key and IV, so data written by one method can be read back by the
/// matching decrypt method.
/// </summary>
public class WbCryptoProvider
{
	private const string PROFILE_KEY = "PROFILE_KEY_PLACEHOLDER";
	/// <summary>
	/// Encrypt and Serialize some data.
	/// </summary>
	/// <param name="str">Str.</param>
	/// <returns>The encrypted stream.</returns>
	public static MemoryStream encryptAndSerialize(MemoryStream str){
		try {
			byte[] b = str.ToArray();
			MemoryStream dest = new MemoryStream ();
			// cryptStream is not closed because that would close dest as well. FlushFinalBlock
			// writes the padded last block, and the callers shown read dest with ToArray, which
			// ignores its position.
			CryptoStream cryptStream = new CryptoStream (dest, createRijndael (PROFILE_KEY).CreateEncryptor (), CryptoStreamMode.Write);
			cryptStream.Write(b, 0, b.Length);
			cryptStream.FlushFinalBlock();

			return dest;

		}catch(Exception e){
			Debug.Log ("Error while encrypt and serialize: " + e.Message);
			// Returns null on any failure.
			return null;
		}
	}
	
	/// <summary>
	/// Encrypt and Serialize some data.
	/// </summary>
	/// <param name="filename">Filename.</param>
	/// <param name="obj">Object.</param>
	public static void encryptAndSerialize<T>(String filename, T obj){
		try{
			// The crypto stream is disposed first, flushing its final block before the file
			// closes. FileMode.Create truncates an existing file.
			using (FileStream f = File.Open(filename , FileMode.Create))
			using (CryptoStream c = new CryptoStream(f, createRijndael(PROFILE_KEY).CreateEncryptor(), CryptoStreamMode.Write))
			{
				XmlSerializer s = new XmlSerializer(typeof(T));
				s.Serialize(c, obj);
			};	
		} catch (Exception e){
			Debug.Log ("Error while encrypt and serialize: " + e.Message);
		}
	}

	/// <summary>
	/// Decrypts and the deserialize.
	/// </summary>
	/// <returns>The decrypting stream.</returns>
	/// <param name="str">Str.</param>
	public static Stream decryptAndDeserialize(Stream str){
		try{
			// Decryption is lazy: a wrong key or corrupt data surfaces only when the returned
			// stream is read.
			return new CryptoStream (str, createRijndael (PROFILE_KEY).CreateDecryptor (), CryptoStreamMode.Read);
		}catch(Exception e){
			Debug.Log ("Error while encrypt and serialize: " + e.Message);
			return null;
		}
	}
	
	/// <summary>
	/// Decrypts and the deserialize.
	/// </summary>
	/// <returns>The deserialized object.</returns>
	/// <param name="filename">Filename.</param>
	public static T decryptAndDeserialize<T>(String filename){
		try{
			using (FileStream f = File.Open(filename, FileMode.Open))
			using (CryptoStream c = new CryptoStream(f, createRijndael(PROFILE_KEY).CreateDecryptor(), CryptoStreamMode.Read))
			{
				XmlSerializer s = new XmlSerializer(typeof(T));
				return (T)s.Deserialize(c);
			};	
		}catch(Exception e){
			Debug.Log ("Error while dencrypt and deserialize: " + e.Message);
			// Any failure, a missing file included, yields default(T).
			return default(T);
		}
	}

	/// <summary>
	/// Creates the Rijndael encrypt provider. (key is the MD5 hash)
	/// </summary>
	/// <returns>The Rijndael provider.</returns>
	/// <param name="key">Key.</param>
	private static RijndaelManaged createRijndael(string key) {
		MD5 md5 = new MD5CryptoServiceProvider();
		RijndaelManaged rijndael = new RijndaelManaged();
		// MD5 yields 16 bytes, so the key is 128-bit. The IV length follows the block size: 128
		// bits gives 16 bytes.
		rijndael.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
		rijndael.IV = new byte[rijndael.BlockSize / 8];
		return rijndael;
	}
}
