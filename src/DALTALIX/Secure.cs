using System;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using DALTALIX;
using DALTALIX.SecureImpl;
using CallaVan;
using DALTALIX.Auth;

namespace DALTALIX
{
	/// <summary>
	/// This class supports module initialization and encryption/decryption
	/// of buffers, text, and files with a choice of Rijndael or RSA encryption.
	/// </summary>
    public class Secure
    {
        // Module load flags
        public const int LOAD_NICI = 1;
        /// <summary>
        /// Load flags are single bits and can be combined with |; Init acts only on LOAD_DOT_NET2.
        /// </summary>
        public const int LOAD_STSECURE = 2;
        public const int LOAD_DOT_NET = 4;
        public const int LOAD_DOT_NET2 = 8;
        public const int LOAD_CPP = 16;

    	// Common stuff
    	public const int KEY_SIZE      = 16;
    	/// <summary>
    	/// 32 bytes is a 256-bit AES key; the hash sizes are SHA-1 (20 bytes) and SHA-256 (32
    	/// bytes) digest lengths.
    	/// </summary>
    	public const int AES_KEY_BYTES = 32;
    	public const int SHA1_HASH_SIZE = 20;
    	public const int SHA256_HASH_SIZE = 32;
    	public const uint ZESM_HASHTYPE_MD5 = 0x00008003;
    	public const uint ZESM_HASHTYPE_SHA1 = 0x00008004;

    	/// <summary>
    	/// Init sets these three together and Shutdown clears them together; Validate treats the
    	/// module as usable only when all three are non-null.
    	/// </summary>
    	private static ISecureInit initInterface = null;
    	private static ISecure secureInterface = null;
    	private static ISecureFile fileInterface = null;

		/// <summary>
		///  Gets the public key.
		/// </summary>
        public static string PublicKey()
        {
            // The resource must be a byte[] holding ASCII text; any other type throws
            // InvalidCastException and a missing resource makes GetString throw
            // ArgumentNullException.
            byte[] theBytes = (byte[])ResourceMgmt.GetObject("Public_Key");
            return System.Text.Encoding.ASCII.GetString(theBytes);
        }

		/// <summary>
		///  Generate a random key.
		/// </summary>
		public static uint GenerateNewKey(out string KeyString)
        {
            // Throws ArgumentException if Init has not succeeded or Shutdown has since run.
            Validate();
            return secureInterface.GenerateNewKey(out KeyString);
        }

		/// <summary>
		/// Creates an override key from a user ID, an administrator password
		/// and an expiration date.
		/// </summary>
		public static uint CreateOverrideKey(
            string UserID,
            string AdminPwd,
            string Expiration,
            out string UserOverrideKey)
        {
            Validate();
            return secureInterface.CreateOverrideKey(UserID, AdminPwd, Expiration, out UserOverrideKey);
        }
    
        /// <summary>
        ///  Does an in-place stream encryption of 'Data'.
        /// </summary>
        public static uint BufferStreamEncryption(
            byte[] Array,
            byte[] Data)
        {
            Validate();
            return secureInterface.BufferStreamEncryption(Array, Data);
        }

		/// <summary>
		///  Does an in-place stream decryption of 'Data'.
		/// </summary>
		public static uint BufferStreamDecryption(
            byte[] Array,
            byte[] Data)
        {
            Validate();
            return secureInterface.BufferStreamDecryption(Array, Data);
        }

		/// <summary>
		///  Does an in-place stream encryption of 'Data'.
		/// </summary>
        public static uint BufferStreamEncryption(
                 byte[] Array1,
                 byte[] Array2,
                 byte[] Array3,
                 byte[] Data
                )
        {
            Validate();
            return secureInterface.BufferStreamEncryption(Array1, Array2, Array3, Data);
        }

		public static uint BufferStreamEncryption(
				 byte[] Array1,
				 byte[] Array2,
				 byte[] Array3,
				 byte[] Data,
				 int    Offset,  // offset into data to start encryption.
				 int    Len      // amount of data to encrypt
				)
		{
			Validate();
			return secureInterface.BufferStreamEncryption(Array1, Array2, Array3, Data, Offset, Len);
		}

		/// <summary>
		///  Does an in-place stream decryption of 'Data'.
		/// </summary>
		public static uint BufferStreamDecryption(
             byte[] Array1,
             byte[] Array2,
             byte[] Array3,
             byte[] Data
            )
        {
            Validate();
            return secureInterface.BufferStreamDecryption(Array1, Array2, Array3, Data);
        }

