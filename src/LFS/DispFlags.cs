/*
 * Single-bit uint masks, so any set can be OR-ed into one value and tested with AND; for example,
 * LFS_EX_STREAM | LFS_EX_EXTENT is 0xC.
 */
namespace LFS
{
	public static class DispFlags
	{
		public const uint LFS_EX_REGIONS = 0x000000001;
		public const uint LFS_EX_CHECKPOINT = 0x000000002;
		public const uint LFS_EX_STREAM = 0x000000004;
		public const uint LFS_EX_EXTENT = 0x000000008;
		public const uint LFS_EX_EXTENT_DATA = 0x000000010;
		public const uint LFS_EX_DATA_HEADER = 0x000000100;
		public const uint LFS_EX_DATA_DATA = 0x000000200;
		public const uint LFS_EX_BLOCK_HEADER = 0x000001000;
		public const uint LFS_EX_BLOCK_HEADER_DATA = 0x000002000;
		public const uint LFS_EX_BLOCK_DT_HEADER = 0x000004000;

		public const uint LFS_EX_FILE_HEADER = 0x000010000;
		public const uint LFS_EX_FILE_HEADER_DATA = 0x000020000;
		public const uint LFS_EX_FILE_DT_HEADER = 0x000040000;
		public const uint LFS_EX_STREAM_HEADER = 0x000100000;
		public const uint LFS_EX_STREAM_HEADER_DATA = 0x000200000;
		public const uint LFS_EX_STREAM_DT_HEADER = 0x000400000;
		/// <summary>
		/// FILE_HEADER and FILE_DATA reuse bits 0x1 and 0x2, so within one value they cannot be
		/// told apart from LFS_EX_REGIONS and LFS_EX_CHECKPOINT.
		/// </summary>
		public const uint FILE_HEADER = 0x0000001;
		public const uint FILE_DATA = 0x0000002;
	}
}
