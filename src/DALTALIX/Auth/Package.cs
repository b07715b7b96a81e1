/*
 * Signature for a callback that fills a GUID array through out.
 */
using System;

namespace DALTALIX.Auth
{
    public delegate void Package(out System.Guid[] input);
}
