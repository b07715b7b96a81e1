using System;
using System.IO;

namespace LFS
{
    public static class Formatting
	{
// Number of bytes per line
		const int COLUMN_WIDTH = 16;
		// returns the first Len bytes as hex chars separated by ' '.
		public static string FormatBytes(byte[] Bytes, UInt32 Len)
		{
			// The first byte is always formatted, so Len 0 still yields one byte and an empty
			// array throws. Example: {0x0A, 0xFF} with Len 2 gives "0A FF".
			string BytesStr = String.Format("{0:X02}", Bytes[0]);
			for (UInt32 i = 1; i < Len; i++)
			{
				BytesStr += String.Format(" {0:X02}", Bytes[i]);
			}
			return BytesStr;
		}
		// Writes a console style hex dump with newline terminated lines
		public static void PrintHexDump(TextWriter Out, Byte[] Buffer, Int64 Offset, UInt32 Length, UInt32 PrintedOffset)
		{
			// Offset indexes Buffer while PrintedOffset is only the label, so the dump can show
			// file positions while reading a local buffer.
			Int64 LogicalOffset = Offset;

			Out.WriteLine("             0  1  2  3  4  5  6  7  8  9  A  B  C  D  E  F");
			Out.WriteLine("             ----------------------------------------------  ----------------");
			// The do-while prints at least one line, so Length 0 gives a single line holding only
			// the offset label.
			do
			{
				Out.Write("{0:X08}: ", PrintedOffset);
				if (LogicalOffset < Offset + Length)
				{

					// A short last line pads each missing byte with three spaces to keep the text
					// column aligned. Length 20 gives 16 bytes, then 4 bytes and 12 blanks.
					for (UInt32 i = 0; i < COLUMN_WIDTH; i++)
					{
						if (LogicalOffset + i < Offset + Length)
						{
							Out.Write("{0:X02} ", Buffer[LogicalOffset + i]);
						}
						else
						{
							Out.Write("   ");
						}
					}

					Out.Write(' ');

					for (UInt32 i = 0; i < COLUMN_WIDTH; i++)
					{
						if (LogicalOffset + i >= Offset + Length)
						{
							break;
						}
						char ch = (char)Buffer[LogicalOffset + i];

						// Only 0x20 to 0x7E print as themselves; every other byte shows as '.'.
						if ((ch >= 0x20) && (ch < 127))
						{
							Out.Write(ch);
						}
						else
						{
							Out.Write('.');
						}
					}
				}
				Out.WriteLine();
				LogicalOffset += COLUMN_WIDTH;
				PrintedOffset += COLUMN_WIDTH;
			} while (LogicalOffset < Offset + Length);
		}

// Pack groups of 2 bytes together into single 16 bit characters, low byte first.  So if bytes are [a][b][c][d] then string is: ("ba","dc")
		public static String BytePairsToString(Byte[] Bytes, Int32 Offset, Int32 NoOfPairs)
		{
// We want the size in bytes
			NoOfPairs <<= 1;
			// Example: bytes 41 00 42 00 with two pairs give "AB". Offset plus twice NoOfPairs
			// must not pass the end of Bytes.
			string ByteStr = string.Empty;
			for(Int32 i=0; i<NoOfPairs; i += 2)
			{
				ByteStr += (char)(Bytes[Offset + i] | (Bytes[Offset + i+1] << 8));
			}
			return ByteStr;
		}

// Makes magic values print as four characters in byte order, with '.' for unprintable bytes
		public static String MagicNumberToString(UInt32 MagicNumber)
		{
			// Lowest byte first, so 0x64636261 gives "abcd". Here 127 counts as printable.
			char ByteA = (char) (MagicNumber & 0x0FF);
			char ByteB = (char) ((MagicNumber >> 8) & 0x0FF);
			char ByteC = (char) ((MagicNumber >> 16) & 0x0FF);
			char ByteD = (char) ((MagicNumber >> 24) & 0x0FF);
			return String.Format("{0}{1}{2}{3}",
							(ByteA >= 0x20) && (ByteA <= 127) ? ByteA : '.',
							(ByteB >= 0x20) && (ByteB <= 127) ? ByteB : '.', 
							(ByteC >= 0x20) && (ByteC <= 127) ? ByteC : '.', 
							(ByteD >= 0x20) && (ByteD <= 127) ? ByteD : '.');
		}
	}
}
