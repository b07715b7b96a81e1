using System;
using System.Security.Cryptography;

namespace Crypto
{
	/// <summary>
	/// Contains common cryptographic helper methods for strings and buffers.
	/// </summary>
	public class CryptoHelper
    {
        
        /// <summary>
        /// Each byte becomes the char with the same code, 0 to 255, so {0x41, 0xE9} gives "Aé".
        /// </summary>
        public static string MakeUnicodeStringFromLowBytes(byte[] Bytes)
        {
            string Unicode = "";
            foreach (byte b in Bytes)
            {
                Unicode = Unicode + (char)b;
            }

            return Unicode;
        }

		/// <summary>
		/// Salt1 and Salt2 must stay the same length, because HashCustom reuses one buffer sized
		/// from Salt1 for both passes.
		/// </summary>
		private static byte[] Salt1 = new byte[32];

		private static byte[] Salt2 = new byte[32];

		private static System.Security.Cryptography.ICryptoTransform SetAES256CbcPkcs7KeyAndIV(System.Security.Cryptography.RijndaelManaged Aes,
			bool Decrypt,
			byte[] Key,
			byte[] IV)
		{
			// Key must be 32 bytes and IV 16 bytes, or the Key and IV setters throw
			// CryptographicException.
			Aes.KeySize = 256;
			Aes.BlockSize = 128;
			Aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
			Aes.Mode = System.Security.Cryptography.CipherMode.CBC;
			Aes.Key = Key;
			Aes.IV = IV;

			if (Decrypt)
				return Aes.CreateDecryptor(Key, IV);
			else
				return Aes.CreateEncryptor(Key, IV);
		}

		/// <summary>
		/// Encrypts a buffer with AES 256-bit CBC mode
		/// </summary>
		/// <param name="Source"></param>
		/// <param name="Key"></param>
		/// <param name="IV"></param>
		/// <returns></returns>
		public static byte[] Encrypt(
			byte[] Source,
			byte[] Key,
			byte[] IV)
		{
			RijndaelManaged Aes = new RijndaelManaged();
			ICryptoTransform t = SetAES256CbcPkcs7KeyAndIV(Aes, false, Key, IV);
			// PKCS7 always adds padding, so 20 input bytes give 32 output bytes and 32 give 48.
			return t.TransformFinalBlock(Source, 0, Source.Length);
		}

		/// <summary>
		/// Decrypts a buffer with AES 256-bit CBC mode
		/// </summary>
		public static byte[] Decrypt(
			byte[] Source,
			int Offset,
			int Len,
			byte[] Key,
			byte[] IV)
		{
			RijndaelManaged Aes = new RijndaelManaged();
			ICryptoTransform t = SetAES256CbcPkcs7KeyAndIV(Aes, true, Key, IV);
			// Len must be a multiple of 16 and the padding must be valid, otherwise
			// TransformFinalBlock throws CryptographicException.
			return t.TransformFinalBlock(Source, Offset, Len);
		}

		private static byte[] Hash(byte[] Buffer)
		{
			byte[] Hash = null;
			SHA1Managed sham = null;
			try
			{
				sham = new SHA1Managed();
				Hash = sham.ComputeHash(Buffer);
			}
			finally
			{
				// The hash object is cleared even when ComputeHash throws.
				if (sham != null)
					sham.Clear();
			}

			return Hash;
		}


		/// <summary>
		/// Computes a custom 32-byte hash from two salted SHA-1 passes over the buffer,
		/// taking the first 16 bytes of each pass.
		/// </summary>
        public static byte[] HashCustom(byte[] Buffer)
        {
            // Pass 1 combines Buffer on the front and Salt1 on the back.
            byte[] Combo1 = new byte[Salt1.Length + Buffer.Length];
            // Pass 1 hashes Buffer followed by Salt1; for an empty Buffer, Combo1 holds only the
            // salt.
            Array.Copy  (Buffer, Combo1, Buffer.Length);
            Array.Copy  (Salt1, 0, Combo1, Buffer.Length, Salt1.Length);
            byte[] HashA = Hash(Combo1);

            // Pass 2 combines Salt2 on the front and Buffer on the back.
            Array.Copy  (Salt2, Combo1, Salt2.Length);
            // Pass 2 overwrites every byte of Combo1 with Salt2 followed by Buffer; this works
            // only while the two salts have equal length.
            Array.Copy (Buffer, 0, Combo1, Salt2.Length, Buffer.Length);
            byte[] HashB = Hash(Combo1);

            // The result is the first 16 bytes of each 20-byte SHA-1 digest, and the last 4 bytes
            // of each are discarded.
            byte[] Result = new byte[32];
            Array.Copy(HashA, Result, 16);
            Array.Copy(HashB, 0, Result, 16, 16);
            return Result;
        }
    }
}
