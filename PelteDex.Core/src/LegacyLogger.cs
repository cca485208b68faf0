using System;

namespace PelteDex.Core
{
    /// <summary>
    /// Provides an adaptor wrapper around the old logging code to bridge the gap between old code and new provider
    /// </summary>
    public class LegacyLogger : ILogProvider
    {
        /// <summary>
        /// Stores a delegate to a Log Action that is compatible with the previous app-specific logging mechanisms
        /// </summary>
        private Action<String> _logAction;



        /// <summary>
        /// Provides functionality to log an arbitrary string message. It is possible that the message passed in will be null or whitespace. It's
        /// up to the logger to decide if this is a problem, and potentially throw an ArgumentException
        /// </summary>
        /// <param name="message">The message to write to the log</param>
        public void Log(String message)
        {
            // Every overload forwards only the text to the wrapped delegate. Null or whitespace
            // messages reach it unchanged, and a null delegate from the constructor would throw
            // here on first use.
            _logAction(message);
        }


        /// <summary>
        /// Provides functionality to log an arbitrary string message. It is possible that the message passed in will be null or whitespace. It's
        /// up to the logger to decide if this is a problem, and potentially throw an ArgumentException. The bool flag is provied to indicate whether or not the
        /// message is an error. Absent this method, the message is assumed to be a status message
        /// </summary>
        /// <param name="message">The message to write to the log</param>
        /// <param name="isError">A flag indicating if this message is an error (true) or a status (false) message</param>
        public void Log(String message, Boolean isError)
        {
            // isError is accepted for the ILogProvider contract but dropped, since the legacy
            // delegate takes only a string. Errors and status messages are logged the same way.
            _logAction(message);
        }



        /// <summary>
        /// Provides functionality to log an arbitrary string message. It is possible that the message passed in will be null or whitespace. It's
        /// up to the logger to decide if this is a problem, and potentially throw an ArgumentException. The StatusMessageType is provided to indicate what type of message
        /// is being provided. Absent this method, the message is assumed to be a status message
        /// </summary>
        /// <param name="message">The message to write to the log</param>
        /// <param name="messageType">A StatusMessageType indicating what type of message this is</param>
        public void Log(String message, StatusMessage.StatusMessageType messageType)
        {
            // The message type is dropped for the same reason, so the legacy log cannot tell
            // message kinds apart.
            _logAction(message);
        }




        /// <summary>
        /// Provides functionality to log an arbitrary StatusMessage. This method is less optimized, but matches the old legacy methodology
        /// </summary>
        /// <param name="message">A StatusMessage object to store in the log</param>
        public void Log(StatusMessage message)
        {
            // Only the Message text of the StatusMessage is passed on. Its other fields are
            // dropped, and a null StatusMessage throws before the delegate is called.
            _logAction(message.Message);
        }



        /// <summary>
        /// Creates a new LegacyLogger class instance using the legacy Action(String) delegate
        /// </summary>
        /// <param name="logAction">Action delegate to decorate</param>
        public LegacyLogger(Action<String> logAction)
        {
            // The delegate is stored as given with no null check. Every Log call depends on it
            // being set.
            _logAction = logAction;
        }
    }
}
