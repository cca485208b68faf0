/*
 * Lists the kinds of pending sync operations, covering file downloads, uploads and deletes and
 * folder adds and deletes on the local or remote side, and pairs each kind with a path in
 * SyncTodoItem.
 */
namespace PelteDex.Core
{
    using System.IO;
    using System.Security.Cryptography;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Galrador;
    using Galrador.Xml;
    using PelteDex.Shared;
    using PelteDex.Services;
    using System.Net.Security;

    #region Sync Impl

    /// <summary>
    /// The type of a pending synchronization task
    /// </summary>
    public enum SyncTodoType
    {
        /// <summary>
        /// None is zero, so an unset SyncTodoType value means no task.
        /// </summary>
        None = 0,
        FileDownload,
        FileUpload,
        FileRemoteDelete,
        FileLocalDelete,
        FolderLocalAdd,
        FolderRemoteAdd,
        FolderLocalDelete,
        FolderRemoteDelete,
    }

    /// <summary>
    /// A pending synchronization task for a path
    /// </summary>
    public class SyncTodoItem
    {
        public SyncTodoType TaskType { get; set; }
        public string Path { get; set; }

        public SyncTodoItem(string path, SyncTodoType taskType)
        {
            Path = path;
            TaskType = taskType;
        }

        /// <summary>
        /// Returning the path lets a task list display its items by path alone.
        /// </summary>
        public override string ToString()
        {
            return Path;
        }
    }

    #endregion
}
