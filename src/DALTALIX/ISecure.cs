using System;

namespace DALTALIX
{
	/// <summary>
	/// The core ZoneCentral interface defines what can be done with ZoneCentral Secure at the highest level.
	/// Please see each interface for details.
	/// </summary>
	public interface ISecure
	{
		/// <summary>
		/// Generates a new admin key, directly from the ZoneCentral Secure service.
		/// This is the preferred method to create an admin key, as the key is derived from a lower level of the service, and has a chance, although small, of being truly random.
		/// </summary>
		/// <param name="KeyString">The resulting key.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint GenerateNewKey(out string KeyString);
		
		/// <summary>
		/// This API will create a key override. A key override is used when having to remove a the ZoneCentral header from media it originally was placed on.
		/// In other scenario, it is used initially to determine if a user can receive information from another, and personal exchanges. 
		/// </summary>
		/// <param name="UserID">Any characters, but typically a name or e-mail, that the user will enter </param>
		/// <param name="AdminPwd">The Administrators password.</param>
		/// <param name="Expiration">Date that the override key will no longer function (past tense).</param>
		/// <param name="UserOverrideKey">The resulting key that can be given to the remote to perform password override.</param>
		/// <returns>NERR_Success or error status when failure occurs. </returns>
		uint CreateOverrideKey(string UserID, string AdminPwd, string Expiration, out string UserOverrideKey);
		
		/// <summary>
		/// This API will decrypt a stream stored in a buffer.
		/// </summary>
		/// <param name="Key">A 128-bit key use to decrypt the stream.</param>
		/// <param name="IV">A 128-bit initialization vector used to decrypt the stream.</param>
		/// <param name="CipherText">The buffer containing the stream</param>
		/// <param name="ClearText">The decrypted stream</param>
		/// <returns>NERR_Success or error status when failure occurs. </returns>
		uint AESDecryption(byte[] Key, byte[] IV, byte[] CipherText, out byte[] ClearText);
		
		/// <summary>
		/// This API will encrypt a stream to be stored in a buffer.
		/// </summary>
		/// <param name="Key">A 128-bit key use to decrypt the stream.</param>
		/// <param name="IV">A 128-bit initialization vector used to decrypt the stream.</param>
		/// <param name="ClearText">The clear-text data to be encryted. </param>
		/// <param name="CipherText">The CipherText, that represents the encrypted stream of data</param>
		/// <returns>NERR_Success or error status when failure occurs. </returns>
		uint AESEncryption(byte[] Key, byte[] IV, byte[] ClearText, out byte[] CipherText);
		
		/// <summary>
		/// This API only calculates the SHA1 hash of a buffer containing data.
		/// </summary>
		/// <param name="Buffer">The buffer containing data to be hashed</param>
		/// <param name="Hash">The resulting hash digest</param>
		/// <returns>NERR_Success or error status when failure occurs. </returns>
		uint GetBufferHash(byte[] Buffer, out byte[] Hash);
		
    	/// <summary>
		/// This API only calculates the SHA1 hash of a buffer containing data from an index into the buffer, to an a specified length.
		/// </summary>
		/// <param name="Buffer">The buffer containing data to be hashed</param>
		/// <param name="Offset">The starting index into the buffer from which to start the hash calcuation.</param>
		/// <param name="Len">The length of the calculation</param>
		/// <param name="Hash">Resulting hash from calculation.</param>
		/// <returns>NERR_Success or error status when failure occurs. </returns>
		uint GetBufferHash(byte[] Buffer, int Offset, int Len, out byte[] Hash);
		
		/// <summary>
		/// This API only calculates the SHA-256 hash of a buffer containing data.
		/// </summary>
		/// <param name="Buffer">The buffer containing data to be hashed</param>
		/// <param name="Hash">The resulting hash digest</param>
		/// <returns>NERR_Success or error status when failure occurs. </returns>
		uint GetBufferHash256(byte[] Buffer, out byte[] Hash);
		
		/// <summary>
		/// Performs the initialization of a streaming hash for a particular hash type.
		/// </summary>
		/// <param name="HashType">0 = SHA1, 1= SHA256</param>
		/// <param name="Handle">Handle used to identify streaming hash</param>
		/// <param name="Context">Internal pointer to internal gutted hash algorithm used in streaming hashes.</param>
		/// <returns>NERR_Success or error status when failure occurs. </returns>
		uint InitHash(uint HashType, out IntPtr Handle, out IntPtr Context);
		
