using System;
using System.Runtime.InteropServices;

namespace DALTALIX
{
	/// <summary>
	/// The 16-byte GUID layout: 4 + 2 + 2 + 8 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct RawGUID
	{
		public uint Data1;
		public ushort Data2;
		public ushort Data3;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] Data4;
	}
}
