/*
 * Contract for password-keyed file operations, each returning a uint status; Read returns text
 * through out, while WriteEncrypted takes raw bytes plus a FirstBlock flag.
 */
namespace DALTALIX
{
	public interface ISecureFile
	{
		// Basic Text Functions
		uint Write(string File, string Password, string Text);
		
		uint Encrypt(string Password, bool WrapPassword, string SrcFile, string PublicKey, string DestFile);
		
		uint WriteEncrypted( bool FirstBlock, string Password, bool WrapPassword, string DestFileName, string PublicKey, byte[] Data);
		
		uint Read(string File, string Password, out string Text);
		
		uint Decrypt(string Password, string SrcFile, string HexEncryptedPrivateKey, string DestFile);
	}
}
