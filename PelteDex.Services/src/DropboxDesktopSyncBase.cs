/*
 * Wraps a DropNet client for desktop syncing. The first constructor builds the client with the app
 * key and secret. The second constructor, or SetCredentials, attaches a user's token and secret,
 * and IsLinked checks for them. LinkAccount requests a token and returns the authorization
 * address, and GetAccessToken then asks the client for the access token. The path helpers strip
 * the roots and swap separators for the remote or local side.
 */
using System;
using PelteDex.Shared;
using System.ComponentModel;
using DropNet.Models;
using DropNet;
using System.IO;

namespace PelteDex.Services
{
    public abstract class DropboxDesktopSyncBase : DropboxSyncBase
    {
        public DropboxDesktopSyncBase(string rootPath) : base (rootPath)
{
Client = new DropNetClient("YOUR_APP_KEY" //Key
		,"YOUR_APP_SECRET" //Secret
		);
}

		/// <summary>
		/// Chains to the root-path constructor first, so Client exists before UserLogin is
		/// assigned.
		/// </summary>
		public DropboxDesktopSyncBase (string localRootPath, string userToken, string userSecret):this(localRootPath) {
			Client.UserLogin = new UserLogin()
			{
						Secret = userSecret,
						Token =userToken
			};
		}

		public override bool IsLinked() {
			return Client != null && Client.UserLogin != null
                && !String.IsNullOrEmpty(Client.UserLogin.Secret) && !String.IsNullOrEmpty(Client.UserLogin.Token);
		}

		public override void SetCredentials (string token, string secret) {
			Client.UserLogin = new UserLogin()
			{
					Secret = secret,
					Token =  token
			};

		}

		protected string GetRelativePath(SyncItem path, bool asRemote){
			if (asRemote)
                return GetRemoteRelativePath(path.Path);
		    return GetLocalRelativePath(path.Path);
		}
        protected string GetRemoteRelativePath(string path)
        {
           // The remote root is stripped, then any local root text is removed, then backslashes
           // become forward slashes.
           return Utils.StripRoot(RemoteRootPath, path).Replace(LocalRootPath, String.Empty).Replace('\\', '/');
        }
        protected string GetLocalRelativePath(string path)
        {
            return Utils.StripRoot(LocalRootPath, Utils.StripRoot(RemoteRootPath, path)).Replace('/', '\\');
        }

        protected static bool IsDirectory(string path){
			// File.GetAttributes throws on a missing path, so this only works on existing local
			// paths.
			return (File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory;
		}

		public override string LinkAccount()
        {
            // Any UserLogin blocks linking, even one whose token or secret is empty.
            if (Client.UserLogin != null)
                throw new Exception("You are already authenticated");
			return Client.BuildAuthorizeUrl(Client.GetToken(), null);
		}

		public override UserLogin GetAccessToken()
		{
			return Client.GetAccessToken();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
    }
}
