using System;
using DALTALIX.SecureImpl;

namespace DALTALIX.Auth
{
    /*
     * CommonAuth - Must be loaded before other modules
     */
    /// <summary>
    /// Singleton object through which the common layer is authenticated.
    /// </summary>
    public sealed class CommonModule
    {
        /// <summary>
        /// Built once at type initialization, so a single AuthToken serves the whole process.
        /// </summary>
        private static readonly CommonModule instance = new CommonModule();
        AuthToken g_authToken;

        /// <summary>
        /// Singleton attribute
        /// </summary>
        public static CommonModule Instance
        {
            get { return instance; }
        }

        private CommonModule() {
            g_authToken = new AuthToken();
        }

        /// <summary>
        /// Stays false until Load succeeds, and ComponentAuth.Munge throws while it is false.
        /// </summary>
        public bool IsAuthenticated()
        {
            return g_authToken.IsValid(false);
        }

        /// <summary>
        ///  Creates a random amount (between 7 and 14) for Guids
        /// </summary>
        private void Package(out System.Guid[] tokens)
        {
            // Package up needed secure components
            System.Random rand = new System.Random();
            // The upper bound is exclusive, so this gives 7 to 14 tokens.
            int size = rand.Next(7, 15);

            tokens = new System.Guid[size];
            for (int x = 0; x < size; x++)
                tokens[x] = System.Guid.NewGuid();
        }

        /// <summary>
        /// Munges new Guids to make verify the
        /// client's authenticity.
        /// </summary>
        private void Munge(System.Guid[] tokens, out uint rdwHash)
        {
            uint hash = 0;
            for (int x = 0; x < tokens.Length; x++)
            {
                byte[] binToken = tokens[x].ToByteArray();
                RawGUID rawToken = (RawGUID)LFS.Raw.RawDeserialize(binToken, 0, typeof(RawGUID));

                // Do sum (as unchecked).
                hash += rawToken.Data1;
                // Mixing subtract and OR makes the hash order dependent, so changing any step
                // changes every hash. An empty token array yields 0.
                hash -= rawToken.Data2;
                hash |= rawToken.Data3;
                hash += 5;
            }
            rdwHash = hash;
        }

        /*
         * AuthCommon
         
         Authenticates common layer
         */
        // These functions do the actual authentication work.
        private bool AuthCommon(Authenticate p)
        {
            // Hands this module's token generator and hash routine to the token, which validates
            // with them.
            g_authToken.AuthenticationRequest(p,
                                              new Package(this.Package),
                                              new Munge(this.Munge));

            if (!g_authToken.IsValid(false))
                return false;
            return true;
        }

        /// <summary>
        /// Common methods.
        /// </summary>
        public bool Load(Authenticate p)
        {
            // Must succeed before other modules call ComponentAuth.Munge.
            if (!AuthCommon(p))
                return false;
            return true;
        }
    }
}