		public static uint BufferStreamDecryption(
			 byte[] Array1,
			 byte[] Array2,
			 byte[] Array3,
			 byte[] Data,
			 int    Offset,
			 int    Len
			)
		{
			Validate();
			return secureInterface.BufferStreamDecryption(Array1, Array2, Array3, Data, Offset, Len);
		}

		/// <summary>
		///  Encrypts a data buffer with AES and returns the ciphertext in CipherText.
		/// </summary>
		public static uint AESEncryption(
            byte[] Keybytes,
            byte[] IVbytes,
            byte[] ClearText,
            out byte[] CipherText)
        {
            Validate();
            return secureInterface.AESEncryption(Keybytes, IVbytes, ClearText, out CipherText);
        }

		/// <summary>
		/// Decrypts a data buffer with AES and returns the resulting plaintext in ClearText.
		/// </summary>
		public static uint AESDecryption(
            byte[] KeyBytes,
            byte[] IVbytes,
            byte[] CipherText,
            out byte[] ClearText)
        {
            Validate();
            return secureInterface.AESDecryption(KeyBytes, IVbytes, CipherText, out ClearText);
        }

		/// <summary>
		/// Computes a hash of a buffer.
		/// </summary>
		public static uint GetBufferHash(
            byte[] Buffer,
            out byte[] Hash)
        {
            Validate();
            return secureInterface.GetBufferHash(Buffer, out Hash);
        }

		public static uint GetBufferHash(
			byte[] Buffer,
			int    Offset,
			int    Len,
			out byte[] Hash)
		{
			Validate();
			return secureInterface.GetBufferHash(Buffer, Offset, Len, out Hash);
		}


		/// <summary>
		/// Computes a 256-bit hash of a buffer.
		/// </summary>
		public static uint GetBufferHash256(
			byte[] Buffer,
			out byte[] Hash)
		{
			Validate();
			return secureInterface.GetBufferHash256(Buffer, out Hash);
		}
		/// <summary>
		/// Initializes a hash computation of the given type and returns a handle for
		/// subsequent calls to UpdateHash.
		/// </summary>
		public static uint InitHash(
            uint HashType,
            out IntPtr Handle,
            out IntPtr Context)
        {
            // The returned Handle and Context must be passed unchanged to UpdateHash and
            // FinalizeHash.
            Validate();
            return secureInterface.InitHash(HashType, out Handle, out Context);
        }

		/// <summary>
		/// Updates a running hash computation.
		/// </summary>
		public static uint UpdateHash(
            IntPtr Handle,
            IntPtr Context,
            byte[] Data)
        {
            Validate();
            return secureInterface.UpdateHash(Handle, Context, Data);
        }

		/// <summary>
		/// Completes a hash computation and returns the hash value.
		/// </summary>
		public static uint FinalizeHash(
            IntPtr Handle,
            IntPtr Context,
            out byte[] Hash)
        {
            Validate();
            return secureInterface.FinalizeHash(Handle, Context, out Hash);
        }

		/// <summary>
		///  Creates an RSA public-private key pair in the given files.
		/// </summary>
		public static uint CreateRSAKeys(
            string PrivateKeyFile,
            string PublicKeyFile)
        {
            Validate();
            return secureInterface.CreateRSAKeys(PrivateKeyFile, PublicKeyFile);
        }

		/// <summary>
		/// Verifies a file signature using RSA.
		/// </summary>
		public static uint VerifyRSAFileSignature(
            string PublicKeyFile,
            string FileToVerify,
            string SignatureFile)
        {
            Validate();
            return secureInterface.VerifyRSAFileSignature(PublicKeyFile, FileToVerify, SignatureFile);
        }

		/// <summary>
		/// Verifies a buffer signature using RSA.
		/// </summary>
		public static uint VerifyRSASignature(
             byte[] Hex8PublicKey,
             byte[] Message,
             byte[] Signature
            )
        {
            Validate();
            return secureInterface.VerifyRSASignature(Hex8PublicKey, Message, Signature);
        }

		/// <summary>
		/// Creates a file signature using RSA.
		/// </summary>
		public static uint CreateRSAFileSignature(
            string PrivateKeyFile,
            string FileToSign,
            string SignatureFile)
        {
            Validate();
            return secureInterface.CreateRSAFileSignature(PrivateKeyFile, FileToSign, SignatureFile);
        }

		/// <summary>
		///  Creates a buffer signature using RSA.
		/// </summary>
		public static uint CreateRSASignature(
            byte[] PrivateKey,
            byte[] Message,
            out byte[] Hex8Signature
            )
        {
            Validate();
            return secureInterface.CreateRSASignature(PrivateKey, Message, out Hex8Signature);
        }
    
