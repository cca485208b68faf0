/*
 * Exception type whose constructors mirror the base Exception overloads and add an integer Code,
 * so handlers can branch on a number instead of parsing the message text.
 */
using System;

namespace PelteDex
{
    public class PelteDexException : Exception
    {
        /// <summary>
        /// The public setter lets a catch block change the code after the exception is built.
        /// </summary>
        public int Code { get; set; }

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

        /// <summary>
        /// Message is left to the base default here, so Code is the only thing that tells these
        /// errors apart.
        /// </summary>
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
