using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using DALTALIX.SecureImpl;
using LFS;
using LFS.Structs;

namespace CallaVan
{
    class EncryptingCopier
    {
        private const int COPY_BUFFER_SIZE = 1024 * 1024;

        /// <summary>
        /// Extent lengths are 32 bits, so the data stream is laid out in extents of at most 1 GiB.
        /// </summary>
        private const long MAXIMUM_EXTENT_LENGTH = 0x40000000;

        private static RNGCryptoServiceProvider Rng = new RNGCryptoServiceProvider();

        private static byte [] RandomBytes(int Count)
        {
            byte [] Bytes = new byte[Count];
            Rng.GetBytes(Bytes);
            return Bytes;
        }

        /// <summary>
        /// Writes the source as an LFS container: the checkpoint, stream table, extent table and
        /// stream header stream, then the data stream encrypted with a new stream key and IV.
        /// </summary>
        public static void CopyFile(BinaryReader Reader, BinaryWriter Writer)
        {
            Copier.BytesCopied = 0;
            Copier.Status = CopyMgr.CopyStatus.OK;
            CopyMgr.CancelStatus = CopyMgr.CopyStatus.OK;
            try {
                long Size = Reader.BaseStream.Length;
                byte [] StreamKey = RandomBytes(16);
                byte [] StreamIV = RandomBytes(16);
                byte [] Container;
                if (MakeContainerHeader(Size, StreamKey, StreamIV, out Container) != 0) {
                    Copier.StatusString = ResultsStrings.EncryptionFailed;
                    Copier.Status = CopyMgr.CopyStatus.Error;
                    return;
                }
                Writer.Write(Container);

                Net2 CryptoObject = CopyMgr.GetCryptoObj();
                for (long i = 0; i < Size; i += COPY_BUFFER_SIZE) {
                    int NumBytes = (int)Math.Min(Size - i, COPY_BUFFER_SIZE);
                    byte [] Buffer = Reader.ReadBytes(NumBytes);
                    if (Buffer.Length != NumBytes) {
                        Copier.StatusString = ResultsStrings.ReadFileFailed;
                        Copier.Status = CopyMgr.CopyStatus.Error;
                        return;
                    }
                    // Encrypts in place in 4096-byte blocks, each keyed by its absolute stream
                    // offset, as DecryptingCopier reverses it.
                    for (int j = 0; j < NumBytes; j += 4096) {
                        int RestLength = Math.Min(NumBytes - j, 4096);
                        if (CryptoObject.BufferStreamEncryption(StreamKey, StreamIV, CopyMgr.GetBytesFromULong((ulong)(i + j)), Buffer, j, RestLength) != 0) {
                            Copier.StatusString = ResultsStrings.EncryptionFailed;
                            Copier.Status = CopyMgr.CopyStatus.Error;
                            return;
                        }
                    }
                    Writer.Write(Buffer);
                    Copier.BytesCopied += NumBytes;
                    // Check for user cancel
                    if (CopyMgr.CancelStatus != CopyMgr.CopyStatus.OK) {
                        Copier.Status = CopyMgr.CancelStatus;
                        return;
                    }
                }
                Copier.StatusString = ResultsStrings.EncryptedTo;
                Copier.Status = CopyMgr.CopyStatus.Copied;
            } catch (Exception Ex) {
                Copier.StatusString = ResultsStrings.WriteFailedTo + " - " + Ex.ToString();
                Copier.Status = CopyMgr.CopyStatus.Error;
            }
        }

