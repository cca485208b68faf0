/*
 * Hosts the copy service the phone synchronizes with. Start points the service's sync base
 * directory at the "sync" folder of the data directory and opens it on Port over the basic HTTP
 * binding a phone can call; Stop closes it. While it is open, every file the phone uploads or
 * downloads is reported to Logger with the path where it lies.
 */
using System;
using System.IO;
using System.ServiceModel;
using PelteDex.DAL;
using PelteDex.Mobile.Sync;
using PelteDex.Shared;

namespace PelteDex.Services
{
    /// <summary>
    /// Starts and stops the copy service on a port
    /// </summary>
    public class SyncHost
    {
        ServiceHost host;

        /// <summary>
        /// The port the service listens on; a new port takes effect on the next Start
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Receives a line for each file copied, may be null
        /// </summary>
        public ILogProvider Logger { get; set; }

        public bool IsOpen
        {
            get { return host != null && host.State == CommunicationState.Opened; }
        }

        public void Start()
        {
            CopyService.SyncBaseDirectory = Path.Combine(DalConfigurationManager.DataDirectory, "sync");
            Directory.CreateDirectory(CopyService.SyncBaseDirectory);

            BasicHttpBinding binding = new BasicHttpBinding();
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            host = new ServiceHost(typeof(CopyService), new Uri(string.Format("http://localhost:{0}/CopyService", Port)));
            host.AddServiceEndpoint(typeof(ICopyService), binding, string.Empty);
            host.Open();

            CopyService.FileUploaded += CopyService_FileUploaded;
            CopyService.FileDownloaded += CopyService_FileDownloaded;
            Log(string.Format("Listening on port {0}, files are saved to {1}", Port, CopyService.SyncBaseDirectory));
        }

        public void Stop()
        {
            CopyService.FileUploaded -= CopyService_FileUploaded;
            CopyService.FileDownloaded -= CopyService_FileDownloaded;
            host.Close();
        }

        /// <summary>
        /// The newest dated folder the phone has uploaded into
        /// </summary>
        public string GetLatestSyncDirectory()
        {
            return CopyService.GetLatestSyncDirectory();
        }

        void CopyService_FileUploaded(object sender, FileCopiedEventArgs e)
        {
            Log(string.Format("Received {0} ({1} bytes)", e.FullPath, e.FileSize));
        }

        void CopyService_FileDownloaded(object sender, FileCopiedEventArgs e)
        {
            Log(string.Format("Sent {0} ({1} bytes)", e.FullPath, e.FileSize));
        }

        void Log(string message)
        {
            if (Logger != null)
                Logger.Log(message);
        }
    }
}
