/*
 * Creates a batch of random GUIDs and folds them into one 32-bit value. Package and Munge have the
 * same shapes as the delegates that CommonModule hands to AuthToken. Package creates between 10
 * and 19 GUIDs, because Random.Next excludes its upper bound. Munge throws until CommonModule
 * reports that it is authenticated, so the common layer must be loaded first.
 */
using System;
using DALTALIX.SecureImpl;

namespace DALTALIX.Auth
{
    /// <summary>
    /// Performs builds authentication
    /// </summary>
    public class ComponentAuth
    {
        public int LowerBounds { get { return 10; } }
        public int UpperBounds { get { return 20; } }

        /// <summary>
        /// Creates payload between 'lowerbound' and 'upperbound' of GUIDs
        /// </summary>
        internal void Package(out System.Guid[] tokens)
        {
            // Package up needed secure components
            System.Random rand = new System.Random();
            int size = rand.Next(LowerBounds, UpperBounds);

            tokens = new System.Guid[size];
            for (int x = 0; x < size; x++)
                tokens[x] = System.Guid.NewGuid();
        }

        /// <summary>
        /// Munges payload to create a hash.
        /// </summary>
        internal void Munge(System.Guid[] tokens, out uint rdwHash)
        {
            if (!CommonModule.Instance.IsAuthenticated())
            {
                throw new System.ArgumentException("Component Auth: Common not authenticated");
            }
            uint hash = 0;

            for (int x = 0; x < tokens.Length; x++)
            {
                byte[] binToken = tokens[x].ToByteArray();
                // Reads the 16 bytes from Guid.ToByteArray as a RawGUID, with Data1, Data2, Data3
                // and eight Data4 bytes.
                RawGUID rawToken = (RawGUID)LFS.Raw.RawDeserialize(binToken, 0, typeof(RawGUID));

                hash += rawToken.Data1;
                hash += rawToken.Data2;
                hash |= rawToken.Data3;
                hash += rawToken.Data4[0];
                hash += rawToken.Data4[1];
                hash += rawToken.Data4[2];
                // Masking with a single byte keeps at most the low 8 bits at this point. For
                // example, 0x12345678 & 0x9A gives 0x18, so the result depends on the order of the
                // GUIDs.
                hash &= rawToken.Data4[3];
                hash += rawToken.Data4[4];
                hash -= rawToken.Data4[5];
                hash += rawToken.Data4[6];
                hash += rawToken.Data4[7];
                hash += 13;
            }
            rdwHash = hash;
        }
    }
}
