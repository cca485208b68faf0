using System;
using PelteDex.Shared;

namespace PelteDex.Services
{
    /// <summary>
    /// Writes each message to the console; the sync engines log here until a caller sets its own logger.
    /// </summary>
    public class ConsoleLogger : LegacyLogger
    {
        public ConsoleLogger() : base(Console.WriteLine)
        {
        }
    }
}
