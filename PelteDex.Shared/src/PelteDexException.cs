/*
 * Defines an exception that carries an integer Code alongside the usual message and inner
 * exception, with a constructor for each combination, so callers can tell failures apart by
 * reading Code.
 */
using System;

namespace PelteDex.Shared
{
    public class PelteDexException : Exception
    {
        public int Code { get; set; }

        /// <summary>
        /// The parameterless and message-only constructors set Code to -1 when no code is supplied.
        /// </summary>
        public PelteDexException()
        {
            Code = -1;
        }

        public PelteDexException(string message)
            : base(message)
        {
            Code = -1;
        }

        public PelteDexException(string message, Exception innerException)
            : base(message, innerException)
        {
            Code = -1;
        }

        public PelteDexException(int code)
        {
            Code = code;
        }

        public PelteDexException(int code, string message)
            : base(message)
        {
            Code = code;
        }

        public PelteDexException(int code, string message, Exception innerException)
            : base(message, innerException)
        {
            Code = code;
        }
    }
}
