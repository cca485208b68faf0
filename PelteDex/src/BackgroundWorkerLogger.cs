/*
 * Turns log calls into ReportProgress calls on a BackgroundWorker, so messages reach the UI thread
 * through its ProgressChanged handler. Every overload reports 0 percent, and the user state is
 * either a plain string or a StatusMessage, so that handler must accept both.
 */
using PelteDex.Shared;
using System.ComponentModel;

namespace PelteDex
{
    /// <summary>
    /// A logger that uses a BackGroundWorker's ReportProgress method to log messages
    /// </summary>
    public class BackgroundWorkerLogger : ILogProvider
    {
        BackgroundWorker worker;

        public BackgroundWorkerLogger(BackgroundWorker worker)
        {
            //The background worker must report progress changes
            if (!worker.WorkerReportsProgress)
                worker.WorkerReportsProgress = true;
            this.worker = worker;
        }

        public void Log(string message)
        {
            worker.ReportProgress(0, message);
        }

        public void Log(string message, bool isError)
        {
            // true maps to Error and false to Success.
            worker.ReportProgress(0, new StatusMessage(message, isError ? StatusMessage.StatusMessageType.Error : StatusMessage.StatusMessageType.Success));
        }

        public void Log(string message, StatusMessage.StatusMessageType messageType)
        {
            worker.ReportProgress(0, new StatusMessage(message, messageType));
        }

        public void Log(StatusMessage message)
        {
            worker.ReportProgress(0, message);
        }
    }
}
