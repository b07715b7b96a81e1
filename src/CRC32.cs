using System;

/// <summary>
/// Summary description for CRC32.
/// </summary>
class CRC32
{
    static uint [] CRCTable = new uint[256];
    const uint QUOTIENT = 0x04c11db7;   // AUTODIN II, Ethernet, & FDDI

    private static uint ByteSwap4(uint Data)
    {
        // Reverses byte order, for example 0x11223344 becomes 0x44332211.
        uint Res = ((Data & 0x00ff00ff) << 8) | ((Data & 0xff00ff00) >> 8);
        return (Res << 16) | (Res >> 16);
    }

    public static void InitializeCRCTable()
    {
        uint srg;
        for (uint I = 0; I < 256; ++I) {
            srg = I << 24;	// Shift Register (32 bits)
            for (uint j = 0; j < 8; ++j)
            {
                if ((srg & 0x80000000) != 0)	// when a one reaches x32 coef., subtract the poly
                    srg = (srg << 1) ^ CRC32.QUOTIENT;
                else
                    srg = (srg << 1);		// else, just keep shifting
            }
            CRCTable[I] = ByteSwap4(srg);
        }
    }

    /// <summary>
    /// Calculate the checksum of a chunk of data.
    /// </summary>
    /// <param name="Data">The chunk of data.</param>
    /// <param name="Length">Length of the chunk.  Must be a multiple of 4.</param>
    /// <returns>CRC32 value.</returns>
    public static uint CRC(byte[] Data, int Length) {
        
        // Entry 255 is nonzero once built, so the table is filled lazily on the first call.
        if (CRC32.CRCTable[255] == 0) {
            CRC32.InitializeCRCTable();
        }

        if (Length % 4 != 0) {
            throw new System.ArgumentException("CRC-32 calculation requires data length to be a multiple of 4 bytes");
        }

        uint b;
        // Data must hold at least 4 bytes even when Length is 0. Words are read in host byte
        // order.
        b = ~BitConverter.ToUInt32(Data,0);

        // Each pass pushes the running value through the table four times, then XORs in the next
        // word. The last word is XORed in but never shifted.
        for (int i = 4; i < Length; i += 4)
        {
            // Shift 4 bytes through CRCTable
            b = CRCTable[(b & 0xff)] ^ (b >> 8);
            b = CRCTable[(b & 0xff)] ^ (b >> 8);
            b = CRCTable[(b & 0xff)] ^ (b >> 8);
            b = CRCTable[(b & 0xff)] ^ (b >> 8);

            // Trace around segment ending at 262144
            uint intermediate=0x3F000;
            if((Length > 1048576) && (i >= intermediate) && (i <= (intermediate+0x1000)) ) {
                System.Console.WriteLine("0x" + String.Format("{0:X06}", i) +": "+ String.Format("{0:X08}", b));
            }

            // Main calculation
            b ^= BitConverter.ToUInt32(Data,i);

        }
        return ~b;
    }

}
