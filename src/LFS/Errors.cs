/*
 * Maps LFS result codes to readable text. HResultToString searches ErrorList linearly for a
 * matching Tag and returns the code as eight uppercase hex digits, followed by the description
 * when one is found. For LFS_NET_EXCEPTION it instead returns whatever was last stored in
 * LastDotNetException, so code reporting that value must set the string first.
 */
using System;

namespace LFS
{
	/// <summary>
	/// Error codes for the LFS to .NET conversion.
	/// </summary>
	public static class Errors
	{
        /// <summary>
        /// Static and shared by all callers. It is null until assigned, and HResultToString returns
        /// it as is for LFS_NET_EXCEPTION.
        /// </summary>
        public static string LastDotNetException;

		/// <summary>
		/// S_OK and LFS_ERROR_NONE are both zero. Neither is in ErrorList, so either formats as
		/// 00000000 with no description.
		/// </summary>
		public const uint S_OK                      = 0x00000000;	// From WinError.h

		public const uint LFS_ERROR_NONE			= 0x00000000;
																// LFS Specific
		public const uint LFS_ERROR_EMPTY			= 0x80040200;
		public const uint LFS_ERROR_SIGNATURE		= 0x80040201;
		public const uint LFS_ERROR_VERSION			= 0x80040202;
		public const uint LFS_ERROR_SUBVERSION		= 0x80040203;
		public const uint LFS_ERROR_RECORD_TYPE		= 0x80040204;
		public const uint LFS_ERROR_REGION_COUNT	= 0x80040205;
		public const uint LFS_ERROR_CHECKSUM		= 0x80040206;
		public const uint LFS_ERROR_REGION_MISMATCH	= 0x80040207;
		public const uint LFS_ERROR_NO_CHECKPOINT	= 0x80040208;
		public const uint LFS_ERROR_REGION_OFFSET	= 0x80040209;
		public const uint LFS_ERROR_MISSING_REGION	= 0x8004020A;
		public const uint LFS_ERROR_STREAM_NAME_LENGTH= 0x8004020B;
		public const uint LFS_ERROR_STREAM_NOT_FOUND= 0x8004020C;
		public const uint LFS_ERROR_STREAM_COUNT	= 0x8004020D;
		public const uint LFS_ERROR_STREAM_NAME		= 0x8004020E;
		public const uint LFS_ERROR_UNMAP			= 0x8004020F;
		public const uint LFS_ERROR_STREAM_FAILED	= 0x80040210;
		public const uint LFS_ERROR_EXTENT_NOT_FOUND= 0x80040211;
		public const uint LFS_ERROR_EXTENT_READ_ERROR= 0x80040212;
		public const uint LFS_ERROR_STREAM_HEADER	= 0x80040213;
		public const uint LFS_ERROR_FILE_HEADER		= 0x80040214;
		public const uint LFS_ERROR_CONTINUE_RECORD_TYPE= 0x80040215;
		public const uint LFS_ERROR_CHECKPOINT_HEADER= 0x80040216;
		public const uint LFS_ERROR_STREAM_READ_ERROR= 0x80040217;

// Reports the text held in LastDotNetException
		public const uint LFS_NET_EXCEPTION			= 0x800402FF;

		public static String HResultToString(uint hr)
		{
			int i = 0;

			if(hr == LFS_NET_EXCEPTION)
			{
				return LastDotNetException;
			}
		
			// break leaves i at the matching index, which the test after the loop relies on. With
			// duplicate tags the first entry wins.
			for (i = 0; i < ErrorList.Length; ++i)
			{
				if (ErrorList[i].Tag == hr)
				{
					String desc = ErrorList[i].Description;
					break;
				}
			}

			// i equals the length only when no entry matched. For example, 0x80040201 yields
			// "80040201, Signature", while 0x80040217, absent from the list, yields just
			// "80040217".
			if (i == ErrorList.Length)
			{
				return String.Format("{0:X08}", hr);
			}
			else
			{
				return String.Format("{0:X08}, {1}", hr, ErrorList[i].Description);
			}
		}

		struct ErrorDesc
		{
			public uint Tag;
			public string Description;

			public ErrorDesc(uint T, String D)
			{
				Tag = T;
				Description = D;
			}
		}

		/// <summary>
		/// Order does not matter to the linear search and does not follow the numeric order of the
		/// codes. A code left out here prints as bare hex.
		/// </summary>
		static ErrorDesc[] ErrorList = {	new ErrorDesc (LFS_ERROR_EMPTY,				"Empty"),
											new ErrorDesc (LFS_ERROR_SIGNATURE,			"Signature"),
											new ErrorDesc (LFS_ERROR_VERSION,			"Version"),
											new ErrorDesc (LFS_ERROR_SUBVERSION,		"SubVersion"),
											new ErrorDesc (LFS_ERROR_RECORD_TYPE,		"Record type"),
											new ErrorDesc (LFS_ERROR_REGION_COUNT,		"Region count"),
											new ErrorDesc (LFS_ERROR_CHECKSUM,			"Checksum"),
											new ErrorDesc (LFS_ERROR_REGION_MISMATCH,	"Region mismatch"),
											new ErrorDesc (LFS_ERROR_NO_CHECKPOINT,		"Checkpoint"),
											new ErrorDesc (LFS_ERROR_REGION_OFFSET,		"Region offset"),
											new ErrorDesc (LFS_ERROR_MISSING_REGION,	"Region missing"),
											new ErrorDesc (LFS_ERROR_STREAM_NAME_LENGTH,"Stream name length"),
											new ErrorDesc (LFS_ERROR_STREAM_NOT_FOUND,	"Stream not found"),
											new ErrorDesc (LFS_ERROR_STREAM_COUNT,		"Stream count"),
											new ErrorDesc (LFS_ERROR_STREAM_NAME,		"Stream name"),
											new ErrorDesc (LFS_ERROR_UNMAP,				"unmap"),
											new ErrorDesc (LFS_ERROR_STREAM_FAILED,		"Stream failed"),
											new ErrorDesc (LFS_ERROR_EXTENT_NOT_FOUND,	"Extent not found"),
											new ErrorDesc (LFS_ERROR_STREAM_HEADER,		"Stream header mismatch"),
											new ErrorDesc (LFS_ERROR_FILE_HEADER,		"File header mismatch"),
											new ErrorDesc (LFS_ERROR_EXTENT_READ_ERROR, "Extent read error"),
											new ErrorDesc (LFS_ERROR_CONTINUE_RECORD_TYPE,"Continue record type")
											};
    }
}
