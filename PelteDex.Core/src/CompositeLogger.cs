/*
 * Fans each log call out to every registered ILogProvider in the order the providers were added.
 * Providers can be added, removed singly, removed by exact runtime type, or queried by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelteDex.Core
{
  public class CompositeLogger : ILogProvider
  {

    private List<ILogProvider> loggers;

    public CompositeLogger()
    {
      loggers = new List<ILogProvider>();
    }

    public CompositeLogger(params ILogProvider[] loggers) : this()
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
      // Matches the exact type only, so providers of derived types stay registered.
      loggers = loggers.Where(p => p.GetType() != providerType).ToList();
    }

    public IEnumerable<TResult> GetProviders<TResult>()
    {
      return loggers.OfType<TResult>();
    }

    public void Log(string message)
    {
      // Providers run in order; an exception from one stops the rest from receiving the message.
      foreach(ILogProvider log in loggers)
        log.Log(message);
    }

    public void Log(string message, bool isError)
    {
      foreach(ILogProvider log in loggers)
        log.Log(message, isError);
    }

    public void Log(string message, StatusMessage.StatusMessageType messageType)
    {
      Log(new StatusMessage(message, messageType));
    }

    public void Log(StatusMessage message)
    {
      foreach(ILogProvider log in loggers)
        log.Log(message);
    }
  }
}
