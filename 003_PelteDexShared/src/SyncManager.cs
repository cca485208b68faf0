namespace PelteDex.Shared
{
    public delegate void StatusChangedEventHandler( StatusMessage message );

    public enum SyncTodoType
    {
        None = 0,
        FileDownload,
        FileUpload,
        FileRemoteDelete,
        FileLocalDelete,
        FolderLocalAdd,
        FolderRemoteAdd,
        FolderLocalDelete,
        FolderRemoteDelete
    }
}
