/*
 * Logging sink with four overloads: plain text, text flagged as an error, text with a message
 * type, or a ready-made StatusMessage.
 */
using System;

namespace PelteDex.Shared
{
    public interface ILogProvider
    {
        void Log(string message);
        void Log(string message, Boolean isError);
        void Log(string message, StatusMessage.StatusMessageType messageType);
        void Log(StatusMessage message);
    }
}
