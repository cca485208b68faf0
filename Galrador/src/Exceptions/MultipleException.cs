/*
 * Collects several exceptions into one exception with a fatal flag. The obsolete string-based
 * members wrap each message in a Lime49Exception, and ToString joins the messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrador.Exceptions
{
    public class MultipleException : Exception
    {
        public bool IsFatal { get; set; }
        public List<Exception> Exceptions { get; set; }

        [Obsolete("Use Exceptions property instead")]
        public List<string> Errors {
            get { return Exceptions.Select(ex => ex.Message).ToList(); }
            private set
            {
                // Appends to the list that the parameterless constructor created, so it relies on
                // this() having run first.
                Exceptions.AddRange(value.Select(e => new Lime49Exception(e)).ToArray());
            }
        }

        public MultipleException()
            : base()
        {
            Exceptions = new List<Exception>();
            IsFatal = false;
        }

        /// <summary>
        /// Supply the full list of exceptions that we want to throw
        /// </summary>
        /// <param name="exceptions"></param>
        public MultipleException(List<Exception> exceptions) : this()
        {
            // Replaces the empty list set by this(); the caller's list object itself is stored.
            Exceptions = exceptions;
        }

        [Obsolete("Use  MultipleException(List<Exception>)")]
        public MultipleException(List<string> errorMessages) : this()
        {
            Errors = errorMessages;
        }

        public override string ToString()
        {
            // With messages "a" and "b" this yields "a,\n b"; an empty list falls back to the base
            // text.
            return Exceptions.Any() ? Exceptions.Select(ex => ex.Message).Aggregate((exs, ex) => exs + ",\n " + ex) : base.ToString();
        }
    }
}
