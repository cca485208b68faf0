using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Documents;
using System.Windows.Input;
using balticSD.WindowsMobile;
using balticSD.WindowsMobile.IO;
using System.IO;
using System.Threading;
using PelteDex.DAL;
using PelteDex.Core;
using PelteDex.Services;
using Galrador.UI;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinSynchronize.xaml
    /// </summary>
    public partial class WinSynchronize : Window
    {
        private Style styError;
        private Style stySuccess;
        private Style styStatus;

        private WindowsMobileDeviceManager man;

        private bool _versionValid = false;

        public WinSynchronize()
        {
            InitializeComponent();

            this.styError = this.FindResource("ErrorStyle") as Style;
            this.stySuccess = this.FindResource("SuccessStyle") as Style;
            this.styStatus = this.FindResource("StatusStyle") as Style;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.LogText(I18nUtils.GetString("DeviceSynchronization", "WaitingForConn") + "...", StatusMessage.StatusMessageType.Status);

            // New device manager, and hook up events
            this.man = new WindowsMobileDeviceManager();
            this.man.DeviceConnected += new DeviceConnectionChangedEventHandler(man_DeviceConnected);
            this.man.DeviceDisconnected += (delegate(DeviceConnectionChangedEventArgs dce)
            {
                this.LogText(I18nUtils.GetString("DeviceSynchronization", "DeviceDisconnected"), StatusMessage.StatusMessageType.Status);
            });

            // If there's a device already connected, grab it
            if (this.man.Devices.Count > 0)
            {
                // Treats a device that was already attached before the window opened as if it had
                // just connected, so the sync path and version check also run for it. Only the
                // first device in the list is ever used.
                man_DeviceConnected(new DeviceConnectionChangedEventArgs(man.Devices[0]));
            }
        }

        /// <summary>
        /// May be raised off the UI thread by the device manager. The registry and file reads here
        /// don't touch controls, and only the text boxes and the version flag are set through the
        /// dispatcher.
        /// </summary>
        private void man_DeviceConnected(DeviceConnectionChangedEventArgs e)
        {
            this.LogText(I18nUtils.GetString("DeviceSynchronization", "DeviceConnected"), StatusMessage.StatusMessageType.Success);

            string deviceDatabasePath = string.Empty;
            string deviceSnapshotsPath = string.Empty;
            // Falls back to 1.0 when the registry key or value is missing. That keeps an
            // unregistered handheld below the minimum version, so sync stays disabled.
            Version cpMobileVersion = new Version(1, 0);

            // Get database location / CP Mobile version in registry
            WindowsMobileDevice wmd = e.Device;
            CeRegistry reg = new CeRegistry(wmd);
            CeRegistryKey regCP = reg.DeviceRegistryCurrentUser.OpenSubKey("PelteDex");
            if (regCP != null)
            {
                // A malformed version string makes the Version constructor throw. The empty catch
                // then leaves the database path at whatever was read before the failure, and the
                // version stays 1.0.
                try
                {
                    deviceDatabasePath = regCP.GetValue("DBLocation", string.Empty).ToString();
                    cpMobileVersion = new Version(regCP.GetValue("CPMobileVersion", "1.0.0.0").ToString());

                    this.LogText(I18nUtils.GetString("DeviceSynchronization", "ReadDBPathDevice"), StatusMessage.StatusMessageType.Success);
                }
                catch { }
                try
                {
                    // Defaults to the device root when no snapshots location is stored. It sits in
                    // its own try so that a failure reading the database values doesn't prevent
                    // reading this one.
                    deviceSnapshotsPath = regCP.GetValue("SnapshotsLocation", "\\").ToString();

                    this.LogText(I18nUtils.GetString("DeviceSynchronization", "ReadSnapshotsPathDevice"), StatusMessage.StatusMessageType.Success);
                }
                catch { }
            }

            // Also covers the case where the PelteDex key doesn't exist at all. The default is
            // the device's My Documents folder, which is a folder path, not a file path.
            if (deviceDatabasePath.Length == 0)
            {
                deviceDatabasePath = CeFileInfo.GetSpecialFolder(CeSpecialFolder.MyDocuments, wmd).FullName;

                this.LogText(I18nUtils.GetString("DeviceSynchronization", "UsingDefaultPath"), StatusMessage.StatusMessageType.Status);
            }

            Version minVersion = new Version(1, 2, 4);

            // Get UI thread to update text boxes
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)delegate
            {
                this.txtDevicePath.Text = deviceDatabasePath;
                this.txtSnapshotsPath.Text = deviceSnapshotsPath;

                if (cpMobileVersion < minVersion)
                {
                    LogText(I18nUtils.GetString("Strings", "VersionTooLowFmt", "PelteDex Mobile", minVersion.ToString(3)), StatusMessage.StatusMessageType.Error);
                    // Setting this false makes IsDeviceConnected disable every sync button until a
                    // compatible device connects.
                    _versionValid = false;
                }
                else _versionValid = true;
            });
        }

        #region UI event handlers

        private void IsDeviceConnected(object sender, CanExecuteRoutedEventArgs e)
        {
            // The device manager is only created in Window_Loaded. The IsLoaded check keeps this
            // from dereferencing a null manager if the command is queried before then.
            e.CanExecute = this.IsLoaded && man.Devices.Count > 0 && _versionValid;
        }

        private void Synchronize(object sender, ExecutedRoutedEventArgs e)
        {
            // Returns silently because the device may have disconnected between the CanExecute
            // check and the click.
            if (man.Devices.Count == 0) return;

            if (txtDevicePath.Text.Trim().Length == 0)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("DeviceSynchronization", "Err_DBPathDeviceRequired"),
                    I18nUtils.GetString("Errors", "Error"));
                return;
            }

            WindowsMobileDevice device = man.Devices[0];

            try 
            {
                WPFConfiguration Config = new WPFConfiguration();

                if (!File.Exists(Config.FilePath))
                {
                    throw new PelteDexException(502,
                        I18nUtils.GetString("DeviceSynchronization", "Err_LocalFileDoesNotExist"));
                }

                FileInfo localInfo = new FileInfo(Config.FilePath);
                CeFileInfo remoteInfo = new CeFileInfo(device, txtDevicePath.Text);
               
                // All three buttons share one routed command. OriginalSource is what tells the
                // merge apart from the two one-way copies.
                if (e.OriginalSource == btnSync)
                { 
                    IList<IRecipe> mergedRecipes = null;

                    // If database exists on remote device, don't just overwrite it - merge DBs
                    if (remoteInfo.Exists)
                    {
                        // Copy database from device to tempfile
                        FileInfo deviceInfo = new FileInfo(Path.GetTempFileName());
                        FileInfo newInfo = null;
                        try
                        {

                        // GetTempFileName has already created an empty file, so FileMode.Open
                        // succeeds, and the device bytes are written from offset 0.
                        using (FileStream deviceFile = deviceInfo.Open(FileMode.Open, FileAccess.ReadWrite))

                        // Copy device file to temp file
                        using (CeFileStream localFile = remoteInfo.Open
                            (CeFileAccess.GENERIC_READ, CeFileMode.OPEN_EXISTING, CeShareMode.None))
                        {
                        byte[] buffer = new byte[2048];
                        int bytesRead = 0;
                        // Copies in 2048-byte chunks until Read returns 0. For example, a
                        // 5000-byte database takes three reads: 2048, 2048 and 904 bytes.
                        while ((bytesRead = localFile.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            deviceFile.Write(buffer, 0, bytesRead);
                        }

                        this.LogText(I18nUtils.GetString("DeviceSynchronization", "CopiedRemoteDbTempFmt", deviceInfo.FullName), StatusMessage.StatusMessageType.Status);

                        deviceFile.Close();
                        localFile.Close();
                        }

                        // Create database to hold new recipes after merging local and device
                        newInfo = new FileInfo(Path.GetTempFileName());
                        // The merge is written into a fresh temp database rather than the live
                        // local file. The local file is only replaced after every table has been
                        // merged.
                        PelteDexDAL.CreateTables(newInfo.FullName, false);
                            
                        // The device copy is passed first and the local file second. The DAL
                        // defines how conflicts between them are resolved.
                        mergedRecipes = PelteDexDAL.SynchronizeRecipes(deviceInfo.FullName, localInfo.FullName);
                        PelteDexDAL.AddRecipes(mergedRecipes, null, newInfo.FullName);
                        
                        this.LogText(I18nUtils.GetString("DeviceSynchronization", "MergedDbContentsFmt", mergedRecipes.Count.ToString()), StatusMessage.StatusMessageType.Success);

                        IList<ISubstitution> mergedSubs = PelteDexDAL.SynchronizeSubstitutions(deviceInfo.FullName, localInfo.FullName);
                        PelteDexDAL.AddSubstitutions(mergedSubs, null, newInfo.FullName);
                        
                        IList<IShoppingList> mergedShoppingLists = PelteDexDAL.SynchronizeShoppingLists(deviceInfo.FullName, localInfo.FullName);
                        PelteDexDAL.AddShoppingLists(mergedShoppingLists, newInfo.FullName);

                        // Planned meals and fridge contents are read from the current local
                        // database and not merged with the device, so the device's copies of these
                        // are replaced.
                        IList<IPlannedMeal> plannedMeals = PelteDexDAL.GetPlannedMeals();
                        PelteDexDAL.AddPlannedMeals(plannedMeals, newInfo.FullName);

                        IList<string> fridgeContents = PelteDexDAL.GetFridgeContents();
                        PelteDexDAL.SetFridgeContents(fridgeContents, newInfo.FullName);

                        // Snapshots are synced from the merged recipe list before the local file
                        // is overwritten, so recipes that exist only on the device get their
                        // photos too.
                        if (chkSnapshots.IsChecked == true) SynchronizeSnapshots(device, mergedRecipes);

                        // Overwrites the local database with the merged one. Anything thrown
                        // earlier leaves the local database untouched, and the temp files are
                        // still deleted.
                        File.Copy(newInfo.FullName, localInfo.FullName, true);

                        LogText(I18nUtils.GetString("DeviceSynchronization", "MergedLocalDb"), StatusMessage.StatusMessageType.Success);

                        }
                        finally
                        {
                        deviceInfo.Delete();
                        if (newInfo != null) newInfo.Delete();
                        }
                    }
                    else
                    {
                        // If remote file doesn't exist, don't bother doing merge
                        mergedRecipes = PelteDexDAL.GetRecipes();
                        if (chkSnapshots.IsChecked == true) SynchronizeSnapshots(device, mergedRecipes);
                    }

                    // Runs in both branches. After a merge, localInfo now holds the merged data,
                    // so the device receives the result. Snapshots are not copied again here
                    // because each branch already handled them.
                    CopyLocalToDevice(device, localInfo, remoteInfo, false);

                    LogText(I18nUtils.GetString("DeviceSynchronization", "MergedRemoteDb"), StatusMessage.StatusMessageType.Success);
                }
                else if (e.OriginalSource == btnToDevice)
                {
                    // A plain copy to the device replaces the device database without merging,
                    // then pushes every local thumbnail.
                    CopyLocalToDevice(device, localInfo, remoteInfo, true);
                    this.LogText(I18nUtils.GetString("DeviceSynchronization", "CopiedLocalToDeviceFmt", Config.FilePath, txtDevicePath.Text), StatusMessage.StatusMessageType.Success);
                }
                else if (e.OriginalSource == btnFromDevice)
                {
                    if (!remoteInfo.Exists)
                    {
                        throw new PelteDexException(503,
                            I18nUtils.GetString("DeviceSynchronization", "Err_FileOnDeviceDoesNotExist"));
                    }

                    // Create truncates the local file, so no old trailing bytes of the local
                    // file remain after the copy.
                    using (FileStream localFile = File.Create(localInfo.FullName))
                    {
                        using (CeFileStream deviceFile = remoteInfo.Open(CeFileAccess.GENERIC_READ, CeFileMode.OPEN_EXISTING, CeShareMode.None))
                        {
                            // Copy device file to local file
                            byte[] buffer = new byte[2048];
                            int bytesRead = 0;
                            while ((bytesRead = deviceFile.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                localFile.Write(buffer, 0, bytesRead);
                            }

                            localFile.Close();

                            this.LogText(I18nUtils.GetString("DeviceSynchronization", "CopiedDeviceToLocalFmt", txtDevicePath.Text, Config.FilePath), StatusMessage.StatusMessageType.Success);

                            // Passes the recipes from the database just copied from the device, so
                            // only the thumbnails of those recipes are fetched.
                            CopySnapshotsFromDevice(device, PelteDexDAL.GetRecipes());
                        }
                    }
                }
            }
            catch (PelteDexException cpe)
            {
                // PelteDexException carries a numeric code, 502 or 503 here, which is shown
                // alongside the message. Any other failure is logged with its message only.
                LogText(I18nUtils.GetString("Errors", "ErrorCodeFmt", cpe.Code.ToString(), cpe.Message), StatusMessage.StatusMessageType.Error);
            }
            catch (Exception ex)
            {
                LogText(I18nUtils.GetString("Errors", "ErrorFmt", ex.Message), StatusMessage.StatusMessageType.Error);
            }
        }
        
        #endregion

        #region Private Helpers

        private void CopyLocalToDevice(WindowsMobileDevice device, FileInfo localInfo, CeFileInfo remoteInfo, bool copySnapshots)
        {
            using (FileStream localFile = File.OpenRead(localInfo.FullName))
            {
                // Passing true to Create replaces any existing device file.
                using (CeFileStream deviceFile = remoteInfo.Create(true))
                {
                    deviceFile.Write(localFile);
                    deviceFile.Close();
                    localFile.Close();

                    if (copySnapshots) CopySnapshotsToDevice(device);
                }
            }
        }

        /// <summary>
        /// Copies photos in both directions for each snapshot. The thumbnail name decides the
        /// direction: a missing local thumbnail pulls both images from the device, and otherwise a
        /// missing device thumbnail pushes both images. If both exist, nothing is copied.
        /// </summary>
        private void SynchronizeSnapshots(WindowsMobileDevice device, IEnumerable<IRecipe> recipes)
        {
            CeDirectoryInfo snapshotsDirectory = new CeDirectoryInfo(device, txtSnapshotsPath.Text);
            if (!snapshotsDirectory.Exists) snapshotsDirectory.Create();

            CeFileInfo deviceFile = null;
            FileInfo computerFile = null;

            foreach (IRecipe recipe in recipes)
            {
                foreach (ISnapshot snapshot in recipe.Snapshots)
                {
                    // Each snapshot gets its own try, so one unreadable photo is logged and the
                    // loop carries on with the rest.
                    try
                    {
                        deviceFile = new CeFileInfo(device, Path.Combine(snapshotsDirectory.FullName, SnapshotBLL.GetThumbnailFileName(snapshot.Recipe, snapshot.ID)));
                        computerFile = new FileInfo(SnapshotBLL.GetThumbnailPath(snapshot.Recipe, snapshot.ID));

                        // If snapshot doesn't exist local, copy it from device
                        if (!computerFile.Exists)
                        {
                            // Copy thumbnail first
                            using (CeFileStream thumbFile = deviceFile.Open
                                (CeFileAccess.GENERIC_READ, CeFileMode.OPEN_EXISTING, CeShareMode.None))
                            {
                                using (FileStream localFile = File.Create(SnapshotBLL.GetThumbnailPath(snapshot.Recipe, snapshot.ID)))
                                {
                                    this.LogText(I18nUtils.GetString("DeviceSynchronization", "CopyingNewSnapshotDeviceLocalFmt", deviceFile.Name, computerFile.FullName), StatusMessage.StatusMessageType.Status);

                                    byte[] buffer = new byte[2048];
                                    int bytesRead = 0;
                                    while ((bytesRead = thumbFile.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        localFile.Write(buffer, 0, bytesRead);
                                    }

                                    thumbFile.Close();
                                    localFile.Close();
                                }
                            }

                            // Then fullsize
                            deviceFile = new CeFileInfo(device, Path.Combine(snapshotsDirectory.FullName, SnapshotBLL.GetFullsizeFileName(snapshot.Recipe, snapshot.ID)));
                            computerFile = new FileInfo(SnapshotBLL.GetFullsizePath(snapshot.Recipe, snapshot.ID));

                            using (CeFileStream fullsizeFile = deviceFile.Open
                                (CeFileAccess.GENERIC_READ, CeFileMode.OPEN_EXISTING, CeShareMode.None))
                            {
                                using (FileStream localFile = File.Create(SnapshotBLL.GetFullsizePath(snapshot.Recipe, snapshot.ID)))
                                {
                                    this.LogText(I18nUtils.GetString("DeviceSynchronization", "CopyingNewSnapshotDeviceLocalFmt", deviceFile.Name, computerFile.FullName), StatusMessage.StatusMessageType.Status);

                                    byte[] buffer = new byte[2048];
                                    int bytesRead = 0;
                                    while ((bytesRead = fullsizeFile.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        localFile.Write(buffer, 0, bytesRead);
                                    }
                                }
                            }
                        }
                        // If snapshot doesn't exist remotely on device, copy it to the device
                        else if (!deviceFile.Exists)
                        {
                            // Thumbnail first
                            using (CeFileStream thumbFile = deviceFile.Create(true))
                            {
                                using (FileStream localFile = File.OpenRead(SnapshotBLL.GetThumbnailPath(snapshot.Recipe, snapshot.ID)))
                                {
                                    this.LogText(I18nUtils.GetString("DeviceSynchronization", "CopyingNewSnapshotLocalDeviceFmt", localFile.Name, deviceFile.FullName), StatusMessage.StatusMessageType.Status);

                                    thumbFile.Write(localFile);
                                    thumbFile.Close();
                                    localFile.Close();
                                }
                            }

                            // Then fullsize
                            deviceFile = new CeFileInfo(device, Path.Combine(snapshotsDirectory.FullName, SnapshotBLL.GetFullsizeFileName(snapshot.Recipe, snapshot.ID)));
                            computerFile = new FileInfo(SnapshotBLL.GetFullsizePath(snapshot.Recipe, snapshot.ID));

                            using (CeFileStream fullsizeFile = deviceFile.Create(true))
                            {
                                using (FileStream localFile = File.OpenRead(SnapshotBLL.GetFullsizePath(snapshot.Recipe, snapshot.ID)))
                                {
                                    this.LogText(I18nUtils.GetString("DeviceSynchronization", "CopyingNewSnapshotLocalDeviceFmt", localFile.Name, deviceFile.FullName), StatusMessage.StatusMessageType.Status);

                                    fullsizeFile.Write(localFile);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.LogText(I18nUtils.GetString("DeviceSynchronization", "Err_CopySnapshotFailedFmt", ex.Message), StatusMessage.StatusMessageType.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Only pulls thumbnails, and only those missing locally. Existing local files are never
        /// overwritten, and full-size images are not fetched.
        /// </summary>
        private void CopySnapshotsFromDevice(WindowsMobileDevice device, IList<IRecipe> recipes)
        {
            CeDirectoryInfo snapshotsDirectory = new CeDirectoryInfo(device, txtSnapshotsPath.Text);

            CeFileInfo deviceFile = null;
            FileInfo computerFile = null;

            foreach (IRecipe recipe in recipes)
            {
                foreach (ISnapshot snapshot in recipe.Snapshots)
                {
                    try
                    {
                        deviceFile = new CeFileInfo(device, Path.Combine(snapshotsDirectory.FullName, SnapshotBLL.GetThumbnailFileName(snapshot.Recipe, snapshot.ID)));
                        computerFile = new FileInfo(SnapshotBLL.GetThumbnailPath(snapshot.Recipe, snapshot.ID));

                        // If snapshot doesn't exist local, copy it from device
                        if (!computerFile.Exists)
                        {
                            // Copy thumbnail first
                            using (CeFileStream thumbFile = deviceFile.Open
                                (CeFileAccess.GENERIC_READ, CeFileMode.OPEN_EXISTING, CeShareMode.None))
                            {
                                using (FileStream localFile = File.Create(SnapshotBLL.GetThumbnailPath(snapshot.Recipe, snapshot.ID)))
                                {
                                    this.LogText(I18nUtils.GetString("DeviceSynchronization", "CopyingNewSnapshotDeviceLocalFmt", deviceFile.Name, computerFile.FullName), StatusMessage.StatusMessageType.Status);

                                    byte[] buffer = new byte[2048];
                                    int bytesRead = 0;
                                    while ((bytesRead = thumbFile.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        localFile.Write(buffer, 0, bytesRead);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.LogText(I18nUtils.GetString("DeviceSynchronization", "Err_CopySnapshotFailedFmt", ex.Message), StatusMessage.StatusMessageType.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the thumbnail of every snapshot in the local database and overwrites any existing
        /// device copies. The snapshots folder is created first because Create on a file inside a
        /// missing folder would fail.
        /// </summary>
        private void CopySnapshotsToDevice(WindowsMobileDevice device)
        {
            // Except, only thumbnails in this case
            CeDirectoryInfo snapshotsDirectory = new CeDirectoryInfo(device, txtSnapshotsPath.Text);
            if (!snapshotsDirectory.Exists) snapshotsDirectory.Create();

            CeFileInfo deviceFile = null;
            IList<IRecipe> recipes = PelteDexDAL.GetRecipes();

            foreach (IRecipe recipe in recipes)
            {
                foreach (ISnapshot snapshot in recipe.Snapshots)
                {
                    try
                    {
                        deviceFile = new CeFileInfo(device, Path.Combine(snapshotsDirectory.FullName, SnapshotBLL.GetThumbnailFileName(snapshot.Recipe, snapshot.ID)));

                        using (CeFileStream thumbFile = deviceFile.Create(true))
                        {
                            using (FileStream localFile = File.OpenRead(SnapshotBLL.GetThumbnailPath(snapshot.Recipe, snapshot.ID)))
                            {
                                this.LogText(I18nUtils.GetString("DeviceSynchronization", "CopyingNewSnapshotLocalDeviceFmt", localFile.Name, deviceFile.FullName), StatusMessage.StatusMessageType.Status);

                                thumbFile.Write(localFile);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.LogText(I18nUtils.GetString("DeviceSynchronization", "Err_CopySnapshotFailedFmt", ex.Message), StatusMessage.StatusMessageType.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Can be called from any thread. Invoke marshals to the UI thread and blocks the caller
        /// until the line has been appended.
        /// </summary>
        private void LogText(string text, StatusMessage.StatusMessageType type)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)delegate
            {
                Run run = new Run(text + "\n");
                switch (type)
                {
                    case StatusMessage.StatusMessageType.Error:
                        run.Style = this.styError;
                        break;
                    case StatusMessage.StatusMessageType.Success:
                        run.Style = this.stySuccess;
                        break;
                    case StatusMessage.StatusMessageType.Status:
                    // None is given the same black style as Status, so every message type gets a
                    // colour.
                    case StatusMessage.StatusMessageType.None:
                        run.Style = this.styStatus;
                        break;
                }
                this.txtProgress.Inlines.Add(new Span(run));
            });
        }

        #endregion
    }

    public partial class WinFullEditor : Window
    {
        /// <summary>
        /// Reads and writes the inner text box directly, so the value reflects any edits the user
        /// has made while the dialog is open.
        /// </summary>
        public string Text
        {
            get { return this.txt.Text; }
            set { this.txt.Text = value; }
        }

        public WinFullEditor()
        {
            InitializeComponent();
        }

        public WinFullEditor(string caption, string text)
            : this()
        {
            this.Title = caption;
            this.Text = text;
        }

        private void btnReturn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, and ShowDialog then
            // returns true. The caller should read Text only in that case.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so the caller
            // should discard the edits.
            this.Close();
        }
    }
}
