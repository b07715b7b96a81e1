using System;

namespace DALTALIX.Auth
{
	/// <summary>
	/// Tracks the result of a module authentication request.
	/// </summary>
	public class AuthToken
    {
        /// <summary>
        /// Stays false until AuthenticationRequest matches; a failed request sets it back to false.
        /// </summary>
        private bool m_bAuthenticated;

        public AuthToken()
        {
            m_bAuthenticated = false;
        }

        /// <summary>
        /// When not authenticated, throwException decides between throwing
        /// InvalidOperationException and returning false.
        /// </summary>
        public bool IsValid(bool throwException)
        {
            if (m_bAuthenticated)
                return true;

            if (throwException)
                throw new InvalidOperationException("Module Authentication Failed.");
                
            return false;
        }

        public bool AuthenticationRequest(
            Authenticate p, 
            Package package,
            Munge munge)
        {
        	// package must run first because munge and p both take its guids; success requires
        	// munge's id to equal p's id.
        	uint id1 = 0;
            uint id2 = 0;
            Guid[] guids;

            package(out guids);

            // munge the guids
            munge(guids, out id1);

            // send the guids and munged unique module id

            p(guids, out id2);

            // authenticate the result

            m_bAuthenticated = (id1 == id2);

            return m_bAuthenticated;

        }

    }
}
