/*
 * Provides two independent string transforms. The first is a reversible padding scheme that puts
 * random filler characters between the real ones. The second is AES encryption keyed by a
 * 32-character string whose halves form the key and IV. RemoveNoise recomputes the same filler
 * counts AddNoise used, so no state passes between them; Encrypt and Decrypt are paired through
 * Base64 text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Sollevik {
	public static class Cryptographer {

        private static System.Random random = new System.Random((int)DateTime.Now.Ticks);
        private static char[] characters = "$%#@!*abcdefghijklmnopqrstuvwxyz1234567890?;:ABCDEFGHIJKLMNOPQRSTUVWXYZ^&".ToCharArray();

		public static string AddNoise(String data) {
			StringBuilder result = new StringBuilder();

            // The filler count after index i depends only on i. Starting at -1, it rises by 2 on
            // even indexes and falls by 1 on odd ones, giving 1,0,2,1,3,2,… until it reaches 7 at
            // index 12. After that the parity roles swap, giving 9,8,10,9,…
            int appends = -1;
            for (int i = 0; i < data.Length; i++) {
                result.Append(data[i]);

                bool isEven = (i % 2 == 0);
                bool isLower = (appends < 7);
                if ((isEven && isLower) || (!isEven && !isLower)) {
                    appends += 2;
                } else {
                    appends--;
                }

                for (int j = 0; j < appends; j++) {
                    int charIndex = random.Next(characters.Length);
                    result.Append(characters[charIndex]);
                }
            }

            return result.ToString();
        }

		public static string RemoveNoise(String data) {
			StringBuilder result = new StringBuilder();

            int appends = -1;
            int skips = 0;
            // skips plays the role of AddNoise's i, and i jumps past that many filler characters.
            // For example, with "a?b", where ? is filler, it takes a, skips one character, then
            // takes b.
            for (int i = 0; i < data.Length;) {
                result.Append(data[i]);

                bool isEven = (skips % 2 == 0);
                bool isLower = (appends < 7);
                if ((isEven && isLower) || (!isEven && !isLower)) {
                    appends += 2;
                } else {
                    appends--;
                }
                skips++;

                i += appends + 1;
            }

            return result.ToString();
        }

		public static string Encrypt(string keyIv, string dataToEncrypt) {

			// The check counts characters. The key and IV are the UTF-8 bytes of each 16-character
			// half, which gives 128-bit AES when both halves are ASCII.
			if (keyIv.Length != 32) {
				Debug.LogError("Key & Iv should be 32 bytes long. Got " + keyIv.Length);
				return null;
			}

			string key = keyIv.Substring(0, 16);
			string iv = keyIv.Substring(16, 16);

			var keyBytes = UTF8Encoding.UTF8.GetBytes(key);
			var ivBytes = UTF8Encoding.UTF8.GetBytes(iv);
			var dataToEncryptBytes = UTF8Encoding.UTF8.GetBytes(dataToEncrypt);

			using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
			using (var memStream = new MemoryStream()) {
			using (var transform = aesProvider.CreateEncryptor(keyBytes, ivBytes))
			using (var cryptoStream = new CryptoStream(memStream, transform, CryptoStreamMode.Write)){
				cryptoStream.Write(dataToEncryptBytes, 0, dataToEncryptBytes.Length);
				// FlushFinalBlock writes the last padded block into memStream; calling ToArray
				// before it would leave out the tail of the ciphertext.
				cryptoStream.FlushFinalBlock();
				var encryptBytes = memStream.ToArray();
				return Convert.ToBase64String(encryptBytes);
			}
			}
		}

		public static string Decrypt(string keyIv, string dataToDecrypt) {

			if (keyIv.Length != 32) {
				Debug.LogError("Key & Iv should be 32 bytes long");
				return null;
			}

			string key = keyIv.Substring(0, 16);
			string iv = keyIv.Substring(16, 16);

			var keyBytes = UTF8Encoding.UTF8.GetBytes(key);
			var ivBytes = UTF8Encoding.UTF8.GetBytes(iv);
			var dataToDecryptBytes = Convert.FromBase64String(dataToDecrypt);

			using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
			using (var memStream = new MemoryStream()) {
			using (var transform = aesProvider.CreateDecryptor(keyBytes, ivBytes))
			using (var cryptoStream = new CryptoStream(memStream, transform, CryptoStreamMode.Write)){
				cryptoStream.Write(dataToDecryptBytes, 0, dataToDecryptBytes.Length);
				// Here the final flush completes the plaintext and removes the padding before the
				// bytes are read back as UTF-8.
				cryptoStream.FlushFinalBlock();
				var decryptBytes = memStream.ToArray();
				return UTF8Encoding.UTF8.GetString(decryptBytes);
			}
			}
		}
	}
}
