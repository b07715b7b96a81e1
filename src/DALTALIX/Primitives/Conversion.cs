using System;
using System.Runtime.InteropServices;

namespace DALTALIX.Primitives
{
	/// <summary>
	/// Moves raw bytes from unmanaged memory into byte buffers.
	/// </summary>
	public static class Conversion
	{
		/// <summary>
		/// Copies Length bytes from Offset in the Size-byte block at Ptr to the start of Buffer.
		/// </summary>
		public static void IntPtrToBytes(IntPtr Ptr, int Size, int Offset, int Length, byte[] Buffer)
		{
			if (Offset < 0 || Length < 0 || Offset + Length > Size)
			{
				throw new ArgumentOutOfRangeException("Offset");
			}
			Marshal.Copy(new IntPtr(Ptr.ToInt64() + Offset), Buffer, 0, Length);
		}
	}
}
