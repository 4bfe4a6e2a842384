/*
 * Encrypts and decrypts byte arrays, memory streams and files with Rijndael in CBC mode. The key
 * and IV text come from a resource string table. The constructor loads two key/IV pairs, and each
 * stream method picks one pair by a boolean flag, turns every character into one byte and runs the
 * data through a CryptoStream. The file helpers read the whole file into memory and then call
 * those stream methods, so the names do not match the direction: DecryptFileBytes encrypts and
 * EncryptFileBytes decrypts. Each cipher method catches its own exceptions and returns a one-byte
 * array instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Licensing2
{
	internal sealed partial class ArithmeticSupport
	{
		/// <summary>
		/// First key text, used together with passphrase as its IV; the four inputs are typed
		/// object but every use casts them to string.
		/// </summary>
		object primaryInput = "";
		object secondaryInput = "";
		object passphrase = "";
		object fallbackPassphrase = "";

		static object cachedValue3;
		static bool cachedReady3;
		static object cachedValue4;
		static bool cachedReady4;
		static object cachedValue5;
		static bool cachedReady5;
		static object cachedValue6;
		static bool cachedReady6;
		static object boardCache;
		static bool boardCached;
		static object biosCache;
		static bool biosCached;
		static object cachedValue9;
		static bool cachedReady9;
		static object cachedValue10;
		static bool cachedReady10;
		static object cachedValue11;
		static bool cachedReady11;
		static object cachedValue12;
		static bool cachedReady12;
		static object cachedValue13;
		static bool cachedReady13;
		static object cachedValue14;
		static bool cachedReady14;

		/// <summary>
		/// Fills both key/IV pairs from the string table; each character later becomes one byte, so
		/// every character must be at most 255.
		/// </summary>
		public ArithmeticSupport()
		{
			primaryInput = DecodeString(23622);
			passphrase = DecodeString(23690);
			secondaryInput = DecodeString(23726);
			fallbackPassphrase = DecodeString(23794);
		}

		/// <summary>
		/// Reads the whole file and passes it to EncryptStream, so the result is ciphertext; file
		/// errors such as a missing path are not caught here.
		/// </summary>
		public byte[] DecryptFileBytes(string path, bool useSecondary)
		{
			FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			byte[] buffer = new byte[fileStream.Length];
			fileStream.Read(buffer, 0, buffer.Length);
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(buffer, 0, buffer.Length);
			fileStream.Close();
			return EncryptStream(memoryStream, useSecondary);
		}

		/// <summary>
		/// Encodes the text as UTF-8 and encrypts it with the second pair; FileMode.Create replaces
		/// any existing file, and DecryptFileToText reverses this with the same pair.
		/// </summary>
		public void EncryptFile(string text, string path)
		{
			byte[] buffer = GetTextEncoding().GetBytes(text);
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(buffer, 0, buffer.Length);
			byte[] encrypted = EncryptStream(memoryStream, true);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
			fileStream.Write(encrypted, 0, encrypted.Length);
			fileStream.Close();
		}

		/// <summary>
		/// If the key is wrong or the file is corrupt, DecryptStream returns {0}, which decodes to
		/// a single NUL character rather than an error.
		/// </summary>
		public string DecryptFileToText(string path)
		{
			FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
			byte[] buffer = new byte[fileStream.Length];
			fileStream.Read(buffer, 0, buffer.Length);
			fileStream.Close();
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(buffer, 0, buffer.Length);
			byte[] decrypted = DecryptStream(memoryStream, true);
			return GetTextEncoding().GetString(decrypted, 0, decrypted.Length);
		}

		/// <summary>
		/// Reads the raw file bytes and passes them on with the caller's key; nothing is decrypted
		/// in this method itself.
		/// </summary>
		public byte[] DecryptFileWithKey(string path, byte[] key)
		{
			FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			byte[] buffer = new byte[fileStream.Length];
			fileStream.Read(buffer, 0, buffer.Length);
			fileStream.Close();
			return EncryptBytes(buffer, key);
		}

		public byte[] EncryptStream(MemoryStream input, bool useSecondary)
		{
			try
			{
				string keyText = (string)primaryInput;
				string ivText = (string)passphrase;
				if (useSecondary)
				{
					keyText = (string)secondaryInput;
					ivText = (string)fallbackPassphrase;
				}
				// Each character maps to its code value, so a 16-character key text gives a
				// 16-byte key.
				byte[] key = new byte[keyText.Length];
				for (int i = 0; i < keyText.Length; i++)
				{
					// Convert.ToByte(char) throws OverflowException for characters above 255; the
					// catch below turns that into the one-byte result.
					key[i] = Convert.ToByte(keyText[i]);
				}
				byte[] iv = new byte[ivText.Length];
				for (int i = 0; i < ivText.Length; i++)
				{
					iv[i] = Convert.ToByte(ivText[i]);
				}
				SymmetricAlgorithm algorithm = CreateCipher();
				algorithm.Mode = CipherMode.CBC;
				// The key must be 16, 24 or 32 bytes and the IV 16 bytes; a 20-character key text,
				// for example, makes this call throw and leads to the failure result.
				ICryptoTransform transform = algorithm.CreateEncryptor(key, iv);
				MemoryStream output = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
				byte[] data = input.ToArray();
				cryptoStream.Write(data, 0, data.Length);
				// Writes the final PKCS7-padded block; without this call the last block is lost.
				// For example, 5 input bytes give 16 output bytes, and 16 input bytes give 32.
				cryptoStream.FlushFinalBlock();
				// Copies the ciphertext before the streams are closed; closing cryptoStream also
				// closes output.
				byte[] result = output.ToArray();
				output.Close();
				cryptoStream.Close();
				return result;
			}
			catch (Exception ex)
			{
				try
				{
					// The log line joins two table strings, a literal "0" and the exception text;
					// the inner catch keeps a logging failure from escaping.
					WriteLog(string.Concat(DecodeString(23830), "0", DecodeString(5342), ex.ToString()));
				}
				catch
				{
				}
			}
			// Failure result: a one-element array holding 0, never null, so callers must check for
			// it to detect an error.
			return new byte[1];
		}

		/// <summary>
		/// The caller supplies the IV before the key, the reverse of CreateEncryptor's (key, iv)
		/// order.
		/// </summary>
		public byte[] EncryptBytes(byte[] data, byte[] iv, byte[] key)
		{
			try
			{
				SymmetricAlgorithm algorithm = CreateCipher();
				algorithm.Mode = CipherMode.CBC;
				ICryptoTransform transform = algorithm.CreateEncryptor(key, iv);
				MemoryStream output = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
				cryptoStream.Write(data, 0, data.Length);
				cryptoStream.FlushFinalBlock();
				byte[] result = output.ToArray();
				output.Close();
				cryptoStream.Close();
				return result;
			}
			catch (Exception ex)
			{
				try
				{
					WriteLog(string.Concat(DecodeString(23830), "0", DecodeString(5342), ex.ToString()));
				}
				catch
				{
				}
			}
			return new byte[1];
		}

		/// <summary>
		/// Works like EncryptStream but takes a byte array directly instead of copying one out of a
		/// stream.
		/// </summary>
		public byte[] EncryptBytesByMode(byte[] data, bool useSecondary)
		{
			try
			{
				string keyText = (string)primaryInput;
				string ivText = (string)passphrase;
				if (useSecondary)
				{
					keyText = (string)secondaryInput;
					ivText = (string)fallbackPassphrase;
				}
				byte[] key = new byte[keyText.Length];
				for (int i = 0; i < keyText.Length; i++)
				{
					key[i] = Convert.ToByte(keyText[i]);
				}
				byte[] iv = new byte[ivText.Length];
				for (int i = 0; i < ivText.Length; i++)
				{
					iv[i] = Convert.ToByte(ivText[i]);
				}
				SymmetricAlgorithm algorithm = CreateCipher();
				algorithm.Mode = CipherMode.CBC;
				ICryptoTransform transform = algorithm.CreateEncryptor(key, iv);
				MemoryStream output = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
				cryptoStream.Write(data, 0, data.Length);
				cryptoStream.FlushFinalBlock();
				byte[] result = output.ToArray();
				output.Close();
				cryptoStream.Close();
				return result;
			}
			catch (Exception ex)
			{
				try
				{
					WriteLog(string.Concat(DecodeString(23830), "0", DecodeString(5342), ex.ToString()));
				}
				catch
				{
				}
			}
			return new byte[1];
		}

		/// <summary>
		/// The key comes from the caller, and only the IV is chosen from the table by the flag.
		/// </summary>
		public byte[] EncryptStreamWithKey(MemoryStream input, byte[] key, bool useSecondary)
		{
			try
			{
				string ivText = (string)passphrase;
				if (useSecondary)
				{
					ivText = (string)fallbackPassphrase;
				}
				byte[] iv = new byte[ivText.Length];
				for (int i = 0; i < ivText.Length; i++)
				{
					iv[i] = Convert.ToByte(ivText[i]);
				}
				SymmetricAlgorithm algorithm = CreateCipher();
				algorithm.Mode = CipherMode.CBC;
				ICryptoTransform transform = algorithm.CreateEncryptor(key, iv);
				MemoryStream output = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
				byte[] data = input.ToArray();
				cryptoStream.Write(data, 0, data.Length);
				cryptoStream.FlushFinalBlock();
				byte[] result = output.ToArray();
				output.Close();
				cryptoStream.Close();
				return result;
			}
			catch (Exception ex)
			{
				try
				{
					WriteLog(string.Concat(DecodeString(23830), "0", DecodeString(5342), ex.ToString()));
				}
				catch
				{
				}
			}
			return new byte[1];
		}

		/// <summary>
		/// Reads the whole file and passes it to DecryptStream, so the result is plaintext.
		/// </summary>
		public byte[] EncryptFileBytes(string path, bool useSecondary)
		{
			FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			byte[] buffer = new byte[fileStream.Length];
			fileStream.Read(buffer, 0, buffer.Length);
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(buffer, 0, buffer.Length);
			fileStream.Close();
			return DecryptStream(memoryStream, useSecondary);
		}

		public byte[] DecryptStream(MemoryStream input, bool useSecondary)
		{
			try
			{
				string keyText = (string)primaryInput;
				string ivText = (string)passphrase;
				if (useSecondary)
				{
					keyText = (string)secondaryInput;
					ivText = (string)fallbackPassphrase;
				}
				byte[] key = new byte[keyText.Length];
				for (int i = 0; i < keyText.Length; i++)
				{
					key[i] = Convert.ToByte(keyText[i]);
				}
				byte[] iv = new byte[ivText.Length];
				for (int i = 0; i < ivText.Length; i++)
				{
					iv[i] = Convert.ToByte(ivText[i]);
				}
				SymmetricAlgorithm algorithm = CreateCipher();
				algorithm.Mode = CipherMode.CBC;
				// With the wrong key or damaged input, FlushFinalBlock throws
				// CryptographicException on bad padding.
				ICryptoTransform transform = algorithm.CreateDecryptor(key, iv);
				MemoryStream output = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
				byte[] data = input.ToArray();
				cryptoStream.Write(data, 0, data.Length);
				cryptoStream.FlushFinalBlock();
				byte[] result = output.ToArray();
				output.Close();
				cryptoStream.Close();
				return result;
			}
			catch
			{
			}
			// Unlike the encrypt methods, decryption failures are swallowed without logging before
			// the {0} result is returned.
			return new byte[1];
		}

		internal static object DecodeString(int id)
		{
			return ResourceStrings.StringTable.GetString(id);
		}

		static SymmetricAlgorithm CreateCipher()
		{
			// RijndaelManaged defaults to a 128-bit block and PKCS7 padding, which fixes the
			// 16-byte IV length used above.
			return new RijndaelManaged();
		}

		static Encoding GetTextEncoding()
		{
			return Encoding.UTF8;
		}

		static void WriteLog(string text)
		{
			// Output goes to whatever trace listeners are registered; with none registered the
			// message is dropped.
			System.Diagnostics.Trace.WriteLine(text);
		}
	}
}