		/// <summary>
		/// Creates a challenge/response pair using the given public key file.
		/// </summary>
		public static uint CreateChallengeResponse(
            string PublicKeyFile,
            out string Challenge,
            out string Response
        )
        {
            Validate();
            return secureInterface.CreateChallengeResponse(PublicKeyFile, out Challenge, out Response);
        }

		/// <summary>
		/// Generates the response to a challenge using the given private key file.
		/// </summary>
		public static uint GetResponseFromChallenge(
            string PrivateKeyFile,
            string Challenge,
            out string Response
        )
        {
            Validate();
            return secureInterface.GetResponseFromChallenge(PrivateKeyFile, Challenge, out Response);
        }

		/// <summary>
		/// Encrypts a string using the given name prefix.
		/// </summary>
		public static uint BufferEncryption(
            string NamePrefix,
            string ClearText,
            out byte[] CipherText)
        {
            Validate();
            return secureInterface.BufferEncryption(NamePrefix, ClearText, out CipherText);
        }

		/// <summary>
		/// Encrypts binary data using the given name prefix.
		/// </summary>
		public static uint BufferEncryption(
            string NamePrefix,
            byte[] ClearData,
            out byte[] CipherText)
        {
            Validate();
            return secureInterface.BufferEncryption(NamePrefix, ClearData, out CipherText);
        }

		/// <summary>
		/// Encrypts a string using the given name prefix (B variant).
		/// </summary>
		public static uint BufferEncryptionB(
            string NamePrefix,
            string ClearText,
            out byte[] CipherText)
        {
            Validate();
            return secureInterface.BufferEncryptionB(NamePrefix, ClearText, out CipherText);
        }

		/// <summary>
		/// Encrypts binary data using the given name prefix (B variant).
		/// </summary>
		public static uint BufferEncryptionB(
            string NamePrefix,
            byte[] ClearData,
            out byte[] CipherText)
        {
            Validate();
            return secureInterface.BufferEncryptionB(NamePrefix, ClearData, out CipherText);
        }

		/// <summary>
		/// Decrypts data output from the method BufferEncryption() into a string.
		/// </summary>
		public static uint BufferDecryption(
            string NamePrefix,
            byte[] CipherText,
            out string ClearText)
        {
            Validate();
            return secureInterface.BufferDecryption(NamePrefix, CipherText, out ClearText);
        }

		/// <summary>
		/// Decrypts data output from the method BufferEncryption().  The resultant binary data is
		/// NOT converted to text.
		/// </summary>
		public static uint BufferDecryption(
            string NamePrefix,
            byte[] CipherText,
            out byte[] ClearText)
        {
            Validate();
            return secureInterface.BufferDecryption(NamePrefix, CipherText, out ClearText);
        }

		/// <summary>
		/// Decrypts data output from the method BufferEncryptionB() into a string.
		/// </summary>
		public static uint BufferDecryptionB(
            string NamePrefix,
            byte[] CipherText,
            out string ClearText)
        {
            Validate();
            return secureInterface.BufferDecryptionB(NamePrefix, CipherText, out ClearText);
        }

		/// <summary>
		/// Decrypts data output from the method BufferEncryptionB().
		/// The resultant binary data is NOT converted to text.
		/// </summary>
		public static uint BufferDecryptionB(
            string NamePrefix,
            byte[] CipherText,
            out byte[] ClearText)
        {
            Validate();
            return secureInterface.BufferDecryptionB(NamePrefix, CipherText, out ClearText);
        }

		/// <summary>
		/// Generates a license key with the given expiration and name.
		/// </summary>
		public static uint GenerateLicense(
            string ExpireDate,
            string Name,
            out string License)
        {
            Validate();
            return secureInterface.GenerateLicense(ExpireDate, Name, out License);
        }

		/// <summary>
		/// Takes a license key and just extracts its data.
		/// </summary>
		public static uint GetLicenseData(
            string License,
            out string Name,
            out string Expiration)
        {
            Validate();
            return secureInterface.GetLicenseData(License, out Name, out Expiration);
        }

		/// <summary>
		/// Encrypts data with a hex-16 public key.
		/// </summary>
		public static uint EncryptWithPublicKey(
            string Hex16PublicKey,
            byte[] ClearText,
            out byte[] CipherText)
        {
            Validate();
            return secureInterface.EncryptWithPublicKey(Hex16PublicKey, ClearText, out CipherText);
        }
    
		/// <summary>
		///  Encrypts a string with a hex-16 public key.
		/// </summary>
		public static uint EncryptStringWithPublicKey(
            string Hex16PublicKey,
            string ClearTextString,
            out byte[] CipherText)
        {
            Validate();
            return secureInterface.EncryptStringWithPublicKey(Hex16PublicKey, ClearTextString, out CipherText);
        }

