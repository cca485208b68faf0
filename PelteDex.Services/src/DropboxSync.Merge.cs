using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.WPF;

namespace PelteDex.Services {
	/// <summary>
	/// Keys in all six dictionaries come from GetRelativePath. The last-synced maps are what let
	/// the planners tell a brand-new item from one that was deleted on the other side since the
	/// previous run.
	/// </summary>
	public class DropboxMergeSync : DropboxDesktopSyncBase {

		#region Public methods

		/// <summary>
		/// Defaults to Smart mode and starts with empty maps, so with no LastSynced assigned every
		/// one-sided item is treated as new rather than deleted.
		/// </summary>
		public DropboxMergeSync()
			: base( DalConfigurationManager.DataDirectory ) {

			base.SyncMode = Constants.DropboxSyncModes.Smart;
			this.RemoteFiles = new Dictionary<string, SyncItem>();
			this.RemoteFolders = new Dictionary<string, SyncItem>();
			this.LocalFiles = new Dictionary<string, SyncItem>();
			this.LocalFolders = new Dictionary<string, SyncItem>();
			this.LastSyncedFiles = new Dictionary<string, SyncItem>();
			this.LastSyncedFolders = new Dictionary<string, SyncItem>();
		}

		/// <summary>
		/// Chains to the parameterless constructor, then stores the token and secret on the client
		/// so the check in DoSync passes.
		/// </summary>
		public DropboxMergeSync( string userToken, string userSecret )
			: this() {

			this.Client.UserLogin = new DropNet.Models.UserLogin() {
				Secret = userSecret,
				Token = userToken
			};
		}

		/// <summary>
		/// The order matters: both the local scan and the remote walk must finish before either
		/// planner runs, because the planners read all four maps. Throws if the client has no login
		/// or a blank token or secret.
		/// </summary>
		public void DoSync() {

			if( this.Client.UserLogin == null || string.IsNullOrWhiteSpace( this.Client.UserLogin.Secret ) || string.IsNullOrWhiteSpace( this.Client.UserLogin.Token ) ) {
				throw new Exception( "Account must be linked first" );
			}

			this.GetLocalFileStatus();

			this.Logger.Log( string.Format( "Found {0} files and {1} folders locally", this.LocalFiles.Count, this.LocalFolders.Count ) );

			this.EnsureRootExists();

			var metaData = this.Client.GetMetaData( this.RemoteRootPath );

			// Each subfolder costs one extra GetMetaData call, because SyncFolder fetches every
			// folder's listing separately.
			this.SyncFolder( metaData );

			this.Logger.Log( string.Format( "Found {0} files and {1} folders on dropbox", this.RemoteFiles.Count, this.RemoteFolders.Count ) );

			if( this.SyncMode == Constants.DropboxSyncModes.Smart ) {
				this.StartSmartSync();
			}
			else {
				this.StartStandardSync();
			}
		}

		#endregion
		#region Private methods

		private void RaiseSyncComplete() {

			this.GetLocalFileStatus();
			this.LastSyncedFiles = new Dictionary<string, SyncItem>( this.LocalFiles );
			this.LastSyncedFolders = new Dictionary<string, SyncItem>( this.LocalFolders );

			var l = this.LastSynced;

			this.RaiseSyncComplete( l );
		}

		/// <summary>
		/// Lists the Dropbox root and sets RootExists when an entry matches RemoteRootPath
		/// case-insensitively and is a folder. When nothing matches, it creates the folder
		/// /PelteDex.
		/// </summary>
		private void EnsureRootExists() {

			var metaData = this.Client.GetMetaData( "/" );

			foreach( var content in metaData.Contents ) {
				if( content.Path.Equals( this.RemoteRootPath, StringComparison.InvariantCultureIgnoreCase ) && content.Is_Dir && !metaData.Is_Deleted ) {
					this.RootExists = true;
					break;
				}
			}

			if( !this.RootExists ) {
				this.Client.CreateFolder( "/PelteDex" );
			}
		}

