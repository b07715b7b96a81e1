using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Security.Cryptography;

using DALTALIX.Utils;

namespace DALTALIX.SecureImpl
{
    /// <summary>
    /// Public methods return DALTALIXStatus.ZESM_STATUS_OK or an error code, but many null or empty
    /// argument checks throw ArgumentException instead, so callers must handle both kinds of
    /// failure.
    /// </summary>
    public class Net2 : ISecure, ISecureFile, ISecureInit
    {
        /// <summary>
        /// Little-endian byte image of DIAG_CRYPT_VERSION_1. EncryptBufferToFile writes these four
        /// bytes at the start of a diagnostic file and Decrypt reads them back with ReadUInt32, so
        /// the array and the integer must change together.
        /// </summary>
        public static byte[] DIAG_CRYPT_VERSION_1_BYTES = new byte[4] { 0xCA, 0xCA, 0xAC, 0xAC, };
        /// <summary>
        /// Little-endian byte image of RSA_CRYPT_VERSION_1. EncryptWithPublicKey copies it to
        /// offset 0 of its output, and DecryptWithPrivateKey compares BytesToInt32 of those bytes
        /// against the integer below.
        /// </summary>
        public static byte[] RSA_CRYPT_VERSION_1_BYTES = new byte[4] { 0x31, 0xBA, 0x1E, 0xF0, };

        /// <summary>
        /// The integer forms are used only for comparison, against values read back little-endian
        /// from files or buffers.
        /// </summary>
        public static UInt32 DIAG_CRYPT_VERSION_1 = 0xACACCACA;
        public static UInt32 RSA_CRYPT_VERSION_1 = 0xF01EBA31;

        /// <summary>
        /// Used only as the password argument to PasswordToByteArrays in GeneratePassword, where
        /// the random pass makes the result differ on every call.
        /// </summary>
        private static string OldDefaultPrefix = "C:\\";
        /// <summary>
        /// Field delimiter of the license plaintext. GenerateLicense writes separator, expiration,
        /// separator, name, separator, NUL, and GetLicenseData splits on it, so both sides must
        /// keep the same value and order.
        /// </summary>
        private static string OldSeparator = ":ESS30:";
        /// <summary>
        /// Password for everything that wraps an RSA private key: Write8BitStringToEncryptedFile,
        /// ReadFromEncryptedFile, RsaSignStreamWithMemKey with KeyIsEncrypted, and
        /// RsaDecryptStreamInMemory. Changing it makes existing private-key files unreadable.
        /// </summary>
        private static string InternalEncryptionPassword = "INTERNAL_ENCRYPTION_PASSWORD";
        /// <summary>
        /// Fixed input of MakeRegistrationByteArray. That path has no randomness, so the
        /// registration string is the same on every run, and changing this value makes existing
        /// licenses and default-password diagnostic files fail to decrypt.
        /// </summary>
        private static string OldShortPassword = "SHORT_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// The 32 symbols MakeReadableString2 uses for generated keys and override keys; the table
        /// leaves out '0', '1', 'I' and 'O'. ReadableStringToBinary uses a different mapping
        /// (digits, then letters from A), so it pairs with MakeReadableString, not with this table.
        /// </summary>
        private static char[] Radix32Table = new char[32] {
            '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H',
            'J', 'K', 'L', 'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'
        };
        /// <summary>
        /// Salts mixed into the two SHA-1 passes of GetBufferHash256 and HashBuf256. Salt1 is
        /// appended to the data for the first digest and Salt2 is prepended for the second. Their
        /// contents feed DeriveKeyAndHash and the stream-encryption keys, so changing them changes
        /// those outputs.
        /// </summary>
        private static byte[] Hash256Salt1 = new byte[32];
        private static byte[] Hash256Salt2 = new byte[32];

        /// <summary>
        /// WriteEncrypted(string) prepends a byte-order mark only when the text does not already
        /// start with this character.
        /// </summary>
        public const char UNICODE_BOM = '\uFEFF';
        /// <summary>
        /// Selectors accepted by InitHash; any other value makes InitHash return
        /// STATUS_CONTEXT_FAILED.
        /// </summary>
        public const UInt32 ZESM_HASHTYPE_MD5 = 0x8003;
        public const UInt32 ZESM_HASHTYPE_SHA1 = 0x8004;
        public const int SHA1_HASH_BYTES = 20;
        public const int SHA256_HASH_BYTES = 32;
        public const int AES_KEY_BYTES = 32;
        public const int AES128_KEY_BYTES = 16;
        public const int AES_BLOCK_BYTES = 16;
        public const int SHA1_BLOCK_BYTES = 64;
        /// <summary>
        /// Character count of the key GenerateNewKey produces: 51 symbols of 5 bits cover 255 of
        /// the 256 bits in the 32-byte source array.
        /// </summary>
        public const int KEY_STRING_SIZE = 51;
        public const int DIAG_FILE_CHUNK_SIZE = 1024 * 512;
        /// <summary>
        /// Upper bound Decrypt accepts for the hex length of a wrapped password before it reads the
        /// password.
        /// </summary>
        public const int DIAG_FILE_WRAPPED_KEY_SIZE = 4096;
        /// <summary>
        /// Challenge plaintext size: a 16-byte nonce written twice plus one trailing zero byte.
        /// ChallengeResponse checks this length and checks that the two halves match.
        /// </summary>
        public const int CHALL_P_TEXT_SIZE = 33;
        /// <summary>
        /// Size of the FillBlock keystream buffer. Because it is a multiple of the 16-byte AES
        /// block, the no-padding encryptor can transform it whole. CompressedFSize also adds this
        /// much headroom.
        /// </summary>
        const int FILL_BLOCK_STORED_BUF_SIZE = 1024;
        /// <summary>
        /// Number of 16-byte GUID records Authenticate reads; 4 x 16 equals the 64-byte buffer it
        /// fills.
        /// </summary>
        const int UUID_CNT = 4;

        /// <summary>
        /// Error codes that public methods return or that helpers store in LastError. A caller that
        /// compares against them depends on these exact values.
        /// </summary>
        private const UInt32 STATUS_RNG_FAILED = 0xA00E0001;
        private const UInt32 STATUS_INVALID_ARG = 0xA00E0002;
        private const UInt32 STATUS_TRANSFORM_FAILED = 0xA00E0003;
        private const UInt32 STATUS_BAD_PADDING = 0xA00E0004;
        private const UInt32 STATUS_INVALID_HEX = 0xA00E0005;
        private const UInt32 STATUS_HASH_FAILED = 0xA00E0007;
        private const UInt32 STATUS_FILE_MISSING = 0xA00E0008;
        private const UInt32 STATUS_FILE_OPEN_FAILED = 0xA00E0012;
        private const UInt32 STATUS_FILE_WRITE_FAILED = 0xA00E0013;
        private const UInt32 STATUS_FILE_READ_FAILED = 0xA00E0014;
        private const UInt32 STATUS_ENCRYPT_FAILED = 0xA00E0104;
        private const UInt32 STATUS_DECRYPT_FAILED = 0xA00E0105;
        private const UInt32 STATUS_RSA_SIGN_FAILED = 0xA00E0106;
        private const UInt32 STATUS_HASH_MISMATCH = 0xA00E0107;
        private const UInt32 STATUS_INVALID_LICENSE = 0xA00E0108;
        private const UInt32 STATUS_ENCRYPTOR_FAILED = 0xA00E010C;
        private const UInt32 STATUS_WRITE_FAILED = 0xA00E010D;
        private const UInt32 STATUS_RSA_ENCRYPT_FAILED = 0xA00E010E;
        private const UInt32 STATUS_RSA_DECRYPT_FAILED = 0xA00E010F;
        private const UInt32 STATUS_READ_FAILED = 0xA00E0111;
        private const UInt32 STATUS_INVALID_DIAG_VERSION = 0xA00E0112;
        private const UInt32 STATUS_DIAG_READ_FAILED = 0xA00E0113;
        private const UInt32 STATUS_COMPRESS_FAILED = 0xA00E0115;
        private const UInt32 STATUS_UNCOMPRESS_FAILED = 0xA00E0116;
        private const UInt32 STATUS_CONTEXT_FAILED = 0xA00E0120;
        private const UInt32 STATUS_RSA_PARAM_FAILED = 0xA00E0130;
        private const UInt32 STATUS_RSA_KEY_FORMAT_ERROR = 0xA00E0131;

        /// <summary>
        /// 48 bytes of key material: bytes 0-31 are an AES-256 key and bytes 32-47 an IV, as
        /// FillBlock and the stream-encryption routines slice it. NewKey marks a block FillBlock
        /// has not yet loaded; generators leave it false to signal failure.
        /// </summary>
        struct KeyAndDataBlock
        {
            public bool NewKey;
            public byte[] KeyAndDataBlockData;
        };

        /// <summary>
        /// Shared by every instance and call. Helpers overwrite it on failure and never reset it,
        /// so a wrapper must return it right after the failing call, before another helper can
        /// replace it.
        /// </summary>
        static uint LastError { get; set; }

        /// <summary>
        /// Turns each byte into the char with the same code (0-255). Used to make a string from the
        /// Public_Key resource, which GetLowBytesFromUnicodeString later turns back into the same
        /// bytes.
        /// </summary>
        private static string MakeUnicodeStringFromLowBytes(byte[] Bytes)
        {
            string Result = "";
            foreach (byte B in Bytes)
            {
                char C = (char)B;
                Result = Result + C;
            }
            return Result;
        }

        /// <summary>
        /// Decodes little-endian UTF-16 starting at Offset, each char being low byte | high byte
        /// &lt;&lt; 8. The remaining length must be even, because each step reads Bytes[n + 1].
        /// With SuppressTrailingNul only a NUL in the final pair is dropped: the bytes 41 00 00 00
        /// give "A" rather than "A" plus a NUL character.
        /// </summary>
        private static string MakeUnicodeStringFromBytePairs(byte[] Bytes, int Offset, bool SuppressTrailingNul)
        {
            string Result = "";
            for (int n = Offset; n < Bytes.Length; n += 2)
            {
                char C = (char)(Bytes[n] | (Bytes[n + 1] << 8));
                // n < Length - 2 holds for every pair except the last, so NUL characters inside
                // the string are kept.
                if (!SuppressTrailingNul || C != '\0' || n < Bytes.Length - 2)
                {
                    Result = Result + C;
                }
            }
            return Result;
        }

        /// <summary>
        /// Keeps only the low byte of each char, so the result is lossless only for text below
        /// U+0100, such as the hex key strings passed through it.
        /// </summary>
        private static byte[] GetLowBytesFromUnicodeString(string S)
        {
            byte[] Result = new byte[S.Length];
            for (int n = 0; n < S.Length; n++)
            {
                Result[n] = (byte)(S[n] & 0xFF);
            }
            return Result;
        }

        /// <summary>
        /// Little-endian UTF-16 with an optional FF FE mark in front: "A" gives FF FE 41 00 with
        /// AddBOM and 41 00 without it. Read recognizes the FF FE prefix.
        /// </summary>
        private static byte[] GetUnicodeBytePairs(string S, bool AddBOM)
        {
            int Offset = 0;
            if (AddBOM)
            {
                Offset = 2;
            }
            byte[] Result = new byte[S.Length * 2 + Offset];
            if (AddBOM)
            {
                Result[0] = 0xFF;
                Result[1] = 0xFE;
            }
            for (int n = 0; n < S.Length; n++)
            {
                Result[Offset + n * 2] = (byte)(S[n] & 0xFF);
                Result[Offset + n * 2 + 1] = (byte)((S[n]) >> 8);
            }
            return Result;
        }

        /// <summary>
        /// Packs Bin into 5-bit symbols, least significant bit first. Bits holds pending input bits
        /// and Valid counts them; a new byte is ORed in above them whenever fewer than 5 remain.
        /// Trace: byte 0 gives Valid 8, and one symbol leaves 3; byte 1 shifted by 3 gives 11, and
        /// two symbols leave 1; byte 2 shifted by 1 gives 9, and one symbol leaves 4. After Bin
        /// runs out, further symbols come from what is left in Bits, which the shifting empties to
        /// zero.
        /// </summary>
        private static string MakeReadableString2(byte[] Bin, int Len)
        {
            UInt32 Byte;
            UInt32 Bits = 0;
            int Valid = 0;
            string Buffer = "";
            int Src = 0;

            while (Buffer.Length < Len)
            {
                // Valid < 5 means the next symbol needs bits not yet loaded; the new byte goes
                // above the Valid pending bits.
                if (Src < Bin.Length && Valid < 5)
                {
                    Byte = Bin[Src++];
                    Bits |= Byte << Valid;
                    Valid += 8;
                }
                // The symbol comes from the lowest 5 bits; shifting them out brings the next
                // symbol's bits to the bottom.
                Buffer += Radix32Table[Bits & 0x1F];
                Bits >>= 5;
                if (Valid > 5)
                {
                    Valid -= 5;
                }
                // A second symbol in the same pass when 5 or more bits are still pending. The Len
                // - 1 test keeps this extra symbol from pushing the result past Len.
                if (Valid >= 5 && Buffer.Length < Len - 1)
                {
                    Buffer += Radix32Table[Bits & 0x1F];
                    Bits >>= 5;
                    if (Valid > 5)
                    {
                        Valid -= 5;
                    }
                    else
                    {
                        Valid = 0;
                    }
                }
            }
            return Buffer;
        }

        /// <summary>
        /// Uppercase hex, high nibble first, two characters per byte: 0x3C becomes "3C" and 0x0A
        /// becomes "0A". An empty array gives an empty string.
        /// </summary>
        private static string BinaryToHex(byte[] Binary)
        {
            string Hex = "";
            UInt32 LowNibble, HighNibble;
            for (int i = 0; i < Binary.Length; i++)
            {
                LowNibble = Binary[i];
                HighNibble = LowNibble >> 4;
                LowNibble &= 0x0F;
                if (HighNibble < 10)
                {
                    Hex += (char)(HighNibble + '0');
                }
                else
                {
                    Hex += (char)(HighNibble + 'A' - 10);
                }
                if (LowNibble < 10)
                {
                    Hex += (char)(LowNibble + '0');
                }
                else
                {
                    Hex += (char)(LowNibble + 'A' - 10);
                }
            }
            return Hex;
        }

        /// <summary>
        /// Same encoding as BinaryToHex, but as ASCII byte codes: the Hex8 form stored in key and
        /// signature files. 0x3C becomes the bytes 0x33 0x43.
        /// </summary>
        private static byte[] BinaryToHex8(byte[] Binary)
        {
            byte[] Hex = new byte[Binary.Length * 2];
            UInt32 LowNibble, HighNibble;
            for (int i = 0; i < Binary.Length; i++)
            {
                LowNibble = Binary[i];
                HighNibble = LowNibble >> 4;
                LowNibble &= 0x0F;
                if (HighNibble < 10)
                {
                    Hex[i * 2] = (byte)(HighNibble + '0');
                }
                else
                {
                    Hex[i * 2] = (byte)(HighNibble + 'A' - 10);
                }
                if (LowNibble < 10)
                {
                    Hex[i * 2 + 1] = (byte)(LowNibble + '0');
                }
                else
                {
                    Hex[i * 2 + 1] = (byte)(LowNibble + 'A' - 10);
                }
            }
            return Hex;
        }

        /// <summary>
        /// Parses pairs of hex digits in either case into bytes. A NUL character stops parsing and
        /// returns the array as filled so far, still at its full Hex.Length / 2 size. Any other
        /// non-hex character sets STATUS_INVALID_HEX and returns null. The length must be even,
        /// because each step reads Hex[n + 1]. Example: "0a" gives 0x0A.
        /// </summary>
        private static byte[] HexToBinary(string Hex)
        {
            byte[] Binary = new byte[Hex.Length / 2];
            UInt32 Byte;
            UInt32[] Value = new UInt32[2];
            for (int n = 0; n < Hex.Length; n += 2)
            {
                for (int k = 0; k < 2; k++)
                {
                    Byte = Hex[n + k];
                    if (Byte == '\0')
                    {
                        return Binary;
                    }
                    // This coarse range test rejects most bad characters; ':' to '@' and 'G' to
                    // '`' pass it but fail the A-F test below.
                    if (Byte < '0' || Byte > 'f')
                    {
                        LastError = STATUS_INVALID_HEX;
                        return null;
                    }
                    // Lowercase a-f is folded to uppercase so that one A-F range check handles
                    // both cases.
                    if (Byte >= 'a')
                    {
                        Byte -= ('a' - 'A');
                    }
                    if (Byte <= '9')
                    {
                        Byte -= '0';
                    }
                    else
                    {
                        if (Byte < 'A' || Byte > 'F')
                        {
                            LastError = STATUS_INVALID_HEX;
                            return null;
                        }
                        Byte -= 'A' - 10;
                    }
                    Value[k] = Byte;
                }
                // The first digit becomes the high nibble: "3C" gives 0x3 << 4 | 0xC = 0x3C.
                Binary[n / 2] = (byte)((Value[0] << 4) | Value[1]);
            }
            return Binary;
        }

        /// <summary>
        /// Byte-array twin of HexToBinary with the same rules, for Hex8 data read from files.
        /// </summary>
        private static byte[] Hex8ToBinary(byte[] Hex)
        {
            byte[] Binary = new byte[Hex.Length / 2];
            UInt32 Byte;
            UInt32[] Value = new UInt32[2];
            for (int n = 0; n < Hex.Length; n += 2)
            {
                for (int k = 0; k < 2; k++)
                {
                    Byte = Hex[n + k];
                    if (Byte == '\0')
                    {
                        return Binary;
                    }
                    if (Byte < '0' || Byte > 'f')
                    {
                        LastError = STATUS_INVALID_HEX;
                        return null;
                    }
                    if (Byte >= 'a')
                    {
                        Byte -= ('a' - 'A');
                    }
                    if (Byte <= '9')
                    {
                        Byte -= '0';
                    }
                    else
                    {
                        if (Byte < 'A' || Byte > 'F')
                        {
                            LastError = STATUS_INVALID_HEX;
                            return null;
                        }
                        Byte -= 'A' - 10;
                    }
                    Value[k] = Byte;
                }
                Binary[n / 2] = (byte)((Value[0] << 4) | Value[1]);
            }
            return Binary;
        }

        /// <summary>
        /// Decoder for the alphabet Readable5Bits produces. Digits map to 0-9 and letters from A,
        /// in either case, map to 10 upward; characters outside the accepted ranges decode as 0
        /// rather than failing.
        /// </summary>
        private static UInt32 Binary5Bits(char Chr)
        {
            if (Chr >= '0' && Chr <= '9')
            {
                return (UInt32)(Chr - '0');
            }
            if (Chr >= 'A' && Chr <= 'W')
            {
                return (UInt32)(Chr - 'A' + 10);
            }
            if (Chr >= 'a' && Chr <= 'w')
            {
                return (UInt32)(Chr - 'a' + 10);
            }
            return 0;
        }

        /// <summary>
        /// Inverse of MakeReadableString. Each symbol's 5 bits are shifted in at the bottom of
        /// Bits, most significant first, and one byte is taken whenever at least 8 bits are
        /// pending. Valid == 8 takes the low byte and Valid &gt; 8 takes the top 8 of the pending
        /// bits. Fewer than 8 happens only after the input has run out, and then the remaining bits
        /// form the last byte.
        /// </summary>
        private static byte[] ReadableStringToBinary(string Src)
        {
            UInt32 Value;
            UInt32 Bits = 0;
            UInt32 Valid = 0;
            int Source = 0;
            // Output is floor(Length * 5 / 8) bytes: 160 symbols give 100 bytes, and 10 symbols
            // give 6 bytes with 2 bits dropped.
            byte[] Buffer = new byte[(Src.Length * 5) / 8];
            int Destination = 0;

            while (Destination < Buffer.Length)
            {
                while (Source < Src.Length && Valid < 8)
                {
                    Value = Binary5Bits(Src[Source++]);
                    // Old bits can fall off the top of the 32-bit word, but at most 12 bits are
                    // ever pending, so only bits already consumed are lost.
                    Bits <<= 5;
                    Bits |= Value;
                    Valid += 5;
                }
                if (Valid == 8)
                {
                    Buffer[Destination] = (byte)(Bits & 0xFF);
                    Valid -= 8;
                }
                else
                    if (Valid > 8)
                    {
                        // Takes the 8 oldest pending bits. Example with Valid 10: Bits >> 2 gives
                        // the byte, and the 2 newest bits stay pending.
                        Buffer[Destination] = (byte)((Bits >> (int)(Valid - 8)) & 0xFF);
                        Valid -= 8;
                    }
                    else
                    {
                        Buffer[Destination] = (byte)((Bits & (0xFF >> (int)(8 - Valid))));
                        Valid = 0;
                    }
                Destination++;
            }
            return Buffer;
        }

        /// <summary>
        /// Little-endian: 0x01020304 gives 04 03 02 01. BytesToInt32 and BinaryReader.ReadInt32
        /// read this layout back.
        /// </summary>
        private static byte[] Int32ToBytes(int Value)
        {
            byte[] Result = new byte[4];
            Result[0] = (byte)(Value & 0xFF);
            Result[1] = (byte)((Value >> 8) & 0xFF);
            Result[2] = (byte)((Value >> 16) & 0xFF);
            Result[3] = (byte)((Value >> 24) & 0xFF);
            return Result;
        }

        /// <summary>
        /// Little-endian read of 4 bytes at Offset. When bit 7 of the top byte is set the result is
        /// negative, which DecryptWithPrivateKey checks for in its counts.
        /// </summary>
        private static int BytesToInt32(byte[] Bytes, int Offset)
        {
            return ((Bytes[Offset + 3] << 24) | (Bytes[Offset + 2] << 16) | (Bytes[Offset + 1] << 8) | Bytes[Offset + 0]);
        }

