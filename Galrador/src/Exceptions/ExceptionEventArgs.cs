using System;

namespace Galrador.Exceptions
{
    /// <summary>
    /// Use this as with other Exception-related events to pass aboot the Exception.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }

        public ExceptionEventArgs(Exception ex)
        {
            Exception = ex;
        }
    }
}