        /// <summary>
        /// Builds all the container bytes before the data stream. Layout: the checkpoint at 0, the
        /// stream table (header stream, then data stream), the extent table (one extent for the
        /// header stream, then the data extents), the header stream, then the data stream.
        /// </summary>
        private static uint MakeContainerHeader(long Size, byte [] StreamKey, byte [] StreamIV, out byte [] Container)
        {
            Container = null;
            uint Status;

            // The stream globs area: the stream IV, then each glob after its header
            DPS_STREAM_GLOBS_AREA GlobsArea = new DPS_STREAM_GLOBS_AREA();
            GlobsArea.VersionIdMagic = Const.DPS_CLIENT_SG_MAGIC;
            GlobsArea.VersionIdMajor = Const.DPS_CLIENT_SG_MAJOR;
            GlobsArea.VersionIdMinor = Const.DPS_CLIENT_SG_MINOR;
            GlobsArea.EncryptType = Const.ENCRYPT_TYPE_STREAM;
            GlobsArea.InitVectorGuidBytes = StreamIV;
            GlobsArea.Globs = new byte[476];
            UInt32 GlobsLength = 0;

            if (Copier.EncryptionKeyIndex != null) {
                DPS_KEY_GLOB KeyGlob = new DPS_KEY_GLOB();
                KeyGlob.IndexGuidBytes = Copier.EncryptionKeyIndex;
                KeyGlob.InitVector = RandomBytes(16);
                Status = CopyMgr.EncryptStreamKey(Copier.EncryptionKeyValue, KeyGlob.InitVector, StreamKey, out KeyGlob.StreamKeyGuidBytes);
                if (Status != 0) {
                    return Status;
                }
                AddGlob(ref GlobsArea, ref GlobsLength, Const.STREAM_GLOB_TYPE_KEY, Const.SIZEOF_DPS_KEY_GLOB, KeyGlob, typeof(DPS_KEY_GLOB));
            }

            if (!String.IsNullOrEmpty(Copier.EncryptionPassword)) {
                byte [] Key, Hash;
                Status = CopyMgr.GetCryptoObj().DeriveKeyAndHash(Copier.EncryptionPassword, out Key, out Hash);
                if (Status != 0) {
                    return Status;
                }
                DPS_PASSWORD_GLOB PasswordGlob = new DPS_PASSWORD_GLOB();
                PasswordGlob.InitVector = RandomBytes(16);
                PasswordGlob.PasswordKeyBytes = new byte[16];
                Status = CopyMgr.EncryptStreamKey(Key, PasswordGlob.InitVector, StreamKey, out PasswordGlob.StreamKeyBytes);
                if (Status != 0) {
                    return Status;
                }
                UInt32 GlobType = Const.STREAM_GLOB_TYPE_PASSWORD;
                if (!Copier.EncryptionOldPasswordGlobType) {
                    // The V2 glob stores the hash with its first 16 bytes XORed with the stream key
                    CopyMgr.XorArray(StreamKey, Hash, 0, 16);
                    GlobType = Const.STREAM_GLOB_TYPE_V2_PASSWORD;
                }
                PasswordGlob.Hash = Hash;
                // The hint as UTF-16 pairs; HintLength counts characters, at most 80
                string Hint = Copier.EncryptionPasswordHint ?? "";
                PasswordGlob.Hint = new byte[32 * 5];
                PasswordGlob.HintLength = (UInt32)Math.Min(Hint.Length, PasswordGlob.Hint.Length / 2);
                Encoding.Unicode.GetBytes(Hint, 0, (int)PasswordGlob.HintLength, PasswordGlob.Hint, 0);
                AddGlob(ref GlobsArea, ref GlobsLength, GlobType, Const.SIZEOF_DPS_PASSWORD_GLOB, PasswordGlob, typeof(DPS_PASSWORD_GLOB));
            }

            // The stream header stream: a DS_STREAM_HEADER, then a DT_STREAM_HEADER holding the globs
            DT_STREAM_HEADER DtHeader = new DT_STREAM_HEADER();
            DtHeader.MagicNumber = Const.DT_STREAM_HEADER_TAG;
            DtHeader.HeaderMajorVersion = Const.STREAM_HEADER_MAJOR_VERSION;
            DtHeader.HeaderMinorVersion = Const.STREAM_HEADER_MINOR_VERSION;
            DtHeader.GuidBytes = Guid.NewGuid().ToByteArray();
            DtHeader.ValidBytesInStreamGlob = Const.STREAM_GLOBS_OFFSET_IN_STREAM_GLOBS_AREA + GlobsLength;
            DtHeader.StreamGlob = new byte[512];
            Raw.RawSerialize(GlobsArea, typeof(DPS_STREAM_GLOBS_AREA), DtHeader.StreamGlob, 0);

            DS_STREAM_HEADER DsHeader = new DS_STREAM_HEADER();
            DsHeader.MagicNumber = Const.DPS_CLIENT_SH_MAGIC;
            DsHeader.Version = (UInt32)Const.DS_STREAM_HEADER_VERSION;
            DsHeader.SubVersion = (UInt32)Const.DS_STREAM_HEADER_SUBVERSION_2_0;
            DsHeader.GuidBytes = DtHeader.GuidBytes;
            DsHeader.EndOfFile = Size;
            DsHeader.UserAllocationSize = Size;
            DsHeader.OnDiskAllocationSize = Size;
            DsHeader.DTHeaderSize = (UInt32)Marshal.SizeOf(typeof(DT_STREAM_HEADER));

            // Offsets of the regions and streams
            long DataExtentCount = (Size + MAXIMUM_EXTENT_LENGTH - 1) / MAXIMUM_EXTENT_LENGTH;
            UInt32 StreamTableOffset = Const.DS_LFS_LOGRECORD_SIZE;
            UInt32 StreamTableLength = 2 * Const.SIZEOF_DS_LFS_STREAM_DESCRIPTOR;
            UInt32 ExtentTableOffset = StreamTableOffset + StreamTableLength;
            UInt32 ExtentTableLength = (UInt32)(1 + DataExtentCount) * Const.SIZEOF_DS_LFS_EXTENT;
            UInt32 HeaderStreamOffset = ExtentTableOffset + ExtentTableLength;
            UInt32 HeaderStreamLength = (UInt32)Marshal.SizeOf(typeof(DS_STREAM_HEADER)) + DsHeader.DTHeaderSize;
            UInt32 DataStreamOffset = HeaderStreamOffset + HeaderStreamLength;
            Container = new byte[DataStreamOffset];

            Raw.RawSerialize(DsHeader, typeof(DS_STREAM_HEADER), Container, HeaderStreamOffset);
            Raw.RawSerialize(DtHeader, typeof(DT_STREAM_HEADER), Container, HeaderStreamOffset + (UInt32)Marshal.SizeOf(typeof(DS_STREAM_HEADER)));

            AddStream(Container, StreamTableOffset, Const.DS_STREAM_HEADER_STREAM_NAME, 0, 1);
            AddStream(Container, StreamTableOffset + Const.SIZEOF_DS_LFS_STREAM_DESCRIPTOR, Const.DS_DATA_STREAM_NAME,
                Const.SIZEOF_DS_LFS_EXTENT, DataExtentCount);

            AddExtent(Container, ExtentTableOffset, 0, HeaderStreamOffset, HeaderStreamLength);
            for (long e = 0; e < DataExtentCount; e++) {
                long StreamOffset = e * MAXIMUM_EXTENT_LENGTH;
                AddExtent(Container, (UInt32)(ExtentTableOffset + (1 + e) * Const.SIZEOF_DS_LFS_EXTENT), StreamOffset,
                    DataStreamOffset + StreamOffset, Math.Min(Size - StreamOffset, MAXIMUM_EXTENT_LENGTH));
            }

            // The checkpoint, with the region descriptors and its CRC
            DS_LFS_CHECKPOINT Checkpoint = new DS_LFS_CHECKPOINT();
            Checkpoint.Header.Signature = Const.LFS_SIGNATURE;
            Checkpoint.Header.Version = (UInt16)Const.DS_LFS_CURRENT_VERSION;
            Checkpoint.Header.SubVersion = (UInt16)Const.DS_LFS_SUBVERSION_NOCONTINUATION;
            Checkpoint.Header.LogRecordType = Const.DS_LFS_LOGRECORD_CHECKPOINT;
            Checkpoint.RegionCount = Const.DS_LFS_REGION_COUNT;
            Checkpoint.StreamCount = 2;
            Checkpoint.StreamSize = Const.SIZEOF_DS_LFS_STREAM_DESCRIPTOR;
            Checkpoint.TotalFileSize = (UInt64)(DataStreamOffset + Size);
            Checkpoint.Regions = new byte[8 * 9];
            Checkpoint.CheckpointData = new byte[3952];
            AddRegion(Checkpoint.Regions, Const.DS_LFS_REGION_CHECKPOINT, Container, 0, Const.DS_LFS_LOGRECORD_SIZE);
            AddRegion(Checkpoint.Regions, Const.DS_LFS_REGION_STREAM_TABLE, Container, StreamTableOffset, StreamTableLength);
            AddRegion(Checkpoint.Regions, Const.DS_LFS_REGION_EXTENT_TABLE, Container, ExtentTableOffset, ExtentTableLength);
            Raw.RawSerialize(Checkpoint, typeof(DS_LFS_CHECKPOINT), Container, 0);
            Checkpoint.CheckpointCrc32 = CRC32.CRC(Container, (int)Const.DS_LFS_LOGRECORD_SIZE_WITHOUT_CRC);
            Raw.RawSerialize(Checkpoint, typeof(DS_LFS_CHECKPOINT), Container, 0);
            return 0;
        }

