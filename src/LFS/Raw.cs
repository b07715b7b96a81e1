/*
 * Copies a fixed-layout struct to or from a byte array at an offset, going through an unmanaged
 * buffer sized by Marshal.SizeOf. Failure of any step, including a short array, yields null or
 * false rather than an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace LFS
{
	// Copies flat structures between byte buffers and their managed definitions
	class Raw
	{
		public static object RawDeserialize(byte[] Data, UInt32 Offset, Type StructType)
		{
			try
			{
				int Size = Marshal.SizeOf(StructType);
				// An int minus a UInt32 is computed as long, so an Offset past the array end gives
				// negative room and returns null.
				if (Size > Data.Length - Offset)
				{
					return null;
				}
				IntPtr Buffer = Marshal.AllocHGlobal(Size);
				Marshal.Copy(Data, (int)Offset, Buffer, Size);
				object Result = Marshal.PtrToStructure(Buffer, StructType);
				Marshal.FreeHGlobal(Buffer);
				return Result;
			}
			catch
			{
				return null;
			}
		}

		public static bool RawSerialize(object O, Type StructType, byte[] Data, UInt32 Offset)
		{
			try
			{
				int Size = Marshal.SizeOf(StructType);
				if (Size > Data.Length - Offset)
				{
					return false;
				}
				IntPtr Buffer = Marshal.AllocHGlobal(Size);
				Marshal.StructureToPtr(O, Buffer, true);
				Marshal.Copy(Buffer, Data, (int)Offset, Size);
				Marshal.FreeHGlobal(Buffer);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
