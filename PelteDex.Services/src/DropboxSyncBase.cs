/*
 * Holds the shared state and account handling for Dropbox sync classes: a client built with the
 * app key, the local root, the sync mode and the completion event. To link an account, call
 * LinkAccount to get an authorization URL, then GetAccessToken once the user has approved it.
 * Stored credentials can instead be supplied through a constructor or SetCredentials.
 */
using System;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Shared;
using static PelteDex.Shared.Constants;
using DropNet;
using DropNet.Models;

namespace PelteDex.Services
{
    public class DropboxSyncBase
    {
        public delegate void SyncCompleteDelegate(object sender, string serializedFiles);
        public event SyncCompleteDelegate SyncComplete;
        public ILogProvider Logger { get; set; }
        public DropboxSyncModes SyncMode { get; set; }
        public DropBoxSyncResolution SyncResolution { get; set; }
        protected bool RootExists { get; set; }
        protected DropNetClient Client { get; set; }
        public bool IsBusy { get; protected set; }
        protected string LocalRootPath { get; set; }
        /// <summary>
        /// Fixed remote folder under which all sync paths are combined.
        /// </summary>
        protected string RemoteRootPath { get { return "/PelteDex"; } }

        public DropboxSyncBase()
        {
            Client = new DropNetClient("YOUR_DROPBOX_APP_KEY", "YOUR_DROPBOX_APP_SECRET");
            LocalRootPath = DalConfigurationManager.DataDirectory;
            SyncMode = DropboxSyncModes.Smart;
            this.SyncResolution = DropBoxSyncResolution.Timestamp;
            Logger = new ConsoleLogger();
        }

        public DropboxSyncBase(string rootPath)
            : this()
        {
            LocalRootPath = rootPath;
        }

        public DropboxSyncBase(string userToken, string userSecret)
            : this()
        {
            Client.UserLogin = new UserLogin
            {
                Secret = userSecret,
                Token = userToken
            };
        }

        /// <summary>
        /// Counts as linked only when both token and secret hold non-whitespace text.
        /// </summary>
        public virtual bool IsLinked()
        {
            return Client != null && Client.UserLogin != null &&
                   !string.IsNullOrWhiteSpace(Client.UserLogin.Secret) &&
                   !string.IsNullOrWhiteSpace(Client.UserLogin.Token);
        }

        public virtual void SetCredentials(string token, string secret)
        {
            Client.UserLogin = new UserLogin { Secret = secret, Token = token };
        }

        #region Dropbox Operations
        /// <summary>
        /// Refuses when a login is already set; otherwise fetches a request token and returns the
        /// URL the user must visit to approve access.
        /// </summary>
        public virtual string LinkAccount()
        {
            if (Client.UserLogin != null)
                throw new Exception("You are already authenticated");

            var token = Client.GetToken();
            return Client.BuildAuthorizeUrl(token, null);
        }

        public virtual UserLogin GetAccessToken()
        {
            return Client.GetAccessToken();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Notifies any subscribers first and only then clears IsBusy, so handlers still see the
        /// sync as busy.
        /// </summary>
        protected void RaiseSyncComplete(string serializedFiles)
        {
            if (SyncComplete != null)
                this.SyncComplete(this, serializedFiles);
            IsBusy = false;
        }
        #endregion
        
    }
}
