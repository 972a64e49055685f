using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using LanvoDor.Common.ManageException;

namespace LanvoDor.Common.Library.Private
{
    /// <summary>
    /// Argument checks that throw when a value is missing.
    /// </summary>
    public static class ValidationExtensions
    {
        /// <summary>
        /// Throws the default TException of the calling method, with the given message, when the
        /// Guid is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MustNotBeNullOrEmpty<TException>(this Guid value, string message) where TException : BaseException, new()
        {
            if (value == Guid.Empty)
                throw new TException().getDefault(new StackFrame(1).GetMethod(), message);
        }

        /// <summary>
        /// Throws an ArgumentException with the given message when the list is null or empty.
        /// </summary>
        public static void IsNotANullOrEmptyList(this IList list, string message)
        {
            if (list == null || list.Count == 0)
                throw new ArgumentException(message);
        }
    }
}
