/*
 * Exception for tree-building failures, made from an inner exception alone (empty message), a
 * message with an inner exception, or a message alone.
 */
using System;

namespace CommonMxCommunication.Exceptions
{
    public class TreeConstructingException : Exception
    {
        public TreeConstructingException(Exception e) : base(string.Empty, e)
        {        
        }

        public TreeConstructingException(string message, Exception e) : base(message, e)
        {
        }

        public TreeConstructingException(string message) : base(message)
        {
        }
    }
}
