/*
 * Holds constants shared by the wrappers: a byte order mark character, the uint status codes that
 * the security methods return, and a range test for those codes. Success codes are small values
 * from zero up, while every failure code here lies between 0xA00E0000 and 0xA00EFFFF. IS_STERR
 * therefore classifies each failure code as an error and each success code as not. DALTALIXStatus
 * repeats the success value under its own name.
 */
namespace DALTALIX
{
	/// <summary>
	/// Constant definitions shared by the wrapper classes.
	/// </summary>
	public class Const {
		/// <summary>
		/// U+FEFF, the Unicode byte order mark, held as a char so it compares directly with the
		/// first character of a decoded string.
		/// </summary>
		public const char UNICODE_BOM = (char)0xFEFF;
	}


	/// <summary>
	/// Common error constant definitions.
	/// </summary>
	public class Error
	{
		/// <summary>
		/// S_FALSE and S_ALREADYLOADED are nonzero, so code that tests hr != S_OK, as Secure does,
		/// treats them like failures.
		/// </summary>
		public const uint S_OK = 0;
		public const uint S_FALSE = 1;
		public const uint S_ALREADYLOADED = 2;
		public const uint ZESC_ERR_PARAMETER = 0xA00E0001;
		public const uint ZESC_ERR_DATA_LENGTH = 0xA00E0002;
		public const uint ZESC_ERR_KEY_LENGTH = 0xA00E0003;
		public const uint ZESC_ERR_PAD_CHARACTER = 0xA00E0004;
		public const uint ZESC_ERR_HEX_CHARACTER = 0xA00E0005;
		public const uint ZESC_ERR_INSUFFICIENT_MEMORY = 0xA00E0006;
		public const uint ZESC_ERR_HASH_FAILED = 0xA00E0007;
		public const uint ZESC_FILE_NOT_FOUND = 0xA00E0008;
		public const uint ZESC_FSFD_OPEN_FAILED = 0xA00E0012;
		public const uint ZESC_FSFD_WRITE_FAILED = 0xA00E0013;
		public const uint ZESC_FSFD_READ_FAILED = 0xA00E0014;
		public const uint ERR_VERSION_MISMATCH = 0xA00E0020;
		public const uint ERR_LABEL_MISMATCH = 0xA00E0021;
		public const uint ZESC_FSFD_DELETE_FAILED = 0xA00E0101;
		public const uint ZESC_FIO_FILE_IO_FAILED = 0xA00E0102;
		public const uint ZESC_FIO_DIRECTORY_ACCESS_FAILED = 0xA00E0103;
		public const uint ZESC_FIO_ENCRYPT_FAILED = 0xA00E0104;
		/// <summary>
		/// Shares its value with ZESC_FIO_ENCRYPT_FAILED, so a check against either name matches
		/// the same code; ERR_DECRYPTFAILED likewise equals ZESC_FIO_DECRYPT_FAILED.
		/// </summary>
		public const uint ERR_ENCRYPTFAILED = 0xA00E0104;
		public const uint ZESC_FIO_DECRYPT_FAILED = 0xA00E0105;
		public const uint ERR_DECRYPTFAILED = 0xA00E0105;
		public const uint ZESC_FIO_SIG_FAILED = 0xA00E0106;
		public const uint ZESC_FIO_SIG_CHECK_FAILED = 0xA00E0107;
		public const uint ZESC_FIO_LIC_VERSION_ERROR = 0xA00E0108;
		public const uint ZESC_FIO_STORED_MISMATCH = 0xA00E0109;
		public const uint ZESC_FIO_CANT_RETRIEVE_STORED = 0xA00E010A;
		public const uint ZESC_FIO_CANT_OPEN_DIAG_FILE = 0xA00E010B;
		public const uint ZESC_FIO_CANT_MAKE_DIAG_CRYPT_KEY = 0xA00E010C;
		public const uint ZESC_FIO_DIAG_DATA_ENCRYPTION_FAILED = 0xA00E010D;
		public const uint ZESC_FIO_DIAG_KEY_ENCRYPTION_FAILED = 0xA00E010E;
		public const uint ZESC_FIO_DIAG_KEY_DECRYPTION_FAILED = 0xA00E010F;
		public const uint ZESC_FIO_CANT_WRITE_DIAG_FILE = 0xA00E0110;
		public const uint ZESC_FIO_CANT_READ_DIAG_FILE = 0xA00E0111;
		public const uint ZESC_FIO_BAD_DIAG_FILE_VERSION = 0xA00E0112;
		public const uint ZESC_FIO_BAD_DIAG_FILE = 0xA00E0113;
		public const uint ZESC_FIO_DIAG_KEY_MISSING = 0xA00E0114;
		public const uint ZESC_FIO_ZIP_FAILED		= 0xA00E0115;
		public const uint ZESC_FIO_UNZIP_FAILED		= 0xA00E0116;
		public const uint ZESC_HASH_NOT_FIPS		= 0xA00E0120;
		public const uint ZESC_BAD_PUBLIC_KEY_FORMAT  = 0xA00E0130;
		public const uint ZESC_BAD_PRIVATE_KEY_FORMAT = 0xA00E0131;

		
		/// <summary>
		/// Tests an inclusive range whose low 16 bits are free: 0xA00E0131 gives true, while
		/// S_FALSE (1) gives false.
		/// </summary>
		public static bool IS_STERR(uint hr)
		{
			return (hr >= 0xA00E0000 && hr <= 0xA00EFFFF);
		}
	}
}

namespace DALTALIX
{
	/// <summary>
	/// Status values returned by the secure implementation.
	/// </summary>
	public static class DALTALIXStatus
	{
		/// <summary>
		/// Equals Error.S_OK, which is zero, so comparisons can use either name.
		/// </summary>
		public const uint ZESM_STATUS_OK = Error.S_OK;
	}
}
