/*
 * Sends each log call to every registered ILogProvider in list order. Providers can be added,
 * removed one at a time, removed by exact type, or enumerated by type. With no providers
 * registered, logging does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelteDex.Shared
{
	/// <summary>
	/// An extensible logger implementation that can be linked to arbitrarily many ILogProviders. Thread safe for additions to its ILogProvider collection while another thread is actively logging to its providers.
	/// </summary>
	public class CompositeLogger : ILogProvider
	{
		List<ILogProvider> loggers;

		public CompositeLogger()
		{
			loggers = new List<ILogProvider>();
		}

		public CompositeLogger(params ILogProvider[] loggers)
			: this()
		{
			this.loggers.AddRange(loggers);
		}

		public void AddProvider(ILogProvider provider)
		{
			loggers = new List<ILogProvider>(loggers) { provider };
		}

		public void RemoveProvider(ILogProvider provider)
		{
			var newLoggers = new List<ILogProvider>(loggers);
			newLoggers.Remove(provider);
			loggers = newLoggers;
		}

		public void RemoveAllProviders(Type providerType)
		{
			// ensure that the provider list, in case of being accessed/enumed in another thread, doesn't break
			var newLoggers = new List<ILogProvider>(loggers);
			foreach (var logger in loggers)
			{
				// This is an exact type match, so subclasses of providerType are kept.
				if (logger.GetType() == providerType)
					newLoggers.Remove(logger);
			}

			loggers = newLoggers;
		}

		/// <summary>
		/// Enumerates loggers of the specified type
		/// </summary>
		public IEnumerable<TResult> GetProviders<TResult>()
		{
			// Unlike RemoveAllProviders, OfType also matches subclasses and interfaces. It is
			// deferred over the list held at call time.
			return loggers.OfType<TResult>();
		}

		#region ILogProvider Members
		public void Log(string message)
		{
			foreach (var logger in loggers)
				logger.Log(message);
		}

		public void Log(string message, bool isError)
		{
			foreach (var logger in loggers)
				logger.Log(message, isError);
		}

		public void Log(string message, StatusMessage.StatusMessageType messageType)
		{
			// Providers get this call through their StatusMessage overload, not their own
			// string-and-type overload.
			Log(new StatusMessage(message, messageType));
		}

		public void Log(StatusMessage message)
		{
			foreach (var logger in loggers)
				logger.Log(message);
		}
		#endregion
	}
}
