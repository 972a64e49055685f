/*
 * Signals an expired resource as an ArgumentException, so handlers that catch ArgumentException
 * also catch it; each constructor passes its arguments straight to the matching base constructor.
 */
using System;

namespace LanvoDor.ApiUtils.Schema
{
    public class ExpiredResourceException : ArgumentException
    {
        public ExpiredResourceException() : base() { }
        public ExpiredResourceException(string message) : base(message) { }
        public ExpiredResourceException(string message, Exception innerException) 
            : base(message, innerException) { }
        public ExpiredResourceException(string message, string paramName) 
            : base(message, paramName) { }
        public ExpiredResourceException(string message, string paramName, Exception innerException) 
            : base(message, paramName, innerException) { }
    }
}
