/*
 * Adapts a single Action<string> to ILogProvider by passing it only the message text. Error flags
 * and message types are dropped.
 */
using System;

namespace PelteDex.Shared
{
	/// <summary>
	/// A simple ILogProvider which provides communication
	/// with classes expecting Action&lt;string&gt; in logging.
	/// </summary>
	public class LegacyLogger : ILogProvider
	{
		Action<string> _logAction;

		#region ILogProvider Members

		public void Log(string message)
		{
			_logAction(message);
		}

		public void Log(string message, bool isError)
		{
			_logAction(message);
		}

		public void Log(string message, StatusMessage.StatusMessageType messageType)
		{
			_logAction(message);
		}

		public void Log(StatusMessage message)
		{
			_logAction(message.Message);
		}

		#endregion

		public LegacyLogger(Action<string> logAction) {
			// A null action is stored as given, and every Log call then throws
			// NullReferenceException.
			_logAction = logAction;
		}
	}
}
