/*
 * Exception for business-logic failures, carrying a message and optionally the exception that
 * caused it.
 */
using System;

namespace GUI.CustomException
{
    public class BusinessLogicException : Exception
    {
        public BusinessLogicException(string message)
            : base(message)
        {
        }

        public BusinessLogicException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
