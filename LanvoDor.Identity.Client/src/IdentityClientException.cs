/*
 * Defines an exception that only passes its message to the base Exception.
 */
using System;

namespace LanvoDor.Identity.Client
{
    public class IdentityClientException : Exception
    {

        public IdentityClientException(string message) : base(message)
        {

        }

    }

}
