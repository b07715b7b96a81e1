/*
 * Sequential interop structs in the Win32 RECT and ULARGE_INTEGER layouts; LowPart precedes
 * HighPart, as in the little-endian 64-bit value.
 */
using System.Runtime.InteropServices;


namespace DALTALIX.Native.Win32
{
	[StructLayoutAttribute(LayoutKind.Sequential)]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
	
	
	[StructLayoutAttribute(LayoutKind.Sequential)]
	public struct ULARGE_INTEGER
	{
		public uint LowPart;
		public uint HighPart;
	}
}