        private static void AddGlob(ref DPS_STREAM_GLOBS_AREA GlobsArea, ref UInt32 GlobsLength, UInt32 GlobType, UInt32 Length,
            object Glob, Type GlobStructType)
        {
            DPS_STREAM_GLOB_HEADER Header;
            Header.GlobType = GlobType;
            Header.Length = Length;
            Raw.RawSerialize(Header, typeof(DPS_STREAM_GLOB_HEADER), GlobsArea.Globs, GlobsLength);
            Raw.RawSerialize(Glob, GlobStructType, GlobsArea.Globs, GlobsLength + Const.SIZEOF_DPS_STREAM_GLOB_HEADER);
            GlobsLength += Const.SIZEOF_DPS_STREAM_GLOB_HEADER + Length;
            GlobsArea.Count++;
        }

        private static void AddStream(byte [] Container, UInt32 Offset, string Name, long ExtentsOffset, long ExtentCount)
        {
            DS_LFS_STREAM_DESCRIPTOR Stream = new DS_LFS_STREAM_DESCRIPTOR();
            Stream.ExtentsRelativeOffset = ExtentsOffset;
            Stream.ExtentsUsedCount = ExtentCount;
            Stream.ExtentsAllocated = ExtentCount;
            Stream.NameSize = (UInt16)Name.Length;
            Stream.NameBytes = new byte[2 * Const.DS_LFS_STREAM_NAME_SIZE];
            Encoding.Unicode.GetBytes(Name, 0, Name.Length, Stream.NameBytes, 0);
            Raw.RawSerialize(Stream, typeof(DS_LFS_STREAM_DESCRIPTOR), Container, Offset);
        }