		/// <summary>
		/// Rebuilds both local maps from scratch, keyed by local relative path. Files are
		/// enumerated recursively under LocalRootPath and folders recursively under
		/// DalConfigurationManager.DataDirectory. Dictionary.Add throws on a duplicate key, so two
		/// entries mapping to the same relative key abort the scan.
		/// </summary>
		private void GetLocalFileStatus() {

			this.LocalFiles.Clear();
			this.LocalFolders.Clear();

			var files = Directory.EnumerateFiles( this.LocalRootPath, "*", SearchOption.AllDirectories );

			foreach( var file in files ) {
				var fi = new FileInfo( file );
				// Modified takes the UTC write time, so it can be subtracted directly from the
				// remote ModifiedDate in the planners.
				var i = new SyncItem<FileInfo>() {
						IsDirectory = false,
						IsRemote = false,
						Path = fi.FullName,
						Modified = fi.LastWriteTimeUtc,
						Size = fi.Length,
						Data = fi
					};

				this.LocalFiles.Add( this.GetRelativePath( i, false ), i );
			}

			{
				var folders = Directory.EnumerateDirectories( DalConfigurationManager.DataDirectory, "*", SearchOption.AllDirectories );
				foreach( var folder in folders ) {
					var fi = new DirectoryInfo( folder );
					var i = new SyncItem<DirectoryInfo>() {
						IsDirectory = true,
						IsRemote = false,
						Path = fi.FullName,
						Modified = fi.LastWriteTimeUtc,
						Size = 0,
						Data = fi
					};

					this.LocalFolders.Add( this.GetRelativePath( i, false ), i );
				}
			}
		}

		/// <summary>
		/// Stores a folder in RemoteFolders and each file in its listing in RemoteFiles, then
		/// recurses into each subfolder with a fresh metadata call. Metadata that is not a folder
		/// is stored as a single file. Indexer assignment means a repeated relative key overwrites
		/// the earlier entry instead of throwing.
		/// </summary>
		private void SyncFolder( DropNet.Models.MetaData path ) {

			if( path.Is_Dir ) {
				// Bytes.ToString("0") renders the byte count with no grouping or decimals; for
				// example, 1536 becomes "1536".
				var i = new SyncItem<DropNet.Models.MetaData>( path.Path, path.Is_Dir, true, path.ModifiedDate, path.Bytes.ToString( "0" ), path );
				var p = this.GetRelativePath( i, true );
				this.RemoteFolders[p] = i;

				foreach( var item in path.Contents ) {
					if( item.Is_Dir ) {
						var subFolder = this.Client.GetMetaData( item.Path );
						this.SyncFolder( subFolder );
					}
					else {
						var i2 = new SyncItem<DropNet.Models.MetaData>( item.Path, item.Is_Dir, true, item.ModifiedDate, item.Bytes.ToString( "0" ), item );
						var p2 = this.GetRelativePath( i2, true );
						this.RemoteFiles[p2] = i2;
					}
				}
			}
			else {
				var i = new SyncItem<DropNet.Models.MetaData>( path.Path, path.Is_Dir, true, path.ModifiedDate, path.Bytes.ToString( "0" ), path );
				var p = this.GetRelativePath( i, true );
				this.RemoteFiles[p] = i;
			}
		}

