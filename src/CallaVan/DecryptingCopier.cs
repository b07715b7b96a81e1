/*
 * Copies an LFS file's data stream to a writer, decrypting it on the way, and reports the outcome
 * through shared Copier and CopyMgr fields. CopyFile reads the stream in 1 MiB chunks and decrypts
 * each chunk in 4096-byte pieces. Each piece is keyed by its stream offset, which
 * GetBytesFromUInt64 turns into 8 bytes. The chunk is then written and counted in
 * Copier.BytesCopied. Copier.Status and CopyMgr.CancelStatus are reset on entry, and the cancel
 * flag is checked after each read, decrypted piece and write.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using DALTALIX.SecureImpl;

namespace CallaVan
{
    class DecryptingCopier
    {
        private const int COPY_BUFFER_SIZE = 1024 * 1024;

        /// <summary>
        /// Least significant byte first, whatever the machine's byte order; 0x0102 gives 02 01 00
        /// 00 00 00 00 00.
        /// </summary>
        private static byte [] GetBytesFromUInt64(UInt64 Value)
        {
            byte [] Res = new byte[8];
            Res[0] = (byte)(Value & 0xff);
            Res[1] = (byte)((Value >> 8) & 0xff);
            Res[2] = (byte)((Value >> 16) & 0xff);
            Res[3] = (byte)((Value >> 24) & 0xff);
            Res[4] = (byte)((Value >> 32) & 0xff);
            Res[5] = (byte)((Value >> 40) & 0xff);
            Res[6] = (byte)((Value >> 48) & 0xff);
            Res[7] = (byte)((Value >> 56) & 0xff);
            return Res;
        }

        public static void CopyFile(LFS.LFSFile LfsFileReader, BinaryWriter Writer, byte [] StreamKey, byte [] StreamIV)
        {
            Copier.Status = CopyMgr.CopyStatus.OK;
            CopyMgr.CancelStatus = CopyMgr.CopyStatus.OK;
            long Size = LfsFileReader.GetDataStreamSize();
            Net2 CryptoObject = CopyMgr.GetCryptoObj();
            // The last chunk holds the remainder; Size 2,500,000 gives chunks of 1,048,576,
            // 1,048,576 and 402,848 bytes.
            for (long i = 0; i < Size; i += COPY_BUFFER_SIZE) {
                long NumBytes = Size - i;
                if (NumBytes > COPY_BUFFER_SIZE) {
                    NumBytes = COPY_BUFFER_SIZE;
                }

                byte [] Buffer;
                uint retval = LfsFileReader.ReadDataStream(i, (UInt32)NumBytes, Size, out Buffer);
                if (retval != 0) {
                    Copier.StatusString = ResultsStrings.ReadFileFailed;
                    Copier.Status = CopyMgr.CopyStatus.Error;
                    return;
                }
                // Check for user cancel
                if (CopyMgr.CancelStatus != CopyMgr.CopyStatus.OK) {
                    break;
                }

                // Absolute stream offset of the current piece, not its position in Buffer; the
                // second chunk's first piece uses 1,048,576.
                UInt64 NextOffset = (UInt64)i;
                for (long j = 0; j < NumBytes; j += 4096) {
                    long RestLength = NumBytes - j;
                    if (RestLength > 4096) {
                        RestLength = 4096;
                    }
                    // Decrypts Buffer from index j for RestLength bytes with the key, IV and
                    // offset; a nonzero return ends the copy with DecryptionFailed and writes
                    // nothing more.
                    retval = CryptoObject.BufferStreamDecryption(StreamKey, StreamIV, GetBytesFromUInt64(NextOffset), Buffer, (int)j, (int)RestLength);
                    if (retval != 0) {
                        Copier.StatusString = ResultsStrings.DecryptionFailed;
                        Copier.Status = CopyMgr.CopyStatus.Error;
                        return;
                    }
                    // Check for user cancel
                    if (CopyMgr.CancelStatus != CopyMgr.CopyStatus.OK) {
                        break;
                    }
                    NextOffset += 4096;
                }
                // A cancel inside the chunk leaves it partly decrypted, so it is not written
                if (CopyMgr.CancelStatus != CopyMgr.CopyStatus.OK) {
                    break;
                }

                try {
                    int Count = COPY_BUFFER_SIZE;
                    // The data stream can be longer than FileSize, so the final write is cut to
                    // the file length; FileSize 1,500,000 at i = 1,048,576 writes 451,424 bytes.
                    if (i + Count > LfsFileReader.FileSize) {
                        Count = (int)(LfsFileReader.FileSize - i);
                    }
                    Writer.Write(Buffer, 0, Count);
                    // Check for user cancel
                    if (CopyMgr.CancelStatus != CopyMgr.CopyStatus.OK) {
                        break;
                    }
                } catch (System.Exception Ex) {
                    Copier.StatusString = ResultsStrings.CopyFailedTo + " - " + Ex.ToString();
                    Copier.Status = CopyMgr.CopyStatus.Error;
                    return;
                }
                // Counts the bytes read from the stream, NumBytes, rather than Count.
                Copier.BytesCopied += NumBytes;
            }

            // A cancel ends with the cancel value itself as the status; read, decrypt or write
            // failures have already returned with Error.
            if (CopyMgr.CancelStatus != CopyMgr.CopyStatus.OK) {
                Copier.Status = CopyMgr.CancelStatus;
            } else {
                Copier.StatusString = ResultsStrings.DecryptedTo;
                Copier.Status = CopyMgr.CopyStatus.Copied;
            }
        }

    }
}