		/// <summary>
		/// This API only calculates the SHA1 or SHA256 hash of a buffer containing data, using a specified Handle and Context.
		/// </summary>
		/// <param name="Handle">Identifies Streaming Hash.</param>
		/// <param name="Context">Internal context pointer</param>
		/// <param name="Data">Data buffer to add to Hash.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint UpdateHash(IntPtr Handle, IntPtr Context, byte[] Data);
		
		/// <summary>
		/// Finalizes a Hash in the streaming mode.
		/// </summary>
		/// <param name="Handle">Identifies Streaming Hash.</param>
		/// <param name="Context">Internal context pointer</param>
		/// <param name="Hash">Resulting hash</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint FinalizeHash(IntPtr Handle, IntPtr Context, out byte[] Hash);
		
		/// <summary>
		/// Create an RSA public/private keypair.
		/// </summary>
		/// <param name="PrivateKeyFile"> A friendly name used to identify the RSA private key.</param>
		/// <param name="PublicKeyFile"> A friendly name used to identify the RSA public key.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint CreateRSAKeys(string PrivateKeyFile, string PublicKeyFile);
		
		/// <summary>
		/// Verifies an RSA signature of a string with a given Public Key.
		/// </summary>
		/// <param name="HexPublicKey">Public Key of RSA key pair.</param>
		/// <param name="Message"> Clear text used as the message for signing. </param>
		/// <param name="HexSignature">The digital signature of the Message Hashed with the RSA Private Key.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint VerifyRSASignature(byte[] HexPublicKey, byte[] Message, byte[] HexSignature);
		
		/// <summary>
		/// Verifies an RSA file signature from a file.
		/// </summary>
		/// <param name="PublicKeyFile"> Must point to a valid RSA public key file </param>
		/// <param name="FileToVerify"> File to perform verification on.</param>
		/// <param name="SignatureFile">File that contains RSA signature made by RSA Private Key </param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint VerifyRSAFileSignature(string PublicKeyFile, string FileToVerify, string SignatureFile);

		/// <summary>
		/// Creates an RSA signature from a file.
		/// </summary>
		/// <param name="PrivateKeyFile"> Must Point to a RSA private key file.</param>
		/// <param name="FileToSign">File to be signed with the RSA signature.</param>
		/// <param name="SignatureFile">The file to create containing the resulting RSA signature.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint CreateRSAFileSignature(string PrivateKeyFile, string FileToSign, string SignatureFile);
		
		/// <summary>
		/// Creates an RSA signature of a message from a private key.
		/// </summary>
		/// <param name="Hex8PrivateKey">The private key to use to calculate the digital signature over a message.</param>
		/// <param name="Message"> The message, if the private keys match, the signature can be verified with the public key.</param>
		/// <param name="Hex8Signature"> The resulting signature of the message encrypted with the RSA Private key.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint CreateRSASignature(byte[] Hex8PrivateKey, byte[] Message, out byte[] Hex8Signature);
		
		/// <summary>
		/// Create the Challenge &amp; Response. This API creates a Challenge and Response that is based off of an RSA Public/Private key pair.
		/// </summary>
		/// <param name="PublicKeyFile">Must Point to a RSA private key file.</param>
		/// <param name="Challenge">This value should be encrypted and sent to remote host.</param>
		/// <param name="Response">This value is a signature signed by the private key when provided with the 
		/// challenge.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint CreateChallengeResponse(string PublicKeyFile, out string Challenge, out string Response);
		
		/// <summary>
		/// Generates a response from a challenge.
		/// </summary>
		/// <param name="PrivateKeyFile"> A friendly name used to identify the RSA private key.</param>
		/// <param name="Challenge">A challenge string given to someone to form a response. </param>
		/// <param name="Response">The response generated from the challenge</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint GetResponseFromChallenge(string PrivateKeyFile, string Challenge, out string Response);
		
		/// <summary>
		/// Encrypts a string into a buffer with two GUID name prefixes.
		/// </summary>
		/// <param name="NamePrefix">Two guids with a | character in between them</param>
		/// <param name="ClearTextString">The buffer to be encrypted</param>
		/// <param name="CipherText">The resulting cipher text</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferEncryption(string NamePrefix, string ClearTextString, out byte[] CipherText);
		