		/// <summary>
		/// Decrypts data with a hex-16 private key.
		/// </summary>
		public static uint DecryptWithPrivateKey(
            string Hex16PrivateKey,
            byte[] CipherText,
            out byte[] ClearText)
        {
            Validate();
            return secureInterface.DecryptWithPrivateKey(Hex16PrivateKey, CipherText, out ClearText);
        }

		/// <summary>
		///  Decrypts data with a hex-16 private key into a string.
		/// </summary>
		public static uint DecryptStringWithPrivateKey(
            string Hex16PrivateKey,
            byte[] CipherText,
            out string ClearTextString)
        {
            Validate();
            return secureInterface.DecryptStringWithPrivateKey(Hex16PrivateKey, CipherText, out ClearTextString);
        }

		/// <summary>
		/// Derives a key from a password and returns the key and its hash.
		/// </summary>
		public static uint DeriveKeyAndHash(
            string Password,
            out byte[] Key,
            out byte[] Hash)
        {
            Validate();
            return secureInterface.DeriveKeyAndHash(Password, out Key, out Hash);
        }


		/// <summary>
		///  Get the decrypted version of an encrypted linked resource
		/// </summary>
        public static string GetEncryptedResourceString(string Name)
        {
            // Every failure path returns "": missing resource, wrong resource type, a non-S_OK
            // decryption result, or any exception, including the ArgumentException Validate throws
            // before Init.
            string cleartext = null;
            try
            {
                object resource;
                resource = ResourceMgmt.GetObject(Name);
                if (resource == null)
                {
                    return "";
                }
                byte[] ciphertext = (byte[])resource;
                // The name prefix must be the one the resource was encrypted with, otherwise
                // decryption does not return S_OK.
                uint hr = BufferDecryption(ResourceMgmt.STD_KEY_PHRASE, ciphertext, out cleartext);
                if (hr != Error.S_OK)
                {
                    return "";
                }
            }
            catch
            {
                return "";
            }
            // The first character of the decrypted text is dropped before returning.
            return cleartext.Substring(1);
        }

		/// <summary>
		///  Initialize security module.
		/// </summary>
        public static uint Init(int flags, out string message)
        {
            uint hr = Error.S_FALSE;

		    // Authentication is checked before any state changes, so an unauthenticated call
		    // throws and leaves a previous initialisation in place.
		    if (!Auth.CommonModule.Instance.IsAuthenticated())
		    {
		        throw new ArgumentException("Secure: Common Module is not authenticated");
		    }
				    
            // The out parameter must be assigned before any return; it stays empty on success.
            message = string.Empty;

            // Any earlier initialisation is dropped here, even if the load below fails; Validate
            // then fails until a load succeeds.
            secureInterface = null;
            fileInterface = null;
            initInterface = null;

			// Now load our secure interface libraries depending on which level of security he wants.

            if (initInterface == null && (flags & LOAD_DOT_NET2) != 0)
            {
                // Only LOAD_DOT_NET2 loads anything; with that bit clear, Init returns S_FALSE and
                // the module stays uninitialised.
                initInterface = new Net2();
                string errmessage = string.Empty;
                hr = initInterface.Init(out errmessage, out secureInterface, out fileInterface);
                if (hr != Error.S_OK)
                {
                    // Nulling initInterface alone is enough for Validate to reject the module,
                    // whatever Net2.Init left in the other two fields.
                    initInterface = null;
                    // message is always empty at this point, so the loader's error text is passed
                    // back to the caller.
                    if (string.IsNullOrEmpty(message))
                    {
                        message = errmessage;
                    }
                }
            }

            // S_OK only when Net2 loaded; S_FALSE if no load was attempted; otherwise the loader's
            // error code.
            return hr;
        }

        public static uint Init(out string message)
        {
            return Init(LOAD_DOT_NET2, out message);
        }

		/// <summary>
		/// Shutdown module.
		/// </summary>
		public static uint Shutdown()
        {
            Validate();
            // Validate runs first, so a second Shutdown throws ArgumentException; the fields are
            // cleared whatever code the loader returns.
            uint hr = initInterface.Shutdown();
            initInterface = null;
            secureInterface = null;
            fileInterface = null;
            return hr;
        }

		/// <summary>
		/// Get library version and serial number.
		/// </summary>
		public static uint LibraryVersion(out string verString, out string serialNumber)
        {
            Validate();
            return initInterface.LibraryVersion(out verString, out serialNumber);
        }

