using System.Collections.Concurrent;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A set of useful extension methods for .NET stacks.
    /// </summary>
    public static class StackExtensions
    {
        /// <summary>
        /// Returns the top element of the stack if available, or the CLR default
        /// for the type if the stack is empty.
        /// </summary>
        /// <remarks>
        /// See http://stackoverflow.com/questions/3523322/net-stack-and-peekordefault
        /// </remarks>
        public static T PeekOrDefault<T>(this Stack<T> s)
        {
            // Checks for an empty stack first, because Stack.Peek throws InvalidOperationException
            // when the stack is empty.
            if (s.Count == 0)
                return default(T);
            else
                return s.Peek();
        }
    }
}
