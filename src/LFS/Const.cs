/*
 * Gathers the fixed sizes, byte offsets, tag values, version numbers and stream names shared by
 * the LFS namespace. The members are compile-time constants except the static fields at the end
 * (StreamNames, the stream name strings and NoSesKeyGuid), which are initialized before the class
 * is first used.
 */
using System;

namespace LFS
{
// Enumeration constants from LFSDefs.h
    static class Const
    {
		public const int DS_LFS_SMALL_FILE_STREAM_COUNT = 4;

		public const UInt64 LFS_SIGNATURE = 0x4C72734F77527366;

		public const UInt32 DT_FILE_HEADER_TAG = 0x48466953;
		public const UInt32 DT_STREAM_HEADER_TAG = 0x48536953;

		public const UInt32 DPS_CLIENT_FG_MAGIC = 0x67467453;
		public const UInt32 DPS_CLIENT_SG_MAGIC = 0x67537453;
		public const UInt32 DPS_CLIENT_SH_MAGIC = 0x68537453;

		public const UInt32 DS_FILE_HEADER_MAGIC = 0x68467453;

		/// <summary>
		/// Region indices run from 0 to 2. DS_LFS_REGION_COUNT is one past the last, so it serves
		/// as an array length or loop bound over regions.
		/// </summary>
		public const UInt32 DS_LFS_REGION_CHECKPOINT = 0;
		public const UInt32 DS_LFS_REGION_STREAM_TABLE = 1;
		public const UInt32 DS_LFS_REGION_EXTENT_TABLE = 2;
		public const UInt32 DS_LFS_REGION_COUNT = 3;

		public const UInt32 CLIENT_CONTEXT_SIZE = 512;      // From LFSUtil.h
		public const UInt32 DS_LFS_LOGRECORD_SIZE = 4096;
		/// <summary>
		/// 4092 = 4096 − 4, the record size less four bytes.
		/// </summary>
		public const UInt32 DS_LFS_LOGRECORD_SIZE_WITHOUT_CRC = DS_LFS_LOGRECORD_SIZE - 4;
		public const UInt32 DS_LFS_LOGRECORD_ALIGNMENT = 8192;
		/// <summary>
		/// The cast to Int64 comes before ~, so the mask is 64 bits wide with only the low 13 bits
		/// cleared. ANDing an offset with it rounds down to a multiple of 8192, e.g. 20000 &amp;
		/// mask = 16384. Complementing in UInt32 first would also clear the upper 32 bits.
		/// </summary>
		public const Int64 DS_LFS_LOGRECORD_ALIGNMENT_MASK = ~(Int64)(DS_LFS_LOGRECORD_ALIGNMENT - 1);
		/// <summary>
		/// 258048 = 63 × 4096, i.e. 63 log-record sizes.
		/// </summary>
		public const UInt32 DS_LFS_EXTENT_CONTINUATION_RECORD_GAP = 258048;

		/// <summary>
		/// Block size is 1 &lt;&lt; bits, so the 13-bit value matches DS_LFS_LOGRECORD_ALIGNMENT.
		/// </summary>
		public const UInt32 DS_BLOCK_SIZE_BITS = 13;			// 8K
		public const UInt32 DS_BLOCK_SIZE_BITS_V1_2 = 8;		// 256
		public const UInt32 DS_LFS_BLOCKHEADER_SIZE = 32;
		/// <summary>
		/// 786432 = 96 × 8192, i.e. 96 blocks of the 13-bit size.
		/// </summary>
		public const UInt32 DS_LFS_MAXIMUM_WRITE_WITHOUT_CHECKPOINT = 786432;

		public const UInt32 DS_LFS_CURRENT_VERSION = 1;
		public const UInt32 DS_LFS_1_1_3_SUBVERSION = 3;
		public const UInt32 DS_LFS_1_2_SUBVERSION = 4;
		public const UInt32 DS_LFS_SUBVERSION_NOCONTINUATION = 2;

		public const UInt32 VOLUME_HEADER_MAJOR_VERSION = 2;
		public const UInt32 VOLUME_HEADER_MINOR_VERSION = 0;
		public const UInt32 DIRECTORY_HEADER_MAJOR_VERSION = 1;
		public const UInt32 DIRECTORY_HEADER_MINOR_VERSION = 0;
		public const UInt32 FILE_HEADER_MAJOR_VERSION = 2;
		public const UInt32 FILE_HEADER_MINOR_VERSION = 0;
		public const UInt32 STREAM_HEADER_MAJOR_VERSION = 3;
		public const UInt32 STREAM_HEADER_MINOR_VERSION = 0;

		public const UInt32 DPS_CLIENT_FG_MAJOR = 1;
		public const UInt32 DPS_CLIENT_FG_MINOR = 0;
		public const UInt32 DPS_CLIENT_SG_MAJOR = 1;
		public const UInt32 DPS_CLIENT_SG_MINOR = 0;
		public const UInt32 DS_FILE_HEADER_VERSION = 1;
		public const UInt32 DS_FILE_HEADER_SUBVERSION = 2;
		public const Int32 DS_STREAM_HEADER_VERSION = 1;
		public const Int32 DS_STREAM_HEADER_SUBVERSION_1_2 = 2;
		public const Int32 DS_STREAM_HEADER_SUBVERSION_2_0 = 3;

