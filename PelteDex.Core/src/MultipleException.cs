/*
 * Carries a list of exceptions together with an IsFatal flag, which defaults to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelteDex.Core
{
  public class MultipleException : Exception
  {
    public bool IsFatal { get; set; }

    public List<Exception> Exceptions { get; set; }

    [Obsolete("Use Exceptions property instead")]
    public List<string> Errors {
      get { return Exceptions.Select(ex => ex.Message).ToList(); }
      private set {
        // Setting Errors appends each message as a new Exception to the current list rather than
        // replacing it; null adds nothing.
        if(value != null)
          foreach(string message in value)
            Exceptions.Add(new Exception(message));
      }
    }

    #region Constructor

    public MultipleException()
    {
      Exceptions = new List<Exception>();
      IsFatal = false;
    }

    public MultipleException(List<Exception> exceptions) : this()
    {
      // Holds the given list itself in place of the empty one created by this().
      Exceptions = exceptions;
    }

    [Obsolete("Use  MultipleException(List<Exception>)")]
    public MultipleException(List<string> errorMessages) : this()
    {
      Errors = errorMessages;
    }

    #endregion // Constructor
  }
}