        private static void AddExtent(byte [] Container, UInt32 Offset, long StreamOffset, long FileOffset, long Length)
        {
            DS_LFS_EXTENT Extent;
            Extent.StreamOffset = StreamOffset;
            Extent.FileOffset = FileOffset;
            Extent.StreamLength = (UInt32)Length;
            Extent.FileLength = (UInt32)Length;
            Raw.RawSerialize(Extent, typeof(DS_LFS_EXTENT), Container, Offset);
        }

        // The checkpoint region is covered by the checkpoint's own CRC
        private static void AddRegion(byte [] Regions, UInt32 Index, byte [] Container, UInt32 Offset, UInt32 Length)
        {
            DS_LFS_REGION_DESCRIPTOR Region = new DS_LFS_REGION_DESCRIPTOR();
            Region.Offset = Offset;
            Region.Length = Length;
            if (Index != Const.DS_LFS_REGION_CHECKPOINT) {
                byte [] Bytes = new byte[Length];
                Array.Copy(Container, Offset, Bytes, 0, Length);
                Region.RegionCrc32 = CRC32.CRC(Bytes, (int)Length);
            }
            Raw.RawSerialize(Region, typeof(DS_LFS_REGION_DESCRIPTOR), Regions, Index * Const.SIZEOF_DS_LFS_REGION_DESCRIPTOR);
        }
    }
}
