using System;
using System.IO;

namespace CallaVan
{
	// Holds what CopyMgr sets up for one file, and runs the copy, decryption or encryption of it,
	// directly or on a thread while CopyMgr polls Status and BytesCopied.
	static class Copier
	{
		// Encryption settings, kept for the session
		public static byte[] EncryptionKeyIndex;
		public static byte[] EncryptionKeyValue;
		public static string EncryptionPassword;
		public static string EncryptionPasswordHint;
		public static bool EncryptionOldPasswordGlobType;

		// Decryption stream key and IV of the current file
		public static byte[] DecryptionStreamKey;
		public static byte[] DecryptionStreamIV;

		// Source and destination of the current file
		public static LFS.LFSFile LfsFileReader;
		public static BinaryReader PlainFileReader;
		public static BinaryWriter PlainFileWriter;

		// One status message, shared with CopyMgr, which shows it in the results
		public static string StatusString { get { return CopyMgr.StatusString; } set { CopyMgr.StatusString = value; } }
		public static CopyMgr.CopyStatus Status;
		public static long BytesCopied;

		public static void Copy()
		{
			if (CopyMgr.InternalCopyType == CopyMgr.CopyTypes.Decrypt)
			{
				DecryptingCopier.CopyFile(LfsFileReader, PlainFileWriter, DecryptionStreamKey, DecryptionStreamIV);
				LfsFileReader.Close();
			}
			else if (CopyMgr.InternalCopyType == CopyMgr.CopyTypes.Encrypt)
			{
				EncryptingCopier.CopyFile(PlainFileReader, PlainFileWriter);
			}
			else
			{
				PlainFileCopier.CopyFile(PlainFileReader, PlainFileWriter);
			}
		}
	}
}
