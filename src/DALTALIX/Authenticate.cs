/*
 * Declares a GUID-array-to-uint delegate and a sensitivity enum whose members run 1, 2, 3.
 */
using System;

namespace DALTALIX
{
	public delegate void Authenticate(Guid[] input, out uint rdwHash);
	
	public enum eSensitivity
	{
		publicEvent = 1,
		sensitiveEvent,
		privateEvent
	}
}
