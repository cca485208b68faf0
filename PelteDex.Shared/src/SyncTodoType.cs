/*
 * Declares the callback signature for status messages and the kinds of local and remote file and
 * folder sync steps, with None as the zero default.
 */
namespace PelteDex.Shared
{
    public delegate void StatusChangedEventHandler( StatusMessage message );

    public enum SyncTodoType
    {
        None = 0,
        DownloadFile,
        UploadFile,
        DeleteRemoteFile,
        DeleteLocalFile,
        CreateLocalFolder,
        CreateRemoteFolder,
        DeleteLocalFolder,
        DeleteRemoteFolder
    }
}