		/// <summary>
		/// Encrypts a buffer with two GUID name prefixes.
		/// </summary>
		/// <param name="NamePrefix">Two guids with a | character in between them</param>
		/// <param name="ClearText">The buffer to be encrypted</param>
		/// <param name="CipherText">The resulting cipher text</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferEncryption(string NamePrefix, byte[] ClearText, out byte[] CipherText);
		
		/// <summary>
		/// Encrypts a buffer with two GUID name prefixes, and stores a salt value that can be retrieved.
		/// </summary>
		/// <param name="NamePrefix">Two guids with a | character in between them</param>
		/// <param name="ClearText">The buffer to be encrypted</param>
		/// <param name="CipherText">the resulting encryption of ClearText</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferEncryptionB(string NamePrefix, byte[] ClearText, out byte[] CipherText);
		
		/// <summary>
		/// Encrypts a string into a buffer with two GUID name prefixes, and stores a salt value that can be retrieved.
		/// </summary>
		/// <param name="NamePrefix">Two guids with a | character in between them</param>
		/// <param name="ClearTextString">The string to be encrypted</param>
		/// <param name="CipherText">the resulting encryption of ClearText</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferEncryptionB(string NamePrefix, string ClearTextString, out byte[] CipherText);
		
		/// <summary>
		/// Decrypts an encrypted buffer with two GUID name prefixes.
		/// </summary>
		/// <param name="Password">Two guids with a | character in between them</param>
		/// <param name="CipherText">The encrypted buffer</param>
		/// <param name="ClearTextString">The resulting plain text string</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferDecryption(string Password, byte[] CipherText, out string ClearTextString);
		
		/// <summary>
		/// Decrypts an encrypted buffer with two GUID name prefixes.
		/// </summary>
		/// <param name="Password">Two guids with a | character in between them</param>
		/// <param name="CipherText">The encrypted buffer</param>
		/// <param name="ClearText">The resulting plain text</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferDecryption(string Password, byte[] CipherText, out byte[] ClearText);
		
		/// <summary>
		/// Decrypts an encrypted buffer with two GUID name prefixes, and extracts a Base64 encoded salt value.
		/// </summary>
		/// <param name="Password">Two guids with a | character in between them</param>
		/// <param name="CipherText">The encrypted buffer</param>
		/// <param name="ClearTextString">The resulting plain text key encoded in base 64, in string for copy paste operations.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferDecryptionB(string Password, byte[] CipherText, out string ClearTextString);
		
		/// <summary>
		/// Decrypts an encrypted buffer with two GUID name prefixes, and extracts a Base64 encoded salt value.
		/// </summary>
		/// <param name="Password">Two guids with a | character in between them</param>
		/// <param name="CipherText">The encrypted buffer</param>
		/// <param name="ClearText">The resulting plain text key</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferDecryptionB(string Password, byte[] CipherText, out byte[] ClearText);
		
		/// <summary>
		/// Encryption the stream in Block Mode.
		/// </summary>
		/// <param name="Array">AES Key to use to encrypt stream.</param>
		/// <param name="Data">Clear-text data to encrypt.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferStreamEncryption(byte[] Array, byte[] Data);
		
		/// <summary>
		/// Encryption the stream in Block Mode.
		/// </summary>
		/// <param name="Array1">Part of Key</param>	   
		/// <param name="Array2">Part of Key</param>	   
		/// <param name="Array3">Part of Key</param>	   
		/// <param name="Data">Clear-text data to encrypt.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferStreamEncryption(byte[] Array1, byte[] Array2, byte[] Array3, byte[] Data);
		
		/// <summary>
		/// Encryption the stream in Block Mode.
		/// </summary>
		/// <param name="Array1">Part of Key</param>
		/// <param name="Array2">Part of Key</param>
		/// <param name="Array3">Part of Key</param>
		/// <param name="Data">Clear-text data to encrypt.</param>
		/// <param name="Offset">Starting Position</param>
		/// <param name="Len">Amount to encrypt.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferStreamEncryption(byte[] Array1, byte[] Array2, byte[] Array3, byte[] Data, int Offset, int Len);
		
