/*
 * Accepts log entries as plain text, text with an error flag or a status type, or a whole
 * StatusMessage.
 */
namespace PelteDex.Core
{
    public interface ILogProvider
    {
        void Log(string message);

        void Log(string message, bool isError);

        void Log(string message, StatusMessage.StatusMessageType messageType);

        void Log(StatusMessage message);
    }
}