		/// <summary>
		/// Builds the union of remote and local folders, keyed by remote relative path, with the
		/// remote entry kept on a shared key. For each folder it decides, by mode, what to create
		/// or delete. Creations go to toBeAdded and deletions to toBeDeleted, so StartStandardSync
		/// can run them before and after the file tasks respectively.
		/// </summary>
		private void SyncFoldersAndMakeTodo( out List<SyncTodoItem> toBeAdded, out List<SyncTodoItem> toBeDeleted ) {

			var remoteFolders = new Dictionary<string, SyncItem>( this.RemoteFolders );
			foreach( var item in this.LocalFolders ) {
				var p = this.GetRelativePath( item.Value, true );
				if( !remoteFolders.ContainsKey( p ) ) {
					remoteFolders.Add( p, item.Value );
				}
			}

			toBeAdded = new List<SyncTodoItem>();
			toBeDeleted = new List<SyncTodoItem>();

			foreach( var item in remoteFolders ) {

				var localRel = this.GetRelativePath( item.Value, false );
				var remoteRel = this.GetRelativePath( item.Value, true );
				var hasLocal = this.LocalFolders.ContainsKey( localRel );
				if( !hasLocal ) {
					// Retries with backslashes turned into forward slashes, so a key stored in the
					// other separator style still counts as present.
					hasLocal = this.LocalFolders.ContainsKey( localRel.Replace( '\\', '/' ) );
				}
				var hasRemote = this.RemoteFolders.ContainsKey( remoteRel );
				if( !hasRemote ) {
					hasRemote = this.RemoteFolders.ContainsKey( remoteRel.Replace( '\\', '/' ) );
				}

				// Looked up by the union key, which is the remote relative path.
				bool hasBeenSynced = this.LastSyncedFolders.ContainsKey( item.Key );

				switch( this.SyncMode ) {
					case Constants.DropboxSyncModes.Smart:
						// The folder exists only locally. If it was present at the last sync, it
						// is taken as deleted remotely and only logged, so the local folder stays;
						// otherwise it is new and gets created remotely.
						if( hasLocal && !hasRemote ) {
							// Should make remotely
							if( hasBeenSynced ) {
								// Deleted remotely
								this.Logger.Log( string.Format( "Skipped deleting local {0}", item.Value.Path ) );
							}
							else {
								toBeAdded.Add( new SyncTodoItem( this.GetRelativePath( item.Value, true ), SyncTodoType.CreateRemoteFolder ) );
							}
						}

						// The remote root /PelteDex itself is never planned. For a remote-only
						// folder that was present at the last sync, the folder is taken as deleted
						// locally and removed remotely; otherwise it is created locally.
						if( hasRemote && !hasLocal && !item.Value.Path.Equals( "/PelteDex", StringComparison.InvariantCultureIgnoreCase ) ) {
							// Should make locally
							if( hasBeenSynced ) {
								// Deleted locally
								toBeDeleted.Add( new SyncTodoItem( this.GetRelativePath( item.Value, true ), SyncTodoType.DeleteRemoteFolder ) );
							}
							else {
								toBeAdded.Add( new SyncTodoItem( this.GetRelativePath( item.Value, false ), SyncTodoType.CreateLocalFolder ) );
							}
						}
						break;
					// Any folder missing remotely is created there, and remote-only folders are
					// left alone.
					case Constants.DropboxSyncModes.TwoWayKeep:
						if( !hasRemote ) {
							// Should make remotely
							toBeAdded.Add( new SyncTodoItem( this.GetRelativePath( item.Value, true ), SyncTodoType.CreateRemoteFolder ) );
						}
						break;
					// Local-only folders are only logged, and remote-only folders other than the
					// root are created locally.
					case Constants.DropboxSyncModes.OneWayRemoteKeep:
						if( hasLocal && !hasRemote ) {
							this.Logger.Log( string.Format( "Should delete local folder '{0}'", item ) );
						}

						if( hasRemote && !hasLocal && !item.Value.Path.Equals( "/PelteDex", StringComparison.InvariantCultureIgnoreCase) ) {
							toBeAdded.Add( new SyncTodoItem( this.GetRelativePath( item.Value, false ), SyncTodoType.CreateLocalFolder ) );
						}
						break;
				}
			}
		}