		/// <summary>
		/// Decryption the stream in Block Mode.
		/// </summary>
		/// <param name="Key">AES Key to use to Decrypt stream.</param>
		/// <param name="Data">Clear-text data to encrypt. </param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferStreamDecryption(byte[] Key, byte[] Data);
		
		/// <summary>
		/// Decryption the stream in Block Mode.
		/// </summary>
		/// <param name="Array1">Part of Key</param>
		/// <param name="Array2">Part of Key</param>
		/// <param name="Array3">Part of Key</param>
		/// <param name="Data">Data to decrypt.</param>
		/// <param name="Offset">Starting Position.</param>
		/// <param name="Len">Amount to Decrypt.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferStreamDecryption(byte[] Array1, byte[] Array2, byte[] Array3, byte[] Data, int Offset, int Len);
		
		/// <summary>
		/// Decryption the stream in Block Mode.
		/// </summary>
		/// <param name="Array1">Part of Key</param>
		/// <param name="Array2">Part of Key</param>
		/// <param name="Array3">Part of Key</param>
		/// <param name="Data">Data to decrypt.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint BufferStreamDecryption(byte[] Array1, byte[] Array2, byte[] Array3, byte[] Data);
		
		/// <summary>
		/// Generates a license that will be able to unlock a non-ZoneCentral Product Key.
		/// </summary>
		/// <param name="ExpireDate">Expiration Date of the License</param>
		/// <param name="Name">Name that the license is issued to.</param>
		/// <param name="License">Returns the license.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint GenerateLicense(string ExpireDate, string Name, out string License);
		
		/// <summary>
		/// Gets the License Data from a License.
		/// </summary>
		/// <param name="License">The license to read.</param>
		/// <param name="Name">Name the license is issued to.</param>
		/// <param name="Expiration">Expiration date of license.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint GetLicenseData(string License, out string Name, out string Expiration);

		/// <summary>
		/// Derives a key that can be used by DALTALIX AES to encrypt a message, and then pass off the key securely to PowerTools.
		/// </summary>
		/// <param name="Password">The Password to derive a key with.</param>
		/// <param name="Key">The resulting key derived.</param>
		/// <param name="Hash">The hash key</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint DeriveKeyAndHash(string Password, out byte[] Key, out byte[] Hash);
		
		/// <summary>
		/// Encrypt the clear-text with an RSA public key.
		/// </summary>
		/// <param name="Hex16PublicKey">The public key to use to Encrypt the message.</param>
		/// <param name="ClearText">The Data to be encrypted with the RSA key.</param>
		/// <param name="CipherText">The resulting encrypted cipher text data. At least 1 block, and multiple blocks in 255 byte increments</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint EncryptWithPublicKey(string Hex16PublicKey, byte[] ClearText, out byte[] CipherText);
		
		/// <summary>
		/// Encrypts a string with an RSA public key and returns the cipher text.
		/// </summary>
		/// <param name="Hex16PublicKey">The public key to use to Encrypt the message.</param>
		/// <param name="ClearTextString">The string to be encrypted with the RSA key.</param>
		/// <param name="CipherText">The resulting encrypted cipher text data. At least 1 block, and multiple blocks in 255 byte increments</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint EncryptStringWithPublicKey(string Hex16PublicKey, string ClearTextString, out byte[] CipherText);
		
		/// <summary>
		/// Decrypt the clear-text with an RSA private key.
		/// </summary>
		/// <param name="Hex16PrivateKey">The private key to use to Decrypt the message. </param>
		/// <param name="CipherText">The encrypted data to be decrypted with the RSA key to clear-text.</param>
		/// <param name="ClearText">The resulting decrypted bytes. At least 1 block, multiple blocks in 256 byte increments.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint DecryptWithPrivateKey(string Hex16PrivateKey, byte[] CipherText, out byte[] ClearText);
		
		/// <summary>
		/// Decrypt the Encrypted clear-text to a string with an RSA private key.
		/// </summary>
		/// <param name="Hex16PrivateKey">The private key to use to Decrypt the message. </param>
		/// <param name="CipherText">The encrypted data to be decrypted with the RSA key to clear-text.</param>
		/// <param name="ClearTextString">The resulting decrypted string.</param>
		/// <returns>NERR_Success or error status when failure occurs.</returns>
		uint DecryptStringWithPrivateKey(string Hex16PrivateKey, byte[] CipherText, out string ClearTextString);
	}
}