		/// <summary>
		///  Get list of application files (filenames only, no path)
		/// </summary>
        public static string[] AppFileList()
        {
            Validate();
            return initInterface.AppFileList();
        }

		/// <summary>
		/// Get list of secure application dependent files (filenames only, no path)
		/// </summary>
        public static string[] DependentAppFileList()
        {
            Validate();
            return initInterface.DependentAppFileList();
        }

		/// <summary>
		/// Get list of secure OS dependent files (filenames only, no path)
		/// </summary>
		public static string[] DependentOSFileList()
        {
            Validate();
            return initInterface.DependentOSFileList();
        }

		/// <summary>
		/// Validates that the module needed for this method/class has been initialized.
		/// Throws an argument exception if not.
		/// </summary>
		private static void Validate()
        {
            // A partially set module counts as uninitialised.
            if (initInterface == null || secureInterface == null || fileInterface == null)
            {
                throw new ArgumentException("Secure: Common Module is not initialized");
            }
        }


		/// <summary>
		///  Public file methods are supported by secure.
		/// </summary>
		public class File
        {

			/// <summary>
			///  Write text to specified file using given password.
			/// </summary>
            public static uint Write(
                string File,
                string Password,
                string Text)
            {
                Validate();
                return fileInterface.Write(File, Password, Text);
            }

			/// <summary>
			/// Get text from specified file using given password.
			/// </summary>
			public static uint Read(
                string File,
                string Password,
                out string Text)
            {
                Validate();
                return fileInterface.Read(File, Password, out Text);
            }

			public static uint WriteEncrypted(
                bool FirstBlock,
                string Password,
                bool WrapPassword,
                string DestFileName,
                string PublicKey,
                byte[] Data
                )
            {
                Validate();
                return fileInterface.WriteEncrypted(FirstBlock, Password, WrapPassword, DestFileName, PublicKey, Data);
            }

			public static uint WriteEncrypted(
                bool FirstBlock,
                string Password,
                bool WrapPassword,
                string DestFileName,
                string PublicKey,
                string Text
                )
            {
                // Encoding.Unicode writes UTF-16 little-endian without a BOM, so the reader must
                // decode the bytes the same way.
                byte[] unicodeBytes = Encoding.Unicode.GetBytes(Text);
                return WriteEncrypted(FirstBlock, Password, WrapPassword, DestFileName, PublicKey, unicodeBytes);
            }

			public static uint Encrypt(
                string Password,
                bool WrapPassword,
                string SrcFileName,
                string PublicKey,
                string DestFileName)
            {
                Validate();
                return fileInterface.Encrypt(Password, WrapPassword, SrcFileName, PublicKey, DestFileName);
            }

			public static uint Encrypt(
                string Password,
                bool WrapPassword,
                string SrcFileName,
                string DestFileName)
            {
                // Fetch the public key from Secure resources.
                byte[] theBytes = (byte[])ResourceMgmt.GetObject("Public_Key");
                // Uses the same ASCII Public_Key resource as PublicKey(), so it throws in the same
                // cases.
                string PublicKey = System.Text.Encoding.ASCII.GetString(theBytes);
                return Encrypt(Password, WrapPassword, SrcFileName, PublicKey, DestFileName);
            }

			public static uint Decrypt(
                string Password,
                string SrcFileName,
                string PrivateKey,
                string DestFileName)
            {
                Validate();
                return fileInterface.Decrypt(Password, SrcFileName, PrivateKey, DestFileName);
            }


			public static uint WriteWithPublicKey(string File, string Text)
            {
                // Fetch the public key from Secure resources.
                byte[] theBytes = (byte[])ResourceMgmt.GetObject("Public_Key");
                string PublicKey = System.Text.Encoding.ASCII.GetString(theBytes);
                // Always passes FirstBlock true, a null password and WrapPassword true, with the
                // embedded public key.
                return WriteEncrypted(true, null, true, File, PublicKey, Text);
            }

			/// <summary>
			/// Encodes as UTF-8 without a BOM, so the same text gives different bytes from the
			/// string WriteWithPublicKey overload, which writes UTF-16.
			/// </summary>
			public static uint WriteUTF8WithPublicKey(string File, string Text)
            {
                byte[] encodedBytes = new UTF8Encoding().GetBytes(Text);
                return WriteWithPublicKey(File, encodedBytes);
            }

			public static uint WriteWithPublicKey(string File, byte[] data)
            {
                // Fetch the public key from Secure resources.
                byte[] theBytes = (byte[])ResourceMgmt.GetObject("Public_Key");
                string PublicKey = System.Text.Encoding.ASCII.GetString(theBytes);
                return WriteEncrypted(true, null, true, File, PublicKey, data);
            }
        }
    }
}
