using System;

namespace Galrador.Exceptions
{
    /// <summary>
    /// The base class for ALL Galrador.Exceptions (So that we may make
    /// changes here without touching the guts of each exception and have
    /// it reflected in all custom exceptions.)
    /// </summary>
    public class Lime49Exception : Exception
    {
        public Lime49Exception() : base() { }
        public Lime49Exception(string message) : base(message) { }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