		private void SyncFilesTodo() {

			var remoteFiles = new Dictionary<string, SyncItem>( this.RemoteFiles );
			foreach( var item in this.LocalFiles ) {
				var p = this.GetRelativePath( item.Value, true );
				if( !remoteFiles.ContainsKey( p ) ) {
					remoteFiles.Add( p, item.Value );
				}
			}

			foreach( var item in remoteFiles ) {
				Console.WriteLine( "{0}: {1} - {2}", item.Value.IsRemote ? "R" : "L", item.Value.IsDirectory ? "Dir" : "File", item.Value.Path );
			}

			foreach( var item in remoteFiles ) {

				var localRel = this.GetRelativePath( item.Value, false );
				var remoteRel = this.GetRelativePath( item.Value, true );
				SyncItem localFile = null;
				SyncItem remoteFile = null;

				var hasLocal = this.LocalFiles.TryGetValue( localRel, out localFile );
				var hasRemote = this.RemoteFiles.TryGetValue( remoteRel, out remoteFile );

				bool hasBeenSynced = this.LastSyncedFiles.ContainsKey( item.Key );

				switch( this.SyncMode ) {
					case Constants.DropboxSyncModes.Smart:
						if( hasLocal ) {
							if( hasRemote ) {
								switch( this.SyncResolution ) {
									case Constants.DropBoxSyncResolution.PreferServer:
									case Constants.DropBoxSyncResolution.Timestamp:
										// The comparison uses a two-second tolerance. A local copy
										// 3 s newer than the remote uploads, one 3 s older
										// downloads, and a 1.5 s difference either way does
										// nothing. Resolutions without a case here queue nothing
										// for a file present on both sides.
										var timeDiff = localFile.Modified - remoteFile.Modified;

										if( Math.Abs( timeDiff.TotalSeconds ) > 2 ) {
											if( localFile.Modified > remoteFile.Modified ) {
												this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.UploadFile ) );
											}
											else {
												this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.DownloadFile ) );
											}
										}
										break;
									case Constants.DropBoxSyncResolution.Size:
										// When sizes differ the local copy is always uploaded,
										// whichever side actually changed.
										if( localFile.Size != remoteFile.Size ) {
											this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.UploadFile ) );
										}
										break;
								}
							}
						}

						// The file exists only remotely. If it was present at the last sync it is
						// taken as deleted locally and removed remotely; otherwise it is
						// downloaded.
						if( hasRemote && !hasLocal ) {
							if( hasBeenSynced ) {
								// Deleted locally
								this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.DeleteRemoteFile ) );
							}
							else {
								this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.DownloadFile ) );
							}
						}

						// The file exists only locally. If it was present at the last sync it is
						// taken as deleted remotely and removed locally; otherwise it is uploaded.
						if( hasLocal && !hasRemote ) {
							if( hasBeenSynced ) {
								// Deleted remotely
								this.Todo.Add( new SyncTodoItem( localRel, SyncTodoType.DeleteLocalFile ) );
							}
							else {
								this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.UploadFile ) );
							}
						}
						break;
					case Constants.DropboxSyncModes.TwoWayKeep:
						if( hasLocal ) {
							if( hasRemote ) {
								switch( this.SyncResolution ) {
									case Constants.DropBoxSyncResolution.PreferLocal:
									case Constants.DropBoxSyncResolution.Timestamp:
										var timeDiff = localFile.Modified - remoteFile.Modified;

										// There is no Math.Abs here, so only a local copy more
										// than two seconds newer replaces the remote one, by
										// delete then upload; a newer remote copy is kept.
										if( timeDiff.TotalSeconds > 2 ) {
											this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.DeleteRemoteFile ) );
											this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.UploadFile ) );
										}
										break;
									case Constants.DropBoxSyncResolution.Size:
										if( localFile.Size != remoteFile.Size ) {
											this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.DeleteRemoteFile ) );
											this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.UploadFile ) );
										}
										break;
								}
							}
						}

						// In this mode remote-only files are deleted and local-only files are
						// uploaded, whatever the last-synced state.
						if( hasRemote && !hasLocal ) {
							this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.DeleteRemoteFile ) );
						}

						if( hasLocal && !hasRemote ) {
							this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.UploadFile ) );
						}
						break;
					case Constants.DropboxSyncModes.OneWayRemoteKeep:
						// The remote side is authoritative here. Any difference beyond two
						// seconds, or in size, downloads the file; remote-only files download and
						// local-only files are deleted locally.
						if( hasLocal ) {
							if( hasRemote ) {
								switch( this.SyncResolution ) {
									case Constants.DropBoxSyncResolution.PreferServer:
									case Constants.DropBoxSyncResolution.Timestamp:
										var timeDiff = localFile.Modified - remoteFile.Modified;

										if( Math.Abs( timeDiff.TotalSeconds ) > 2 ) {
											this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.DownloadFile ) );
										}
										break;
									case Constants.DropBoxSyncResolution.Size:
										if( localFile.Size != remoteFile.Size ) {
											this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.DownloadFile ) );
										}
										break;
								}
							}
						}

						if( hasRemote && !hasLocal ) {
							this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.DownloadFile ) );
						}

						if( hasLocal && !hasRemote ) {
							this.Todo.Add( new SyncTodoItem( localRel, SyncTodoType.DeleteLocalFile ) );
						}
						break;
				}
			}
		}

		private void StartNextItem() {

			var i = this.Todo.FirstOrDefault();

			if( i == null ) {
				this.Logger.Log( "Sync complete" );
				this.RaiseSyncComplete();
				return;
			}

			this.Todo.RemoveAt( 0 );

			// The count includes the task just removed. With 3 queued, the first call logs "3
			// tasks remaining..." and the last logs "Final task...".
			var count = this.Todo.Count + 1;
			if( count == 1 ) {
				this.Logger.Log( "Final task..." );
			}
			else {
				this.Logger.Log( string.Format( "{0} tasks remaining...", count ) );
			}

			byte[] data;

			// Task paths are relative; each path is joined onto both roots, and each case uses
			// whichever side it needs.
			var l = this.CombineLocalPath( this.LocalRootPath, i.Path );
			var r = this.CombineRemotePath( this.RemoteRootPath, i.Path );

			switch( i.TaskType ) {
				case SyncTodoType.DownloadFile:
					this.Logger.Log( string.Format( "Downloading file '{0}' to '{1}'", i.Path, l ) );
					data = this.Client.GetFile( r );
					File.WriteAllBytes( l, data );
					break;
				case SyncTodoType.UploadFile:
					// The remote folder and file name are passed separately. For /snapshots/a.jpg
					// under root /PelteDex, the folder becomes /PelteDex/snapshots and the name
					// a.jpg.
					var rRel = this.CombineRemotePath( this.RemoteRootPath, Path.GetDirectoryName( i.Path ) );
					
					this.Logger.Log( string.Format( "Uploading '{0}' to '{1}' ({2})", l, rRel, Path.GetFileName( i.Path ) ) );

					data = WPFUtils.SafeReadAllBytes( l );
					this.Client.UploadFile( rRel, Path.GetFileName( i.Path ), data );
					break;
				case SyncTodoType.DeleteRemoteFile:
					this.Logger.Log( string.Format( "Deleting remote file '{0}'", r ) );
					this.Client.Delete( r );
					break;
				case SyncTodoType.DeleteLocalFile:
					if( File.Exists( l ) ) {
						this.Logger.Log( string.Format( "Deleting local file '{0}'", l ) );
						File.Delete( l );
					}
					break;
				case SyncTodoType.CreateLocalFolder:
					if( !Directory.Exists( l ) ) {
						this.Logger.Log( string.Format( "Creating local folder '{0}'", l ) );
						Directory.CreateDirectory( l );
					}
					break;
				case SyncTodoType.DeleteLocalFolder:
					if( Directory.Exists( l ) ) {
						this.Logger.Log( string.Format( "Deleting local folder '{0}'", l ) );
						Directory.Delete( l );
					}
					break;
				case SyncTodoType.CreateRemoteFolder:
					this.Logger.Log( string.Format( "Creating remote folder '{0}'", r ) );
					this.Client.CreateFolder( r );
					break;
				case SyncTodoType.DeleteRemoteFolder:
					this.Logger.Log( string.Format( "Deleting remote folder '{0}'", r ) );
					this.Client.Delete( r );
					break;
			}

			this.StartNextItem();
		}

		/// <summary>
		/// With no remote /recipes.db3 there is nothing to merge, so the standard plan runs
		/// instead. Otherwise it downloads the remote database to a temp file, merges it with the
		/// local database, copies the result over the local file and queues that file's upload
		/// first. Only snapshot files of recipes returned by the merge are then compared, using the
		/// Smart rules from SyncFilesTodo; no folder tasks are planned on this path.
		/// </summary>
		private void StartSmartSync() {

			if( !this.RemoteFiles.ContainsKey( "/recipes.db3" ) ) {
				// to start just switch standard
				this.StartStandardSync();
				return;
			}

			var temp = Path.GetTempFileName();
			var data = this.Client.GetFile( this.CombineRemotePath( this.RemoteRootPath, "/recipes.db3" ) );
			File.WriteAllBytes( temp, data );

			var r = DatabaseMerger.Merge( DalConfigurationManager.FilePath, temp );
			File.Copy( r.TemporaryPath, DalConfigurationManager.FilePath, true );
			// Cleanup failures are swallowed, so a temp file that cannot be deleted does not stop
			// the sync.
			try {
				File.Delete( temp );
				File.Delete( r.TemporaryPath );
			}
			catch { }

			this.Todo = new List<SyncTodoItem>();
			this.Todo.Add( new SyncTodoItem( this.GetLocalRelativePath( DalConfigurationManager.FilePath ), SyncTodoType.UploadFile ) );

			foreach( var recipe in r.Recipes ) {
				foreach( var snapshot in recipe.Snapshots ) {
					var rp = "/snapshots/" + Core.SnapshotBLL.GetFullsizeFileName( snapshot.ItemID, snapshot.ID );
					var remoteRel = this.GetRemoteRelativePath( rp );
					var localRel = this.GetLocalRelativePath( rp );

					SyncItem localFile = null;
					SyncItem remoteFile = null;

					var hasLocal = this.LocalFiles.TryGetValue( localRel, out localFile );
					var hasRemote = this.RemoteFiles.TryGetValue( remoteRel, out remoteFile );

					// Here the last-synced key is the local root joined with the local relative
					// path, not the relative key alone.
					bool hasBeenSynced = this.LastSyncedFiles.ContainsKey( Path.Combine( this.LocalRootPath, localRel ) );

					if( hasLocal ) {
						if( hasRemote ) {
							switch( this.SyncResolution ) {
								case Constants.DropBoxSyncResolution.PreferServer:
								case Constants.DropBoxSyncResolution.Timestamp:
									var timeDiff = localFile.Modified - remoteFile.Modified;

									if( Math.Abs( timeDiff.TotalSeconds ) > 2 ) {
										if( localFile.Modified > remoteFile.Modified ) {
											this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.UploadFile ) );
										}
										else {
											this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.DownloadFile ) );
										}
									}
									break;
								case Constants.DropBoxSyncResolution.Size:
									if( localFile.Size != remoteFile.Size ) {
										this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.UploadFile ) );
									}
									break;
							}
						}
					}

					if( hasRemote && !hasLocal ) {
						if( hasBeenSynced ) {
							// Deleted locally
							this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.DeleteRemoteFile ) );
						}
						else {
							this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.DownloadFile ) );
						}
					}

					if( hasLocal && !hasRemote ) {
						if( hasBeenSynced ) {
							// Deleted remotely
							this.Todo.Add( new SyncTodoItem( localRel, SyncTodoType.DeleteLocalFile ) );
						}
						else {
							this.Todo.Add( new SyncTodoItem( remoteRel, SyncTodoType.UploadFile ) );
						}
					}
				}
			}

			this.StartNextItem();
		}

		/// <summary>
		/// Folder creations run first so transfers have a target folder, then file tasks, then
		/// folder deletions last, after the files inside them have been handled.
		/// </summary>
		private void StartStandardSync() {

			List<SyncTodoItem> toBeAdded1, toBeDeleted1;

			this.SyncFoldersAndMakeTodo( out toBeAdded1, out toBeDeleted1 );

			this.Todo = toBeAdded1;

			this.SyncFilesTodo();

			this.Todo.AddRange( toBeDeleted1 );

			this.StartNextItem();
		}

		private string CombineLocalPath( string localPath, string path ) {

			// Normalises to backslashes and trims the path's leading separator. For example, root
			// C:\Data and /snapshots/a.jpg give C:\Data\snapshots\a.jpg, and any doubled backslash
			// collapses to one.
			var i = localPath + ( localPath.EndsWith( "\\" ) ? string.Empty : "\\" ) + path.Replace( '/', '\\' ).TrimStart( new char[] { '\\' } );
			return i.Replace( '/', '\\' ).Replace( "\\\\", "\\" );
		}

		private string CombineRemotePath( string remotePath, string path ) {

			// Forces a leading and a joining slash, then normalises to forward slashes. For
			// example, PelteDex with snapshots/a.jpg gives /PelteDex/snapshots/a.jpg.
			var i = ( remotePath.StartsWith( "/" ) ? string.Empty : "/" ) + remotePath + ( remotePath.EndsWith( "/" ) ? string.Empty : "/" ) + path.TrimStart( new char[] { '/' } );
			return i.Replace( '\\', '/' ).Replace( "//", "/" );
		}

		/// <summary>
		/// Writes both last-synced maps as a synced element with files and folders lists. Each item
		/// holds its key plus a value carrying the isremote, lastmod and size attributes and a path
		/// element. The "R" format keeps whole seconds only, so restored times lose any fraction of
		/// a second.
		/// </summary>
		private string GetLastSynced() {

			var d = new XDocument();
			var e = new XElement( "synced" );
			d.Add( e );

			e.Add( new XElement( "files", from f in this.LastSyncedFiles
										  select new XElement( "item",
											  new XElement( "key", f.Key ),
											  new XElement( "value",
												  new XAttribute( "isremote", f.Value.IsRemote ),
												  new XAttribute( "lastmod", f.Value.Modified.ToString( "R" ) ),
												  new XAttribute( "size", f.Value.Size ),
												  new XElement( "path", f.Value.Path ) ) ) ) );
			e.Add( new XElement( "folders", from f in this.LastSyncedFolders
											select new XElement( "item",
												new XElement( "key", f.Key ),
												new XElement( "value",
													new XAttribute( "isremote", f.Value.IsRemote ),
													new XAttribute( "lastmod", f.Value.Modified.ToString( "R" ) ),
													new XAttribute( "size", f.Value.Size ),
													new XElement( "path", f.Value.Path ) ) ) ) );

			return d.ToString( SaveOptions.DisableFormatting );
		}

		/// <summary>
		/// Null or blank input leaves the current maps untouched; otherwise both maps are cleared
		/// and refilled. File entries are keyed by their stored path element and folder entries by
		/// their stored key element. A missing value, path or attribute element throws, as does a
		/// duplicate key passed to Add.
		/// </summary>
		private void SetLastSynced( string xml ) {

			if( string.IsNullOrWhiteSpace( xml ) ) {
				return;
			}

			this.LastSyncedFiles.Clear();
			this.LastSyncedFolders.Clear();

			var d = XDocument.Parse( xml );
			var e = d.Element( "synced" );
			if( e != null ) {
				var f = e.Element( "files" );
				if( f != null ) {
					var items = f.Elements( "item" ).Select( x => {
						var v = x.Element( "value" );
						var path = v.Element( "path" ).Value;
						var remote = bool.Parse( v.Attribute( "isremote" ).Value );
						var mod = DateTime.Parse( v.Attribute( "lastmod" ).Value );
						var size = v.Attribute( "size" ).Value;

						return new SyncItem( path, false, remote, mod, size );
					} );

					foreach( var item in items ) {
						this.LastSyncedFiles.Add( item.Path, item );
					}
				}

				var folders = e.Element( "folders" );
				if( folders != null ) {
					var folderItems = folders.Elements( "item" ).Select( x => {
						var v = x.Element( "value" );
						var path = v.Element( "path" ).Value;
						var remote = bool.Parse( v.Attribute( "isremote" ).Value );
						var mod = DateTime.Parse( v.Attribute( "lastmod" ).Value );
						var size = v.Attribute( "size" ).Value;

						return new KeyValuePair<string, SyncItem>( x.Element( "key" ).Value, new SyncItem( path, true, remote, mod, size ) );
					} );
					foreach( var item in folderItems ) {
						this.LastSyncedFolders.Add( item.Key, item.Value );
					}
				}
			}
		}

		#endregion
		#region Properties

		private Dictionary<string, SyncItem> RemoteFiles { get; set; }
		private Dictionary<string, SyncItem> RemoteFolders { get; set; }
		private Dictionary<string, SyncItem> LocalFiles { get; set; }
		private Dictionary<string, SyncItem> LocalFolders { get; set; }
		private Dictionary<string, SyncItem> LastSyncedFiles { get; set; }
		private Dictionary<string, SyncItem> LastSyncedFolders { get; set; }
		/// <summary>
		/// The getter serialises on every read, and the setter replaces both last-synced maps.
		/// Assign it before DoSync so the planners can tell deletions from new items.
		/// </summary>
		public string LastSynced {
			get {
				return this.GetLastSynced();
			}
			set {
				this.SetLastSynced( value );
			}
		}
		/// <summary>
		/// Pending tasks. Each plan replaces or fills the list, and StartNextItem consumes it from
		/// the front.
		/// </summary>
		private List<SyncTodoItem> Todo { get; set; }

		#endregion
	}
}