        /// <summary>
        /// True only when the lengths and every byte match; two empty arrays compare equal.
        /// </summary>
        private static bool CompareBytes(byte[] Array1, byte[] Array2)
        {
            if (Array1.Length != Array2.Length)
            {
                return false;
            }
            for (int i = 0; i < Array1.Length; i++)
            {
                if (Array1[i] != Array2[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares Len bytes at the given offsets without checking bounds. Out-of-range offsets
        /// throw IndexOutOfRangeException, so callers check lengths first, as ChallengeResponse
        /// does.
        /// </summary>
        private static bool CompareBytes(byte[] Array1, int Offset1, byte[] Array2, int Offset2, int Len)
        {
            for (int n = 0; n < Len; n++)
            {
                if (Array1[Offset1 + n] != Array2[Offset2 + n])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 20-byte SHA-1 of the whole buffer. On failure Hash is null and the status is the code
        /// HashBuf left in LastError.
        /// </summary>
        public UInt32 GetBufferHash(byte[] Buffer, out byte[] Hash)
        {
            Hash = HashBuf(Buffer, 0, Buffer.Length);
            if (Hash == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "GetBufferHash: hash computation failed");
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Range form. Offset and Len must lie inside Buffer; otherwise ComputeHash throws, HashBuf
        /// catches it, and the status is STATUS_HASH_FAILED.
        /// </summary>
        public UInt32 GetBufferHash(byte[] Buffer, int Offset, int Len, out byte[] Hash)
        {
            Hash = HashBuf(Buffer, Offset, Len);
            if (Hash == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "GetBufferHash: hash computation failed");
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Builds a 32-byte value from two SHA-1 digests rather than from SHA-256: the first 16
        /// bytes of SHA-1(Buffer + Salt1) followed by the first 16 bytes of SHA-1(Salt2 + Buffer).
        /// The result equals HashBuf256's but is reported as a status. A null Buffer throws inside
        /// the try and returns STATUS_HASH_FAILED.
        /// </summary>
        public UInt32 GetBufferHash256(byte[] Buffer, out byte[] Hash)
        {
            Hash = null;
            try
            {
                // One n + 32 byte buffer serves both layouts. Each layout rewrites all n + 32
                // bytes, so nothing of the first layout survives into the second hash.
                byte[] NewBuffer = new byte[Buffer.Length + 32];
                Array.Copy(Buffer, 0, NewBuffer, 0, Buffer.Length);
                Array.Copy(Hash256Salt1, 0, NewBuffer, Buffer.Length, 32);
                byte[] Hash1;
                UInt32 Status = GetBufferHash(NewBuffer, out Hash1);
                if (Status != DALTALIXStatus.ZESM_STATUS_OK)
                {
                    return Status;
                }
                Array.Copy(Hash256Salt2, 0, NewBuffer, 0, 32);
                Array.Copy(Buffer, 0, NewBuffer, 32, Buffer.Length);
                byte[] Hash2;
                Status = GetBufferHash(NewBuffer, out Hash2);
                if (Status != DALTALIXStatus.ZESM_STATUS_OK)
                {
                    return Status;
                }
                // Only 16 bytes of each 20-byte digest are kept, so the result is exactly
                // SHA256_HASH_BYTES long.
                Hash = new byte[SHA256_HASH_BYTES];
                Array.Copy(Hash1, 0, Hash, 0, 16);
                Array.Copy(Hash2, 0, Hash, 16, 16);
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "GetBufferHash256: memory copy failed - ", e);
                return STATUS_HASH_FAILED;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Signature matching Authenticate: a pointer to GUID data in, a UInt32 sum out through the
        /// ref argument, and a pointer result.
        /// </summary>
        private delegate IntPtr AuthenticateProc(IntPtr input, ref UInt32 rdwHash);

        /// <summary>
        /// Single slot holding the algorithm between InitHash and FinalizeHash. Because it is
        /// static, a second InitHash from any instance replaces a hash already in progress.
        /// </summary>
        private static HashAlgorithm[] HashAlgTable = new HashAlgorithm[1];

        /// <summary>
        /// Salt for every password-based key GeneratePasswordBasedKey makes. Its contents are part
        /// of each derived key, so changing it breaks decryption of existing data.
        /// </summary>
        private static byte[] EMSMSalt = new byte[14];
        /// <summary>
        /// Content bytes of the inner SEQUENCE written right after the outer header of both key
        /// encodings. The parsers require an exact byte match and fail otherwise.
        /// </summary>
        private static byte[] OidSequence = new byte[13] { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01, 0x05, 0x00 };

        /// <summary>
        /// Delegate instance bound to Authenticate, created once when the class is initialized.
        /// </summary>
        private static AuthenticateProc auth = new AuthenticateProc(Authenticate);

        /// <summary>
        /// Starts an incremental MD5 or SHA-1 hash in the static slot and returns Handle 1 as the
        /// only valid token; Context is always IntPtr.Zero. The ArgumentException for an unknown
        /// type is caught by this method's own catch, so that case returns STATUS_CONTEXT_FAILED
        /// rather than throwing.
        /// </summary>
        public UInt32 InitHash(UInt32 HashType, out IntPtr Handle, out IntPtr Context)
        {
            Context = IntPtr.Zero;
            try
            {
                if (HashType == ZESM_HASHTYPE_MD5)
                {
                    HashAlgTable[0] = new MD5CryptoServiceProvider();
                    Handle = new IntPtr(1);
                }
                else
                    if (HashType == ZESM_HASHTYPE_SHA1)
                    {
                        HashAlgTable[0] = new SHA1CryptoServiceProvider();
                        Handle = new IntPtr(1);
                    }
                    else
                    {
                        HashAlgTable[0] = null;
                        Handle = IntPtr.Zero;
                        Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "InitHash: unrecognized hash type");
                        throw new ArgumentException("unrecognized hash type");
                    }
            }
            catch (Exception e)
            {
                HashAlgTable[0] = null;
                Handle = IntPtr.Zero;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "InitHash: failed to get hash provider - ", e);
                return STATUS_CONTEXT_FAILED;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Feeds Data into the open hash; TransformBlock with a null output buffer only hashes.
        /// Calling this without a successful InitHash, or with a Handle other than 1, throws
        /// InvalidOperationException instead of returning a status.
        /// </summary>
        public UInt32 UpdateHash(IntPtr Handle, IntPtr Context, byte[] Data)
        {
            if ((int)(Handle) != 1 || HashAlgTable[0] == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "UpdateHash: InitHash not called");
                throw new InvalidOperationException("InitHash not called");
            }
            HashAlgorithm HashAlg = HashAlgTable[0];
            try
            {
                HashAlg.TransformBlock(Data, 0, Data.Length, null, 0);
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "UpdateHash: update failed - ", e);
                return STATUS_HASH_FAILED;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Completes the hash and returns its digest. The slot is cleared before the hash is
        /// finished, so after this call, whether finishing succeeds or not, UpdateHash and
        /// FinalizeHash throw until InitHash runs again.
        /// </summary>
        public UInt32 FinalizeHash(IntPtr Handle, IntPtr Context, out byte[] Hash)
        {
            if ((int)(Handle) != 1 || HashAlgTable[0] == null)
            {
                Hash = null;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "FinalizeHash: InitHash not called");
                throw new InvalidOperationException("InitHash not called");
            }
            HashAlgorithm HashAlg = HashAlgTable[0];
            HashAlgTable[0] = null;
            try
            {
                // The empty final block ends the hash so that HashAlgorithm.Hash becomes
                // available; Hash is read before Clear releases the algorithm.
                HashAlg.TransformFinalBlock(new byte[0], 0, 0);
                Hash = HashAlg.Hash;
                HashAlg.Clear();
            }
            catch (Exception e)
            {
                Hash = null;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "FinalizeHash: hash failed - ", e);
                return STATUS_HASH_FAILED;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// SHA-1 of Len bytes at Offset, using a new provider per call. Any exception, including a
        /// bad range or a null buffer, becomes null with LastError set to STATUS_HASH_FAILED. Most
        /// hashing in the class goes through here.
        /// </summary>
        private static byte[] HashBuf(byte[] Buff, int Offset, int Len)
        {
            try
            {
                byte[] Hash = null;
                using (SHA1CryptoServiceProvider Sha = new SHA1CryptoServiceProvider())
                {
                    Hash = Sha.ComputeHash(Buff, Offset, Len);
                }
                return Hash;
            }
            catch
            {
                LastError = STATUS_HASH_FAILED;
                return null;
            }
        }

        /// <summary>
        /// Static version of GetBufferHash256: two salted SHA-1 digests, 16 bytes taken from each.
        /// Returns null when either HashBuf call fails, with LastError already set.
        /// </summary>
        private static byte[] HashBuf256(byte[] Buffer)
        {
            byte[] NewBuffer = new byte[Buffer.Length + 32];
            Array.Copy(Buffer, NewBuffer, Buffer.Length);
            Array.Copy(Hash256Salt1, 0, NewBuffer, Buffer.Length, 32);
            byte[] Hash1 = HashBuf(NewBuffer, 0, NewBuffer.Length);
            if (Hash1 == null)
            {
                return null;
            }
            Array.Copy(Hash256Salt2, 0, NewBuffer, 0, 32);
            Array.Copy(Buffer, 0, NewBuffer, 32, Buffer.Length);
            byte[] Hash2 = HashBuf(NewBuffer, 0, NewBuffer.Length);
            if (Hash2 == null)
            {
                return null;
            }
            byte[] Result = new byte[SHA256_HASH_BYTES];
            Array.Copy(Hash1, Result, 16);
            Array.Copy(Hash2, 0, Result, 16, 16);
            return Result;
        }

        /// <summary>
        /// Key is the 16-byte password-based key (purpose byte 0xAC, 1000 iterations). Hash is a
        /// 20-byte SHA-1 over the 32-byte HashBuf256 of the UTF-16 password followed by those 16
        /// key bytes, so Hash changes whenever the password or the derived key changes.
        /// </summary>
        public UInt32 DeriveKeyAndHash(string Password, out byte[] Key, out byte[] Hash)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, "Begin DeriveKeyAndHash.");
            Key = GeneratePasswordBasedKey(Password, AES128_KEY_BYTES);
            if (Key == null)
            {
                Hash = null;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "DeriveKeyAndHash: GeneratePasswordBasedKey failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            byte[] Unicode;
            byte[] Hash256;
            byte[] Buffer;
            try
            {
                Unicode = GetUnicodeBytePairs(Password, false);
                Hash256 = HashBuf256(Unicode);
                if (Hash256 == null)
                {
                    Hash = null;
                    Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "DeriveKeyAndHash: hash computation failed");
                    return LastError;
                }
                // Buffer layout: 32 bytes of password hash, then the 16 key bytes.
                Buffer = new byte[SHA256_HASH_BYTES + AES128_KEY_BYTES];
                Array.Copy(Hash256, Buffer, SHA256_HASH_BYTES);
                Array.Copy(Key, 0, Buffer, SHA256_HASH_BYTES, AES128_KEY_BYTES);
                Hash = HashBuf(Buffer, 0, Buffer.Length);
                if (Hash == null)
                {
                    Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "DeriveKeyAndHash: hash failed");
                    return LastError;
                }
            }
            catch (Exception e)
            {
                Hash = null;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "DeriveKeyAndHash: hash failed - ", e);
                return STATUS_HASH_FAILED;
            }
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, "End DeriveKeyAndHash.");
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Rounds Value up to a multiple of Base: 70 and 64 give 128, 64 gives 64, and 0 gives 0.
        /// The zero case lets an empty password or salt take no padded space.
        /// </summary>
        private static int RoundUpToMultipleOf(int Value, int Base)
        {
            int Remainder = Value % Base;
            if (Remainder == 0)
            {
                return Value;
            }
            return Value + (Base - Remainder);
        }

        /// <summary>
        /// 32 random bytes from the system RNG, used as the one-time AES key in
        /// EncryptWithPublicKey. On failure returns null with STATUS_RNG_FAILED.
        /// </summary>
        private static byte[] GenerateAES256Key()
        {
            try
            {
                RNGCryptoServiceProvider Rng = new RNGCryptoServiceProvider();
                byte[] Key = new byte[AES_KEY_BYTES];
                Rng.GetBytes(Key);
                return Key;
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "GenerateAZES256Key: generation failed - ", e);
                LastError = STATUS_RNG_FAILED;
                return null;
            }
        }

        /// <summary>
        /// Iterated SHA-1 key derivation. Buffer holds a 64-byte block of the Purpose byte, then
        /// the salt repeated to a multiple of 64 bytes, then the password repeated the same way.
        /// Each round hashes the buffer, rehashes the 20-byte digest Iterations - 1 times and emits
        /// up to 20 key bytes. It then adds digest-plus-one to every 64-byte salt and password
        /// block so the next round differs. Example: KeyLen 48 takes three rounds giving 20, 20 and
        /// 8 bytes; KeyLen 16 takes one round.
        /// </summary>
        private static byte[] DeriveKeyFromPassword(int KeyLen, byte Purpose, byte[] Password, byte[] Salt, int Iterations)
        {
            // Pad salt and password to multiples of the SHA1 block size
            int SaltPadSize = RoundUpToMultipleOf(Salt.Length, SHA1_BLOCK_BYTES);
            // An empty password gives PwPadSize 0, so the password loop below never runs and no
            // modulo by a zero length occurs.
            int PwPadSize = RoundUpToMultipleOf(Password.Length, SHA1_BLOCK_BYTES);
            int AdditionPadSize = SaltPadSize + PwPadSize;

            // Allocate storage for the purpose bytes, the padded salt and the padded password.
            int BufLen = SHA1_BLOCK_BYTES + SaltPadSize + PwPadSize;
            byte[] Buffer = new byte[BufLen];
            int PadSaltStart = SHA1_BLOCK_BYTES;
            int PadPwStart = SHA1_BLOCK_BYTES + SaltPadSize;
            // Equals PadSaltStart: the region adjusted each round is the salt and password
            // together, which follow the purpose block.
            int SaltAndPwStart = BufLen - AdditionPadSize;

            // Fill the first block with the purpose byte
            for (int n = 0; n < SHA1_BLOCK_BYTES; n++)
            {
                Buffer[n] = Purpose;
            }

            // Install the padded salt in the buffer after the purpose bytes
            for (int n = 0; n < SaltPadSize; n++)
            {
                // Salt bytes repeat cyclically: a 14-byte salt fills 64 bytes as four full copies
                // plus 8 bytes.
                Buffer[PadSaltStart + n] = Salt[n % Salt.Length];
            }

            // Install the padded password after the padded salt
            for (int n = 0; n < PwPadSize; n++)
            {
                // Password bytes repeat the same way: UTF-16 "ab" (4 bytes) fills 64 bytes with 16
                // copies.
                Buffer[PadPwStart + n] = Password[n % Password.Length];
            }

            byte[] HashBlock = new byte[SHA1_BLOCK_BYTES];
            int DataOffset = 0;
            byte[] Key = new byte[KeyLen];
            while (KeyLen > 0)
            {
                // Compute hash 0 over the whole buffer.
                byte[] hash = HashBuf(Buffer, 0, Buffer.Length);
                if (hash == null)
                {
                    return null;
                }

                // Compute hashes 1 through Iterations.
                for (int i = 1; i < Iterations; i++)
                {
                    // With 1000 iterations this runs 999 times, each time hashing only the
                    // previous 20-byte digest; the buffer itself is hashed once per round.
                    hash = HashBuf(hash, 0, SHA1_HASH_BYTES);
                    if (hash == null)
                    {
                        return null;
                    }
                }

                // Spread the hash over one block and increment it
                for (int i = 0; i < SHA1_BLOCK_BYTES; i++)
                {
                    // The 20-byte digest repeated across 64 bytes: bytes 0-19, 20-39 and 40-59 are
                    // full copies, and bytes 60-63 are digest bytes 0-3.
                    HashBlock[i] = hash[i % SHA1_HASH_BYTES];
                }
                // This constructor keeps a reference to HashBlock, so ++ increments HashBlock
                // itself. The loop above rewrites it completely each round, so nothing carries
                // over between rounds.
                UnsignedVariablePrecisionInteger HashBlockPlusOne = new UnsignedVariablePrecisionInteger(HashBlock);
                HashBlockPlusOne++;

                UnsignedVariablePrecisionInteger InputBlock, Addition;
                // Add the incremented value to each block of the padded salt and password
                // before the next iteration starts.
                for (int i = 0; i < AdditionPadSize; i += SHA1_BLOCK_BYTES)
                {
                    InputBlock = new UnsignedVariablePrecisionInteger(Buffer, SaltAndPwStart + i, SHA1_BLOCK_BYTES);
                    // Big-endian addition of equal-length 64-byte values with the carry out of the
                    // top byte dropped, i.e. modulo 2^512. A block of all FF plus one wraps to all
                    // zero.
                    Addition = InputBlock + HashBlockPlusOne;
                    InputBlock = Addition;
                    // Writes the sum back over the same 64 bytes, so the next round hashes the
                    // changed salt and password.
                    InputBlock.Encode(Buffer, SaltAndPwStart + i);
                }

                // Copies min(KeyLen, 20) bytes. KeyLen counts down to zero, which ends the loop.
                int Copy = KeyLen;
                if (Copy > SHA1_HASH_BYTES)
                {
                    Copy = SHA1_HASH_BYTES;
                }
                Array.Copy(hash, 0, Key, DataOffset, Copy);
                DataOffset += Copy;
                KeyLen -= Copy;
            }
            return Key;
        }

        /// <summary>
        /// Derives the 48-byte FillBlock key and IV from a password. NewKey true both marks success
        /// and tells the first FillBlock call to load the block.
        /// </summary>
        private static KeyAndDataBlock GenerateKeyAndDataBlock(string Password)
        {
            KeyAndDataBlock Result;
            Result = new KeyAndDataBlock();
            byte[] Key = GeneratePasswordBasedKey(Password, 48);
            if (Key == null)
            {
                Result.NewKey = false;
            }
            else
            {
                Result.NewKey = true;
                Result.KeyAndDataBlockData = Key;
            }
            return Result;
        }

        /// <summary>
        /// Mixes a password into two 32-byte arrays, deterministically when RandomAlgorithm is
        /// false. FillBlock XORs password keystream into parts of both arrays. Then Array2 is
        /// encrypted under itself with the start of Array1 as IV, replacing Array1, and Array1 is
        /// encrypted under itself with the start of Array2 as IV, replacing Array2. With
        /// RandomAlgorithm a random 48-byte block replaces the keystream halfway, so the outputs
        /// differ on every call. A further 37 to 73 rounds, counted from Array2[16], repeat both
        /// steps.
        /// </summary>
        private static bool PasswordToByteArrays(string Password, bool RandomAlgorithm, out byte[] Array1, out byte[] Array2)
        {
            KeyAndDataBlock KeyAndDataBlock = GenerateKeyAndDataBlock(Password);
            if (!KeyAndDataBlock.NewKey)
            {
                Array1 = null;
                Array2 = null;
                return false;
            }

            Array1 = new byte[32];
            Array2 = new byte[32];
            // One state serves every call in this method, so the keystream continues between fills
            // instead of restarting; only a block with NewKey set resets it.
            var FillBlockState = InitializeFillBlock();
            if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Array1, 16, 16))
            {
                return false;
            }
            if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Array2, 0, 32))
            {
                return false;
            }
            if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Array1, 0, 16))
            {
                return false;
            }
            using (RijndaelManaged Aes = new RijndaelManaged())
            {
                // Key is Array2 and IV is the first 16 bytes of Array1. Array1 is 32 bytes long,
                // so SetAES256CBCKeyAndIV takes its copying path.
                using (var Enc = SetAES256CBCKeyAndIV(Aes, false, Array2, 0, Array1, 0))
                {
                    if (Enc == null)
                    {
                        return false;
                    }
                    Array1 = EncryptWithAES256CBC(Enc, Array2, 32);
                    if (Array1 == null)
                    {
                        return false;
                    }
                }
                if (RandomAlgorithm)
                {
                    // NewKey is true on the random block, so the next FillBlock call reloads the
                    // state with the random key and IV, and all later keystream comes from it.
                    KeyAndDataBlock = RandomizeKeyAndDataBlock();
                    if (!KeyAndDataBlock.NewKey)
                    {
                        return false;
                    }
                    if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Array2, 0, 16))
                    {
                        return false;
                    }
                    if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Array1, 0, 32))
                    {
                        return false;
                    }
                    if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Array2, 16, 16))
                    {
                        return false;
                    }
                }
                using (var Enc = SetAES256CBCKeyAndIV(Aes, false, Array1, 0, Array2, 0))
                {
                    if (Enc == null)
                    {
                        return false;
                    }
                    Array2 = EncryptWithAES256CBC(Enc, Array1, 32);
                    if (Array2 == null)
                    {
                        return false;
                    }
                }
                // The round count comes from the mixed data: Count % 37 + 37 lies between 37 and
                // 73. For example, Array2[16] = 100 gives 26 + 37 = 63 rounds, each repeating both
                // fill-and-encrypt steps.
                int Count = Array2[16];
                Count = (Count % 37) + 37;
                while (Count-- != 0)
                {
                    if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Array1, 16, 16))
                    {
                        return false;
                    }
                    if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Array2, 0, 32))
                    {
                        return false;
                    }
                    if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Array1, 0, 16))
                    {
                        return false;
                    }
                    using (var Enc = SetAES256CBCKeyAndIV(Aes, false, Array2, 0, Array1, 0))
                    {
                        if (Enc == null)
                        {
                            return false;
                        }
                        Array1 = EncryptWithAES256CBC(Enc, Array2, 32);
                        if (Array1 == null)
                        {
                            return false;
                        }
                    }
                    if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Array2, 0, 16))
                    {
                        return false;
                    }
                    if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Array1, 0, 32))
                    {
                        return false;
                    }
                    if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Array2, 16, 16))
                    {
                        return false;
                    }
                    using (var Enc = SetAES256CBCKeyAndIV(Aes, false, Array1, 0, Array2, 0))
                    {
                        if (Enc == null)
                        {
                            return false;
                        }
                        Array2 = EncryptWithAES256CBC(Enc, Array1, 32);
                        if (Array2 == null)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 64-byte value built from the fixed OldShortPassword: Array1 followed by Array2, with
        /// each zero byte replaced by 0x3F minus its index (index 10 would get 0x35).
        /// GenerateLicense, GetLicenseData and GetPassword turn it into a 32-character password
        /// string.
        /// </summary>
        private static byte[] MakeRegistrationByteArray()
        {
            byte[] Array1, Array2;
            if (!PasswordToByteArrays(OldShortPassword, false, out Array1, out Array2))
            {
                return null;
            }

            byte[] RegistrationByteArray = new byte[SHA1_BLOCK_BYTES];
            Array.Copy(Array1, RegistrationByteArray, 32);
            Array.Copy(Array2, 0, RegistrationByteArray, 32, 32);
            for (int n = 0; n < SHA1_BLOCK_BYTES; n++)
            {
                if (RegistrationByteArray[n] == 0)
                {
                    RegistrationByteArray[n] = (Byte)(0x3f - n);
                }
            }
            return RegistrationByteArray;
        }

        /// <summary>
        /// Runs the UTF-16 password (no BOM) through DeriveKeyFromPassword with purpose byte 0xAC,
        /// EMSMSalt and 1000 iterations. KeyMaxLen picks the output size: 16 bytes for
        /// DeriveKeyAndHash, 48 for the FillBlock key and IV. Any change here changes every
        /// password-derived key.
        /// </summary>
        private static byte[] GeneratePasswordBasedKey(string Password, int KeyMaxLen)
        {
            byte[] Unicode = GetUnicodeBytePairs(Password, false);
            return DeriveKeyFromPassword(KeyMaxLen, 0xAC, Unicode, EMSMSalt, 1000);
        }

        /// <summary>
        /// 48-byte key block from arbitrary data: bytes 0-31 are HashBuf256(Data) and bytes 32-47
        /// are the first 16 bytes of SHA-1(Data). The same Data always yields the same block, which
        /// lets BufferStreamDecryption recreate the encryption key. Null or empty Data throws; a
        /// hash failure returns NewKey false.
        /// </summary>
        private static KeyAndDataBlock MakeKeyAndIVBlockFromBinaryArray(byte[] Data)
        {
            KeyAndDataBlock KeyAndDataBlock; 
            KeyAndDataBlock = new KeyAndDataBlock();

            KeyAndDataBlock.NewKey = false;
            if (Data == null || Data.Length == 0)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "MakeKeyAndIVBlockFromBinaryArray: null or empty argument");
                throw new ArgumentException("null or empty argument");
            }
            KeyAndDataBlock.KeyAndDataBlockData = new byte[48];
            byte[] Hash = HashBuf256(Data);
            if (Hash == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "MakeKeyAndIVBlockFromBinaryArray: hash computation failed");
                return KeyAndDataBlock;
            }
            Array.Copy(Hash, KeyAndDataBlock.KeyAndDataBlockData, 32);

            Hash = HashBuf(Data, 0, Data.Length);
            if (Hash == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "MakeKeyAndIVBlockFromBinaryArray: hash computation failed");
                return KeyAndDataBlock;
            }
            Array.Copy(Hash, 0, KeyAndDataBlock.KeyAndDataBlockData, 32, 16);

            KeyAndDataBlock.NewKey = true;
            return KeyAndDataBlock;
        }

        /// <summary>
        /// 48 random bytes with NewKey set. RNG exceptions are not caught here and reach the
        /// caller.
        /// </summary>
        private static KeyAndDataBlock RandomizeKeyAndDataBlock()
        {
            RNGCryptoServiceProvider Rnd = new RNGCryptoServiceProvider();
            KeyAndDataBlock KeyAndDataBlock;
            KeyAndDataBlock = new KeyAndDataBlock();
            KeyAndDataBlock.KeyAndDataBlockData = new byte[48];
            Rnd.GetBytes(KeyAndDataBlock.KeyAndDataBlockData);
            KeyAndDataBlock.NewKey = true;
            return KeyAndDataBlock;
        }

        /// <summary>
        /// XORs password keystream into Key, builds one AES encryptor with the result as key, and
        /// encrypts the 32 bytes twice with that same encryptor. A CBC encryptor keeps its chaining
        /// state between TransformBlock calls, so the second pass starts from the last ciphertext
        /// block of the first pass, not from the IV. ModifyKeyUsingPasswordB restarts from the IV,
        /// so the two variants give different keys from the same password.
        /// </summary>
        private static bool ModifyKeyUsingPassword(string Password, ref byte[] Key)
        {
            KeyAndDataBlock KeyAndDataBlock = GenerateKeyAndDataBlock(Password);
            if (!KeyAndDataBlock.NewKey)
            {
                return false;
            }
            var FillBlockState = InitializeFillBlock();
            if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Key, 0, AES_KEY_BYTES))
            {
                return false;
            }
            byte[] IV = new byte[AES_BLOCK_BYTES];
            using (RijndaelManaged Aes = new RijndaelManaged())
            {
                using (var Enc = SetAES256CBCKeyAndIV(Aes, false, Key, 0, IV, 0))
                {
                    if (Enc == null)
                    {
                        return false;
                    }
                    byte[] Enced = EncryptWithAES256CBC(Enc, Key, AES_KEY_BYTES);
                    if (Enced == null)
                    {
                        return false;
                    }
                    // The result replaces Key through the ref parameter; a null here means
                    // EncryptWithAES256CBC failed and is checked once the encryptor is released.
                    Key = EncryptWithAES256CBC(Enc, Enced, AES_KEY_BYTES);
                }
            }
            if (Key == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps as ModifyKeyUsingPassword, but the second encryption uses a fresh encryptor,
        /// so both passes chain from the same IV. Keys from the two variants differ, so data
        /// written by a B method must be read by the matching B method.
        /// </summary>
        private static bool ModifyKeyUsingPasswordB(string Password, ref byte[] Key)
        {
            KeyAndDataBlock KeyAndDataBlock = GenerateKeyAndDataBlock(Password);
            if (!KeyAndDataBlock.NewKey)
            {
                return false;
            }
            var FillBlockState = InitializeFillBlock();
            if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref Key, 0, AES_KEY_BYTES))
            {
                return false;
            }
            byte[] IV = new byte[AES_BLOCK_BYTES];
            byte[] Enced = new byte[AES_KEY_BYTES];
            using (RijndaelManaged Aes = new RijndaelManaged())
            {
                using (var Enc = SetAES256CBCKeyAndIV(Aes, false, Key, 0, IV, 0))
                {
                    if (Enc == null)
                    {
                        return false;
                    }
                    Enced = EncryptWithAES256CBC(Enc, Key, AES_KEY_BYTES);
                    if (Enced == null)
                    {
                        return false;
                    }
                }
                using (var Enc = SetAES256CBCKeyAndIV(Aes, false, Key, 0, IV, 0))
                {
                    if (Enc == null)
                    {
                        return false;
                    }
                    Key = EncryptWithAES256CBC(Enc, Enced, AES_KEY_BYTES);
                    if (Key == null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Two rounds of ModifyKeyUsingPassword on a new 32-byte array. Each round rebuilds the
        /// keystream from the password, so both rounds XOR in the same keystream. The result
        /// depends only on the password and is the key for MakeKeyAndEncryptData and
        /// MakeKeyAndDecryptData.
        /// </summary>
        public static byte[] DeriveKeyFromPassword2(string Password)
        {
            byte[] Key = new byte[AES_KEY_BYTES];
            if (!ModifyKeyUsingPassword(Password, ref Key))
            {
                return null;
            }
            if (!ModifyKeyUsingPassword(Password, ref Key))
            {
                return null;
            }
            return Key;
        }

        /// <summary>
        /// B-variant key for MakeKeyAndEncryptDataB and MakeKeyAndDecryptDataB, with the same
        /// structure as DeriveKeyFromPassword2.
        /// </summary>
        public static byte[] DeriveKeyFromPassword2B(string Password)
        {
            byte[] Key = new byte[AES_KEY_BYTES];
            if (!ModifyKeyUsingPasswordB(Password, ref Key))
            {
                return null;
            }
            if (!ModifyKeyUsingPasswordB(Password, ref Key))
            {
                return null;
            }
            return Key;
        }

        /// <summary>
        /// Random 51-symbol key. RandomAlgorithm true makes Array2 unpredictable, and
        /// MakeReadableString2 turns its first 255 bits into text. Returns null when any step
        /// fails, with LastError set.
        /// </summary>
        private static string GeneratePassword()
        {
            byte[] Array1, Array2;
            if (!PasswordToByteArrays(OldDefaultPrefix, true, out Array1, out Array2))
            {
                return null;
            }

            string Result = MakeReadableString2(Array2, KEY_STRING_SIZE);
            return Result;
        }

        public UInt32 GenerateNewKey(out string KeyString)
        {
            KeyString = GeneratePassword();
            if (KeyString == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "GenerateNewKey: password generation failed with status = 0x" + Convert.ToString(LastError, 16));
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Deterministic key. UserID, AdminPwd and Date are concatenated in that order, encoded as
        /// UTF-16 little-endian and hashed with SHA-1, and 50 bits from the start of the digest are
        /// written as 10 symbols. Equal inputs always give the same key. A null argument throws
        /// inside the try and returns STATUS_HASH_FAILED with an empty key.
        /// </summary>
        public UInt32 CreateOverrideKey(string UserID, string AdminPwd, string Date, out string UserOverrideKey)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, string.Format(
                "Begin CreateOverrideKey(\"{0}\",...,\"{1}\").", UserID, Date));
            try
            {
                int Len = UserID.Length + AdminPwd.Length + Date.Length;
                string UserData = UserID + AdminPwd + Date;
                byte[] Bytes = new byte[Len * 2];
                int n;
                for (n = 0; n < Len; n++)
                {
                    // Same layout as GetUnicodeBytePairs without a BOM: the low byte, then the
                    // high byte of each char.
                    Bytes[n * 2] = (byte)UserData[n];
                    Bytes[n * 2 + 1] = (byte)(UserData[n] >> 8);
                }
                byte[] Hash = HashBuf(Bytes, 0, Bytes.Length);
                if (Hash == null)
                {
                    UserOverrideKey = null;
                    Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "CreateOverrideKey: hash computation failed");
                    return LastError;
                }
                UserOverrideKey = MakeReadableString2(Hash, 10);
            }
            catch (Exception e)
            {
                UserOverrideKey = "";
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "CreateOverrideKey: hash failed - ", e);
                return STATUS_HASH_FAILED;
            }
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, "End CreateOverrideKey.");
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        //
        // Procedures to encrypt/decrypt buffers in AES encryption
        //

        // Use the provided AES instance to encrypt the entire contents of the
        // supplied buffer.
        //
        private static bool EncryptWithAES256CBCUpdate(ICryptoTransform AesEncryptor, byte[] Input, int InputPos, int InputBytes, ref byte[] Output, int OutputOffset)
        {
            // TransformBlock writes the ciphertext at OutputOffset and keeps CBC state for a later
            // call. InputBytes must be a multiple of 16 because the transform has no padding. On
            // failure the caller's Output reference is set to null.
            try
            {
                AesEncryptor.TransformBlock(Input, InputPos, InputBytes, Output, OutputOffset);
            }
            catch (Exception e)
            {
                Output = null;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "EncryptWithAES256CBCUpdate: encryption failed - ", e);
                LastError = STATUS_ENCRYPT_FAILED;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Encrypts the first Len bytes of Input into a new Len-byte array. Len must be a multiple
        /// of 16. The encryptor keeps its chaining state, so a second call continues the chain,
        /// which ModifyKeyUsingPassword relies on.
        /// </summary>
        private static byte[] EncryptWithAES256CBC(ICryptoTransform AesEncryptor, byte[] Input, int Len)
        {
            try
            {
                byte[] Output = new byte[Len];
                AesEncryptor.TransformBlock(Input, 0, Len, Output, 0);
                return Output;
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "EncryptWithAES256CBC: encryption failed - ", e);
                LastError = STATUS_ENCRYPT_FAILED;
                return null;
            }
        }

        /// <summary>
        /// Configures Aes for 256-bit keys, 128-bit blocks, CBC and no padding, and returns a new
        /// encryptor or decryptor that the caller disposes. Arrays of exactly 32 and 16 bytes at
        /// offset 0 are used directly. Otherwise 32 key bytes from KeyOffset and 16 IV bytes from
        /// IVOffset are copied, so a 20-byte SHA-1 digest works as an IV. Input that is too short
        /// throws inside the try, which returns null with STATUS_ENCRYPTOR_FAILED.
        /// </summary>
        private static ICryptoTransform SetAES256CBCKeyAndIV(RijndaelManaged Aes, bool Decrypt, byte[] Key, int KeyOffset, byte[] IV, int IVOffset)
        {
            try
            {
                Aes.KeySize = 256;
                Aes.BlockSize = 128;
                Aes.Padding = PaddingMode.None;
                Aes.Mode = CipherMode.CBC;
                if (KeyOffset == 0 && Key.Length == AES_KEY_BYTES && IVOffset == 0 && IV.Length == AES_BLOCK_BYTES)
                {
                    Aes.Key = Key;
                    Aes.IV = IV;
                    if (Decrypt)
                    {
                        return Aes.CreateDecryptor(Key, IV);
                    }
                    else
                    {
                        return Aes.CreateEncryptor(Key, IV);
                    }
                }
                else
                {
                    byte[] KeyBuf = new byte[AES_KEY_BYTES];
                    Array.Copy(Key, KeyOffset, KeyBuf, 0, AES_KEY_BYTES);
                    Aes.Key = KeyBuf;
                    byte[] IVBuf = new byte[AES_BLOCK_BYTES];
                    Array.Copy(IV, IVOffset, IVBuf, 0, AES_BLOCK_BYTES);
                    Aes.IV = IVBuf;
                    if (Decrypt)
                    {
                        return Aes.CreateDecryptor(KeyBuf, IVBuf);
                    }
                    else
                    {
                        return Aes.CreateEncryptor(KeyBuf, IVBuf);
                    }
                }
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "SetAES256CBCKeyAndIV: encryptor creation failed - ", e);
                LastError = STATUS_ENCRYPTOR_FAILED;
                return null;
            }
        }

        /// <summary>
        /// Keystream state passed by ref between FillBlock calls: the buffer of generated bytes,
        /// the read position in it, and the AES object and encryptor that refill it.
        /// </summary>
        public struct FillBlockParams
        {
            public byte[] FillBlockBuffer;
            /// <summary>
            /// A position equal to FILL_BLOCK_STORED_BUF_SIZE means the buffer is used up and the
            /// next byte triggers a refill.
            /// </summary>
            public int FillBlockBufferPos;
            public RijndaelManaged FillBlockAes;
            public ICryptoTransform FillBlockAesEncryptor;
        };

        /// <summary>
        /// Fresh state with no encryptor. Every caller in this class passes a block with NewKey set
        /// on its first FillBlock call, and that call creates the encryptor.
        /// </summary>
        private static FillBlockParams InitializeFillBlock()
        {
            FillBlockParams Result;
            Result = new FillBlockParams();
            Result.FillBlockBuffer = new byte[FILL_BLOCK_STORED_BUF_SIZE];
            Result.FillBlockBufferPos = 0;
            Result.FillBlockAes = new RijndaelManaged();
            Result.FillBlockAes.KeySize = 256;
            Result.FillBlockAes.BlockSize = 128;
            Result.FillBlockAes.Mode = CipherMode.CBC;
            Result.FillBlockAes.Padding = PaddingMode.None;
            return Result;
        }

        /// <summary>
        /// XORs keystream into Buf[BufPos .. BufPos + BufLen - 1]. Each byte is XORed twice: a
        /// forward pass, then a backward pass using the following keystream bytes, so 2 x BufLen
        /// bytes are consumed. Example with BufLen 16 from a fresh position: byte 0 gets keystream
        /// bytes 0 and 31, and byte 15 gets bytes 15 and 16. The keystream is the 1024-byte buffer,
        /// re-encrypted in place with AES-CBC whenever it is used up.
        /// </summary>
        private static bool FillBlock(ref FillBlockParams Params, ref KeyAndDataBlock KeyAndDataBlock, ref byte[] Buf, int BufPos, int BufLen)
        {
            if (KeyAndDataBlock.NewKey)
            {
                // Setting the position to the end forces a refill before the first byte, so the
                // first keystream bytes are the encryption of the freshly cleared buffer under the
                // new key and IV.
                Params.FillBlockBufferPos = FILL_BLOCK_STORED_BUF_SIZE;
                byte[] KeyBuf = new byte[AES_KEY_BYTES];
                Array.Copy(KeyAndDataBlock.KeyAndDataBlockData, KeyBuf, AES_KEY_BYTES);
                Params.FillBlockAes.Key = KeyBuf;
                byte[] IVBuf = new byte[AES_BLOCK_BYTES];
                Array.Copy(KeyAndDataBlock.KeyAndDataBlockData, AES_KEY_BYTES, IVBuf, 0, AES_BLOCK_BYTES);
                Params.FillBlockAesEncryptor = Params.FillBlockAes.CreateEncryptor(KeyBuf, IVBuf);
                Params.FillBlockAes.IV = IVBuf;
                Array.Clear(Params.FillBlockBuffer, 0, FILL_BLOCK_STORED_BUF_SIZE);
                KeyAndDataBlock.NewKey = false;
            }
            try
            {
                for (int n = 0; n < BufLen; n++)
                {
                    if (Params.FillBlockBufferPos == FILL_BLOCK_STORED_BUF_SIZE)
                    {
                        // The buffer is encrypted over itself. Because the encryptor chains across
                        // calls, each refill continues from the previous one.
                        Params.FillBlockAesEncryptor.TransformBlock(Params.FillBlockBuffer, 0, FILL_BLOCK_STORED_BUF_SIZE, Params.FillBlockBuffer, 0);
                        Params.FillBlockBufferPos = 0;
                    }
                    Buf[BufPos + n] ^= Params.FillBlockBuffer[Params.FillBlockBufferPos++];
                }
                // BufLen-- counts down from the original length, so this pass visits the same
                // bytes in reverse order.
                while (BufLen-- != 0)
                {
                    if (Params.FillBlockBufferPos == FILL_BLOCK_STORED_BUF_SIZE)
                    {
                        Params.FillBlockAesEncryptor.TransformBlock(Params.FillBlockBuffer, 0, FILL_BLOCK_STORED_BUF_SIZE, Params.FillBlockBuffer, 0);
                        Params.FillBlockBufferPos = 0;
                    }
                    Buf[BufPos + BufLen] ^= Params.FillBlockBuffer[Params.FillBlockBufferPos++];
                }
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "FillBlock: transformation failed - ", e);
                LastError = STATUS_TRANSFORM_FAILED;
                return false;
            }

            return true;
        }

        // Compute the maximum necessary size of a buffer in which to compress a block of size n
        // bytes.  We need at least n + 0.1% + 12 bytes, according to the zlib documentation.
        private static int CompressedFSize(int n)
        {
            // Worked size: for n = 1000 this gives 1000 + 12 + 2 + 4 + 1024 = 2042.
            // CompressAndEncryptBlock doubles the value for its staging buffer. After the deflate
            // output, that buffer must also hold 2 header bytes, 4 Adler32 bytes, 4 length bytes,
            // 20 hash bytes and up to 16 padding bytes.
            return n + 12 + (n + 1000) / 1000 + 4 + FILL_BLOCK_STORED_BUF_SIZE;
        }

        // Simple implementation of adler32 (if no optimization necessary)
        private static UInt32 Adler32(byte[] Buf)
        {
            // Adler-32 modulo 65521 with s1 starting at 1. Example: the single byte 0x61 gives s1
            // = 98 and s2 = 98, so 0x00620062; an empty buffer gives 1.
            const UInt32 Mod = 65521;
            UInt32 s1 = 1, s2 = 0;
            for (int n = 0; n < Buf.Length; n++)
            {
                s1 = (s1 + Buf[n]) % Mod;
                s2 = (s2 + s1) % Mod;
            }
            return (s2 << 16) + s1;
        }

        // Compress a buffer using the zlib implementation (actually, deflate only, which does
        // a good job of compressing data).  A checksum and length for the compressed buffer is
        // appended as well.
        private static byte[] CompressAndEncryptBlock(byte[] Key, byte[] ClearText)
        {
            // Output layout: a 16-byte IV, then AES-CBC of two header bytes, the raw deflate data,
            // the Adler32 of the clear text, the clear length, the SHA-1 of everything before it,
            // zero fill, and a final byte holding the count of bytes past the last whole block. A
            // null or empty Key or ClearText throws ArgumentException.
            if (Key == null || Key.Length == 0 || ClearText == null || ClearText.Length == 0)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "CompressAndEncryptBlock: null or empty argument");
                throw new ArgumentException("null or empty argument");
            }
            int MaxCompressedSize = CompressedFSize(ClearText.Length);
            int CompressedSize;
            // Twice the bound, because the trailer and padding follow the deflate output in the
            // same buffer.
            byte[] Temp = new byte[MaxCompressedSize * 2];
            try
            {
                MemoryStream CompressMemStm = new MemoryStream();
                DeflateStream Defl = new DeflateStream(CompressMemStm, CompressionMode.Compress);
                Defl.Write(ClearText, 0, ClearText.Length);
                // Close flushes the deflate stream's remaining output into CompressMemStm; ToArray
                // still works on a closed MemoryStream.
                Defl.Close();
                byte[] CompressedText = CompressMemStm.ToArray();
                CompressedSize = CompressedText.Length;

                // Install zlib signature at the beginning of the compressed text
                Temp[0] = 0x58;
                Temp[1] = 0x85;
                Array.Copy(CompressedText, 0, Temp, 2, CompressedSize);

                // Install the appropriately byte-swapped Adler32 CRC of the uncompressed data
                // at the end of the zlib buffer.
                UInt32 Adler = Adler32(ClearText);
                // Big-endian (most significant byte first); DecryptAndDecompressBlock reads it
                // back the same way.
                Temp[CompressedSize + 2] = (byte)((Adler >> 24) & 0xFF);
                Temp[CompressedSize + 3] = (byte)((Adler >> 16) & 0xFF);
                Temp[CompressedSize + 4] = (byte)((Adler >> 8) & 0xFF);
                Temp[CompressedSize + 5] = (byte)(Adler & 0xFF);

                // Two header bytes plus four Adler32 bytes. The clear length follows, big-endian
                // and just before the hash, where DecryptAndDecompressBlock reads it to size its
                // output.
                CompressedSize += 6; // Add signature size and Adler32 signature size
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "CompressAndEncryptBlock: compression failed - ", e);
                LastError = STATUS_COMPRESS_FAILED;
                return null;
            }

            // Install the appropriately byte-swapped length of the clear text at the
            // end of the encryption buffer.  This makes extracting the original
            // (clear) text easier.
            Temp[CompressedSize++] = (byte)((ClearText.Length >> 24) & 0xFF);
            Temp[CompressedSize++] = (byte)((ClearText.Length >> 16) & 0xFF);
            Temp[CompressedSize++] = (byte)((ClearText.Length >> 8) & 0xFF);
            Temp[CompressedSize++] = (byte)(ClearText.Length & 0xFF);

            // Hash everything including the signature and the length, and install the
            // hash at the end of the buffer.  This allows us to detect improper keys
            // or modified data.
            byte[] Hash = HashBuf(Temp, 0, CompressedSize);
            if (Hash == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "CompressAndEncryptBlock: hash computation failed");
                return null;
            }
            // The hash covers bytes 0 to CompressedSize - 1, from the header through the length. A
            // wrong key or changed data fails this comparison on decryption before any
            // decompression.
            Array.Copy(Hash, 0, Temp, CompressedSize, SHA1_HASH_BYTES);
            CompressedSize += SHA1_HASH_BYTES;

            // Encrypt the buffer, and insert the count of extra bytes at the end of the buffer.
            int ExtraBytes = CompressedSize % AES_BLOCK_BYTES;
            // Always adds 1 to 16 bytes. CompressedSize 70 gives ExtraBytes 6 and EncryptSize 80
            // with byte 79 = 6; CompressedSize 80 gives a whole extra block whose last byte is 0.
            // DecryptedFSize undoes this: 16 + 80 = 96 input bytes give 96 - 16 - (16 - 6) = 70.
            int EncryptSize = CompressedSize + (AES_BLOCK_BYTES - ExtraBytes);
            Array.Clear(Temp, CompressedSize, EncryptSize - CompressedSize);
            Temp[EncryptSize - 1] = (byte)ExtraBytes;

            // Randomize the IV in the file.
            byte[] EncryptIV = new byte[AES_BLOCK_BYTES];
            // The IV is keystream XORed into a new array, generated from a random key and IV, so
            // it differs on every call and equal inputs give different output.
            KeyAndDataBlock KeyAndDataBlock = RandomizeKeyAndDataBlock();
            if (!KeyAndDataBlock.NewKey)
            {
                return null;
            }
            var FillBlockState = InitializeFillBlock();
            if (!FillBlock(ref FillBlockState, ref KeyAndDataBlock, ref EncryptIV, 0, AES_BLOCK_BYTES))
            {
                return null;
            }
            byte[] EncryptedBuffer = null;
            using (var Aes = new RijndaelManaged())
            {
                // Key is used as is when it has exactly 32 bytes; a shorter key makes
                // SetAES256CBCKeyAndIV fail and this method return null.
                using (var Enc = SetAES256CBCKeyAndIV(Aes, false, Key, 0, EncryptIV, 0))
                {
                    if (Enc == null)
                    {
                        return null;
                    }
                    EncryptedBuffer = EncryptWithAES256CBC(Enc, Temp, EncryptSize);
                    if (EncryptedBuffer == null)
                    {
                        return null;
                    }
                }
            }

            // Build up the output buffer by concatenating the encrypted data and the IV needed to decrypt it.
            byte[] EncryptedBlock = new byte[AES_BLOCK_BYTES + EncryptSize];
            Array.Copy(EncryptIV, EncryptedBlock, AES_BLOCK_BYTES);
            Array.Copy(EncryptedBuffer, 0, EncryptedBlock, AES_BLOCK_BYTES, EncryptedBuffer.Length);
            return EncryptedBlock;
        }

        /// <summary>
        /// Pairs with MakeKeyAndDecryptData; both use DeriveKeyFromPassword2, so the same password
        /// recreates the same key.
        /// </summary>
        private static byte[] MakeKeyAndEncryptData(string Password, byte[] ClearText)
        {
            byte[] Key = DeriveKeyFromPassword2(Password);
            if (Key == null)
            {
                return null;
            }
            return CompressAndEncryptBlock(Key, ClearText);
        }

        /// <summary>
        /// B pair: the key comes from DeriveKeyFromPassword2B, and only MakeKeyAndDecryptDataB can
        /// decrypt the result.
        /// </summary>
        private static byte[] MakeKeyAndEncryptDataB(string Password, byte[] ClearText)
        {
            byte[] Key = DeriveKeyFromPassword2B(Password);
            if (Key == null)
            {
                return null;
            }
            return CompressAndEncryptBlock(Key, ClearText);
        }

        /// <summary>
        /// Length of the data before padding: the total input minus the IV block minus the padding
        /// bytes added, where DecPadding is the value of the final decrypted byte.
        /// </summary>
        private static int DecryptedFSize(int EncSize, int DecPadding)
        {
            return EncSize - AES_BLOCK_BYTES - (AES_BLOCK_BYTES - DecPadding);
        }

        /// <summary>
        /// Reverses CompressAndEncryptBlock: decrypts with the first 16 bytes as IV, strips the
        /// padding, checks the SHA-1, reads the clear length, inflates and checks the Adler32. Any
        /// failure returns null with LastError set. Example with 96 input bytes and a final byte of
        /// 6: the data ends at 70, the hash is bytes 50-69, the length is bytes 46-49, the Adler32
        /// is bytes 42-45 and the deflate data is bytes 2-41.
        /// </summary>
        private static byte[] DecryptAndDecompressBlock(byte[] Key, byte[] IVAndCipherText)
        {
            int Size = IVAndCipherText.Length;
            // At least the IV block plus one data block is needed, and only whole blocks are
            // accepted.
            if (Size < (2 * AES_BLOCK_BYTES) || (Size % AES_BLOCK_BYTES) != 0)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "DecryptAndDecompressBlock: invalid input buffer size");
                LastError = STATUS_INVALID_ARG;
                return null;
            }
            byte[] DecryptedBuf = null;
            int DecSize;
            using (RijndaelManaged Aes = new RijndaelManaged())
            {
                Aes.Padding = PaddingMode.None;
                using (var Dec = SetAES256CBCKeyAndIV(Aes, true, Key, 0, IVAndCipherText, 0))
                {
                    if (Dec == null)
                    {
                        return null;
                    }
                    // Everything after the IV block is decrypted. DecryptWithAES256CBC returns an
                    // array as long as the whole input, with the clear bytes at 0 to DecSize - 1.
                    DecSize = Size - AES_BLOCK_BYTES;
                    DecryptedBuf = DecryptWithAES256CBC(Dec, IVAndCipherText, AES_BLOCK_BYTES, DecSize);
                    if (DecryptedBuf == null)
                    {
                        return null;
                    }
                }
            }
            int DataEnd = DecSize;
            // The last decrypted byte is the padding count written at encryption time.
            int Padding = DecryptedBuf[DataEnd - 1];
            if (Padding > AES_BLOCK_BYTES)
            {
                LastError = STATUS_BAD_PADDING;
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.privateEvent, "DecryptAndDecompressBlock: invalid decrypted buffer");
                return null;
            }
            DataEnd = DecryptedFSize(IVAndCipherText.Length, Padding);
            // Length is byte-swapped in the output buffer.
            DataEnd -= SHA1_HASH_BYTES;
            // The clear length is big-endian in the four bytes just before the hash; it is used to
            // size ClearText only after the hash check passes.
            int ClearLen = DecryptedBuf[DataEnd - 1];
            ClearLen += DecryptedBuf[DataEnd - 2] << 8;
            ClearLen += DecryptedBuf[DataEnd - 3] << 16;
            ClearLen += DecryptedBuf[DataEnd - 4] << 24;
            byte[] HashBuffer = HashBuf(DecryptedBuf, 0, DataEnd);
            if (HashBuffer == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "DecryptAndDecompressBlock: hash computation failed");
                return null;
            }
            int n = 0;
            // Compares all 20 digest bytes with the stored ones starting at DataEnd; the first
            // difference gives STATUS_HASH_MISMATCH.
            foreach (byte Byte in HashBuffer)
            {
                if (Byte != DecryptedBuf[DataEnd + n])
                {
                    LastError = STATUS_HASH_MISMATCH;
                    Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "DecryptAndDecompressBlock: hash mismatch");
                    return null;
                }
                n++;
            }
            // DataEnd now marks the end of the Adler32 field.
            DataEnd -= 4;

            byte[] ClearText = new byte[ClearLen];
            // The two leading bytes must form a big-endian value divisible by 31, with bit 0x08 of
            // the first byte set and bit 0x20 of the second clear; inflation and the Adler32 check
            // follow.
            try
            {
                // Check the buffer for a compression signature.
                if ((UInt32)((DecryptedBuf[0] << 8) | DecryptedBuf[1]) % 31 != 0 ||
                        (DecryptedBuf[0] & 0x08) == 0 || (DecryptedBuf[1] & 0x20) != 0)
                {
                    Service.Log.Info(Log.LogCat.Secure, eSensitivity.privateEvent, "DecryptAndDecompressBlock: bad compression block header");
                    LastError = STATUS_UNCOMPRESS_FAILED;
                    return null;
                }
                // Only the deflate bytes are read: the 2 header bytes are skipped and reading
                // stops before the 4 Adler32 bytes, hence length DataEnd - 6.
                MemoryStream CompressMemStm = new MemoryStream(DecryptedBuf, 2, DataEnd - 6);
                DeflateStream Infl = new DeflateStream(CompressMemStm, CompressionMode.Decompress);

                // Decompress the data block (ignore of the CLen off the stream if
                // the compression library has problems, since the buffer was hashed
                // and the hash matches.
                CompressMemStm.Position = 0;
                // A single Read of up to ClearLen bytes; the Adler32 check below then covers the
                // whole ClearLen-byte array.
                n = Infl.Read(ClearText, 0, ClearLen);
                Infl.Close();

                // Collect the Adler32 CRC from the bottom of the buffer
                UInt32 OrigAdler = (UInt32)((DecryptedBuf[DataEnd - 4] << 24) |
                        (DecryptedBuf[DataEnd - 3] << 16) |
                        (DecryptedBuf[DataEnd - 2] << 8) |
                        DecryptedBuf[DataEnd - 1]);
                // Compute the CRC value for the uncompressed data block (avoid
                // possible library problems and make sure the CRC matches the
                // encrypted txt).
                UInt32 UncompressedAdler = Adler32(ClearText);
                // A mismatch means the inflated data differs from what was encrypted; it is
                // reported as STATUS_UNCOMPRESS_FAILED rather than as a hash mismatch.
                if (OrigAdler != UncompressedAdler)
                {
                    LastError = STATUS_UNCOMPRESS_FAILED;
                    Service.Log.Info(Log.LogCat.Secure, eSensitivity.privateEvent, "DecryptAndDecompressBlock: bad compression block CRC");
                    return null;
                }
            }
            catch (Exception e)
            {
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, "DecryptAndDecompressBlock: decompression failed - ", e);
                LastError = STATUS_UNCOMPRESS_FAILED;
                return null;
            }

            return ClearText;
        }

        private static byte[] MakeKeyAndDecryptData(string Password, byte[] CipherText)
        {
            byte[] Key = DeriveKeyFromPassword2(Password);
            if (Key == null)
            {
                return null;
            }
            return DecryptAndDecompressBlock(Key, CipherText);
        }

        private static byte[] MakeKeyAndDecryptDataB(string Password, byte[] CipherText)
        {
            byte[] Key = DeriveKeyFromPassword2B(Password);
            if (Key == null)
            {
                return null;
            }
            return DecryptAndDecompressBlock(Key, CipherText);
        }

        /// <summary>
        /// Pads with PadLen bytes each equal to PadLen, always 1 to 16: 20 bytes of clear text get
        /// 12 bytes of 0x0C for a total of 32, and 16 bytes get a whole block of 0x10. Key must
        /// supply 32 bytes and IV 16. AESDecryption removes this padding.
        /// </summary>
        public UInt32 AESEncryption(byte[] Key, byte[] IV, byte[] ClearText, out byte[] CipherText)
        {
            int Extra = ClearText.Length % AES_BLOCK_BYTES;
            int PadLen = AES_BLOCK_BYTES - Extra;
            int Len = ClearText.Length + PadLen;
            byte[] Input = new byte[Len];
            Array.Copy(ClearText, Input, ClearText.Length);
            for (int n = 0; n < PadLen; n++)
            {
                Input[ClearText.Length + n] = (byte)PadLen;
            }

            using (RijndaelManaged Aes = new RijndaelManaged())
            {
                using (var Enc = SetAES256CBCKeyAndIV(Aes, false, Key, 0, IV, 0))
                {
                    if (Enc == null)
                    {
                        CipherText = null;
                        Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                            "AESEncryption: cannot load encryptor; status = 0x{0:X08}", LastError));
                        return LastError;
                    }
                    CipherText = EncryptWithAES256CBC(Enc, Input, Len);
                    if (CipherText == null)
                    {
                        Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                            "AESEncryption: cannot encrypt; status = 0x{0:X08}", LastError));
                        return LastError;
                    }
                }
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Reads the pad count from the last byte, rejects counts above 16, and checks that the
        /// Count - 1 bytes before it hold the same value; a failure returns -1 with
        /// STATUS_BAD_PADDING. Example: a buffer ending 03 03 03 gives 3.
        /// </summary>
        private static int GetPadLength(byte[] Buf)
        {
            int Count = Buf[Buf.Length - 1];
            if (Count > AES_BLOCK_BYTES)
            {
                LastError = STATUS_BAD_PADDING;
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.privateEvent, "GetPadLength: bad padding length");
                return -1;
            }
            for (int n = 1; n < Count; n++)
            {
                if (Buf[Buf.Length - 1 - n] != Count)
                {
                    Service.Log.Info(Log.LogCat.Secure, eSensitivity.privateEvent, "GetPadLength: bad duplicated padding length");
                    LastError = STATUS_BAD_PADDING;
                    return -1;
                }
            }
            return Count;
        }

        /// <summary>
        /// Decrypts Len bytes from Offset into the start of a new array as long as the whole Input.
        /// Bytes after Len stay unwritten, so callers read only the first Len. Len must be a
        /// multiple of 16.
        /// </summary>
        private static byte[] DecryptWithAES256CBC(ICryptoTransform AesDecryptor, byte[] Input, int Offset, int Len)
        {
            try
            {
                byte[] Output = new byte[Input.Length];
                AesDecryptor.TransformBlock(Input, Offset, Len, Output, 0);
                return Output;
            }
            catch (Exception e)
            {
                Service.Log.Warning(Log.LogCat.Secure, eSensitivity.privateEvent, "DecryptWithAES256CBC: decryption failed - ", e);
                LastError = STATUS_DECRYPT_FAILED;
                return null;
            }
        }

        // Returns bytes in output array
        private static bool DecryptWithAES256CBCUpdate(ICryptoTransform AesDecryptor, byte[] Input, int InputPos, int InputBytes, ref byte[] Output, int OutputOffset)
        {
            // Writes InputBytes decrypted bytes at OutputOffset and keeps CBC state in the
            // decryptor; a failure sets the caller's Output to null.
            try
            {
                AesDecryptor.TransformBlock(Input, InputPos, InputBytes, Output, OutputOffset);
            }
            catch (Exception e)
            {
                Output = null;
                Service.Log.Warning(Log.LogCat.Secure, eSensitivity.privateEvent, "DecryptWithAES256CBCUpdate: decryption failed - ", e);
                LastError = STATUS_DECRYPT_FAILED;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decrypts all of CipherText, which must be a whole number of 16-byte blocks, and removes
        /// the padding AESEncryption added; a bad pad count returns STATUS_INVALID_ARG. Example: 32
        /// bytes ending in twelve 0x0C bytes yield 20 bytes of clear text.
        /// </summary>
        public UInt32 AESDecryption(byte[] Key, byte[] IV, byte[] CipherText, out byte[] ClearText)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, "Begin AESDecryption.");
            byte[] Buffer = null;
            using (RijndaelManaged Aes = new RijndaelManaged())
            {
                using (var Decryptor = SetAES256CBCKeyAndIV(Aes, true, Key, 0, IV, 0))
                {
                    if (Decryptor == null)
                    {
                        ClearText = null;
                        Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                            "AESDecryption: cannot load decryptor; status = 0x{0:X08}", LastError));
                        return LastError;
                    }
                    Buffer = DecryptWithAES256CBC(Decryptor, CipherText, 0, CipherText.Length);
                    if (Buffer == null)
                    {
                        ClearText = null;
                        Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                            "AESDecryption: DecryptWithAES256CBC failed with status = 0x{0:X08}", LastError));
                        return LastError;
                    }
                }
            }

            int Count = GetPadLength(Buffer);
            if (Count < 0)
            {
                ClearText = null;
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, "AESDecryption: bad outer padding length");
                return STATUS_INVALID_ARG;
            }
            // Buffer has CipherText.Length bytes, so CipherText.Length - Count is the clear
            // length.
            int CLen = CipherText.Length - Count;
            ClearText = new byte[CLen];
            Array.Copy(Buffer, ClearText, CLen);
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, "End AESDecryption.");
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Encodes the string as UTF-16 little-endian without a BOM before encrypting. An empty
        /// string gives an empty array, which CompressAndEncryptBlock rejects with
        /// ArgumentException.
        /// </summary>
        public UInt32 BufferEncryption(string Password, string ClearTextString, out byte[] CipherText)
        {
            byte[] Unicode = GetUnicodeBytePairs(ClearTextString, false);
            CipherText = MakeKeyAndEncryptData(Password, Unicode);
            if (CipherText == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "BufferEncryption(string): MakeKeyAndEncryptData failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Encrypts the bytes under the key DeriveKeyFromPassword2 makes from Password. The output
        /// is the IV-prefixed block from CompressAndEncryptBlock and pairs with BufferDecryption.
        /// </summary>
        public UInt32 BufferEncryption(string Password, byte[] ClearText, out byte[] CipherText)
        {
            CipherText = MakeKeyAndEncryptData(Password, ClearText);
            if (CipherText == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "BufferEncryption(byte[]): MakeKeyAndEncryptData failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// B-variant string encryption; only BufferDecryptionB can read the result.
        /// </summary>
        public UInt32 BufferEncryptionB(string Password, string ClearTextString, out byte[] CipherText)
        {
            byte[] Unicode = GetUnicodeBytePairs(ClearTextString, false);
            CipherText = MakeKeyAndEncryptDataB(Password, Unicode);
            if (CipherText == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "BufferEncryptionB(string): MakeKeyAndEncryptData failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// B-variant byte encryption; the output layout is the same as BufferEncryption's, and only
        /// the key differs.
        /// </summary>
        public UInt32 BufferEncryptionB(string Password, byte[] ClearText, out byte[] CipherText)
        {
            CipherText = MakeKeyAndEncryptDataB(Password, ClearText);
            if (CipherText == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "BufferEncryptionB(byte[]): MakeKeyAndEncryptData failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Decrypts with the byte overload, then decodes UTF-16 little-endian, dropping a NUL only
        /// when it is the final character.
        /// </summary>
        public UInt32 BufferDecryption(string Password, byte[] CipherText, out string ClearTextString)
        {
            ClearTextString = null;
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.publicEvent, "Begin BufferDecryption(string).");
            byte[] ClearText;
            UInt32 stat = BufferDecryption(Password, CipherText, out ClearText);
            if (stat != DALTALIXStatus.ZESM_STATUS_OK)
            {
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "BufferDecryption(string): MakeKeyAndDecryptData failed with status = 0x{0:X08}", stat));
                return stat;
            }
            ClearTextString = MakeUnicodeStringFromBytePairs(ClearText, 0, true);
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                "End BufferDecryption(string). 0x{0:X08}", stat));
            return stat;
        }

        /// <summary>
        /// A null or empty CipherText throws ArgumentException. Any other failure returns the code
        /// the helpers left in LastError, with ClearText null.
        /// </summary>
        public UInt32 BufferDecryption(string Password, byte[] CipherText, out byte[] ClearText)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, "Begin BufferDecryption(byte[]).");
            ClearText = null;
            if (CipherText == null || CipherText.Length == 0)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "BufferDecryption(byte[]): null or empty argument");
                throw new ArgumentException("null or empty argument");
            }
            ClearText = MakeKeyAndDecryptData(Password, CipherText);
            if (ClearText == null)
            {
                return LastError;
            }
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.publicEvent, "End BufferDecryption(byte[]).");
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// String form for data written by BufferEncryptionB.
        /// </summary>
        public UInt32 BufferDecryptionB(string Password, byte[] CipherText, out string ClearTextString)
        {
            ClearTextString = null;
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.publicEvent, "Begin BufferDecryption(string).");
            byte[] ClearText;
            UInt32 stat = BufferDecryptionB(Password, CipherText, out ClearText);
            if (stat != DALTALIXStatus.ZESM_STATUS_OK)
            {
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "BufferDecryption(string): MakeKeyAndDecryptData failed with status = 0x{0:X08}", stat));
                return stat;
            }
            ClearTextString = MakeUnicodeStringFromBytePairs(ClearText, 0, true);
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                "End BufferDecryption(string). 0x{0:X08}", stat));
            return stat;
        }

        /// <summary>
        /// Byte form of the B pair, with the same checks as BufferDecryption and the key from
        /// DeriveKeyFromPassword2B.
        /// </summary>
        public UInt32 BufferDecryptionB(string Password, byte[] CipherText, out byte[] ClearText)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, "Begin BufferDecryption(byte[]).");
            ClearText = null;
            if (CipherText == null || CipherText.Length == 0)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "BufferDecryption(byte[]): null or empty argument");
                throw new ArgumentException("null or empty argument");
            }
            ClearText = MakeKeyAndDecryptDataB(Password, CipherText);
            if (ClearText == null)
            {
                return LastError;
            }
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.publicEvent, "End BufferDecryption(byte[]).");
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Encrypts any length of at least 16 bytes without growing it. The whole blocks are
        /// CBC-encrypted. A short tail is joined with the last bytes of the final ciphertext block
        /// and encrypted as one block, using as IV the first 16 bytes of SHA-1 over the ciphertext
        /// before that block. That block takes the final block's place, and the final block's first
        /// ExtraBytes bytes move to the end. Example with 20 bytes: C1 = E(P1), Stolen =
        /// E(P[16..19] + C1[4..15]), and the output is Stolen followed by C1[0..3].
        /// </summary>
        private static byte[] AESEncryptWithCipherTextStealing(byte[] Key, int KeyOffset, byte[] IV, int IVOffset, byte[] ClearText, int ClearTextOffset, int ClearTextLength)
        {
            if (Key == null || Key.Length == 0 || IV == null || IV.Length == 0)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "AESEncryptWithCipherTextStealing: null or empty argument");
                throw new ArgumentException("null or empty argument");
            }
            if (ClearTextOffset + ClearTextLength > ClearText.Length)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "AESEncryptWithCipherTextStealing: bad input length or offset");
                LastError = STATUS_INVALID_ARG;
                return null;
            }
            // Tail bytes and whole-block part: 37 bytes give 5 and 32.
            int ExtraBytes = ClearTextLength % AES_BLOCK_BYTES;
            int MainBytes = ClearTextLength - ExtraBytes;
            byte[] Buffer = new byte[ClearTextLength];
            byte[] Stolen = null;
            using (RijndaelManaged Aes = new RijndaelManaged())
            {
                using (var Enc = SetAES256CBCKeyAndIV(Aes, false, Key, KeyOffset, IV, IVOffset))
                {
                    if (Enc == null)
                    {
                        return null;
                    }
                    if (!EncryptWithAES256CBCUpdate(Enc, ClearText, ClearTextOffset, MainBytes, ref Buffer, 0))
                    {
                        return null;
                    }
                }
                if (ExtraBytes != 0)
                {
                    // Hash over every ciphertext byte before the final whole block; with MainBytes
                    // 16 that range is empty. AESDecryptWithCipherTextStealing hashes the same
                    // bytes, which the stealing step leaves unchanged.
                    byte[] Hash = HashBuf(Buffer, 0, MainBytes - AES_BLOCK_BYTES);
                    if (Hash == null)
                    {
                        Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "AESEncryptWithCipherTextStealing: hash computation failed");
                        return null;
                    }
                    byte[] Temp = new byte[AES_BLOCK_BYTES];
                    Array.Copy(ClearText, ClearTextOffset + ClearTextLength - ExtraBytes, Temp, 0, ExtraBytes);
                    Array.Copy(Buffer, MainBytes + ExtraBytes - AES_BLOCK_BYTES, Temp, ExtraBytes, AES_BLOCK_BYTES - ExtraBytes);
                    using (var Enc = SetAES256CBCKeyAndIV(Aes, false, Key, KeyOffset, Hash, 0))
                    {
                        if (Enc == null)
                        {
                            return null;
                        }
                        Stolen = EncryptWithAES256CBC(Enc, Temp, AES_BLOCK_BYTES);
                        if (Stolen == null)
                        {
                            return null;
                        }
                    }
                    // Order matters: the first ExtraBytes bytes of the final block are copied to
                    // the tail before Stolen overwrites that block.
                    Array.Copy(Buffer, MainBytes - AES_BLOCK_BYTES, Buffer, MainBytes, ExtraBytes);
                    Array.Copy(Stolen, 0, Buffer, MainBytes - AES_BLOCK_BYTES, AES_BLOCK_BYTES);
                }
            }
            return Buffer;
        }

        /// <summary>
        /// Encrypts Data[Offset .. Offset + Len - 1] in place with the key and IV from
        /// MakeKeyAndIVBlockFromBinaryArray(BinaryArray). Len of 16 or more uses ciphertext
        /// stealing. Shorter lengths XOR each byte n with key byte n plus IV byte n (mod 256),
        /// which BufferStreamDecryption undoes by repeating it. Len 0 leaves Data unchanged.
        /// </summary>
        private static UInt32 BufferStreamEncryption(byte[] BinaryArray, byte[] Data, int Offset, int Len)
        {
            if (BinaryArray == null || BinaryArray.Length == 0 || Data == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "BufferStreamEncryption: null or empty argument");
                throw new ArgumentException("null or empty argument");
            }
            if (Offset + Len > Data.Length)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "BufferStreamEncryption: bad offset or length");
                return STATUS_INVALID_ARG;
            }
            KeyAndDataBlock KeyAndDataBlock = MakeKeyAndIVBlockFromBinaryArray(BinaryArray);
            if (!KeyAndDataBlock.NewKey)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "BufferStreamEncryption: MakeKeyAndIVBlockFromBinaryArray failed with status = 0x{0:X08}", LastError));
                return LastError;
            }

            if (Len >= AES_BLOCK_BYTES)
            {
                // The key bytes start at offset 0 and the IV bytes at offset 32 of the same
                // 48-byte block.
                byte[] Enc = AESEncryptWithCipherTextStealing(KeyAndDataBlock.KeyAndDataBlockData, 0, KeyAndDataBlock.KeyAndDataBlockData, AES_KEY_BYTES, Data, Offset, Len);
                if (Enc == null)
                {
                    Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                        "BufferStreamEncryption: AESEncryptWithCipherTextStealing failed with status = 0x{0:X08}", LastError));
                    return LastError;
                }
                Array.Copy(Enc, 0, Data, Offset, Len);
            }
            else
            {
                for (int n = 0; n < Len; n++)
                {
                    Data[Offset + n] ^= (byte)(KeyAndDataBlock.KeyAndDataBlockData[n] + KeyAndDataBlock.KeyAndDataBlockData[n + AES_KEY_BYTES]);
                }
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Whole-array form. Data may be empty here, while the decryption side rejects empty Data.
        /// </summary>
        public UInt32 BufferStreamEncryption(byte[] Array, byte[] Data)
        {
            return BufferStreamEncryption(Array, Data, 0, Data.Length);
        }

        /// <summary>
        /// The key material is the concatenation Array1, Array2, Array3; decryption must use the
        /// same three arrays in the same order.
        /// </summary>
        public UInt32 BufferStreamEncryption(byte[] Array1, byte[] Array2, byte[] Array3, byte[] Data, int Offset, int Len)
        {
            byte[] BinaryArray = new byte[Array1.Length + Array2.Length + Array3.Length];
            Array.Copy(Array1, BinaryArray, Array1.Length);
            Array.Copy(Array2, 0, BinaryArray, Array1.Length, Array2.Length);
            Array.Copy(Array3, 0, BinaryArray, Array1.Length + Array2.Length, Array3.Length);
            return BufferStreamEncryption(BinaryArray, Data, Offset, Len);
        }

        public UInt32 BufferStreamEncryption(byte[] Array1, byte[] Array2, byte[] Array3, byte[] Data)
        {
            return BufferStreamEncryption(Array1, Array2, Array3, Data, 0, Data.Length);
        }

        /// <summary>
        /// Reverses the stealing step, then CBC-decrypts the whole blocks. With a tail, the block
        /// at MainBytes - 16 is decrypted with the SHA-1 IV, and its first ExtraBytes bytes are the
        /// clear tail. The original final ciphertext block is then rebuilt inside CipherText itself
        /// from the moved tail bytes and the rest of that decrypted block, so the caller's buffer
        /// changes before the main decryption.
        /// </summary>
        private static byte[] AESDecryptWithCipherTextStealing(byte[] Key, int KeyOffset, byte[] IV, int IVOffset, byte[] CipherText, int CipherTextOffset, int CipherTextLength)
        {
            int ExtraBytes = CipherTextLength % AES_BLOCK_BYTES;
            int MainBytes = CipherTextLength - ExtraBytes;
            byte[] Buffer = new byte[CipherTextLength];
            using (RijndaelManaged Aes = new RijndaelManaged())
            {
                if (ExtraBytes != 0)
                {
                    // Must be computed before the rebuild below, which rewrites the bytes just
                    // after the hashed range.
                    byte[] Hash = HashBuf(CipherText, CipherTextOffset, MainBytes - AES_BLOCK_BYTES);
                    if (Hash == null)
                    {
                        Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "AESEncryptWithCipherTextStealing: hash computation failed");
                        return null;
                    }
                    using (var Dec = SetAES256CBCKeyAndIV(Aes, true, Key, KeyOffset, Hash, 0))
                    {
                        if (Dec == null)
                        {
                            return null;
                        }
                        byte[] Tmp16B = DecryptWithAES256CBC(Dec, CipherText, CipherTextOffset + MainBytes - AES_BLOCK_BYTES, AES_BLOCK_BYTES);
                        if (Tmp16B == null)
                        {
                            return null;
                        }
                        // The first ExtraBytes decrypted bytes are the clear tail and go straight
                        // to the end of Buffer.
                        Array.Copy(Tmp16B, 0, Buffer, MainBytes, ExtraBytes);
                        Array.Copy(CipherText, CipherTextOffset + MainBytes, CipherText, CipherTextOffset + MainBytes - AES_BLOCK_BYTES, ExtraBytes);
                        Array.Copy(Tmp16B, ExtraBytes, CipherText, CipherTextOffset + MainBytes + ExtraBytes - AES_BLOCK_BYTES, AES_BLOCK_BYTES - ExtraBytes);
                    }
                }
                using (var Dec = SetAES256CBCKeyAndIV(Aes, true, Key, KeyOffset, IV, IVOffset))
                {
                    if (Dec == null)
                    {
                        return null;
                    }
                    // The whole blocks are decrypted last, after the final ciphertext block has
                    // been restored.
                    if (!DecryptWithAES256CBCUpdate(Dec, CipherText, CipherTextOffset, MainBytes, ref Buffer, 0))
                    {
                        return null;
                    }
                }
            }
            return Buffer;
        }

        /// <summary>
        /// In-place decryption matching BufferStreamEncryption, with the same key block and the
        /// same split at 16 bytes. A null or empty BinaryArray or Data throws ArgumentException; a
        /// range past the end of Data returns STATUS_INVALID_ARG.
        /// </summary>
        private static UInt32 BufferStreamDecryption(byte[] BinaryArray, byte[] Data, int Offset, int Len)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.publicEvent, "Begin BufferStreamDecryption.");
            if (BinaryArray == null || BinaryArray.Length == 0 || Data == null || Data.Length == 0)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "BufferStreamDecryption: null or empty argument");
                throw new ArgumentException("null or empty argument");
            }
            if (Offset + Len > Data.Length)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "BufferStreamDecryption: bad offset or length");
                return STATUS_INVALID_ARG;
            }
            KeyAndDataBlock KeyAndDataBlock = MakeKeyAndIVBlockFromBinaryArray(BinaryArray);
            if (!KeyAndDataBlock.NewKey)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "BufferStreamEncryption: MakeKeyAndIVBlockFromBinaryArray failed with status = 0x{0:X08}", LastError));
                return LastError;
            }

            if (Len >= AES_BLOCK_BYTES)
            {
                byte[] Dec = AESDecryptWithCipherTextStealing(KeyAndDataBlock.KeyAndDataBlockData, 0, KeyAndDataBlock.KeyAndDataBlockData, AES_KEY_BYTES, Data, Offset, Len);
                if (Dec == null)
                {
                    Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                        "BufferStreamEncryption: AESDecryptWithCipherTextStealing failed with status = 0x{0:X08}", LastError));
                    return LastError;
                }
                Array.Copy(Dec, 0, Data, Offset, Len);
            }
            else
            {
                for (int n = 0; n < Len; n++)
                {
                    Data[Offset + n] ^= (byte)(KeyAndDataBlock.KeyAndDataBlockData[n] + KeyAndDataBlock.KeyAndDataBlockData[n + AES_KEY_BYTES]);
                }
            }
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.publicEvent, "End BufferStreamDecryption.");
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        public UInt32 BufferStreamDecryption(byte[] Array, byte[] Data)
        {
            return BufferStreamDecryption(Array, Data, 0, Data.Length);
        }

        /// <summary>
        /// Concatenates the three arrays in the order used for encryption before the key is
        /// derived.
        /// </summary>
        public UInt32 BufferStreamDecryption(byte[] Array1, byte[] Array2, byte[] Array3, byte[] Data, int Offset, int Len)
        {
            byte[] BinaryArray = new byte[Array1.Length + Array2.Length + Array3.Length];
            Array.Copy(Array1, BinaryArray, Array1.Length);
            Array.Copy(Array2, 0, BinaryArray, Array1.Length, Array2.Length);
            Array.Copy(Array3, 0, BinaryArray, Array1.Length + Array2.Length, Array3.Length);
            return BufferStreamDecryption(BinaryArray, Data, Offset, Len);
        }

        public UInt32 BufferStreamDecryption(byte[] Array1, byte[] Array2, byte[] Array3, byte[] Data)
        {
            return BufferStreamDecryption(Array1, Array2, Array3, Data, 0, Data.Length);
        }

        /// <summary>
        /// DER tag bytes. The writers emit them as the first byte of each element, and
        /// ReadTagAndLength checks the first byte it reads against the expected one.
        /// </summary>
        enum DerType
        {
            DER_NOTHING = 0,
            DER_BOOLEAN = 0x01,
            DER_INTEGER = 0x02,
            DER_BIT_STRING = 0x03,
            DER_OCTET_STRING = 0x04,
            DER_NULL = 0x05,
            DER_OID = 0x06,
            DER_SEQUENCE = 0x30,
            DER_SET = 0x31,
            DER_PRINTABLE_STRING = 0x13,
            DER_T61_STRING = 0x14,
            DER_IA5_STRING = 0x16,
            DER_UTC_TIME = 0x17
        };

        /// <summary>
        /// Writes Data as the whole file, creating or replacing it; a failure returns false with
        /// STATUS_FILE_WRITE_FAILED.
        /// </summary>
        private static bool Write8BitStringToFile(string File, byte[] Data)
        {
            try
            {
                System.IO.File.WriteAllBytes(File, Data);
                return true;
            }
            catch (Exception e)
            {
                LastError = STATUS_FILE_WRITE_FAILED;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "Write8BitStringToFile: write failed - ", e);
                return false;
            }
        }

        /// <summary>
        /// Reads the whole file as raw bytes; the reader is closed on both the success and the
        /// failure path.
        /// </summary>
        private static byte[] ReadBytesFromFile(string File)
        {
            System.IO.BinaryReader Reader = null;
            try
            {
                System.IO.FileStream FileData = new System.IO.FileStream(File, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                Reader = new System.IO.BinaryReader(FileData);
                byte[] Data = Reader.ReadBytes((int)FileData.Length);
                Reader.Close();
                return Data;
            }
            catch (Exception e)
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.privateEvent, "ReadBytesFromFile: read failed - ", e);
                LastError = STATUS_FILE_READ_FAILED;
                return null;
            }
        }

        /// <summary>
        /// Reads the file as UTF-16 text; a failure gives null with STATUS_FILE_READ_FAILED.
        /// </summary>
        private static string Read16BitStringFromFile(string File)
        {
            try
            {
                Encoding Enc = new UnicodeEncoding();
                return System.IO.File.ReadAllText(File, Enc);
            }
            catch (Exception e)
            {
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.privateEvent, "Read16BitStringFromFile: read failed - ", e);
                LastError = STATUS_FILE_READ_FAILED;
                return null;
            }
        }

         /// <summary>
         /// Reads the whole file as bytes. Used for the Hex8 key and signature files, whose
         /// contents stay as ASCII hex.
         /// </summary>
         private static byte[] Read8BitStringFromFile(string File)
         {
             try
             {
                 return System.IO.File.ReadAllBytes(File);
             }
             catch (Exception e)
             {
                 Service.Log.Info(Log.LogCat.Secure, eSensitivity.privateEvent, "Read8BitStringFromFile: read failed - ", e);
                 LastError = STATUS_FILE_READ_FAILED;
                 return null;
             }
         }

        /// <summary>
        /// Reads a file written by Write8BitStringToEncryptedFile: Hex8 text to binary, then
        /// MakeKeyAndDecryptData with the internal password.
        /// </summary>
        private static byte[] ReadFromEncryptedFile(string File)
        {
            byte[] Hex = Read8BitStringFromFile(File);
            if (Hex == null)
            {
                return null;
            }
            byte[] Encrypted = Hex8ToBinary(Hex);
            if (Encrypted == null)
            {
                return null;
            }
            byte[] Decrypted = MakeKeyAndDecryptData(InternalEncryptionPassword, Encrypted);
            if (Decrypted == null)
            {
                return null;
            }
            return Decrypted;
        }

        /// <summary>
        /// Encrypts with the internal password and writes the result as Hex8 text. CreateRSAKeys
        /// passes data that is already Hex8, so a private-key file is the hex of the encrypted hex
        /// of the RsaParametersToPKCS8 bytes.
        /// </summary>
        private static bool Write8BitStringToEncryptedFile(string File, byte[] ClearText)
        {
            byte[] Encrypted = MakeKeyAndEncryptData(InternalEncryptionPassword, ClearText);
            if (Encrypted == null)
            {
                return false;
            }
            byte[] Hex = BinaryToHex8(Encrypted);
            return Write8BitStringToFile(File, Hex);
        }

        /// <summary>
        /// Writes a tag and a DER length: below 128 as one byte, below 256 as 0x81 and one byte,
        /// otherwise as 0x82 and two big-endian bytes. Example: a SEQUENCE of 300 bytes gives 30 82
        /// 01 2C. Callers pass MemoryStreams over fixed arrays, where a write past the end throws;
        /// that surfaces here as false with STATUS_FILE_WRITE_FAILED.
        /// </summary>
        private static bool WriteTagAndLength(MemoryStream Stream, DerType Type, int Length)
        {
            try
            {
                Stream.WriteByte((byte)Type);
                if (Length < 128)
                {
                    Stream.WriteByte((byte)(Length & 0x7F));
                }
                else
                    if (Length < 256)
                    {
                        Stream.WriteByte(0x81);
                        Stream.WriteByte((byte)(Length & 0xFF));
                    }
                    else
                    {
                        Stream.WriteByte(0x82);
                        Stream.WriteByte((byte)((Length >> 8) & 0xFF));
                        Stream.WriteByte((byte)(Length & 0xFF));
                    }
                return true;
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "WriteTagAndLength: write failed - ", e);
                LastError = STATUS_FILE_WRITE_FAILED;
                return false;
            }
        }

        // Tag and single-byte integer (which can be zero)
        private static bool WriteTagAndInteger(MemoryStream Stream, DerType Type, UInt32 Value)
        {
            try
            {
                // Example: Value 0 gives 02 01 00, as RsaParametersToPKCS8 writes for its version
                // fields.
                Stream.WriteByte((byte)Type);
                if (Value < 256)
                {
                    Stream.WriteByte(1);
                    Stream.WriteByte((byte)Value);
                }
                else
                {
                    Stream.WriteByte(2);
                    Stream.WriteByte((byte)((Value >> 8) & 0xFF));
                    Stream.WriteByte((byte)(Value & 0xFF));
                }
                return true;
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "WriteTagAndInteger: write failed - ", e);
                LastError = STATUS_FILE_WRITE_FAILED;
                return false;
            }
        }

        /// <summary>
        /// Writes tag, length and Bytes. AddZeroByte inserts one 0x00 before the content and counts
        /// it in the length, so a value with its top bit set still reads as a positive DER INTEGER;
        /// ReadTagAndBytes removes that byte again.
        /// </summary>
        private static bool WriteTagAndBytes(MemoryStream Stream, DerType Type, byte[] Bytes, bool AddZeroByte)
        {
            try
            {
                int N = Bytes.Length;
                if (AddZeroByte)
                {
                    ++N;
                }
                if (!WriteTagAndLength(Stream, Type, N))
                {
                    return false;
                }
                if (AddZeroByte)
                {
                    Stream.WriteByte(0);
                }
                Stream.Write(Bytes, 0, Bytes.Length);
                return true;
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "WriteTagAndBytes: write failed - ", e);
                LastError = STATUS_FILE_WRITE_FAILED;
                return false;
            }
        }

        /// <summary>
        /// Builds the public-key encoding into an array of exactly the computed size. The constants
        /// assume a modulus needing the two-byte length form and a short exponent. For a 256-byte
        /// modulus and a 3-byte exponent: ModLen 257, RSATotalLen 266 (the 6 being the 4-byte
        /// modulus header plus the 2-byte exponent header), BIT STRING content 271, outer content
        /// 290 and 294 bytes in total. A write past the end of the array returns null.
        /// </summary>
        private static byte[] RsaParametersToX509(System.Security.Cryptography.RSAParameters Parameters)
        {
            // Compute the size of the X.509 encoding
            int ModLen = Parameters.Modulus.Length + 1;
            int ExpLen = Parameters.Exponent.Length;
            int RSATotalLen = ModLen + ExpLen + 6;
            int PublicKeyLen = RSATotalLen + 28;

            // Compute the encoded values
            byte[] EncRsaPubKey = new byte[PublicKeyLen];
            MemoryStream RsaStream = new MemoryStream(EncRsaPubKey, true);
            try
            {
                /* write encRsaPubKey */
                if (!WriteTagAndLength(RsaStream, DerType.DER_SEQUENCE, RSATotalLen + 24))
                {
                    return null;
                }

                if (!WriteTagAndBytes(RsaStream, DerType.DER_SEQUENCE, OidSequence, false))
                {
                    return null;
                }

                // +5: the unused-bits byte plus the 4-byte header of the inner SEQUENCE.
                if (!WriteTagAndLength(RsaStream, DerType.DER_BIT_STRING, RSATotalLen + 5))
                {
                    return null;
                }

                // Unused-bits count of the BIT STRING; X509ToRsaPublicKey skips this byte.
                RsaStream.WriteByte(0);

                if (!WriteTagAndLength(RsaStream, DerType.DER_SEQUENCE, RSATotalLen))
                {
                    return null;
                }

                if (!WriteTagAndBytes(RsaStream, DerType.DER_INTEGER, Parameters.Modulus, true))
                {
                    return null;
                }

                if (!WriteTagAndBytes(RsaStream, DerType.DER_INTEGER, Parameters.Exponent, false))
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "RSAParametersToX509: write failed - ", e);
                LastError = STATUS_RSA_PARAM_FAILED;
                return null;
            }
            finally
            {
                RsaStream.Close();
            }
            return EncRsaPubKey;
        }

        /// <summary>
        /// The private-key encoding is sized the same way. RSAData is the inner SEQUENCE content:
        /// the component lengths, plus one leading zero for each zero-prefixed value, plus 28
        /// header bytes. For 2048-bit parameters (256-byte modulus and D, 128-byte P, Q, DP, DQ and
        /// InverseQ, 3-byte exponent), RSAData is 1190, the outer content 1216 and the array 1220
        /// bytes; the 28 and 30 assume those header sizes. There is no catch here, so stream
        /// exceptions reach the caller.
        /// </summary>
        private static byte[] RsaParametersToPKCS8(System.Security.Cryptography.RSAParameters Parameters)
        {
            int RSAData = Parameters.Modulus.Length + 1 + Parameters.Exponent.Length + Parameters.D.Length + 1 + Parameters.P.Length + 1 +
                  Parameters.Q.Length + 1 + Parameters.DP.Length + 1 + Parameters.DQ.Length + 1 + Parameters.InverseQ.Length + 1 + 28;
            int EncParamsLen = RSAData + 30;

            byte[] EncParams = new byte[EncParamsLen];
            MemoryStream EncStream = new MemoryStream(EncParams, true);
            try
            {
                if (!WriteTagAndLength(EncStream, DerType.DER_SEQUENCE, RSAData + 26))
                {
                    return null;
                }
                if (!WriteTagAndInteger(EncStream, DerType.DER_INTEGER, 0))
                {
                    return null;
                }
                if (!WriteTagAndBytes(EncStream, DerType.DER_SEQUENCE, OidSequence, false))
                {
                    return null;
                }
                // +4: the 4-byte header of the inner SEQUENCE inside the OCTET STRING.
                if (!WriteTagAndLength(EncStream, DerType.DER_OCTET_STRING, RSAData + 4))
                {
                    return null;
                }

                if (!WriteTagAndLength(EncStream, DerType.DER_SEQUENCE, RSAData))
                {
                    return null;
                }
                if (!WriteTagAndInteger(EncStream, DerType.DER_INTEGER, 0))
                {
                    return null;
                }
                if (!WriteTagAndBytes(EncStream, DerType.DER_INTEGER, Parameters.Modulus, true))
                {
                    return null;
                }
                if (!WriteTagAndBytes(EncStream, DerType.DER_INTEGER, Parameters.Exponent, false))
                {
                    return null;
                }
                if (!WriteTagAndBytes(EncStream, DerType.DER_INTEGER, Parameters.D, true))
                {
                    return null;
                }
                if (!WriteTagAndBytes(EncStream, DerType.DER_INTEGER, Parameters.P, true))
                {
                    return null;
                }
                if (!WriteTagAndBytes(EncStream, DerType.DER_INTEGER, Parameters.Q, true))
                {
                    return null;
                }
                if (!WriteTagAndBytes(EncStream, DerType.DER_INTEGER, Parameters.DP, true))
                {
                    return null;
                }
                if (!WriteTagAndBytes(EncStream, DerType.DER_INTEGER, Parameters.DQ, true))
                {
                    return null;
                }
                if (!WriteTagAndBytes(EncStream, DerType.DER_INTEGER, Parameters.InverseQ, true))
                {
                    return null;
                }
            }
            finally
            {
                EncStream.Close();
            }
            return EncParams;
        }

        /// <summary>
        /// Generates a 2048-bit key pair. The private key is written as PKCS#8-shaped DER, turned
        /// into Hex8, encrypted with the internal password and turned into Hex8 again. The public
        /// key is written as X.509-shaped DER in plain Hex8. The private file is written first, so
        /// a later failure can leave it without a public file. Any exception returns
        /// STATUS_FILE_WRITE_FAILED.
        /// </summary>
        public UInt32 CreateRSAKeys(string PrivateKeyFile, string PublicKeyFile)
        {
            System.Security.Cryptography.RSAParameters Params;
            try
            {
                using (System.Security.Cryptography.RSACryptoServiceProvider Provider =
                    new System.Security.Cryptography.RSACryptoServiceProvider(2048))
                {
                    Params = Provider.ExportParameters(true);
                    byte[] EncParams = RsaParametersToPKCS8(Params);
                    if (EncParams == null)
                    {
                        Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                            "CreateRSAKeys: RsaParametersToPKCS8 failed with status = 0x{0:X08}", LastError));
                        return LastError;
                    }
                    byte[] HexEncParams = BinaryToHex8(EncParams);
                    if (!Write8BitStringToEncryptedFile(PrivateKeyFile, HexEncParams))
                    {
                        Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                            "CreateRSAKeys: Write8BitStringToEncryptedFile failed with status = 0x{0:X08}", LastError));
                        return LastError;
                    }
                    EncParams = RsaParametersToX509(Params);
                    if (EncParams == null)
                    {
                        Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                            "CreateRSAKeys: RsaParametersToX509 failed with status = 0x{0:X08}", LastError));
                        return LastError;
                    }
                    HexEncParams = BinaryToHex8(EncParams);
                    if (!Write8BitStringToFile(PublicKeyFile, HexEncParams))
                    {
                        Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                            "CreateRSAKeys: Write8BitStringToFile failed with status = 0x{0:X08}", LastError));
                        return LastError;
                    }
                }
                return DALTALIXStatus.ZESM_STATUS_OK;
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "RSAParametersToX509: parameter export failed - ", e);
                return STATUS_FILE_WRITE_FAILED;
            }
        }

        /// <summary>
        /// Reads two bytes as a little-endian UInt16, so the low byte is the tag and the high byte
        /// the first length byte. 129 means one more length byte follows and 130 two more,
        /// big-endian; values above 130 are rejected. With EliminateLeadingZero, a 0x00 first
        /// content byte is skipped and not counted. Example: 02 82 01 01 00 gives tag 02 and length
        /// 257, then 256 after the zero is skipped. Failures return -1.
        /// </summary>
        private static int ReadTagAndLength(BinaryReader Reader, DerType ValidType, bool EliminateLeadingZero)
        {
            try
            {
                // Combine byte pair into word
                ushort TagAndLength = Reader.ReadUInt16();
                if ((TagAndLength & 0xFF) != (int)ValidType)
                {
                    LastError = STATUS_RSA_PARAM_FAILED;
                    return -1;
                }
                // The length is in the second byte
                int Length = TagAndLength >> 8;
                if (Length > 130)
                {
                    LastError = STATUS_RSA_PARAM_FAILED;
                    return -1;
                }
                if (Length == 129)
                {
                    Length = Reader.ReadByte();
                }
                else
                    if (Length == 130)
                    {
                        Length = (Reader.ReadByte() << 8) | Reader.ReadByte();
                    }

                // PeekChar on the ASCII reader sees a 0x00 byte as 0. Length > 1 keeps a one-byte
                // zero INTEGER intact.
                if (EliminateLeadingZero && Length > 1 && Reader.PeekChar() == 0)
                {
                    Reader.ReadByte();
                    Length--;
                }
                return Length;
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "ReadTagAndLength: read failed - ", e);
                LastError = STATUS_RSA_PARAM_FAILED;
                return -1;
            }
        }

        /// <summary>
        /// Reads a tag, length and content with any leading zero already removed, which undoes the
        /// zero added by WriteTagAndBytes.
        /// </summary>
        private static byte[] ReadTagAndBytes(BinaryReader Reader, DerType ValidType)
        {
            try
            {
                int Length = ReadTagAndLength(Reader, ValidType, true);
                if (Length < 0)
                {
                    return null;
                }
                byte[] Bytes = new byte[Length];
                Reader.Read(Bytes, 0, Length);
                return Bytes;
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "ReadTagAndBytes: read failed - ", e);
                LastError = STATUS_RSA_PARAM_FAILED;
                return null;
            }
        }

        /// <summary>
        /// Walks exactly the layout RsaParametersToPKCS8 writes: outer SEQUENCE, one-byte version
        /// INTEGER, the OidSequence SEQUENCE, OCTET STRING, inner SEQUENCE and a zero version, then
        /// modulus, exponent, D, P, Q, DP, DQ and InverseQ. Any mismatch sets LastError and returns
        /// false.
        /// </summary>
        private static bool PKCS8ToRsaPrivateKey(byte[] PKCS8Key, ref System.Security.Cryptography.RSAParameters Parameters)
        {
            MemoryStream KeyMemory = new MemoryStream(PKCS8Key);
            BinaryReader Reader = new BinaryReader(KeyMemory, System.Text.Encoding.ASCII);
            try
            {
                int Length = ReadTagAndLength(Reader, DerType.DER_SEQUENCE, false);
                if (Length < 0)
                {
                    return false;
                }
                Length = ReadTagAndLength(Reader, DerType.DER_INTEGER, false);
                if (Length != 1)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                // Version byte of the outer INTEGER, read so the reader moves on to the next
                // element.
                byte B = Reader.ReadByte();
                byte[] OidBytes = ReadTagAndBytes(Reader, DerType.DER_SEQUENCE);
                if (OidBytes == null)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                if (!CompareBytes(OidBytes, OidSequence))
                {
                    LastError = STATUS_RSA_PARAM_FAILED;
                    return false;
                }

                Length = ReadTagAndLength(Reader, DerType.DER_OCTET_STRING, false);
                if (Length < 0)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                Length = ReadTagAndLength(Reader, DerType.DER_SEQUENCE, false);
                if (Length < 0)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                Length = ReadTagAndLength(Reader, DerType.DER_INTEGER, false);
                if (Length < 0)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                B = Reader.ReadByte();
                if (Length != 1 || B != 0)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                Parameters.Modulus = ReadTagAndBytes(Reader, DerType.DER_INTEGER);
                if (Parameters.Modulus == null)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                Parameters.Exponent = ReadTagAndBytes(Reader, DerType.DER_INTEGER);
                if (Parameters.Exponent == null)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                Parameters.D = ReadTagAndBytes(Reader, DerType.DER_INTEGER);
                if (Parameters.D == null)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                Parameters.P = ReadTagAndBytes(Reader, DerType.DER_INTEGER);
                if (Parameters.P == null)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                Parameters.Q = ReadTagAndBytes(Reader, DerType.DER_INTEGER);
                if (Parameters.Q == null)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                Parameters.DP = ReadTagAndBytes(Reader, DerType.DER_INTEGER);
                if (Parameters.DP == null)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                Parameters.DQ = ReadTagAndBytes(Reader, DerType.DER_INTEGER);
                if (Parameters.DP == null)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                Parameters.InverseQ = ReadTagAndBytes(Reader, DerType.DER_INTEGER);
                if (Parameters.InverseQ == null)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "PKCS8ToRsaPrivateKey: read failed - ", e);
                LastError = STATUS_RSA_PARAM_FAILED;
                return false;
            }
            finally
            {
                Reader.Close();
            }
        }

        /// <summary>
        /// Walks the layout RsaParametersToX509 writes: outer SEQUENCE, the OidSequence SEQUENCE,
        /// the BIT STRING with its unused-bits byte, the inner SEQUENCE, then modulus and exponent.
        /// </summary>
        private static bool X509ToRsaPublicKey(byte[] X509Key, ref System.Security.Cryptography.RSAParameters Parameters)
        {
            MemoryStream KeyMemory = new MemoryStream(X509Key);
            BinaryReader Reader = new BinaryReader(KeyMemory, System.Text.Encoding.ASCII);
            try
            {
                int Length = ReadTagAndLength(Reader, DerType.DER_SEQUENCE, false);
                if (Length < 0)
                {
                    return false;
                }
                byte[] OidBytes = ReadTagAndBytes(Reader, DerType.DER_SEQUENCE);
                if (OidBytes == null)
                {
                    return false;
                }
                if (!CompareBytes(OidBytes, OidSequence))
                {
                    LastError = STATUS_RSA_PARAM_FAILED;
                    return false;
                }

                Length = ReadTagAndLength(Reader, DerType.DER_BIT_STRING, false);
                if (Length < 0)
                {
                    return false;
                }
                // Skips the unused-bits byte written by RsaParametersToX509.
                Reader.ReadByte();
                Length = ReadTagAndLength(Reader, DerType.DER_SEQUENCE, false);
                if (Length < 0)
                {
                    return false;
                }
                Parameters.Modulus = ReadTagAndBytes(Reader, DerType.DER_INTEGER);
                if (Parameters.Modulus == null)
                {
                    return false;
                }
                Parameters.Exponent = ReadTagAndBytes(Reader, DerType.DER_INTEGER);
                if (Parameters.Exponent == null)
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "X509ToRsaPublicKey: read failed - ", e);
                LastError = STATUS_RSA_PARAM_FAILED;
                return false;
            }
            finally
            {
                Reader.Close();
            }
        }

        /// <summary>
        /// Parses the DER key into RSAParameters and imports it. When the import fails, the code
        /// set depends on which kind of key was expected.
        /// </summary>
        private static bool SetRsaKey(System.Security.Cryptography.RSACryptoServiceProvider Provider, bool PrivateKey, byte[] Key)
        {
            try
            {
                System.Security.Cryptography.RSAParameters Params;
                Params = new System.Security.Cryptography.RSAParameters();
                if (PrivateKey)
                {
                    if (!PKCS8ToRsaPrivateKey(Key, ref Params))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!X509ToRsaPublicKey(Key, ref Params))
                    {
                        return false;
                    }
                }
                Provider.ImportParameters(Params);
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "SetRsaKey: parameter import failed - ", e);
                if (PrivateKey)
                {
                    LastError = STATUS_RSA_KEY_FORMAT_ERROR;
                }
                else
                {
                    LastError = STATUS_RSA_PARAM_FAILED;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decodes the Hex8 public key and the Hex8 signature, then verifies the signature over
        /// Message with SHA-1. A signature that does not verify gives STATUS_HASH_MISMATCH; any
        /// exception gives STATUS_FILE_READ_FAILED.
        /// </summary>
        private static bool RsaVerifyStreamWithMemKey(byte[] Hex8PublicKey, byte[] Message, byte[] Hex8Signature)
        {
            try
            {
                bool Result = false;
                using (System.Security.Cryptography.RSACryptoServiceProvider Provider =
                    new System.Security.Cryptography.RSACryptoServiceProvider(2048))
                {
                    byte[] PublicKey = Hex8ToBinary(Hex8PublicKey);
                    if (!SetRsaKey(Provider, false, PublicKey))
                    {
                        return false;
                    }
                    byte[] Signature = Hex8ToBinary(Hex8Signature);
                    Result = Provider.VerifyData(Message, new System.Security.Cryptography.SHA1CryptoServiceProvider(), Signature);
                }
                if (!Result)
                {
                    Service.Log.Info(Log.LogCat.Secure, eSensitivity.privateEvent, "RsaVerifyStreamWithMemKey: signature did not verify");
                    LastError = STATUS_HASH_MISMATCH;
                }
                return Result;
            }
            catch (Exception e)
            {
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.privateEvent, "RsaVerifyStreamWithMemKey: verify failed - ", e);
                LastError = STATUS_FILE_READ_FAILED;
                return false;
            }
        }

        /// <summary>
        /// Wraps RsaVerifyStreamWithMemKey. Key and signature are both Hex8 bytes, as CreateRSAKeys
        /// and CreateRSASignature produce.
        /// </summary>
        public UInt32 VerifyRSASignature(byte[] Hex8PublicKey, byte[] Message, byte[] Hex8Signature)
        {
            if (!RsaVerifyStreamWithMemKey(Hex8PublicKey, Message, Hex8Signature))
            {
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, "VerifyRSASignature: RsaVerifyStreamWithMemKey failed with status = 0x" + Convert.ToString(LastError, 16));
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Accepts the key as a hex string, keeping only the low byte of each character.
        /// </summary>
        public UInt32 VerifyRSASignature(string HexPublicKey, byte[] Message, byte[] Hex8Signature)
        {
            return VerifyRSASignature(GetLowBytesFromUnicodeString(HexPublicKey), Message, Hex8Signature);
        }

        /// <summary>
        /// The public-key file is read raw because it already holds Hex8 text.
        /// </summary>
        private static bool RsaVerifyStream(string PublicKeyFile, byte[] Message, byte[] Hex8Signature)
        {
            byte[] Hex8PublicKey = Read8BitStringFromFile(PublicKeyFile);
            if (Hex8PublicKey == null)
            {
                return false;
            }
            return RsaVerifyStreamWithMemKey(Hex8PublicKey, Message, Hex8Signature);
        }

        /// <summary>
        /// The message is read as raw bytes; the signature file holds Hex8 text.
        /// </summary>
        private static bool RsaVerifyFile(string PublicKeyFile, string MessageFile, string SignatureFile)
        {
            byte[] Message = ReadBytesFromFile(MessageFile);
            if (Message == null)
            {
                return false;
            }
            byte[] Signature = Read8BitStringFromFile(SignatureFile);
            if (Signature == null)
            {
                return false;
            }
            return RsaVerifyStream(PublicKeyFile, Message, Signature);
        }

        /// <summary>
        /// Only the key and message files are checked for existence. A missing signature file fails
        /// later in Read8BitStringFromFile with STATUS_FILE_READ_FAILED.
        /// </summary>
        public UInt32 VerifyRSAFileSignature(string PublicKeyFile, string FileToVerify, string SignatureFile)
        {
            if (!System.IO.File.Exists(PublicKeyFile) || !System.IO.File.Exists(FileToVerify))
            {
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, "VerifyRSAFileSignature: key or data file missing");
                return STATUS_FILE_MISSING;
            }
            if (!RsaVerifyFile(PublicKeyFile, FileToVerify, SignatureFile))
            {
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "VerifyRSAFileSignature: RsaVerifyFile failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Signs Message with SHA-1 and returns the signature as Hex8. With KeyIsEncrypted the
        /// input is raw private-key file content: Hex8 to binary, decryption with the internal
        /// password, then Hex8 to binary again. Without it, the input is already the decrypted Hex8
        /// DER that SignStream and RSASignStream pass in.
        /// </summary>
        private static byte[] RsaSignStreamWithMemKey(byte[] Hex8PrivateKey, byte[] Message, bool KeyIsEncrypted)
        {
            byte[] PrivateKey;
            if (KeyIsEncrypted)
            {
                byte[] EncryptedPrivateKey = Hex8ToBinary(Hex8PrivateKey);
                byte[] DecryptedHex8Key = MakeKeyAndDecryptData(InternalEncryptionPassword, EncryptedPrivateKey);
                if (DecryptedHex8Key == null)
                {
                    Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, string.Format(
                        "RsaSignStreamWithMemKey: MakeKeyAndDecryptData failed with status = 0x{0:X08}", LastError));
                    return null;
                }
                PrivateKey = Hex8ToBinary(DecryptedHex8Key);
                if (PrivateKey == null)
                {
                    Service.Log.Warning(Log.LogCat.Secure, eSensitivity.privateEvent, string.Format(
                        "RsaSignStreamWithMemKey: Hex8ToBinary failed with status = 0x{0:X08}", LastError));
                    return null;
                }
            }
            else
            {
                PrivateKey = Hex8ToBinary(Hex8PrivateKey);
            }
            try
            {
                using (System.Security.Cryptography.RSACryptoServiceProvider Provider =
                    new System.Security.Cryptography.RSACryptoServiceProvider(2048))
                {
                    if (!SetRsaKey(Provider, true, PrivateKey))
                    {
                        Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, string.Format(
                            "RsaSignStreamWithMemKey: SetRsaKey failed with status = +0x{0:X08}", LastError));
                        return null;
                    }
                    byte[] Signature = Provider.SignData(Message, new System.Security.Cryptography.SHA1CryptoServiceProvider());
                    return BinaryToHex8(Signature);
                }
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "RsaSignStreamWithMemKey: signing failed - ", e);
                LastError = STATUS_RSA_SIGN_FAILED;
                return null;
            }
        }

        /// <summary>
        /// Reads and decrypts the private-key file, then signs. The decrypted content is Hex8 DER,
        /// hence KeyIsEncrypted false.
        /// </summary>
        private static byte[] SignStream(string PrivateKeyFile, byte[] Message)
        {
            byte[] Hex8PrivateKey = ReadFromEncryptedFile(PrivateKeyFile);
            if (Hex8PrivateKey == null)
            {
                return null;
            }
            return RsaSignStreamWithMemKey(Hex8PrivateKey, Message, false);
        }

        /// <summary>
        /// Same steps as SignStream; RsaSignFile uses this one.
        /// </summary>
        private static byte[] RSASignStream(string PrivateKeyFile, byte[] Message)
        {
            byte[] Hex8PrivateKey = ReadFromEncryptedFile(PrivateKeyFile);
            if (Hex8PrivateKey == null)
            {
                return null;
            }
            return RsaSignStreamWithMemKey(Hex8PrivateKey, Message, false);
        }

        /// <summary>
        /// Reads the whole message file, signs it with the private-key file and writes the Hex8
        /// signature, replacing any existing signature file.
        /// </summary>
        private static bool RsaSignFile(string PrivateKeyFile, string MessageFile, string SignatureFile)
        {
            System.IO.FileStream FileReader = null;
            BinaryReader Reader = null;
            byte[] MessageData = null;
            try
            {
                FileReader = new System.IO.FileStream(MessageFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                Reader = new BinaryReader(FileReader);
                MessageData = Reader.ReadBytes((int)FileReader.Length);
            }
            catch
            {
                if (Reader != null)
                {
                    Reader.Close();
                }
                return false;
            }
            if (Reader != null)
            {
                Reader.Close();
            }

            byte[] Signature = RSASignStream(PrivateKeyFile, MessageData);
            if (Signature == null)
            {
                return false;
            }
            return Write8BitStringToFile(SignatureFile, Signature);
        }

        /// <summary>
        /// Checks that the key and message files exist, then signs. On failure the status comes
        /// from LastError.
        /// </summary>
        public UInt32 CreateRSAFileSignature(string PrivateKeyFile, string FileToSign, string SignatureFile)
        {
            if (!System.IO.File.Exists(PrivateKeyFile) || !System.IO.File.Exists(FileToSign))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "CreateRSAFileSignature: key or data file missing");
                return STATUS_FILE_MISSING;
            }
            if (!RsaSignFile(PrivateKeyFile, FileToSign, SignatureFile))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "CreateRSAFileSignature: RsaSignFile failed with status = 0x" + Convert.ToString(LastError, 16));
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Hex8PrivateKey is the content of a private-key file as CreateRSAKeys writes it, still
        /// encrypted. The result is a Hex8 signature that VerifyRSASignature accepts with the
        /// matching public key.
        /// </summary>
        public UInt32 CreateRSASignature(byte[] Hex8PrivateKey, byte[] Message, out byte[] Hex8Signature)
        {
            Hex8Signature = RsaSignStreamWithMemKey(Hex8PrivateKey, Message, true);
            if (Hex8Signature == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "CreateRSASignature: RsaSignStreamWithMemKey failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// RSA-OAEP encryption (Encrypt with true) under a Hex8 X.509 public key. With a 2048-bit
        /// key and SHA-1 OAEP the clear text can be at most 256 - 2 x 20 - 2 = 214 bytes; larger
        /// input throws and returns STATUS_RSA_ENCRYPT_FAILED.
        /// </summary>
        private static byte[] RsaEncryptStreamInMemory(byte[] Hex8PublicKey, byte[] ClearText)
        {
            byte[] PublicKey = Hex8ToBinary(Hex8PublicKey);
            if (PublicKey == null)
            {
                return null;
            }
            try
            {
                using (System.Security.Cryptography.RSACryptoServiceProvider Provider =
                    new System.Security.Cryptography.RSACryptoServiceProvider(2048))
                {
                    if (!SetRsaKey(Provider, false, PublicKey))
                    {
                        return null;
                    }
                    return Provider.Encrypt(ClearText, true);
                }
            }
            catch (Exception e)
            {
                LastError = STATUS_RSA_ENCRYPT_FAILED;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "RsaEncryptStreamInMemory: encryption failed - ", e);
                return null;
            }
        }

        /// <summary>
        /// Reads the Hex8 public-key file and encrypts with it.
        /// </summary>
        private static byte[] RsaEncryptStream(string PublicKeyFile, byte[] ClearText)
        {
            byte[] Text = Read8BitStringFromFile(PublicKeyFile);
            if (Text == null)
            {
                return null;
            }
            return RsaEncryptStreamInMemory(Text, ClearText);
        }

        /// <summary>
        /// OAEP decryption with a private key given as encrypted-file content (Hex8): decode it,
        /// decrypt it with the internal password, decode the inner Hex8, then import. Decryption
        /// errors, including a wrong key, return STATUS_RSA_DECRYPT_FAILED.
        /// </summary>
        private static byte[] RsaDecryptStreamInMemory(byte[] EncryptedHexPrivateKey, byte[] CipherText)
        {
            byte[] EncryptedPrivateKey = Hex8ToBinary(EncryptedHexPrivateKey);
            if (EncryptedPrivateKey == null)
            {
                return null;
            }
            byte[] Hex8PrivateKey = MakeKeyAndDecryptData(InternalEncryptionPassword, EncryptedPrivateKey);
            if (Hex8PrivateKey == null)
            {
                return null;
            }
            byte[] PrivateKey = Hex8ToBinary(Hex8PrivateKey);
            try
            {
                using (System.Security.Cryptography.RSACryptoServiceProvider Provider =
                    new System.Security.Cryptography.RSACryptoServiceProvider(2048))
                {
                    if (!SetRsaKey(Provider, true, PrivateKey))
                    {
                        return null;
                    }
                    return Provider.Decrypt(CipherText, true);
                }
            }
            catch (Exception e)
            {
                LastError = STATUS_RSA_DECRYPT_FAILED;
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, "RsaDecryptStreamInMemory: decryption failed - ", e);
                return null;
            }
        }

        /// <summary>
        /// The ciphertext is given as Hex8 text, as BinaryToHex produces for challenges and wrapped
        /// passwords.
        /// </summary>
        private static byte[] RsaDecryptHexStreamInMemory(byte[] EncryptedHexPrivateKey, byte[] Hex8CipherText)
        {
            byte[] BinaryCipherText = Hex8ToBinary(Hex8CipherText);
            if (BinaryCipherText == null)
            {
                return null;
            }
            return RsaDecryptStreamInMemory(EncryptedHexPrivateKey, BinaryCipherText);
        }

        /// <summary>
        /// The private key is taken from its encrypted file, and the ciphertext is given as Hex8.
        /// </summary>
        private static byte[] RsaDecryptStream(string PrivateKeyFile, byte[] Hex8CipherText)
        {
            byte[] EncryptedHexPrivateKey = Read8BitStringFromFile(PrivateKeyFile);
            if (EncryptedHexPrivateKey == null)
            {
                return null;
            }
            return RsaDecryptHexStreamInMemory(EncryptedHexPrivateKey, Hex8CipherText);
        }

        /// <summary>
        /// Hybrid encryption. A fresh random AES-256 key encrypts the data through
        /// CompressAndEncryptBlock and is itself RSA-OAEP-encrypted with the public key. Output: 4
        /// version bytes, then the key length and data length as little-endian Int32 at offsets 4
        /// and 8, bytes 12-15 not written, then the wrapped key and the encrypted block. With a
        /// 2048-bit key the wrapped key is 256 bytes, so the data starts at offset 272.
        /// </summary>
        public UInt32 EncryptWithPublicKey(string Hex16PublicKey, byte[] ClearData, out byte[] CipherText)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.publicEvent,
                "Begin EncryptWithPublicKey(...)");
            byte[] AesKey = GenerateAES256Key();
            if (AesKey == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "EncryptWithPublicKey: GenerateAES256Key failed with status = 0x{0:X08}", LastError));
                CipherText = null;
                return LastError;
            }
            // The hex key string becomes Hex8 bytes by keeping each character's low byte.
            byte[] HexPublicKey = GetLowBytesFromUnicodeString(Hex16PublicKey);
            byte[] CipherAesKey = RsaEncryptStreamInMemory(HexPublicKey, AesKey);
            if (CipherAesKey == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "EncryptWithPublicKey: RsaEncryptStreamInMemory failed with status = 0x{0:X08}", LastError));
                CipherText = null;
                return LastError;
            }

            byte[] EncryptedBlock = CompressAndEncryptBlock(AesKey, ClearData);
            if (EncryptedBlock == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "EncryptWithPublicKey: CompressAndEncryptBlock failed with status = 0x{0:X08}", LastError));
                CipherText = null;
                return LastError;
            }

            int KeySize = CipherAesKey.Length;
            int DataSize = EncryptedBlock.Length;

            CipherText = new byte[16 + KeySize + DataSize];

            Array.Copy(RSA_CRYPT_VERSION_1_BYTES, 0, CipherText, 0, 4);

            Array.Copy(Int32ToBytes(KeySize), 0, CipherText, 4, 4);

            Array.Copy(Int32ToBytes(DataSize), 0, CipherText, 8, 4);

            Array.Copy(CipherAesKey, 0, CipherText, 16, KeySize);

            Array.Copy(EncryptedBlock, 0, CipherText, 16 + KeySize, DataSize);
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// UTF-16 little-endian without a BOM; DecryptStringWithPrivateKey decodes it back.
        /// </summary>
        public UInt32 EncryptStringWithPublicKey(string Hex16PublicKey, string ClearTextString, out byte[] CipherText)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.publicEvent,
                "Begin EncryptStringWithPublicKey(...)");
            byte[] ClearText = GetUnicodeBytePairs(ClearTextString, false);
            return EncryptWithPublicKey(Hex16PublicKey, ClearText, out CipherText);
        }

        /// <summary>
        /// Checks the 16-byte header: the version, non-negative counts, and 16 + key count + data
        /// count equal to the input length exactly. It then decrypts the AES key with the private
        /// key, where Hex16PrivateKey is the hex text of an encrypted private-key file, and the
        /// data with DecryptAndDecompressBlock.
        /// </summary>
        public UInt32 DecryptWithPrivateKey(string Hex16PrivateKey, byte[] CipherText, out byte[] ClearText)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.publicEvent,
                "Begin DecryptWithPrivateKey(...)");
            if (CipherText.Length < 16)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "DecryptWithPrivateKey: bad encrypted data stream header");
                ClearText = null;
                return STATUS_DECRYPT_FAILED;
            }
            UInt32 Version = (UInt32)BytesToInt32(CipherText, 0);
            int KeyCount = BytesToInt32(CipherText, 4);
            int DataCount = BytesToInt32(CipherText, 8);
            if (Version != RSA_CRYPT_VERSION_1 || KeyCount < 0 || DataCount < 0 || 16 + KeyCount + DataCount != CipherText.Length)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "DecryptWithPrivateKey: bad encrypted data stream header");
                ClearText = null;
                return STATUS_DECRYPT_FAILED;
            }

            byte[] HexPrivateKey = GetLowBytesFromUnicodeString(Hex16PrivateKey);
            byte[] CipherAesKey = new byte[KeyCount];
            Array.Copy(CipherText, 16, CipherAesKey, 0, KeyCount);
            byte[] AesKey = RsaDecryptStreamInMemory(HexPrivateKey, CipherAesKey);
            if (AesKey == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "DecryptWithPrivateKey: RsaDecryptStreamInMemory failed with status = 0x{0:X08}", LastError));
                ClearText = null;
                return LastError;
            }
            byte[] EncryptedData = new byte[DataCount];
            Array.Copy(CipherText, 16 + KeyCount, EncryptedData, 0, DataCount);
            ClearText = DecryptAndDecompressBlock(AesKey, EncryptedData);
            if (ClearText == null)
            {
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        public UInt32 DecryptStringWithPrivateKey(string Hex16PrivateKey, byte[] CipherText, out string ClearTextString)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.publicEvent,
                "Begin DecryptStringWithPrivateKey(...)");
            byte[] ClearText;
            UInt32 stat = DecryptWithPrivateKey(Hex16PrivateKey, CipherText, out ClearText);
            if (stat != DALTALIXStatus.ZESM_STATUS_OK)
            {
                ClearTextString = null;
                return stat;
            }
            // No trailing-NUL removal: the clear text came from a string that had no terminator
            // added.
            ClearTextString = MakeUnicodeStringFromBytePairs(ClearText, 0, false);
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// 16 random bytes for challenges and decoy responses; on failure null with
        /// STATUS_RNG_FAILED.
        /// </summary>
        private static byte[] GenerateNonce()
        {
            try
            {
                RNGCryptoServiceProvider Rng = new RNGCryptoServiceProvider();
                byte[] Nonce = new byte[16];
                Rng.GetBytes(Nonce);
                return Nonce;
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "GenerateNonce: generation failed - ", e);
                LastError = STATUS_RNG_FAILED;
                return null;
            }
        }

        /// <summary>
        /// The plaintext is the nonce twice plus a zero byte (33 bytes). The expected response is
        /// Base64 of its SHA-1, and the challenge is the uppercase hex of its RSA-OAEP encryption
        /// under the public-key file. GetResponseFromChallenge recomputes the same hash after
        /// decrypting with the private key.
        /// </summary>
        private static string GenerateChallenge(string PublicKeyFile, out string ExpectedResponse)
        {
            byte[] Nonce = GenerateNonce();
            byte[] PText = new byte[CHALL_P_TEXT_SIZE];
            Array.Copy(Nonce, PText, 16);
            Array.Copy(Nonce, 0, PText, 16, 16);
            PText[32] = 0;
            byte[] Hash = HashBuf(PText, 0, PText.Length);
            if (Hash == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "GenerateChallenge: hash computation failed");
                ExpectedResponse = null;
                return null;
            }
            ExpectedResponse = Convert.ToBase64String(Hash);
            byte[] Challenge = RsaEncryptStream(PublicKeyFile, PText);
            if (Challenge == null)
            {
                ExpectedResponse = null;
                return null;
            }
            string HexChallenge = Net2.BinaryToHex(Challenge);
            return HexChallenge;
        }

        /// <summary>
        /// Returns the challenge to send and the response to expect. The caller compares Response
        /// with what GetResponseFromChallenge produces for that challenge.
        /// </summary>
        public UInt32 CreateChallengeResponse(string PublicKeyFile, out string Challenge, out string Response)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, string.Format(
                "Begin CreateChallengeResponse(\"{0}\").", PublicKeyFile));
            Challenge = null;
            Response = null;
            if (!System.IO.File.Exists(PublicKeyFile))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "CreateChallengeResponse: public key file missing");
                return STATUS_FILE_MISSING;
            }

            Challenge = GenerateChallenge(PublicKeyFile, out Response);
            if (Challenge == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "CreateChallengeResponse: GenerateChallenge failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, string.Format(
                "End CreateChallengeResponse. Challenge = \"{0}\"", Challenge));
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Decrypts the hex challenge with the private-key file. A 33-byte plaintext whose halves
        /// match is hashed, giving the expected response. Any other plaintext gives the hash of a
        /// fresh random nonce, so the call still succeeds but yields a response unrelated to the
        /// challenge.
        /// </summary>
        private static byte[] ChallengeResponse(string PrivateKeyFile, string Challenge)
        {
            byte[] ChallengeData = GetLowBytesFromUnicodeString(Challenge);
            byte[] PText = RsaDecryptStream(PrivateKeyFile, ChallengeData);
            if (PText == null)
            {
                return null;
            }
            byte[] Response;
            if (PText.Length == CHALL_P_TEXT_SIZE && CompareBytes(PText, 0, PText, 16, 16))
            {
                Response = HashBuf(PText, 0, PText.Length);
                if (Response == null)
                {
                    Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "ChallengeResponse: hash computation failed");
                    return null;
                }
            }
            else
            {
                byte[] Nonce = GenerateNonce();
                Response = HashBuf(Nonce, 0, Nonce.Length);
                if (Response == null)
                {
                    return null;
                }
            }
            return Response;
        }

        /// <summary>
        /// Base64 of the 20-byte response, the same encoding as ExpectedResponse in
        /// GenerateChallenge.
        /// </summary>
        public UInt32 GetResponseFromChallenge(string PrivateKeyFile, string Challenge, out string Response)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, string.Format(
                "Begin GetResponseFromChallenge(\"{0}\").", Challenge));
            Response = null;
            if (!System.IO.File.Exists(PrivateKeyFile))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "GetResponseFromChallenge: private key file missing");
                return STATUS_FILE_MISSING;
            }
            byte[] ResponseData = ChallengeResponse(PrivateKeyFile, Challenge);
            if (ResponseData == null)
            {
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "GetResponseFromChallenge: ChallengeResponse failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            Response = Convert.ToBase64String(ResponseData);
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, string.Format(
                "End GetResponseFromChallenge. Response = \"{0}\".", Response));
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Maps a 5-bit value to a symbol: 0-9 as digits and 10-31 as 'A' to 'V'. Binary5Bits maps
        /// them back.
        /// </summary>
        private static char Readable5Bits(UInt32 Value)
        {
            Value &= 0x1F;
            if (Value < 10)
            {
                return (char)(Value + '0');
            }
            else
            {
                return (char)(Value + 'A' - 10);
            }
        }

        /// <summary>
        /// Encodes Src as 5-bit symbols, most significant bits first, producing ceil(bits / 5)
        /// symbols: 5 bytes give 8 symbols and 100 bytes give 160. When the bit count is not a
        /// multiple of 5, the last symbol holds the leftover bits in its low end.
        /// </summary>
        private static string MakeReadableString(byte[] Src)
        {
            UInt32 Bits = 0;
            UInt32 Valid = 0;
            string B = "";
            int Len = (Src.Length * 8 + 4) / 5;
            int Source = 0;
            int Count = 0;

            while (Count < Len)
            {
                if (Source < Src.Length && Valid < 5)
                {
                    Bits <<= 8;
                    Bits |= Src[Source++];
                    Valid += 8;
                }
                do
                {
                    if (Valid == 5)
                    {
                        B = B + Readable5Bits(Bits);
                        Count++;
                        Valid -= 5;
                    }
                    else
                        if (Valid > 5)
                        {
                            B = B + Readable5Bits(Bits >> (int)(Valid - 5));
                            Count++;
                            Valid -= 5;
                        }
                        else
                        {
                            // Final partial symbol, when fewer than 5 bits remain after the input
                            // is used up: only the Valid remaining bits, masked.
                            B = B + Readable5Bits(Bits & (UInt32)(0x1F >> (int)(5 - Valid)));
                            Count++;
                            Valid = 0;
                        }
                } while (Valid >= 5 && Count < Src.Length);
            }
            return B;
        }

        /// <summary>
        /// License generation. The UTF-16 text separator, expiration, separator, name, separator,
        /// NUL is encrypted under the key from the registration string, padded to a multiple of 5
        /// bytes and written as 5-bit symbols. The random IV makes every call's license different,
        /// while all of them decode to the same fields. Null or empty arguments throw
        /// ArgumentException.
        /// </summary>
        public UInt32 GenerateLicense(string ExpireDate, string Name, out string License)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, string.Format(
                "Begin GenerateLicense(\"{0}\",\"{1}\").", ExpireDate, Name));
            if (String.IsNullOrEmpty(ExpireDate) || String.IsNullOrEmpty(Name))
            {
                License = null;
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, "GenerateLicense: null or empty argument");
                throw new ArgumentException("null or empty argument");
            }
            byte[] RegistrationByteArray = MakeRegistrationByteArray();
            if (RegistrationByteArray == null)
            {
                License = null;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "GenerateLicense: MakeRegistrationByteArray failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            // The final NUL character is encrypted too and appears in the text GetLicenseData
            // decodes.
            string TempCL = OldSeparator + ExpireDate + OldSeparator + Name + OldSeparator + '\0';
            // The 64 registration bytes, read as 32 UTF-16 characters, form the encryption
            // password.
            string RegistrationString = MakeUnicodeStringFromBytePairs(RegistrationByteArray, 0, false);
            byte[] Buffer = GetUnicodeBytePairs(TempCL, false);
            byte[] Buffer2 = MakeKeyAndEncryptData(RegistrationString, Buffer);
            if (Buffer2 == null)
            {
                License = null;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "GenerateLicense: MakeKeyAndEncryptData failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            int BufferSize = Buffer2.Length;
            // NOTE: Buffer size round-up algorithm gets a one-byte pad if
            // the byte length is mod-5 == 0 so we can pad the key with 1
            // to 5 bytes. Otherwise we could not pad when the buffer was
            // a multiple of 40 bits long.
            int EncLen = BufferSize + (5 - BufferSize % 5);
            byte[] EncodeBuf = new byte[EncLen];

            // Insert the encrypted key into the staging buffer for conversion
            // to Base32 text.
            Array.Copy(Buffer2, EncodeBuf, BufferSize);

            // Install the preamble byte of the overflow random data block.
            int ExtraCount = EncLen - BufferSize;
            if (ExtraCount > 1)
            {
                RNGCryptoServiceProvider Rng = new RNGCryptoServiceProvider();
                byte[] ExtraBytes = new byte[ExtraCount - 1];
                Rng.GetBytes(ExtraBytes);
                // Copy the random bytes into the staging buffer.
                Array.Copy(ExtraBytes, 0, EncodeBuf, BufferSize, ExtraCount - 1);
            }

            // Install the converted key data in the output string as an ASCII string.
            EncodeBuf[EncLen - 1] = (byte)ExtraCount;
            License = MakeReadableString(EncodeBuf);
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, string.Format(
                "End GenerateLicense. License = \"{0}\".", License));
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// Decodes a license made by GenerateLicense: symbols to bytes, the pad count from the last
        /// byte (which must be 1 to 5), decryption with the registration-string key, then a split
        /// of the UTF-16 text on the separator. A null or empty License returns STATUS_INVALID_ARG.
        /// Once decoding begins, a failure leaves Name and Expiration null.
        /// </summary>
        public UInt32 GetLicenseData(string License, out string Name, out string Expiration)
        {
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, string.Format(
                "Begin GetLicenseData(\"{0}\").", License));
            Name = String.Empty;
            Expiration = String.Empty;
            if (String.IsNullOrEmpty(License))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "GetLicenseData: license string is empty");
                return STATUS_INVALID_ARG;
            }
            try
            {
                int LicLen = License.Length;
                // KeyLen rounds up while ReadableStringToBinary rounds down; they agree when the
                // symbol count is a multiple of 8, as it is for licenses from GenerateLicense.
                // Otherwise EncKey[KeyLen - 1] is out of range, and the catch returns
                // STATUS_DECRYPT_FAILED.
                int KeyLen = (LicLen * 5 + 7) / 8;
                byte[] EncKey = ReadableStringToBinary(License);
                byte[] RegistrationByteArray = MakeRegistrationByteArray();
                Expiration = null;
                Name = null;
                int ExtraCount = EncKey[KeyLen - 1];
                if (ExtraCount > 5 || ExtraCount < 1)
                {
                    Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, "GetLicenseData: incorrect outer padding value");
                    return STATUS_BAD_PADDING;
                }
                int SaveTran = KeyLen - ExtraCount;
                byte[] KeyData = new byte[SaveTran];
                Array.Copy(EncKey, 0, KeyData, 0, SaveTran);
                string RegistrationString = MakeUnicodeStringFromBytePairs(RegistrationByteArray, 0, false);
                byte[] Clear = MakeKeyAndDecryptData(RegistrationString, KeyData);
                if (Clear == null)
                {
                    return LastError;
                }
                // The decoded text keeps its trailing NUL; only the separator positions matter
                // here.
                string DColon = MakeUnicodeStringFromBytePairs(Clear, 0, false);
                if (DColon.Substring(0, OldSeparator.Length) != OldSeparator)
                {
                    Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, "GetLicenseData: bad field separator in license");
                    return STATUS_INVALID_LICENSE;
                }
                int index = DColon.IndexOf(OldSeparator, OldSeparator.Length);
                if (index < 0)
                {
                    Service.Log.Warning(Log.LogCat.Secure, eSensitivity.publicEvent, "GetLicenseData: missing field separator in license");
                    return STATUS_DECRYPT_FAILED;
                }
                // Expiration is the text between the first and second separators.
                Expiration = DColon.Substring(OldSeparator.Length, index - OldSeparator.Length);
                // The name starts after two separators and the expiration: with a 7-character
                // separator and an 8-character expiration, at index 22.
                int Start = OldSeparator.Length * 2 + Expiration.Length;
                index = DColon.IndexOf(OldSeparator, Start);
                if (index < 0)
                {
                    Service.Log.Warning(Log.LogCat.Secure, eSensitivity.publicEvent, "GetLicenseData: missing field separator in license");
                    return STATUS_DECRYPT_FAILED;
                }
                Name = DColon.Substring(Start, index - Start);
            }
            catch (Exception e)
            {
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, "GetLicenseData: failed - ", e);
                return STATUS_DECRYPT_FAILED;
            }
            Service.Log.Debug(Log.LogCat.Secure, eSensitivity.privateEvent, string.Format(
                "End GetLicenseData. Name = \"{0}\"; Expiration = \"{1}\".", Name, Expiration));
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        /// <summary>
        /// A null Password selects the registration string and forces WrapPassword true, so the
        /// password is stored RSA-wrapped in the record. Any other value, including an empty
        /// string, is returned unchanged with WrapPassword as given.
        /// </summary>
        private static string GetPassword(string Password, ref bool WrapPassword)
        {
            if (Password == null)
            {
                byte[] RegistrationByteArray = MakeRegistrationByteArray();
                if (RegistrationByteArray == null)
                {
                    return null;
                }
                WrapPassword = true;
                Password = MakeUnicodeStringFromBytePairs(RegistrationByteArray, 0, false);
            }
            return Password;
        }

        /// <summary>
        /// Appends one record to a diagnostic file: the 4 version bytes on the first block; a flags
        /// byte; when wrapping, the little-endian Int32 hex length and the hex of the
        /// RSA-OAEP-encrypted password; then the little-endian Int32 block length and the
        /// MakeKeyAndEncryptData block. With OutputStream null it opens DestFile itself, creating
        /// it for the first block and appending otherwise, and closes it; a caller's stream is left
        /// open.
        /// </summary>
        private static bool EncryptBufferToFile(BinaryWriter OutputStream, bool FirstBlock, string Password, bool WrapPassword, string DestFile, byte[] Hex8PublicKey, byte[] ClearText)
        {
            string UsePassword = GetPassword(Password, ref WrapPassword);
            if (UsePassword == null)
            {
                return false;
            }
            byte[] EncryptedData = MakeKeyAndEncryptData(UsePassword, ClearText);
            if (EncryptedData == null)
            {
                return false;
            }
            string EncryptedKey = null;
            if (WrapPassword)
            {
                // The added NUL lets Decrypt's trailing-NUL removal recover the password exactly.
                // A 32-character registration string becomes 66 bytes; with a 2048-bit key OAEP
                // allows at most 214 bytes, so passwords of up to 106 characters can be wrapped.
                byte[] ClearKey = GetUnicodeBytePairs(UsePassword + '\0', false);
                byte[] CipherKey = RsaEncryptStreamInMemory(Hex8PublicKey, ClearKey);
                if (CipherKey == null)
                {
                    return false;
                }
                // Stored as hex text, which Decrypt hands to RsaDecryptHexStreamInMemory.
                EncryptedKey = BinaryToHex(CipherKey);
            }

            BinaryWriter DestinationWriter = OutputStream;
            if (DestinationWriter == null)
            {
                try
                {
                    var FileWriter = new System.IO.FileStream(DestFile, FirstBlock ? System.IO.FileMode.Create : System.IO.FileMode.Append);
                    DestinationWriter = new BinaryWriter(FileWriter);
                }
                catch (Exception e)
                {
                    Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "EncryptBufferToFile: open file failed - ", e);
                    LastError = STATUS_FILE_OPEN_FAILED;
                    return false;
                }
            }

            try
            {
                if (FirstBlock)
                {
                    // Write decryption signature if this is the first block.
                    DestinationWriter.Write(DIAG_CRYPT_VERSION_1_BYTES);
                    FirstBlock = false;
                }

                // Write the wrapped password (not the standard one, and already hex encoded as ASCII text):
                //    Write length of encrypted password, in bytes.
                //    Write the encrypted, encrypted password

                // Keep the lowest bit clear for use-standard-password

                int Ticks = System.Environment.TickCount;
                byte[] Flags = new byte[1];
                // Bits 1-7 come from the tick count and vary between records. Bit 0, cleared by
                // the shift, is set only when a wrapped password follows, and it is the only bit
                // Decrypt tests.
                Flags[0] = (byte)(Ticks << 1);
                if (WrapPassword)
                {
                    Flags[0] |= 0x01;
                }
                DestinationWriter.Write(Flags);
                if (WrapPassword)
                {
                    // The length counts hex characters, which equal bytes after
                    // GetLowBytesFromUnicodeString.
                    DestinationWriter.Write(Int32ToBytes(EncryptedKey.Length));
                    byte[] LowBytes = GetLowBytesFromUnicodeString(EncryptedKey);
                    DestinationWriter.Write(LowBytes);
                }

                // Write the length of the buffer, and ciphertext of the buffer, in binary
                DestinationWriter.Write(Int32ToBytes(EncryptedData.Length));
                DestinationWriter.Write(EncryptedData);

                // Only a writer opened here is closed. Encrypt passes its own stream and closes it
                // after the last record.
                if (OutputStream == null)
                {
                    DestinationWriter.Close();
                }
            }
            catch (Exception e)
            {
                LastError = STATUS_FILE_WRITE_FAILED;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.privateEvent, "EncryptBufferToFile: write failed - ", e);
                if (OutputStream == null)
                {
                    try { DestinationWriter.Close(); } catch { }
                }
                return false;
            }
            return true;
        }

        /////////////////////////////////////////////////////
        //////// File Encryption functions below ////////
        /////////////////////////////////////////////////////


        public UInt32 Write(string File, string Password, string Text)
        {
            // Encrypts Text as UTF-16 with a BOM under the key from Password and writes the block
            // as the whole file, with no version header; Read is the inverse. A null Text throws
            // inside the try and returns STATUS_WRITE_FAILED.
            if (string.IsNullOrEmpty(File))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "Write: missing file name");
                throw new ArgumentException("null or empty argument");
            }
            if (string.IsNullOrEmpty(Password))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "Write: missing password");
                throw new ArgumentException("null or empty argument");
            }
            System.IO.FileStream FileWriter = null;
            try
            {
                byte[] Unicode = GetUnicodeBytePairs(Text, true);
                if (Unicode == null)
                {
                    Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                        "Write: GetUnicodeBytePairs failed with status = 0x{0:X08}", LastError));
                    return LastError;
                }
                byte[] Encrypted = MakeKeyAndEncryptData(Password, Unicode);
                if (Encrypted == null)
                {
                    Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "Write: MakeKeyAndEncryptData failed");
                    return LastError;
                }
                FileWriter = new System.IO.FileStream(File, System.IO.FileMode.Create);
                BinaryWriter Writer = new BinaryWriter(FileWriter);
                Writer.Write(Encrypted);
                Writer.Close();
            }
            catch (Exception e)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "Write: write failed - ", e);
                if (FileWriter != null)
                {
                    try { FileWriter.Close(); } catch { }
                }
                return STATUS_WRITE_FAILED;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        public UInt32 Encrypt(string Password, bool WrapPassword, string SrcFileName, string PublicKey, string DestFileName)
        {
            if (string.IsNullOrEmpty(SrcFileName))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "Encrypt: missing source file name");
                throw new ArgumentException("null or empty argument");
            }
            if (string.IsNullOrEmpty(DestFileName))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "Encrypt: missing destination file name");
                throw new ArgumentException("null or empty argument");
            }
            string UsePassword = GetPassword(Password, ref WrapPassword);
            if (UsePassword == null)
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "Encrypt: GetPassword failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            byte[] Hex8PublicKey = GetLowBytesFromUnicodeString(PublicKey);
            System.IO.FileStream FileReader = null;
            BinaryReader InputStream = null;
            System.IO.FileStream FileWriter = null;
            BinaryWriter OutputStream = null;
            try
            {
                FileReader = new System.IO.FileStream(SrcFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                InputStream = new BinaryReader(FileReader);
                FileWriter = new System.IO.FileStream(DestFileName, System.IO.FileMode.Create);
                OutputStream = new BinaryWriter(FileWriter);
                bool First = true;
                while (true)
                {
                    byte[] ClearBuffer = InputStream.ReadBytes(1024 * 384);
                    if (ClearBuffer.Length == 0)
                    {
                        break;
                    }
                    if (!EncryptBufferToFile(OutputStream, First, UsePassword, WrapPassword, DestFileName, Hex8PublicKey, ClearBuffer))
                    {
                        OutputStream.Close();
                        InputStream.Close();
                        Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                            "Encrypt: EncryptBufferToFile failed with status = 0x{0:X08}", LastError));
                        return LastError;
                    }
                    First = false;
                    WrapPassword = false;
                }
                OutputStream.Close();
                InputStream.Close();
                return DALTALIXStatus.ZESM_STATUS_OK;
            }
            catch (Exception e)
            {
                if (OutputStream != null)
                {
                    OutputStream.Close();
                }
                if (InputStream != null)
                {
                    InputStream.Close();
                }
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "Encrypt: write failed - ", e);
                return STATUS_WRITE_FAILED;
            }
        }

        public UInt32 Read(string File, string Password, out string Text)
        {
            if (string.IsNullOrEmpty(File))
            {
                Text = null;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "Read: missing file name");
                throw new ArgumentException("null or empty argument");
            }
            if (string.IsNullOrEmpty(Password))
            {
                Text = null;
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "Read: missing password");
                throw new ArgumentException("null or empty argument");
            }
            int FileLen;
            byte[] Encrypted;
            BinaryReader Reader = null;
            try
            {
                var FileReader = new System.IO.FileStream(File, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                Reader = new BinaryReader(FileReader);
                FileLen = (int)FileReader.Length;
                Encrypted = Reader.ReadBytes(FileLen);
                Reader.Close();
            }
            catch (Exception e)
            {
                Text = null;
                if (Reader != null)
                {
                    Reader.Close();
                }
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, "Read: read failed - ", e);
                return STATUS_READ_FAILED;
            }
            byte[] Unicode = MakeKeyAndDecryptData(Password, Encrypted);
            if (Unicode == null)
            {
                Text = null;
                Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "Read: MakeKeyAndDecryptData failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            if (Unicode.Length >= 2 && Unicode[0] == 0xFF && Unicode[1] == 0xFE)
            {
                Text = MakeUnicodeStringFromBytePairs(Unicode, 2, true);
            }
            else
            {
                if (Unicode.Length >= 2 && Unicode[1] == 0)
                {
                    Text = MakeUnicodeStringFromBytePairs(Unicode, 0, true);
                }
                else
                {
                    Text = System.Text.Encoding.ASCII.GetString(Unicode);
                }
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        public UInt32 WriteEncrypted(bool FirstBlock, string Password, bool WrapPassword, string DestFileName, string HexPublicKey, byte[] Data)
        {
            if (string.IsNullOrEmpty(DestFileName))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "WriteEncrypted: missing destination file name");
                throw new ArgumentException("null or empty argument");
            }
            if (string.IsNullOrEmpty(HexPublicKey))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "WriteEncrypted: missing source file name");
                throw new ArgumentException("null or empty argument");
            }
            byte[] Hex8PublicKey = GetLowBytesFromUnicodeString(HexPublicKey);
            if (!EncryptBufferToFile(null, FirstBlock, Password, WrapPassword, DestFileName, Hex8PublicKey, Data))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                    "WriteEncrypted: EncryptBufferToFile failed with status = 0x{0:X08}", LastError));
                return LastError;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        public UInt32 WriteEncrypted(bool FirstBlock, string Password, bool WrapPassword, string DestFileName, string PublicKey, string Text)
        {
            byte[] Unicode;
            if (Text.Length == 0 || Text[0] != UNICODE_BOM)
            {
                Unicode = GetUnicodeBytePairs(Text, true);
            }
            else
            {
                Unicode = GetUnicodeBytePairs(Text, false);
            }
            return WriteEncrypted(FirstBlock, Password, WrapPassword, DestFileName, PublicKey, Unicode);
        }

        public UInt32 Encrypt(string Password, bool WrapPassword, string SrcFileName, string DestFileName)
        {
            byte[] PublicKeyBytes = (byte[])ResourceMgmt.GetObject("Public_Key");
            string PublicKeyText = MakeUnicodeStringFromLowBytes(PublicKeyBytes);
            return Encrypt(Password, WrapPassword, SrcFileName, PublicKeyText, DestFileName);
        }

        public UInt32 Decrypt(string Password, string SrcFileName, string HexEncryptedPrivateKey, string DestFileName)
        {
            if (string.IsNullOrEmpty(SrcFileName))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "Decrypt: missing source file name");
                throw new ArgumentException("null or empty argument");
            }
            if (string.IsNullOrEmpty(HexEncryptedPrivateKey))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "Decrypt: missing private key");
                throw new ArgumentException("null or empty argument");
            }
            if (string.IsNullOrEmpty(DestFileName))
            {
                Service.Log.Error(Log.LogCat.Secure, eSensitivity.publicEvent, "Decrypt: missing destination file name");
                throw new ArgumentException("null or empty argument");
            }
            byte[] Hex8PrivateKey = null;
            if (HexEncryptedPrivateKey != null)
            {
                Hex8PrivateKey = GetLowBytesFromUnicodeString(HexEncryptedPrivateKey);
            }
            System.IO.FileStream FileReader;
            BinaryReader InputStream = null;
            System.IO.FileStream FileWriter;
            BinaryWriter OutputStream = null;
            try
            {
                FileReader = new System.IO.FileStream(SrcFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                InputStream = new BinaryReader(FileReader);
                UInt32 Version = InputStream.ReadUInt32();
                if (Version != DIAG_CRYPT_VERSION_1)
                {
                    InputStream.Close();
                    return STATUS_INVALID_DIAG_VERSION;
                }
                FileWriter = new System.IO.FileStream(DestFileName, System.IO.FileMode.Create);
                OutputStream = new BinaryWriter(FileWriter);
                bool First = true;

                while (true)
                {
                    byte Flags;
                    try
                    {
                        Flags = InputStream.ReadByte();
                    }
                    catch (Exception e1)
                    {
                        if (First)
                        {
                            OutputStream.Close();
                            InputStream.Close();
                            Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, "Decrypt: read failed - ", e1);
                            return STATUS_DIAG_READ_FAILED;
                        }
                        break;
                    }

                    First = false;
                    if ((Flags & 1) != 0)
                    {
                        int EncryptedLen = InputStream.ReadInt32();
                        if (EncryptedLen > DIAG_FILE_WRAPPED_KEY_SIZE)
                        {
                            OutputStream.Close();
                            InputStream.Close();
                            Service.Log.Info(Log.LogCat.Secure, eSensitivity.publicEvent, "Decrypt: bad encrypted password length");
                            return STATUS_DIAG_READ_FAILED;
                        }

                        byte[] HexBuff = InputStream.ReadBytes(EncryptedLen);
                        byte[] Clear = RsaDecryptHexStreamInMemory(Hex8PrivateKey, HexBuff);
                        if (Clear == null)
                        {
                            OutputStream.Close();
                            InputStream.Close();
                            Service.Log.Warning(Log.LogCat.Secure, eSensitivity.publicEvent, string.Format(
                                "Decrypt: RsaDecryptStreamInMemory failed with status = 0x{0:X08}", LastError));
                            return STATUS_DECRYPT_FAILED;
                        }
                        Password = MakeUnicodeStringFromBytePairs(Clear, 0, true);
                    }

                    int BlockLen = InputStream.ReadInt32();
                    if (BlockLen == 0)
                    {
                        OutputStream.Close();
                        InputStream.Close();
                        Service.Log.Warning(Log.LogCat.Secure, eSensitivity.publicEvent, "Decrypt: bad block length");
                        return STATUS_DIAG_READ_FAILED;
                    }

                    byte[] EncryptedBlock = InputStream.ReadBytes(BlockLen);
                    byte[] ClearBlock = MakeKeyAndDecryptData(Password, EncryptedBlock);
                    if (ClearBlock == null)
                    {
                        OutputStream.Close();
                        InputStream.Close();
                        Service.Log.Warning(Log.LogCat.Secure, eSensitivity.publicEvent, "Decrypt: MakeKeyAndDecryptData failed with status = 0x" + Convert.ToString(LastError, 16));
                        return LastError;
                    }

                    OutputStream.Write(ClearBlock);
                }
                OutputStream.Close();
                InputStream.Close();
            }
            catch (Exception e)
            {
                if (OutputStream != null)
                {
                    OutputStream.Close();
                }
                if (InputStream != null)
                {
                    InputStream.Close();
                }
                Service.Log.Warning(Log.LogCat.Secure, eSensitivity.publicEvent, "Decrypt: read or write failed - ", e);
                return STATUS_DIAG_READ_FAILED;
            }
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        public UInt32 WriteWithPublicKey(string File, string Text)
        {
            byte[] PublicKeyBytes = (byte[])ResourceMgmt.GetObject("Public_Key");
            string PublicKeyText = MakeUnicodeStringFromLowBytes(PublicKeyBytes);
            return WriteEncrypted(true, null, true, File, PublicKeyText, Text);
        }

        public UInt32 WriteWithPublicKey(string File, byte[] Data)
        {
            byte[] PublicKeyBytes = (byte[])ResourceMgmt.GetObject("Public_Key");
            string PublicKeyText = MakeUnicodeStringFromLowBytes(PublicKeyBytes);
            return WriteEncrypted(true, null, true, File, PublicKeyText, Data);
        }

        /////////////////////////////////////////////////
        //////// Secureui interface implementation ////////
        /////////////////////////////////////////////////

        private static void UuidCreate(ref RawGUID Uuid)
        {
            RNGCryptoServiceProvider Rng = new RNGCryptoServiceProvider();
            byte[] Bytes = new byte[8];
            Rng.GetBytes(Bytes);
            Uuid.Data1 = (uint)((Bytes[0] << 24) | (Bytes[1] << 16) | (Bytes[2] << 8) | Bytes[3]);
            Uuid.Data2 = (ushort)((Bytes[4] << 8) | Bytes[5]);
            Uuid.Data3 = (ushort)((Bytes[6] << 8) | Bytes[7]);
            Rng.GetBytes(Uuid.Data4);
        }

        private static IntPtr Authenticate(IntPtr GuidPtr, ref UInt32 Hash)
        {
            byte[] buffer = new byte[SHA1_BLOCK_BYTES];
            Hash = 0;
            RawGUID g;

            for (int i = 0; i < UUID_CNT; ++i)
            {
                DALTALIX.Primitives.Conversion.IntPtrToBytes(GuidPtr, SHA1_BLOCK_BYTES, i * 16, 16, buffer);
                g = (RawGUID)LFS.Raw.RawDeserialize(buffer, 0, typeof(RawGUID));

                Hash += g.Data1;
                Hash += g.Data2;
                Hash += g.Data3;
                Hash += g.Data4[0];
                Hash += g.Data4[1];
                Hash += g.Data4[2];
                Hash += g.Data4[3];
                Hash += g.Data4[4];
                Hash += g.Data4[5];
                Hash += g.Data4[6];
                Hash += g.Data4[7];
            }
            return IntPtr.Zero;
        }

        /////////////////////////////////////////////////
        //////// ISecure wrapper implementation ////////
        /////////////////////////////////////////////////

        public UInt32 Init(int WhichLibrary, out string Message)
        {
            Message = null;
           return DALTALIXStatus.ZESM_STATUS_OK;
        }

        public UInt32 Init(out string Message, out ISecure SecureInterface, out ISecureFile FileInterface)
        {
            SecureInterface = null;
            FileInterface = null;
            if (!Auth.CommonModule.Instance.IsAuthenticated())
            {
                throw new ArgumentException("Secure: Common Module is not authenticated");
            }
            Message = "";
            SecureInterface = this;
            FileInterface = this;
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        public UInt32 Shutdown()
        {
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        public UInt32 LibraryVersion(out string verString, out string serialNumber)
        {
            verString = "3.5";
            serialNumber = "1";
            return DALTALIXStatus.ZESM_STATUS_OK;
        }

        public string[] AppFileList()
        {
            return null;
        }

        public string[] DependentAppFileList()
        {
            return null;
        }

        public string[] DependentOSFileList()
        {
            return null;
        }

        private class UnsignedVariablePrecisionInteger
        {
            private byte[] m_Int { get; set; }

            public UnsignedVariablePrecisionInteger()
            {
                m_Int = new byte[1];
                m_Int[0] = 0;
            }

            public UnsignedVariablePrecisionInteger(byte[] Bytes)
            {
                m_Int = Bytes;
            }

            public UnsignedVariablePrecisionInteger(byte[] Bytes, int Pos, int Len)
            {
                m_Int = new byte[Len];
                Array.Copy(Bytes, Pos, m_Int, 0, Len);
            }

            public static UnsignedVariablePrecisionInteger operator --(UnsignedVariablePrecisionInteger Operand)
            {
                for (int n = Operand.m_Int.Length - 1; n >= 0; n--)
                {
                    byte Previous = Operand.m_Int[n];
                    Operand.m_Int[n]--;
                    if (Previous != 0)
                    {
                        break;
                    }
                }
                return Operand;
            }

            public static UnsignedVariablePrecisionInteger operator ++(UnsignedVariablePrecisionInteger Operand)
            {
                for (int n = Operand.m_Int.Length - 1; n >= 0; n--)
                {
                    Operand.m_Int[n]++;
                    if (Operand.m_Int[n] != 0)
                    {
                        break;
                    }
                }
                return Operand;
            }

            public static UnsignedVariablePrecisionInteger operator +(UnsignedVariablePrecisionInteger Left, UnsignedVariablePrecisionInteger Right)
            {
                byte[] Result = new byte[Left.m_Int.Length];
                if (Left.m_Int.Length == Right.m_Int.Length)
                {
                    ushort Carry = 0;
                    for (int n = Left.m_Int.Length - 1; n >= 0; n--)
                    {
                        ushort Sum = (ushort)(Left.m_Int[n] + Right.m_Int[n] + Carry);
                        Result[n] = (byte)Sum;
                        Carry = (ushort)(Sum >> 8);
                    }
                }
                return new UnsignedVariablePrecisionInteger(Result);
            }

            public byte[] Extract()
            {
                return m_Int;
            }

            public void Encode(byte[] Bytes, int Pos)
            {
                Array.Copy(m_Int, 0, Bytes, Pos, m_Int.Length);
            }

            public void CopyTo(UnsignedVariablePrecisionInteger Right)
            {
                Right.m_Int = m_Int;
            }
        }
    }
}
