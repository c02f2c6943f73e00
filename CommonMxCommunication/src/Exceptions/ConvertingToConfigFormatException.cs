/*
 * Wraps another exception as a config-format conversion failure; the one-argument constructor
 * leaves the message empty.
 */
using System;

namespace CommonMxCommunication.Exceptions
{
    public class ConvertingToConfigFormatException : Exception
    {
        public ConvertingToConfigFormatException(Exception e) :
            base(string.Empty, e)
        { }

        public ConvertingToConfigFormatException(string message, Exception e) : base(message, e)
        {
        }
    }
}
