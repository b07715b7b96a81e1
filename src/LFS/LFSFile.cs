using System;
using System.IO;
using System.Runtime.InteropServices;
using LFS.Structs;

namespace LFS
{
	/// <summary>
	/// Reads a protected LFS container: the checkpoint at offset 0, the stream and extent tables
	/// it points to, the stream header stream (with the stream globs) and the data stream.
	/// </summary>
	class LFSFile
	{
		// The 48 bytes of the key glob (index, IV, encrypted stream key), or null
		public byte[] KeyGlob;
		// The raw DPS_PASSWORD_GLOB bytes, or null
		public byte[] PasswordGlob;
		public UInt32 PasswordGlobType;
		// The stream IV
		public byte[] InitVector;
		// The length of the plain file
		public Int64 FileSize;

		private FileStream File;
		private LFSRegion[] Regions;
		private DS_LFS_EXTENT[] DataExtents;
		private Int64 DataStreamSize;

		/// <summary>
		/// Returns 0 for a container, LFS_ERROR_NO_CHECKPOINT for a file with no checkpoint,
		/// LFS_NET_EXCEPTION when the file can't be opened or read, or the LFS error of a damaged
		/// container.
		/// </summary>
		public UInt32 Open(string Path)
		{
			Close();
			KeyGlob = null;
			PasswordGlob = null;
			PasswordGlobType = 0;
			try
			{
				File = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			catch (Exception e)
			{
				Errors.LastDotNetException = e.Message;
				return Errors.LFS_NET_EXCEPTION;
			}
			// Only a container stays open
			UInt32 Status = ReadContainer();
			if (Status != Errors.S_OK)
			{
				Close();
			}
			return Status;
		}

		private UInt32 ReadContainer()
		{
			try
			{
				if (File.Length < Const.DS_LFS_LOGRECORD_SIZE)
				{
					return Errors.LFS_ERROR_NO_CHECKPOINT;
				}
				byte[] CheckpointBytes = ReadBytes(0, Const.DS_LFS_LOGRECORD_SIZE);
				DS_LFS_CHECKPOINT Checkpoint = (DS_LFS_CHECKPOINT)Raw.RawDeserialize(CheckpointBytes, 0, typeof(DS_LFS_CHECKPOINT));
				if (Checkpoint.Header.Signature != Const.LFS_SIGNATURE)
				{
					return Errors.LFS_ERROR_NO_CHECKPOINT;
				}
				if (CRC32.CRC(CheckpointBytes, (int)Const.DS_LFS_LOGRECORD_SIZE_WITHOUT_CRC) != Checkpoint.CheckpointCrc32)
				{
					return Errors.LFS_ERROR_CHECKSUM;
				}
				if (Checkpoint.Header.Version != Const.DS_LFS_CURRENT_VERSION)
				{
					return Errors.LFS_ERROR_VERSION;
				}
				if (Checkpoint.Header.LogRecordType != Const.DS_LFS_LOGRECORD_CHECKPOINT)
				{
					return Errors.LFS_ERROR_RECORD_TYPE;
				}
				if (Checkpoint.RegionCount != Const.DS_LFS_REGION_COUNT)
				{
					return Errors.LFS_ERROR_REGION_COUNT;
				}

				// The checkpoint is covered by its own CRC; the other regions by their descriptors'
				Regions = new LFSRegion[Const.DS_LFS_REGION_COUNT];
				for (UInt32 r = 0; r < Const.DS_LFS_REGION_COUNT; r++)
				{
					DS_LFS_REGION_DESCRIPTOR Region = (DS_LFS_REGION_DESCRIPTOR)Raw.RawDeserialize(Checkpoint.Regions,
						r * Const.SIZEOF_DS_LFS_REGION_DESCRIPTOR, typeof(DS_LFS_REGION_DESCRIPTOR));
					if (Region.Offset + Region.Length > (UInt64)File.Length)
					{
						return Errors.LFS_ERROR_REGION_OFFSET;
					}
					Regions[r] = new LFSRegion();
					Regions[r].Bytes = ReadBytes((Int64)Region.Offset, (UInt32)Region.Length);
					if ((r != Const.DS_LFS_REGION_CHECKPOINT) &&
						(CRC32.CRC(Regions[r].Bytes, Regions[r].Bytes.Length) != Region.RegionCrc32))
					{
						return Errors.LFS_ERROR_REGION_MISMATCH;
					}
				}

				// Find the header and data streams in the stream table
				if (Regions[Const.DS_LFS_REGION_STREAM_TABLE].Bytes.Length != Checkpoint.StreamCount * Const.SIZEOF_DS_LFS_STREAM_DESCRIPTOR)
				{
					return Errors.LFS_ERROR_STREAM_COUNT;
				}
				DS_LFS_EXTENT[] HeaderExtents = null;
				for (UInt32 s = 0; s < Checkpoint.StreamCount; s++)
				{
					DS_LFS_STREAM_DESCRIPTOR Stream = (DS_LFS_STREAM_DESCRIPTOR)Raw.RawDeserialize(Regions[Const.DS_LFS_REGION_STREAM_TABLE].Bytes,
						s * Const.SIZEOF_DS_LFS_STREAM_DESCRIPTOR, typeof(DS_LFS_STREAM_DESCRIPTOR));
					if (Stream.NameSize > Const.DS_LFS_STREAM_NAME_SIZE)
					{
						return Errors.LFS_ERROR_STREAM_NAME_LENGTH;
					}
					string Name = Formatting.BytePairsToString(Stream.NameBytes, 0, Stream.NameSize);
					if (Name == Const.DS_STREAM_HEADER_STREAM_NAME)
					{
						HeaderExtents = GetExtents(Stream);
					}
					else if (Name == Const.DS_DATA_STREAM_NAME)
					{
						DataExtents = GetExtents(Stream);
					}
				}
				if (HeaderExtents == null || DataExtents == null)
				{
					return Errors.LFS_ERROR_STREAM_NOT_FOUND;
				}
				DataStreamSize = 0;
				foreach (DS_LFS_EXTENT Extent in DataExtents)
				{
					DataStreamSize += Extent.StreamLength;
				}

				// The stream header stream: a DS_STREAM_HEADER, then a DT_STREAM_HEADER
				int DsSize = Marshal.SizeOf(typeof(DS_STREAM_HEADER));
				byte[] Header = new byte[DsSize + Marshal.SizeOf(typeof(DT_STREAM_HEADER))];
				if (ReadStream(HeaderExtents, 0, Header) != Errors.S_OK)
				{
					return Errors.LFS_ERROR_STREAM_HEADER;
				}
				DS_STREAM_HEADER DsHeader = (DS_STREAM_HEADER)Raw.RawDeserialize(Header, 0, typeof(DS_STREAM_HEADER));
				DT_STREAM_HEADER DtHeader = (DT_STREAM_HEADER)Raw.RawDeserialize(Header, (UInt32)DsSize, typeof(DT_STREAM_HEADER));
				DPS_STREAM_GLOBS_AREA Globs = (DPS_STREAM_GLOBS_AREA)Raw.RawDeserialize(DtHeader.StreamGlob, 0, typeof(DPS_STREAM_GLOBS_AREA));
				if (DsHeader.MagicNumber != Const.DPS_CLIENT_SH_MAGIC || DtHeader.MagicNumber != Const.DT_STREAM_HEADER_TAG ||
					Globs.VersionIdMagic != Const.DPS_CLIENT_SG_MAGIC || Globs.EncryptType != Const.ENCRYPT_TYPE_STREAM)
				{
					return Errors.LFS_ERROR_STREAM_HEADER;
				}
				FileSize = DsHeader.EndOfFile;
				InitVector = Globs.InitVectorGuidBytes;

				// Each glob is a DPS_STREAM_GLOB_HEADER followed by Length bytes
				UInt32 Offset = 0;
				for (UInt32 g = 0; g < Globs.Count; g++)
				{
					DPS_STREAM_GLOB_HEADER GlobHeader = (DPS_STREAM_GLOB_HEADER)Raw.RawDeserialize(Globs.Globs, Offset, typeof(DPS_STREAM_GLOB_HEADER));
					Offset += Const.SIZEOF_DPS_STREAM_GLOB_HEADER;
					byte[] Glob = new byte[GlobHeader.Length];
					Array.Copy(Globs.Globs, Offset, Glob, 0, GlobHeader.Length);
					Offset += GlobHeader.Length;
					if (GlobHeader.GlobType == Const.STREAM_GLOB_TYPE_KEY)
					{
						KeyGlob = Glob;
					}
					else if (GlobHeader.GlobType == Const.STREAM_GLOB_TYPE_PASSWORD || GlobHeader.GlobType == Const.STREAM_GLOB_TYPE_V2_PASSWORD)
					{
						PasswordGlob = Glob;
						PasswordGlobType = GlobHeader.GlobType;
					}
				}
				return Errors.S_OK;
			}
			catch (Exception e)
			{
				Errors.LastDotNetException = e.Message;
				return Errors.LFS_NET_EXCEPTION;
			}
		}

		public void Close()
		{
			if (File != null)
			{
				File.Close();
				File = null;
			}
		}

		public Int64 GetDataStreamSize()
		{
			return DataStreamSize;
		}

		/// <summary>
		/// Reads Length bytes of the data stream from Offset, no further than StreamSize.
		/// </summary>
		public UInt32 ReadDataStream(Int64 Offset, UInt32 Length, Int64 StreamSize, out byte[] Buffer)
		{
			Buffer = new byte[Math.Min((Int64)Length, StreamSize - Offset)];
			return ReadStream(DataExtents, Offset, Buffer);
		}

		private DS_LFS_EXTENT[] GetExtents(DS_LFS_STREAM_DESCRIPTOR Stream)
		{
			DS_LFS_EXTENT[] Extents = new DS_LFS_EXTENT[Stream.ExtentsUsedCount];
			for (int e = 0; e < Extents.Length; e++)
			{
				Extents[e] = (DS_LFS_EXTENT)Raw.RawDeserialize(Regions[Const.DS_LFS_REGION_EXTENT_TABLE].Bytes,
					(UInt32)(Stream.ExtentsRelativeOffset + e * Const.SIZEOF_DS_LFS_EXTENT), typeof(DS_LFS_EXTENT));
			}
			return Extents;
		}

		// Fills Buffer from the stream bytes at Offset, through the extents that hold them
		private UInt32 ReadStream(DS_LFS_EXTENT[] Extents, Int64 Offset, byte[] Buffer)
		{
			try
			{
				int Done = 0;
				while (Done < Buffer.Length)
				{
					Int64 Position = Offset + Done;
					int e = Array.FindIndex(Extents, x => Position >= x.StreamOffset && Position < x.StreamOffset + x.StreamLength);
					if (e < 0)
					{
						return Errors.LFS_ERROR_EXTENT_NOT_FOUND;
					}
					int Count = (int)Math.Min(Buffer.Length - Done, Extents[e].StreamOffset + Extents[e].StreamLength - Position);
					File.Seek(Extents[e].FileOffset + Position - Extents[e].StreamOffset, SeekOrigin.Begin);
					if (File.Read(Buffer, Done, Count) != Count)
					{
						return Errors.LFS_ERROR_EXTENT_READ_ERROR;
					}
					Done += Count;
				}
				return Errors.S_OK;
			}
			catch (Exception e)
			{
				Errors.LastDotNetException = e.Message;
				return Errors.LFS_ERROR_STREAM_READ_ERROR;
			}
		}

		private byte[] ReadBytes(Int64 Offset, UInt32 Length)
		{
			byte[] Bytes = new byte[Length];
			File.Seek(Offset, SeekOrigin.Begin);
			if (File.Read(Bytes, 0, (int)Length) != Length)
			{
				throw new EndOfStreamException();
			}
			return Bytes;
		}
	}
}
