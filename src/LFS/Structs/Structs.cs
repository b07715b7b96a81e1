/*
 * Fixed-layout records for marshalling between raw bytes and managed fields. Pack = 1 removes all
 * padding, so each type's size is the plain sum of its fields, and every ByValArray has a fixed
 * length. Several sizes nest: both 512-byte glob areas match the 512-byte FileGlobs and StreamGlob
 * fields, and each of the two log records totals exactly 4096 bytes.
 */
using System;
using System.Runtime.InteropServices;


namespace LFS.Structs
{
	/// <summary>
	/// Sixteen header bytes plus 496 glob bytes make the 512 stated, with Count placed just before
	/// the packed globs.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DPS_FILE_GLOBS_AREA  // 512 bytes
	{
		public UInt32 VersionIdMagic;
		public UInt32 VersionIdMajor;
		public UInt32 VersionIdMinor;
		
		public UInt32 Count;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 496)]
		public byte[] Globs;
	}
	
	
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DPS_FILE_GLOB_HEADER  // 8 bytes
	{
		public UInt32 GlobType;
		public UInt32 Length;
	}
	
	
	/// <summary>
	/// Three 16-byte fields back to back give 48 bytes with no header.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DPS_KEY_GLOB  // 48 bytes
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] IndexGuidBytes;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] InitVector;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] StreamKeyGuidBytes;
	}
	
	
	/// <summary>
	/// This is a class rather than a struct, so instances are references and may be null; its
	/// fields of 16+16+20+16+4+160 bytes give the 232 stated.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public class DPS_PASSWORD_GLOB  // 232 bytes
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] InitVector;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] PasswordKeyBytes;
		
		/// <summary>
		/// Twenty bytes, the length of a SHA-1 digest.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public byte[] Hash;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] StreamKeyBytes;
		
		public UInt32 HintLength;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32 * 5)]
		public byte[] Hint;
	}
	
	
	/// <summary>
	/// Sixteen bytes of version and type fields, 16 IV bytes and a 4-byte Count leave 476 glob
	/// bytes, for a total of 512.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DPS_STREAM_GLOBS_AREA  // 512 bytes
	{
		public UInt32 VersionIdMagic;
		public UInt32 VersionIdMajor;
		public UInt32 VersionIdMinor;
		public UInt32 EncryptType;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] InitVectorGuidBytes;
		
		public UInt32 Count;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 476)]
		public byte[] Globs;
	}
	
	
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DPS_STREAM_GLOB_HEADER  // 8 bytes
	{
		public UInt32 GlobType;
		public UInt32 Length;
	}
	
	
	/// <summary>
	/// Forty-eight bytes: four uints, then two 16-byte GUID fields.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DS_FILE_HEADER
	{
		public UInt32 MagicNumber;
		public UInt32 Version;
		public UInt32 SubVersion;
		public UInt32 DTHeaderSize;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] MachineGuidBytes;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] GuidBytes;
	}
	
	
	/// <summary>
	/// Totals 4096 bytes: a 32-byte header, 24 bytes of counts and size, 72 region bytes, 8 more,
	/// 3952 data bytes, and the CRC in the last 4 bytes at offset 4092.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DS_LFS_CHECKPOINT
	{
		public DS_LFS_LOGRECORD_HEADER Header;
		public UInt32 RegionCount;
		public UInt32 StreamCount;
		public UInt32 StreamSize;
		public UInt32 MBZL;
		public UInt64 TotalFileSize;		// UINT64

		/// <summary>
		/// Seventy-two bytes, equal to three 24-byte DS_LFS_REGION_DESCRIPTOR records.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8 * 9)]
		public byte[] Regions;
		public UInt32 SectorSize;
		public UInt32 Space;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3952)]
		public byte[] CheckpointData;
		public UInt32 MoreSpace;
		public UInt32 CheckpointCrc32;
	}
	
	
	/// <summary>
	/// A 32-byte header, 16 bytes of fields and 4048 bytes also give 4096, matching the checkpoint
	/// size.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DS_LFS_CONTINUATION_RECORD
	{
		public DS_LFS_LOGRECORD_HEADER Header;
		public Int64 CarryOnChecking;
		public UInt32 Flags;
		public UInt32 Spare;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4048)]
		public byte[] MBZ;
	}
	
	
	/// <summary>
	/// Twenty-four bytes; the offsets are signed 64-bit while the lengths are 32-bit.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DS_LFS_EXTENT
	{
		public Int64 StreamOffset;		// INT64 
		public Int64 FileOffset;
		public UInt32 StreamLength;
		public UInt32 FileLength;
	}
	
	
	/// <summary>
	/// Thirty-two bytes with no gaps; it leads both 4096-byte records.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DS_LFS_LOGRECORD_HEADER
	{
		public UInt64 Signature;
		public UInt16 Version;
		public UInt16 SubVersion;
		public UInt32 LogRecordType;
		public Int64 LastWriteStart;
		public UInt32 LastWriteCRC;
		public UInt32 LastWriteSize;
	}
	
	
	/// <summary>
	/// Twenty-four bytes: two 64-bit values, then a CRC and a trailing uint.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DS_LFS_REGION_DESCRIPTOR
	{
		public UInt64 Offset;						// UINT64
		public UInt64 Length;		
		public UInt32 RegionCrc32;
		public UInt32 MBZ;
	}
	
	
	/// <summary>
	/// Twenty-four bytes of counters, the 2-byte NameSize and 230 name bytes total 256.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DS_LFS_STREAM_DESCRIPTOR
	{
		public Int64 ExtentsRelativeOffset;

		public Int64 ExtentsUsedCount;


		public Int64 ExtentsAllocated;

		public UInt16 NameSize;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 230)]
		public byte[] NameBytes;
	}
	
	
	/// <summary>
	/// The fields add up to the 64 stated; Flags has no modifier, so it is private but still
	/// occupies the last 4 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DS_STREAM_HEADER    // 64 bytes
	{
		public UInt32 MagicNumber;
		public UInt32 Version;
		public UInt32 SubVersion;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] GuidBytes;

		public UInt32 Unused;
		public Int64 EndOfFile;
		public Int64 UserAllocationSize;
		public Int64 OnDiskAllocationSize;
		public UInt32 DTHeaderSize;
		UInt32 Flags;
	}
	
	
	/// <summary>
	/// Sums to 564 bytes; with default packing the 8-byte DirHandle would round the size up to 568,
	/// which Pack = 1 prevents.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DT_FILE_HEADER  // 564 bytes
	{
		public UInt32 MagicNumber;
		public UInt32 HeaderMajorVersion;
		public UInt32 HeaderMinorVersion;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] GuidBytes;

		public UInt32 ClientHeaderInstructions;
		public UInt32 ClientFileAccessInstructions;
		public UInt32 Unused;
		public UInt64 DirHandle;		// UINT64
		public UInt32 ValidBytesInFileGlob;

		/// <summary>
		/// Five hundred twelve bytes, the size of DPS_FILE_GLOBS_AREA.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
		public byte[] FileGlobs;
	}
	
	
	/// <summary>
	/// Also 564 bytes; StreamGlob's 512 bytes match DPS_STREAM_GLOBS_AREA.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct DT_STREAM_HEADER
	{
		public UInt32 MagicNumber;
		public UInt32 HeaderMajorVersion;
		public UInt32 HeaderMinorVersion;
		public UInt32 StreamHeaderContext;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] GuidBytes;

		public UInt32 ClientHeaderInstructions;
		public UInt32 Unused;
		public UInt64 FileHandle;		// UINT64
		public UInt32 ValidBytesInStreamGlob;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
		public byte[] StreamGlob;
	}
}
