/*
 * Drives the synchronisation window: each tab's buttons raise routed commands whose CanExecute
 * handlers gate them and whose Executed handlers run one of three transports. Dropbox commands
 * configure one shared DropboxMergeSync and run it on a BackgroundWorker, saving its file history
 * to settings when it completes. The Windows Phone 7 path starts a SyncHost server on a chosen
 * port, then merges the newest incoming recipes.db3 with the local database through two temporary
 * files and copies snapshots and icons. The Windows Mobile 6.5 path reads paths and a version from
 * a connected device's registry, then merges or copies the database over the cable. All progress
 * goes through LogText into the window's rich text log.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Documents;

using System.IO;
using Microsoft.Win32;
using Galrador;
using Galrador.UI;
using balticSD.WindowsMobile;
using balticSD.WindowsMobile.IO;

using I18n = PelteDex.Shared.I18nUtils;

using IRecipe = PelteDex.Shared.IRecipe;
using PelteDexException = PelteDex.Shared.PelteDexException;

namespace PelteDex
{
	public partial class WinSynchronize : Window
	{
		/// <summary>
		/// The default value is a single SyncHost built once when the property is registered, so
		/// every window that never assigns the property reads that same instance; the constructor
		/// therefore always finds a non-null host to give a logger to.
		/// </summary>
		public static readonly DependencyProperty SyncHostProperty = DependencyProperty.Register(
			"SyncHost", typeof(Services.SyncHost), typeof(WinSynchronize), new PropertyMetadata(new Services.SyncHost()));

		/// <summary>
		/// Returns null only after null has been assigned; the handlers below test for that and
		/// build a new host when it happens.
		/// </summary>
		public Services.SyncHost SyncHost
		{
			get
			{
				return GetValue(SyncHostProperty) as Services.SyncHost;
			}
			set
			{
				SetValue(SyncHostProperty, value);
			}
		}

		/// <summary>
		/// Styles for error, success and status lines, looked up once in the constructor from the
		/// window resources so LogText can assign them to each message without a resource search.
		/// </summary>
		Style styError;
		Style stySuccess;
		Style styStatus;

		/// <summary>
		/// Device manager for cable-connected Windows Mobile 6.5 devices; its Devices list gates
		/// the Synchronize command, and the first entry is the device that gets synced.
		/// </summary>
		balticSD.WindowsMobile.WindowsMobileDeviceManager man;
		/// <summary>
		/// Set on the UI thread by man_DeviceConnected: true when the device reports a high enough
		/// mobile version or the user allows incompatible versions; read by IsDevice65Connected.
		/// </summary>
		bool _versionValid;

		/// <summary>
		/// One sync engine shared by all four Dropbox commands; each command resets its mode,
		/// resolution and history before starting it, and its IsBusy flag disables the commands
		/// while a run is in progress.
		/// </summary>
		Services.DropboxMergeSync dropboxSync;

		public WinSynchronize()
		{
			// The controls must exist before the loggers are built, because each logger is handed
			// txtProgress and rtbLog.
			InitializeComponent();

			this.SyncHost.Logger = new Core.RichTextBoxLogger(this.txtProgress, this.rtbLog);
			// Credentials come from saved settings; the Dropbox commands check IsLinked before
			// each run and prompt for linking instead of syncing.
			this.dropboxSync = new Services.DropboxMergeSync(Properties.Settings.Default.DropBoxToken, Properties.Settings.Default.DropBoxSecret);
			this.dropboxSync.Logger = new Core.RichTextBoxLogger(this.txtProgress, this.rtbLog);
			// Subscribed once here, so the handler runs after every sync, backup or restore and
			// stores the file list the engine returns.
			this.dropboxSync.SyncComplete += dropboxSync_SyncComplete;

			styError = this.FindResource("ErrorStyle") as Style;
			stySuccess = this.FindResource("SuccessStyle") as Style;
			styStatus = this.FindResource("StatusStyle") as Style;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Written first so the log has a waiting line before any device or server activity
			// appends to it.
			LogText(I18n.GetString("DeviceSynchronization", "WaitingForConn") + "...", Shared.StatusMessage.StatusMessageType.Status);

			// New device manager, and hook up events
			this.man = new WindowsMobileDeviceManager();
			this.man.DeviceConnected += new DeviceConnectionChangedEventHandler(man_DeviceConnected);
			this.man.DeviceDisconnected += (delegate(DeviceConnectionChangedEventArgs dce)
			{
				this.LogText(I18n.GetString("DeviceSynchronization", "DeviceDisconnected"), Shared.StatusMessage.StatusMessageType.Status);
			});

			// If there's a device already connected, grab it
			if (this.man.Devices.Count > 0)
			{
				man_DeviceConnected(new DeviceConnectionChangedEventArgs(man.Devices[0]));
			}
			try
			{
				// True only if SyncHost was explicitly set to null, since the registered default
				// is never null; a replacement host is then built with its own logger.
				if (this.SyncHost == null)
				{
					this.SyncHost = new Services.SyncHost();
					this.SyncHost.Logger = new Core.RichTextBoxLogger(this.txtProgress, this.rtbLog);
				}
			}
			catch (Exception)
			{
				// Any exception from building the host ends up here and is logged as an error; the
				// window stays open.
				LogText("No Android devices detected", Shared.StatusMessage.StatusMessageType.Error);
			}
		}

		/// <summary>
		/// The Synchronize command is bound to both the 6.5 and the Android buttons, but only the
		/// Windows Mobile 6.5 tab leads to any work; on every other tab this handler does nothing.
		/// </summary>
		private void Synchronize(object sender, ExecutedRoutedEventArgs e)
		{
			if (this.tbcDeviceTypes.SelectedItem == this.tabWinMobile65)
			{
				SyncWinMobile65(e);
			}
		}


		#region File Browsing
		/// <summary>
		/// One handler for both Android browse buttons; OriginalSource tells which button raised
		/// BrowseCommand, and any other source does nothing.
		/// </summary>
		private void BrowseForFile(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.OriginalSource == btnBrowseAndroidDevicePath)
			{
				// A save dialog is used so that a path to a database that does not exist yet can
				// be picked; OverwritePrompt and CheckFileExists are off for the same reason.
				Microsoft.Win32.SaveFileDialog odf = new Microsoft.Win32.SaveFileDialog();
				odf.DefaultExt = ".db3";
				odf.Filter = String.Format("{0}|*.*|{1} (*.db3)|*.db3",
					I18n.GetString("Strings", "AllFiles"),
					I18n.GetString("Strings", "SQLiteDatabases"));
				// FilterIndex is one-based, so 2 preselects the second filter, the .db3 entry,
				// rather than all files.
				odf.FilterIndex = 2;
				odf.Title = I18n.GetString("Strings", "DatabasePath");
				odf.OverwritePrompt = false;
				odf.CheckFileExists = false;
				odf.FileName = this.txtAndroidDevicePath.Text;
				if (odf.ShowDialog() == true)
				{
					this.txtAndroidDevicePath.Text = odf.FileName;
				}
			}
			else if (e.OriginalSource == this.btnBrowseAndroidSnapshotsPath)
			{
				// WPF has no folder picker, so the Windows Forms dialog is used, and its result is
				// compared with the Forms DialogResult rather than a nullable bool.
				System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
				folderBrowser.ShowNewFolderButton = true;
				folderBrowser.Description = I18n.GetString("Strings", "ChooseFolder");
				folderBrowser.SelectedPath = this.txtAndroidSnapshotsPath.Text;
				if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					this.txtAndroidSnapshotsPath.Text = folderBrowser.SelectedPath;
				}
			}
		}
		#endregion


		#region Dropbox Sync
		/// <summary>
		/// Shared by all four Dropbox commands: they are enabled only while the engine exists and
		/// is not running, so this window never starts two operations at once.
		/// </summary>
		private void CanSyncDropbox(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.dropboxSync != null && !this.dropboxSync.IsBusy;
		}
		void dropboxSync_SyncComplete(object sender, string serializedfiles)
		{
			// Persists the engine's serialized list of synced files so the next run, even after a
			// restart, hands it back as LastSynced.
			Properties.Settings.Default.LastSyncedDropboxFiles = serializedfiles;
			Properties.Settings.Default.Save();
			// IsBusy changes without any UI input, so WPF is told to requery CanExecute; without
			// this the Dropbox buttons could stay disabled until the next mouse or key event.
			CommandManager.InvalidateRequerySuggested();
		}
		private void ClearDropboxSyncHistory(object sender, ExecutedRoutedEventArgs e)
		{
			// After this the next Dropbox run receives an empty LastSynced and so carries no
			// record of earlier synced files.
			Properties.Settings.Default.LastSyncedDropboxFiles = string.Empty;
			Properties.Settings.Default.Save();
			// Reload re-reads the stored settings so the in-memory values match what was just
			// saved.
			Properties.Settings.Default.Reload();
		}
		void PromptLinkDropbox()
		{
			Galrador.UI.DialogBox.Show(this, I18n.GetString("Strings", "YouMustLinkAccountFirst"), I18n.GetString("Errors", "Error"), DialogBoxType.OK, DialogBoxIcon.Information);
			// The window is modal and owned by this one; 7 is the index of the Dropbox tab in
			// WinOptions.xaml.
			WinOptions winOptions = new WinOptions(7) { Owner = this };
			// Registered before ShowDialog, which returns only after the options window closes, so
			// the fresh token and secret reach the engine before this method returns; the user
			// must then run the command again.
			winOptions.Closed += (s, ce) =>
			{
				Properties.Settings.Default.Reload();
				this.dropboxSync.SetCredentials(Properties.Settings.Default.DropBoxToken, Properties.Settings.Default.DropBoxSecret);
			};
			winOptions.ShowDialog();
		}
		private void DropBoxSync(object sender, ExecutedRoutedEventArgs e)
		{
			// Unlinked: prompt for linking and stop; nothing is synced in this call even if
			// linking succeeds.
			if (!this.dropboxSync.IsLinked())
			{
				PromptLinkDropbox();
				return;
			}
			// Two-way automatic sync that prefers the server on conflicts; backup and restore
			// below differ only in these two settings.
			this.dropboxSync.SyncMode = Shared.Constants.DropboxSyncModes.Smart;
			this.dropboxSync.LastSynced = Properties.Settings.Default.LastSyncedDropboxFiles;
			this.dropboxSync.SyncResolution = Shared.Constants.DropBoxSyncResolution.PreferServer;

			// DoSync runs on a pool thread so the window stays responsive while it works.
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += (s, dwe) =>
			{
				this.dropboxSync.DoSync();
			};
			// An exception thrown by DoSync is caught by BackgroundWorker and arrives here in
			// Error; this callback runs on the UI thread because the worker was started there, so
			// the alert can be owned by this window.
			worker.RunWorkerCompleted += (s, rwe) =>
			{
				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, rwe.Error.Message, I18n.GetString("Errors", "Error"));
				}
			};
			worker.RunWorkerAsync();
		}
		private void DropBoxBackup(object sender, ExecutedRoutedEventArgs e)
		{
			if (!this.dropboxSync.IsLinked())
			{
				PromptLinkDropbox();
				return;
			}
			// Backup sets both the mode and the conflict resolution to prefer the local data.
			this.dropboxSync.SyncMode = Shared.Constants.DropboxSyncModes.TwoWayKeep;
			this.dropboxSync.SyncResolution = Shared.Constants.DropBoxSyncResolution.PreferLocal;
			this.dropboxSync.LastSynced = Properties.Settings.Default.LastSyncedDropboxFiles;

			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += (s, dwe) =>
			{
				this.dropboxSync.DoSync();
			};
			worker.RunWorkerCompleted += (s, rwe) =>
			{
				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, rwe.Error.Message, I18n.GetString("Errors", "Error"));
				}
			};
			worker.RunWorkerAsync();
		}
		private void DropBoxRestore(object sender, ExecutedRoutedEventArgs e)
		{
			if (!this.dropboxSync.IsLinked())
			{
				PromptLinkDropbox();
				return;
			}
			// Restore mirrors backup: both the mode and the conflict resolution prefer the server
			// copy.
			this.dropboxSync.SyncMode = Shared.Constants.DropboxSyncModes.OneWayRemoteKeep;
			this.dropboxSync.LastSynced = Properties.Settings.Default.LastSyncedDropboxFiles;
			this.dropboxSync.SyncResolution = Shared.Constants.DropBoxSyncResolution.PreferServer;

			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += (s, dwe) =>
			{
				this.dropboxSync.DoSync();
			};
			worker.RunWorkerCompleted += (s, rwe) =>
			{
				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, rwe.Error.Message, I18n.GetString("Errors", "Error"));
				}
			};
			worker.RunWorkerAsync();
		}
		#endregion


		#region Windows Mobile 7 Sync
		/// <summary>
		/// Validates and saves the port, then starts the Windows Phone 7 sync server on it,
		/// restarting it if it is already open.
		/// </summary>
		private void StartSync(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				int port = -1;
				// A failed TryParse leaves port at 0, which also fails the range test; for example
				// "8080" passes, while "abc", "0" and "65501" all raise the exception shown in the
				// alert below.
				if (!int.TryParse(this.txtSyncPort.Text, out port) || port < 1 || port > 65500)
				{
					throw new PelteDexException("Port must be between 1 and 65500");
				}
				// Saved before the server starts, so the port is remembered even if Start throws.
				Properties.Settings.Default.SyncPort = port;
				Properties.Settings.Default.Save();
				if (this.SyncHost == null)
				{
					SyncHost = new Services.SyncHost();
					SyncHost.Logger = new Core.RichTextBoxLogger(this.txtProgress, this.rtbLog);
				}
				else if (SyncHost.IsOpen)
				{
					// An open host is stopped first so that the new port is assigned to a closed
					// host and takes effect on Start.
					SyncHost.Stop();
				}
				SyncHost.Port = port;
				SyncHost.Start();
				LogText(I18n.GetString("Strings", "ServerStarted"), Shared.StatusMessage.StatusMessageType.Status);
			}
			catch (Exception ex)
			{
				DialogBox.ShowAlert(this, ex.Message, I18n.GetString("Errors", "Error"));
			}
		}
		private void StopSync(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				if (this.SyncHost != null && SyncHost.IsOpen)
				{
					SyncHost.Stop();
					LogText(I18n.GetString("Strings", "ServerStopped"), Shared.StatusMessage.StatusMessageType.Status);
				}
			}
			catch (Exception ex)
			{
				DialogBox.ShowAlert(this, ex.Message, I18n.GetString("Errors", "Error"));
			}
		}
		private void CanStartSync(object sender, CanExecuteRoutedEventArgs e)
		{
			// Start is enabled only after load and when no server is open; CanStopSync below is
			// its exact complement, so at most one of the two buttons is active.
			e.CanExecute = this.IsLoaded && (this.SyncHost == null || !SyncHost.IsOpen);
		}
		private void CanStopSync(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsLoaded && (this.SyncHost != null && SyncHost.IsOpen);
		}
		/// <summary>
		/// Merges the newest database uploaded to the sync server with the local one, replaces the
		/// local file with the result and leaves a timestamped copy of it in the Synced folder.
		/// </summary>
		private void Synchronize7(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				WPFConfiguration config = WPFConfiguration.GetConfig();
				// Error 502 is raised when the configured local database file is missing; the
				// outer catch logs it together with its code.
				if (!File.Exists(config.FilePath))
				{
					throw new PelteDexException(502, I18n.GetString("DeviceSynchronization", "Err_LocalFileDoesNotExist"));
				}

				System.IO.FileInfo localInfo = new FileInfo(config.FilePath);
				// Every remote file is looked up inside the newest directory the host reports;
				// merge output goes under its Synced subfolder.
				string incomingSyncDirectory = this.SyncHost.GetLatestSyncDirectory();

				System.IO.FileInfo remoteInfo = new FileInfo(incomingSyncDirectory + "/recipes.db3");
				// Path.Combine with a single argument returns it unchanged, so this is simply the
				// incoming directory plus \Synced.
				string syncedPath = Path.Combine(incomingSyncDirectory + @"\Synced");
				string[] dirs = new string[]
				{
					incomingSyncDirectory + @"\snapshots",
					incomingSyncDirectory + @"\icons",
					syncedPath,
					syncedPath + @"\snapshots",
					syncedPath + @"\icons"
				};
				// Creates the incoming and Synced snapshot and icon folders up front so later
				// copies into them do not fail on a missing directory; existing folders are left
				// as they are.
				foreach (string dir in dirs)
				{
					if (!Directory.Exists(dir))
					{
						Directory.CreateDirectory(dir);
					}
				}

				DAL.SqLiteDal localDal = new DAL.SqLiteDal();
				IList<IRecipe> recipes = null;

				// Without an incoming database there is nothing to merge and the local file is
				// used unchanged.
				if (remoteInfo.Exists)
				{
					#region Open remote
					// The incoming file is first copied to a temporary file in 2048-byte chunks,
					// so the merge reads a private copy and the uploaded file is only ever opened
					// for reading.
					FileInfo tempPath = new FileInfo(Path.GetTempFileName());
					FileInfo tempRemotePath = null;
					try
					{
					using (FileStream writer = tempPath.Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
					{
						using (FileStream fsRemote = remoteInfo.Open(FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
						{
							byte[] tempBytes = new byte[2048];
							int read = 0;
							while ((read = fsRemote.Read(tempBytes, 0, tempBytes.Length)) > 0)
							{
								// read into tempBytes, write to writer.
								writer.Write(tempBytes, 0, read);
							}
							LogText(I18n.GetString("DeviceSynchronization", "CopiedRemoteDbTempFmt", tempPath.FullName), Shared.StatusMessage.StatusMessageType.Status);
							fsRemote.Close();
							fsRemote.Dispose();
							writer.Flush();
							writer.Close();
						}
					}
					#endregion

					#region Open Temp
					// The merger writes every kind of data, the local database's wines, drinks and
					// the rest included, to a freshly created temporary database rather than into
					// the live local file, which is replaced only once every section has merged.
					Shared.DatabaseMergeResult results = DAL.DatabaseMerger.Merge(localInfo.FullName, tempPath.FullName);
					tempRemotePath = new FileInfo(results.TemporaryPath);
					recipes = results.Recipes;
					// The logged count is the number of merged recipes.
					LogText(I18n.GetString("DeviceSynchronization", "MergedDbContentsFmt", recipes.Count.ToString()), Shared.StatusMessage.StatusMessageType.Success);


					// Snapshots are considered only for recipes in the merged set.
					if (chkWinMobileSnapshots.IsChecked == true)
					{
						SynchronizeSnapshotsWinMobile7(recipes, syncedPath);
					}


					if (chkWinMobileSyncIcons.IsChecked == true)
					{
						SynchronizeIconsWinMobile7(syncedPath);
					}


					// Only now does the merged database overwrite the local file; an exception in
					// any earlier step skips to the catch blocks and leaves the local database as
					// it was.
					File.Copy(tempRemotePath.FullName, localInfo.FullName, true);
					LogText(I18n.GetString("DeviceSynchronization", "MergedLocalDb"), Shared.StatusMessage.StatusMessageType.Success);
					}
					finally
					{
					// Temporary files are removed on a best-effort basis, also when a step failed;
					// a failed delete is ignored so it cannot turn a finished merge into a logged error.
					try
					{
						tempPath.Delete();
						if (tempRemotePath != null) tempRemotePath.Delete();
					}
					catch { }
					}
					#endregion
				}
				else // The remote file doesn't exist, so we can just use our recipes
				{
					recipes = localDal.GetRecipes();
				}
				// The name is recipes followed by four-digit year, month and day, a dash, then
				// 24-hour hours and minutes; two syncs in the same minute produce the same name,
				// and the true argument lets the later copy overwrite the earlier.
				string file = Path.Combine(syncedPath, String.Format("recipes{0:yyyyMMdd-HHmm}.db3", DateTime.Now));
				File.Copy(localInfo.FullName, file, true);

				LogText(I18n.GetString("DeviceSynchronization", "MergedRemoteDb"), Shared.StatusMessage.StatusMessageType.Success);
			}
			catch (PelteDexException cpe)
			{
				// Application errors carry a numeric code, such as 502 above, which is logged with
				// the message; any other exception is logged with its message alone.
				this.LogText(I18n.GetString("Errors", "ErrorCodeFmt", cpe.Code.ToString(), cpe.Message), Shared.StatusMessage.StatusMessageType.Error);
			}
			catch (Exception ex)
			{
				this.LogText(I18n.GetString("Errors", "ErrorFmt", ex.Message), Shared.StatusMessage.StatusMessageType.Error);
			}
		}

		/// <summary>
		/// Two-way icon copy for Windows Phone 7, comparing the incoming icons folder with the
		/// local custom icon folder one icon name at a time.
		/// </summary>
		private void SynchronizeIconsWinMobile7(string destinationDirectory)
		{
			string incomingSyncDirectory = Mobile.Sync.CopyService.GetLatestSyncDirectory();
			string deviceIconsPath = Path.Combine(incomingSyncDirectory + @"\", "icons");
			DirectoryInfo deviceIconsDir = new DirectoryInfo(Path.Combine(destinationDirectory + @"\", "icons"));
			FileInfo deviceIconInfo = null;
			FileInfo localIconInfo = null;
			// Names come from the local custom-icon list, so only icons known locally are checked;
			// each is looked up as the name plus .png on both sides.
			IEnumerable<string> iconNames = DAL.PelteDexBLL.GetCustomIconNames(null);

			string localIconsDir = DAL.PelteDexBLL.GetCustomIconsBaseDirectory();

			foreach (string iconName in iconNames)
			{
				try
				{
					deviceIconInfo = new FileInfo(Path.Combine(deviceIconsPath, iconName + ".png"));
					localIconInfo = new FileInfo(Path.Combine(localIconsDir, iconName + ".png"));
					// A missing local icon is filled from the incoming folder by streaming the
					// file down in 2048-byte chunks.
					if (!localIconInfo.Exists)
					{
						// They have an icon we don't have, so copy down theirs
						using (FileStream fsDevice = deviceIconInfo.Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
						using (FileStream fsLocalNew = File.Create(localIconInfo.FullName))
						{
							LogText(I18n.GetString("DeviceSynchronization", "CopyingNewIconDeviceLocalFmt", deviceIconInfo.Name, localIconInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);
							byte[] tempBytes = new byte[2048];
							int read = 0;
							while ((read = fsDevice.Read(tempBytes, 0, tempBytes.Length)) > 0)
							{
								fsLocalNew.Write(tempBytes, 0, read);
							}
							fsDevice.Close();
							fsLocalNew.Close();
						}
					}
					else if (!deviceIconInfo.Exists)
					{
						// Refresh drops the cached state so Exists reflects the disk now, and the
						// destination icons folder is created if needed.
						deviceIconsDir.Refresh();
						if (!deviceIconsDir.Exists)
						{
							deviceIconsDir.Create();
						}

						if (!deviceIconInfo.Exists)
						{
							// We have an icon they don't have, so copy it up.
							localIconInfo.CopyTo(deviceIconInfo.FullName, true);
							LogText(I18n.GetString("DeviceSynchronization", "CopyingNewIconLocalDeviceFmt", localIconInfo.Name, deviceIconInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);
						}
					}
				}
				catch (Exception ex)
				{
					// Each icon has its own try, so one failing copy is logged and the loop moves
					// on to the next name.
					LogText(I18n.GetString("Errors", "Error") + ":" + ex.Message, Shared.StatusMessage.StatusMessageType.Error);
				}
			}
		}

		/// <summary>
		/// Copies snapshots missing on either side between the incoming sync directory and the local snapshots, then copies the incoming snapshots into the destination directory.
		/// </summary>
		private void SynchronizeSnapshotsWinMobile7(IEnumerable<IRecipe> recipes, string destinationDirectory)
		{
			string incomingSyncDirectory = Mobile.Sync.CopyService.GetLatestSyncDirectory();
			// Device files are read from the snapshots folder of the newest incoming directory;
			// path is the snapshots folder under the destination.
			string deviceSnapshotsPath = Path.Combine(@incomingSyncDirectory + @"\", "snapshots");
			string path = Path.Combine(@destinationDirectory + @"\", "snapshots");
			DirectoryInfo deviceSnapshotsDir = new DirectoryInfo(deviceSnapshotsPath);

			FileInfo deviceSnapshotInfo = null;
			FileInfo localSnapshotInfo = null;
			// Direction is decided per snapshot by its thumbnail alone: a missing local thumbnail
			// pulls the thumbnail and full-size image down, otherwise a missing device thumbnail
			// pushes both up, and if both thumbnails exist nothing is copied.
			foreach (var recipe in recipes)
			{
				foreach (var snapshot in recipe.Snapshots)
				{
					try
					{
						deviceSnapshotInfo = new FileInfo(Path.Combine(deviceSnapshotsDir.FullName, Core.SnapshotBLL.GetThumbnailFileName(snapshot.ItemID, snapshot.ID)));
						localSnapshotInfo = new FileInfo(Core.SnapshotBLL.GetThumbnailPath(snapshot.ItemID, snapshot.ID));
						if (!localSnapshotInfo.Exists)
						{
							// Worked case: the device has both files and the local side has
							// neither, so both are copied down. If the device lacks the full-size
							// file, that CopyTo throws after the thumbnail was already copied, and
							// the catch logs the error for this snapshot only.
							deviceSnapshotInfo.CopyTo(localSnapshotInfo.FullName, true);
							LogText(I18n.GetString("DeviceSynchronization", "CopyingNewSnapshotDeviceLocalFmt", deviceSnapshotInfo.Name, localSnapshotInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);

							deviceSnapshotInfo = new FileInfo(Path.Combine(deviceSnapshotsDir.FullName, Core.SnapshotBLL.GetFullsizeFileName(snapshot.ItemID, snapshot.ID)));
							localSnapshotInfo = new FileInfo(Core.SnapshotBLL.GetFullsizePath(snapshot.ItemID, snapshot.ID));
							deviceSnapshotInfo.CopyTo(localSnapshotInfo.FullName, true);
							LogText(I18n.GetString("DeviceSynchronization", "CopyingNewSnapshotDeviceLocalFmt", deviceSnapshotInfo.Name, localSnapshotInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);

						}
						else if (!deviceSnapshotInfo.Exists)
						{
							localSnapshotInfo.CopyTo(deviceSnapshotInfo.FullName, true);
							LogText(I18n.GetString("DeviceSynchronization", "CopyingNewSnapshotLocalDeviceFmt", localSnapshotInfo.Name, deviceSnapshotInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);

							deviceSnapshotInfo = new FileInfo(Path.Combine(deviceSnapshotsDir.FullName, Core.SnapshotBLL.GetFullsizeFileName(snapshot.ItemID, snapshot.ID)));
							localSnapshotInfo = new FileInfo(Core.SnapshotBLL.GetFullsizePath(snapshot.ItemID, snapshot.ID));
							localSnapshotInfo.CopyTo(deviceSnapshotInfo.FullName, true);
							LogText(I18n.GetString("DeviceSynchronization", "CopyingNewSnapshotLocalDeviceFmt", localSnapshotInfo.Name, deviceSnapshotInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);

						}

					}
					catch (Exception ex)
					{
						LogText(I18n.GetString("DeviceSynchronization", "Err_CopySnapshotFailedFmt", ex.Message), Shared.StatusMessage.StatusMessageType.Error);
					}
				}
			}

			// Have to copy the whole dirsync dir
			CopyAll(deviceSnapshotsDir, new DirectoryInfo(path));
		}
		/// <summary>
		/// Recursively copies every file of source into target, overwriting files of the same name;
		/// for example source files a.png and sub\b.png end up as target\a.png and
		/// target\sub\b.png, and files that only target has are kept.
		/// </summary>
		public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
		{
			// The target root is created here when missing; subfolders come from
			// CreateSubdirectory, which returns an existing folder instead of failing.
			if (!Directory.Exists(target.FullName))
			{
				Directory.CreateDirectory(target.FullName);
			}

			foreach (FileInfo fi in source.GetFiles())
			{
				fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
			}

			foreach (DirectoryInfo dir in source.GetDirectories())
			{
				DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(dir.Name);
				CopyAll(dir, nextTargetSubDir);
			}
		}
		#endregion


		#region Windows Mobile 6 Sync
		/// <summary>
		/// Gates the shared Synchronize command per tab: on the 6.5 tab a device must be connected
		/// and have passed the version check, and on the Android tab both paths must be filled in.
		/// On any other tab CanExecute keeps its default of false.
		/// </summary>
		private void IsDevice65Connected(object sender, CanExecuteRoutedEventArgs e)
		{
			if (this.IsLoaded)
			{
				if (this.tabWinMobile65.IsSelected)
				{
					e.CanExecute = this.man != null && man.Devices.Count > 0 && this._versionValid;
				}
				else if (this.tabAndroid.IsSelected)
				{
					e.CanExecute = this.txtAndroidSnapshotsPath.Text.Length > 0
					&& this.txtAndroidDevicePath.Text.Length > 0;
				}
			}
			else
			{
				// Before load the controls are not ready, so the command stays off.
				e.CanExecute = false;
			}
		}

		/// <summary>
		/// Handles a cable connection: reads the PelteDex key from the device's current-user
		/// registry, falls back to defaults, then sets the path boxes and the version flag on the
		/// UI thread.
		/// </summary>
		private void man_DeviceConnected(DeviceConnectionChangedEventArgs e)
		{
			LogText(I18n.GetString("DeviceSynchronization", "DeviceConnected"), Shared.StatusMessage.StatusMessageType.Success);

			string deviceDatabasePath = string.Empty;
			string deviceSnapshotsPath = string.Empty;
			string deviceIconsPath = string.Empty;
			// Starts at 1.0, so a device with no PelteDex key is treated as too old.
			Version cpMobileVersion = new Version(1, 0);
			WindowsMobileDevice device = e.Device;

			// Get the database path from the registry
			CeRegistry registry = new CeRegistry(device);
			CeRegistryKey key = registry.DeviceRegistryCurrentUser.OpenSubKey("PelteDex");
			// When the key is missing all three paths stay empty; only the database path gets a
			// fallback below.
			if (key != null)
			{
				try
				{
					// Database path and version share one try: if the version string cannot be
					// parsed, the path already read is kept, the version stays 1.0 and no error is
					// logged.
					deviceDatabasePath = key.GetValue("DBLocation", string.Empty).ToString();
					cpMobileVersion = new Version(key.GetValue("CPMobileVersion", "1.0.0.0").ToString());

					LogText(I18n.GetString("DeviceSynchronization", "ReadDBPathDevice"), Shared.StatusMessage.StatusMessageType.Success);
				}
				catch { }
				try
				{
					// A missing value falls back to the default folder, and a read failure sets
					// the same default in the catch.
					deviceSnapshotsPath = key.GetValue("SnapshotsLocation", "\\My Documents\\Snapshots").ToString();

					LogText(I18n.GetString("DeviceSynchronization", "ReadSnapshotsPathDevice"), Shared.StatusMessage.StatusMessageType.Success);
				}
				catch
				{
					deviceSnapshotsPath = @"\My Documents\Snapshots";
				}
				try
				{
					deviceIconsPath = key.GetValue("IconsLocation", "\\My Documents\\PelteDexIcons").ToString();
				}
				catch
				{
					deviceIconsPath = @"\My Documents\PelteDexIcons";
				}
			}

			// An empty path, from a missing key or value, is replaced with the full path of the
			// device's My Documents folder.
			if (deviceDatabasePath.Length == 0)
			{
				// The device must not have it in its registry, use the default path.
				deviceDatabasePath = CeFileInfo.GetSpecialFolder(balticSD.WindowsMobile.IO.CeSpecialFolder.MyDocuments, device).FullName;
				LogText(I18n.GetString("DeviceSynchronization", "UsingDefaultPath"), Shared.StatusMessage.StatusMessageType.Status);
			}

			Version minVersion = new Version(1, 3, 0);
			// Controls belong to the UI thread, so the text boxes and flag are set through the
			// dispatcher, and Invoke waits until this is done.
			Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate()
				{
					this.txtWinMobileDevicePath.Text = deviceDatabasePath;
					this.txtWinMobileSnapshotsPath.Text = deviceSnapshotsPath;
					this.txtWinMobileIconsPath.Text = deviceIconsPath;

					// The incompatible-versions checkbox is read at connect time; ticking it later
					// does not change a flag already computed.
					if (cpMobileVersion < minVersion
						&& this.chkAllowSyncIncompatibleVersions.IsChecked != true)
					{
						LogText(I18n.GetString("Strings", "VersionTooLowFmt", "PelteDex Mobile", minVersion.ToString(3)), Shared.StatusMessage.StatusMessageType.Error);
						this._versionValid = false;
					}
					else
					{
						this._versionValid = true;
					}
				});
		}

		/// <summary>
		/// Three buttons share this command; OriginalSource picks a full merge, a plain upload or a
		/// plain download. Only the first connected device is used.
		/// </summary>
		private void SyncWinMobile65(ExecutedRoutedEventArgs e)
		{
			if (man.Devices.Count == 0)
			{
				return;
			}

			// A blank device path stops the operation with an alert before anything is read or
			// written.
			if (this.txtWinMobileDevicePath.Text.Trim().Length == 0)
			{
				DialogBox.ShowAlert(this, I18n.GetString("DeviceSynchronization", "Err_DBPathDeviceRequired"), I18n.GetString("Errors", "Error"));
				return;
			}

			WindowsMobileDevice device = man.Devices[0];
			try
			{
				WPFConfiguration config = WPFConfiguration.GetConfig();
				if (!File.Exists(config.FilePath))
				{
					throw new PelteDexException(502, I18n.GetString("DeviceSynchronization", "Err_LocalFileDoesNotExist"));
				}
				DAL.SqLiteDal adoClass = new DAL.SqLiteDal();
				FileInfo localPath = new FileInfo(config.FilePath);
				CeFileInfo remotePath = new CeFileInfo(device, this.txtWinMobileDevicePath.Text);
				if (e.OriginalSource == this.btnWinMobileSync)
				{
					// Merge mode: if the device already has a database it is merged into the local
					// one first; in both cases the local database is then pushed to the device.
					if (remotePath.Exists)
					{
						// Copy from device to temp database
						FileInfo tempPath = new FileInfo(Path.GetTempFileName());
						Shared.DatabaseMergeResult results = null;
						try
						{
						using (FileStream writer = tempPath.Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
						{
							// The device file is streamed into a temporary local file in 2048-byte
							// chunks, because the merger works on local paths.
							CeFileStream fsRemote = remotePath.Open(CeFileAccess.Read, CeFileMode.Open, CeShareMode.Create);
							byte[] tempBytes = new byte[2048];
							int read = 0;
							while ((read = fsRemote.Read(tempBytes, 0, tempBytes.Length)) > 0)
							{
								// read into tempBytes, write to writer.
								writer.Write(tempBytes, 0, read);
							}
							LogText(I18n.GetString("DeviceSynchronization", "CopiedRemoteDbTempFmt", tempPath.FullName), Shared.StatusMessage.StatusMessageType.Status);
							fsRemote.Close();
							fsRemote.Dispose();
							writer.Flush();
							writer.Close();
							writer.Dispose();
						}
						// The merger writes its result to results.TemporaryPath and returns the
						// merged recipes, which drive the snapshot copy.
						results = DAL.DatabaseMerger.Merge(localPath.FullName, tempPath.FullName);
						LogText(I18n.GetString("DeviceSynchronization", "MergedDbContentsFmt", results.Recipes.Count.ToString()), Shared.StatusMessage.StatusMessageType.Success);
						if (chkWinMobileSnapshots.IsChecked == true)
						{
							SynchronizeSnapshots65(device, results.Recipes);
						}
						if (chkWinMobileSyncIcons.IsChecked == true)
						{
							SynchronizeIconsWinMobile65(device);
						}
						// The local database is replaced only after the merge and the media copies
						// have run; an exception before this point leaves it as it was.
						File.Copy(results.TemporaryPath, localPath.FullName, true);
						LogText(I18n.GetString("DeviceSynchronization", "MergedLocalDb"), Shared.StatusMessage.StatusMessageType.Success);
						}
						finally
						{
						try
						{
							tempPath.Delete();
							if (results != null) File.Delete(results.TemporaryPath);
						}
						catch { }
						}
					}
					// Copy from local database to device
					this.CopyLocalToDevice(device, localPath, remotePath, false);
					LogText(I18n.GetString("DeviceSynchronization", "MergedRemoteDb"), Shared.StatusMessage.StatusMessageType.Success);
				}
				else if (e.OriginalSource == this.btnWinMobileToDevice)
				{
					// Copy to Device overwrites the device database and then uploads every local
					// snapshot thumbnail.
					this.CopyLocalToDevice(device, localPath, remotePath, true);
					LogText(I18n.GetString("DeviceSynchronization", "CopiedLocalToDeviceFmt", config.FilePath, this.txtWinMobileDevicePath.Text), Shared.StatusMessage.StatusMessageType.Success);
				}
				else if (e.OriginalSource == this.btnWinMobileFromDevice)
				{
					// Copy from Device needs the device file; code 503 is raised otherwise.
					if (!remotePath.Exists)
					{
						throw new PelteDexException(503, I18n.GetString("DeviceSynchronization", "Err_FileOnDeviceDoesNotExist"));
					}
					using (CeFileStream fsRemote = remotePath.Open(CeFileAccess.Read, CeFileMode.Open, CeShareMode.Inherit))
					using (FileStream localCopy = File.Create(localPath.FullName))
					{
						byte[] tempBytes = new byte[2048];
						int read = 0;
						while ((read = fsRemote.Read(tempBytes, 0, tempBytes.Length)) > 0)
						{
							localCopy.Write(tempBytes, 0, read);
						}
						localCopy.Close();
						LogText(I18n.GetString("DeviceSynchronization", "CopiedDeviceToLocalFmt", this.txtWinMobileDevicePath.Text, config.FilePath), Shared.StatusMessage.StatusMessageType.Success);
						// After the database is written locally, recipes are read through a
						// default-constructed DAL to decide which thumbnails to fetch.
						CopySnapshotsFromDevice65(device, adoClass.GetRecipes());
					}
				}
			}
			catch (PelteDexException cpe)
			{
				LogText(I18n.GetString("Errors", "ErrorCodeFmt", cpe.Code.ToString(), cpe.Message), Shared.StatusMessage.StatusMessageType.Error);
			}
			catch (Exception ex)
			{
				LogText(I18n.GetString("Errors", "ErrorFmt", ex.Message), Shared.StatusMessage.StatusMessageType.Error);
			}
		}

		private void CopyLocalToDevice(WindowsMobileDevice device, FileInfo localInfo, CeFileInfo remoteInfo, bool copySnapshots)
		{
			// The local file is opened with ReadWrite sharing so other open handles to it do not
			// block this read.
			using (FileStream fsLocal = new FileStream(localInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (CeFileStream fsRemote = remoteInfo.Create(true))
			{
				// The whole local stream is handed to the device stream's Write in one call.
				fsRemote.Write(fsLocal);
				fsRemote.Close();
				fsLocal.Close();
				// Snapshot upload runs only after both streams are closed, and only for Copy to
				// Device.
				if (copySnapshots)
				{
					this.CopySnapshotsToDevice65(device);
				}
			}
		}

		/// <summary>
		/// Cable counterpart of the Windows Phone 7 icon copy: same rules, but the device side is
		/// reached through CE file objects under the icons path in the text box.
		/// </summary>
		private void SynchronizeIconsWinMobile65(WindowsMobileDevice device)
		{
			string deviceIconsPath = this.txtWinMobileIconsPath.Text;
			CeDirectoryInfo deviceIconsDir = new CeDirectoryInfo(device, deviceIconsPath);
			CeFileInfo deviceIconInfo = null;
			FileInfo localIconInfo = null;
			IEnumerable<string> iconNames = DAL.PelteDexBLL.GetCustomIconNames(null);

			string localIconsDir = DAL.PelteDexBLL.GetCustomIconsBaseDirectory();

			foreach (string iconName in iconNames)
			{
				try
				{
					deviceIconInfo = new CeFileInfo(device, Path.Combine(deviceIconsDir.FullName, iconName + ".png"));
					localIconInfo = new FileInfo(Path.Combine(localIconsDir, iconName + ".png"));
					// Missing locally: the device icon is streamed down in 2048-byte chunks.
					if (!localIconInfo.Exists)
					{
						// They have an icon we don't have, so copy down theirs
						using (CeFileStream fsDevice = deviceIconInfo.Open(CeFileAccess.Read, CeFileMode.Open, CeShareMode.Inherit))
						using (FileStream fsLocalNew = File.Create(localIconInfo.FullName))
						{
							LogText(I18n.GetString("DeviceSynchronization", "CopyingNewIconDeviceLocalFmt", deviceIconInfo.Name, localIconInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);
							byte[] tempBytes = new byte[2048];
							int read = 0;
							while ((read = fsDevice.Read(tempBytes, 0, tempBytes.Length)) > 0)
							{
								fsLocalNew.Write(tempBytes, 0, read);
							}
							fsDevice.Close();
							fsLocalNew.Close();
						}
					}
					else if (!deviceIconInfo.Exists)
					{
						deviceIconsDir.Refresh();
						if (!deviceIconsDir.Exists)
						{
							deviceIconsDir.Create();
						}

						if (!deviceIconInfo.Exists)
						{
							// We have an icon they don't have, so copy it up.
							using (CeFileStream fsDevice = deviceIconInfo.Create(true))
							using (FileStream fsLocal = File.OpenRead(localIconInfo.FullName))
							{
								LogText(I18n.GetString("DeviceSynchronization", "CopyingNewIconLocalDeviceFmt", localIconInfo.Name, deviceIconInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);
								fsDevice.Write(fsLocal);
								fsDevice.Close();
								fsLocal.Close();
							}
						}
					}
				}
				catch (Exception ex)
				{
					// The per-icon catch keeps one failure from stopping the loop.
					LogText(I18n.GetString("Errors", "Error") + ":" + ex.Message, Shared.StatusMessage.StatusMessageType.Error);
				}
			}
		}

		/// <summary>
		/// Copies all snapshots from the device path to the local database path. This is a two-directional copy.
		/// </summary>
		private void SynchronizeSnapshots65(WindowsMobileDevice device, IEnumerable<IRecipe> recipes)
		{
			// The device snapshot folder comes from the text box that man_DeviceConnected fills
			// from the registry.
			string path = this.txtWinMobileSnapshotsPath.Text;
			CeDirectoryInfo deviceSnapshotsDir = new CeDirectoryInfo(device, path);

			CeFileInfo deviceSnapshotInfo = null;
			FileInfo localSnapshotInfo = null;
			// As in the Windows Phone 7 version, the thumbnail's presence on each side decides the
			// direction for both the thumbnail and the full-size image, and a snapshot present on
			// both sides is skipped.
			foreach (var recipe in recipes)
			{
				foreach (var snapshot in recipe.Snapshots)
				{
					try
					{
						deviceSnapshotInfo = new CeFileInfo(device, Path.Combine(deviceSnapshotsDir.FullName, Core.SnapshotBLL.GetThumbnailFileName(snapshot.ItemID, snapshot.ID)));
						localSnapshotInfo = new FileInfo(Core.SnapshotBLL.GetThumbnailPath(snapshot.ItemID, snapshot.ID));
						if (!localSnapshotInfo.Exists)
						{
							// Thumbnail and full-size image are each streamed down in 2048-byte
							// chunks into newly created local files.
							using (CeFileStream fsDevice = deviceSnapshotInfo.Open(CeFileAccess.Read, CeFileMode.Open, CeShareMode.Inherit))
							using (FileStream fsLocalNew = File.Create(Core.SnapshotBLL.GetThumbnailPath(snapshot.ItemID, snapshot.ID)))
							{
								LogText(I18n.GetString("DeviceSynchronization", "CopyingNewSnapshotDeviceLocalFmt", deviceSnapshotInfo.Name, localSnapshotInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);
								byte[] tempBytes = new byte[2048];
								int read = 0;
								while ((read = fsDevice.Read(tempBytes, 0, tempBytes.Length)) > 0)
								{
									fsLocalNew.Write(tempBytes, 0, read);
								}
								fsDevice.Close();
								fsLocalNew.Close();
							}
							deviceSnapshotInfo = new CeFileInfo(device, Path.Combine(deviceSnapshotsDir.FullName, Core.SnapshotBLL.GetFullsizeFileName(snapshot.ItemID, snapshot.ID)));
							localSnapshotInfo = new FileInfo(Core.SnapshotBLL.GetFullsizePath(snapshot.ItemID, snapshot.ID));
							using (CeFileStream fsDevice = deviceSnapshotInfo.Open(CeFileAccess.Read, CeFileMode.Open, CeShareMode.Inherit))
							using (FileStream fsLocalNew = File.Create(Core.SnapshotBLL.GetFullsizePath(snapshot.ItemID, snapshot.ID)))
							{
								LogText(I18n.GetString("DeviceSynchronization", "CopyingNewSnapshotDeviceLocalFmt", deviceSnapshotInfo.Name, localSnapshotInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);
								byte[] tempBytes = new byte[2048];
								int read = 0;
								while ((read = fsDevice.Read(tempBytes, 0, tempBytes.Length)) > 0)
								{
									fsLocalNew.Write(tempBytes, 0, read);
								}
							}
						}
						else if (!deviceSnapshotInfo.Exists)
						{
							// Upload: each local file is handed whole to the device stream's
							// Write.
							using (CeFileStream fsDevice = deviceSnapshotInfo.Create(true))
							using (FileStream fsLocal = File.OpenRead(Core.SnapshotBLL.GetThumbnailPath(snapshot.ItemID, snapshot.ID)))
							{
								LogText(I18n.GetString("DeviceSynchronization", "CopyingNewSnapshotLocalDeviceFmt", fsLocal.Name, deviceSnapshotInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);
								fsDevice.Write(fsLocal);
								fsDevice.Close();
								fsLocal.Close();
							}

							deviceSnapshotInfo = new CeFileInfo(device, Path.Combine(deviceSnapshotsDir.FullName, Core.SnapshotBLL.GetFullsizeFileName(snapshot.ItemID, snapshot.ID)));
							localSnapshotInfo = new FileInfo(Core.SnapshotBLL.GetFullsizePath(snapshot.ItemID, snapshot.ID));
							using (CeFileStream fsDevice = deviceSnapshotInfo.Create(true))
							using (FileStream fsLocal = File.OpenRead(Core.SnapshotBLL.GetFullsizePath(snapshot.ItemID, snapshot.ID)))
							{
								LogText(I18n.GetString("DeviceSynchronization", "CopyingNewSnapshotLocalDeviceFmt", fsLocal.Name, deviceSnapshotInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);
								fsDevice.Write(fsLocal);
							}
						}
					}
					catch (Exception ex)
					{
						// Errors are handled per snapshot: a failure is logged and the loop
						// continues with the next one.
						LogText(I18n.GetString("DeviceSynchronization", "Err_CopySnapshotFailedFmt", ex.Message), Shared.StatusMessage.StatusMessageType.Error);
					}
				}
			}
		}


		/// <summary>
		/// Copies all snapshots from the device path to the local database path. This is a one-directional copy.
		/// </summary>
		private void CopySnapshotsFromDevice65(WindowsMobileDevice device, IList<IRecipe> recipes)
		{
			string path = this.txtWinMobileSnapshotsPath.Text;
			CeDirectoryInfo deviceSnapshotsDir = new CeDirectoryInfo(device, path);
			CeFileInfo deviceSnapshotInfo = null;
			FileInfo localSnapshotInfo = null;
			// Only thumbnails are fetched, and only when the local thumbnail is missing; existing
			// local files are never replaced.
			foreach (var recipe in recipes)
			{
				foreach (var snapshot in recipe.Snapshots)
				{
					try
					{
						deviceSnapshotInfo = new CeFileInfo(device, Path.Combine(deviceSnapshotsDir.FullName, Core.SnapshotBLL.GetThumbnailFileName(snapshot.ItemID, snapshot.ID)));
						localSnapshotInfo = new FileInfo(Core.SnapshotBLL.GetThumbnailPath(snapshot.ItemID, snapshot.ID));
						if (!localSnapshotInfo.Exists)
						{
							using (CeFileStream fsDevice = deviceSnapshotInfo.Open(CeFileAccess.Read, CeFileMode.Open, CeShareMode.Inherit))
							using (FileStream fsLocal = File.Create(Core.SnapshotBLL.GetThumbnailPath(snapshot.ItemID, snapshot.ID)))
							{
								LogText(I18n.GetString("DeviceSynchronization", "CopyingNewSnapshotDeviceLocalFmt", deviceSnapshotInfo.Name, localSnapshotInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);
								byte[] tempBytes = new byte[2048];
								int read = 0;
								while ((read = fsDevice.Read(tempBytes, 0, tempBytes.Length)) > 0)
								{
									fsLocal.Write(tempBytes, 0, read);
								}
								fsDevice.Close();
								fsLocal.Close();
							}
						}
					}
					catch (Exception ex)
					{
						LogText(I18n.GetString("DeviceSynchronization", "Err_CopySnapshotFailedFmt", ex.Message), Shared.StatusMessage.StatusMessageType.Error);
					}
				}
			}
		}

		private void CopySnapshotsToDevice65(WindowsMobileDevice device)
		{
			string path = this.txtWinMobileSnapshotsPath.Text;
			CeDirectoryInfo deviceSnapshotsDir = new CeDirectoryInfo(device, path);
			// The device snapshot folder is created first so the per-file creates below have a
			// folder to land in.
			if (!deviceSnapshotsDir.Exists)
			{
				deviceSnapshotsDir.Create();
			}
			CeFileInfo deviceSnapshotInfo = null;
			DAL.SqLiteDal adoClass = new DAL.SqLiteDal();
			// Recipes come from a default-constructed DAL rather than from a merge result, so
			// every snapshot the local database lists is considered.
			IList<IRecipe> recipes = adoClass.GetRecipes();
			foreach (var recipe in recipes)
			{
				foreach (var snapshot in recipe.Snapshots)
				{
					try
					{
						// Every thumbnail is uploaded whether or not the device already has it;
						// full-size images are not sent here, and a missing local thumbnail throws
						// and is logged for that snapshot only.
						deviceSnapshotInfo = new CeFileInfo(device, Path.Combine(deviceSnapshotsDir.FullName, Core.SnapshotBLL.GetThumbnailFileName(snapshot.ItemID, snapshot.ID)));
						using (CeFileStream fsDevice = deviceSnapshotInfo.Create(true))
						using (FileStream fsLocal = File.OpenRead(Core.SnapshotBLL.GetThumbnailPath(snapshot.ItemID, snapshot.ID)))
						{
							LogText(I18n.GetString("DeviceSynchronization", "CopyingNewSnapshotLocalDeviceFmt", fsLocal.Name, deviceSnapshotInfo.FullName), Shared.StatusMessage.StatusMessageType.Status);
							fsDevice.Write(fsLocal);
						}
					}
					catch (Exception ex)
					{
						LogText(I18n.GetString("DeviceSynchronization", "Err_CopySnapshotFailedFmt", ex.Message), Shared.StatusMessage.StatusMessageType.Error);
					}
				}
			}
		}
		#endregion


		#region Helper methods
		/// <summary>
		/// Callable from any thread because the append runs through the dispatcher; Invoke blocks
		/// the caller until the line is added, which keeps messages in call order.
		/// </summary>
		private void LogText(string text, Shared.StatusMessage.StatusMessageType type)
		{
			// This gets called by our listener thread.
			Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate()
			{
				Run run = new Run(text + "\n");
				// Error lines get the red style, Success the green one, and Status the
				// black one; any other type leaves the run unstyled.
				switch (type)
				{
					case Shared.StatusMessage.StatusMessageType.Error:
						run.Style = styError;
						break;
					case Shared.StatusMessage.StatusMessageType.Success:
						run.Style = stySuccess;
						break;
					case Shared.StatusMessage.StatusMessageType.Status:
						run.Style = styStatus;
						break;
				}
				// Each message becomes its own Span inside the txtProgress span, and the trailing
				// newline in the run keeps messages on separate lines.
				this.txtProgress.Inlines.Add(new Span(run));
			});
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged only when a handler is attached; with no subscribers the call
		/// does nothing.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
	}
}
