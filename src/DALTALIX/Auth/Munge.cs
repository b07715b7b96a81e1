/*
 * Signature for reducing GUID tokens to one uint, returned as out.
 */
using System;

namespace DALTALIX.Auth
{
    public delegate void Munge(System.Guid[] tokens, out uint rdwHash);
}
