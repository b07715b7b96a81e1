/*
 * Holds a byte buffer; Clear drops it and always returns S_OK.
 */
using System;

namespace LFS
{
    class LFSRegion
    {
		public byte[] Bytes;

		public LFSRegion()
		{
			Bytes = null;
		}

        ~LFSRegion()
        {
        }

		public UInt32 Clear()
		{
			Bytes = null;
			return Errors.S_OK;
		}
	}
}