		public const UInt32 DS_LFS_LOGRECORD_CHECKPOINT = 0xCC;		// Log Record Types
		public const UInt32 DS_LFS_LOGRECORD_CONTINUATION = 0xCD;
		public const UInt32 DS_LFS_LOGRECORD_CHECKPOINT_WITH_METADATA = 0xCE;

        /// <summary>
        /// The phase flags occupy separate bits, 0x10 and 0x20, so both can be set in one value and
        /// tested with a mask.
        /// </summary>
        public const UInt32 DS_LFS_LOGRECORD_RECOVER_PHASE1 = 0x10;	// Phase flags in log records
        public const UInt32 DS_LFS_LOGRECORD_RECOVER_PHASE2 = 0x20;

		public const UInt32 STREAM_GLOB_TYPE_KEY = 1;
		public const UInt32 STREAM_GLOB_TYPE_PASSWORD = 2;
		public const UInt32 STREAM_GLOB_TYPE_V2_PASSWORD = 3;

		public const int DS_LFS_STREAM_NAME_SIZE = 115;

// Structure Sizes (may be variable)
		public const UInt32 SIZEOF_DT_STREAM_HEADER = 560;


		public const UInt32 SIZEOF_DPS_FILE_HEADER = 556;								// Min size
		public const UInt32 SIZEOF_DPS_FILE_GLOBS_HEADER = 8+8;							// 16
		public const UInt32 SIZEOF_DPS_FILE_GLOB = 512;
		public const UInt32 SIZEOF_DPS_FILE_GLOB_HEADER = 2+2+4;						// 8
		public const UInt32 SIZEOF_DPS_STREAM_GLOB_HEADER = 2+2+4;						// 8
		public const UInt32 SIZEOF_DS_LFS_REGION_DESCRIPTOR = 8+4+4+8;					// 24
		public const UInt32 SIZEOF_DS_LFS_EXTENT = 8+4+4+8;								// 24
		public const UInt32 SIZEOF_DS_LFS_LOGRECORD_HEADER = 4+4+4+8+8+4;				// 32
		public const UInt32 SIZEOF_DS_LFS_STREAM_DESCRIPTOR = 256;

		public const UInt32 SIZEOF_DS_LFS_EXTENT_BUFFER = 4096;							// C++ sizeof(DS_LFS_EXTENT_BUFFER) = 4096
		public const UInt32 SIZEOF_DPS_KEY_GLOB = 16 + 16 + 16;							// 48
		public const UInt32 SIZEOF_DPS_PASSWORD_GLOB = 256;
		public const UInt32 SIZEOF_DS_LFS_CONTINUATION_RECORD = 4096;
		
		public const UInt32 DPS_FILE_GLOB_STRUCT_MIN_SIZE = 16;
		public const UInt32 DPS_STREAM_GLOB_STRUCT_MIN_SIZE = 36;
		public const UInt32 DT_FILE_HEADER_STRUCT_MIN_SIZE = 36;

		public const UInt32 FILE_GLOB_OFFSET_IN_DT_FILE_HEADER = 52;

		public const UInt32 STREAM_GLOBS_OFFSET_IN_DT_STREAM_HEADER = 52;

// Offsets in bytes
		public const UInt32 FILE_GLOBS_OFFSET_IN_FILE_GLOBS_AREA = 16;
		/// <summary>
		/// Equals DPS_STREAM_GLOB_STRUCT_MIN_SIZE. Likewise, the file-glob offset of 16 equals
		/// DPS_FILE_GLOB_STRUCT_MIN_SIZE and SIZEOF_DPS_FILE_GLOBS_HEADER.
		/// </summary>
		public const UInt32 STREAM_GLOBS_OFFSET_IN_STREAM_GLOBS_AREA = 36;	// 16 + 4 + 4 + 4 + 4 + 4

		public const UInt32 KEY_SIZE = 16;
		public const UInt32 IV_SIZE = 16;
		public const UInt32 GUID_SIZE = 16;
		public const UInt32 HASH_SIZE = 20;

// Encryption tag values
		public const UInt32 ENCRYPT_TYPE_NONE = 0;
		public const UInt32 ENCRYPT_TYPE_CLEAR = 1;
		public const UInt32 ENCRYPT_TYPE_UPPER_LOWER = 2;
		public const UInt32 ENCRYPT_TYPE_STREAM = 3;
		
		public const UInt32 ENCRYPTION_BLOCK_SIZE = 4096;

		/// <summary>
		/// Entries 1 to 3 are the suffixes of the header stream names below, each following
		/// ":ST__SES_HDR_", and entry 0 is empty.
		/// </summary>
		public static String[] StreamNames = {	"",
												"STREAM_HDR_",
												"FILE_HDR_",
												"BLOCK_HDR_"};

		public static String DS_DATA_STREAM_NAME = "";

		public static String DMK_BLOCK_HEADER_STREAM_NAME = ":ST__SES_HDR_BLOCK_HDR_";
		public static String DS_STREAM_HEADER_STREAM_NAME = ":ST__SES_HDR_STREAM_HDR_";
		public static String DS_FILE_HEADER_STREAM_NAME = ":ST__SES_HDR_FILE_HDR_";

		/// <summary>
		/// Parsed from its string form once, when the class's static fields are initialized.
		/// </summary>
		public static Guid NoSesKeyGuid = new Guid("{7CE9BDF7-61AE-4ec8-A39C-9BC349C83415}");
    }
}
