using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;

namespace PelteDex.Mobile.Sync
{
    /// <summary>
    /// The copy service contract
    /// 
    /// Allows one to upload, download and list files
    /// </summary>
    [ServiceContract]
    public interface ICopyService
    {
        /// <summary>
        /// Marks the current sync directory as complete,
        /// the next upload should create a new sync directory
        /// </summary>
        [OperationContract]
        string CreateSyncDirectory();

        /// <summary>
        /// Uploads a file to the service
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="contents">File contents</param>
        [OperationContract]
        void UploadBytes(string fileName, byte[] contents, FileType type);

        /// <summary>
        /// Appends bytes to the file
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="contents">File contents</param>
        [OperationContract]
        void UploadBytesForPart(string fileName, byte[] contents, int offset, FileType type);

        /// <summary>
        /// Appends bytes to the file
        /// </summary>
        /// <param name="file">File of type RemoteFile</param>
        [OperationContract]
        void UploadFile(RemoteFile file);

        /// <summary>
        /// Downloads a file from the service
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns>The file with its contents</returns>
        [OperationContract]
        RemoteFile DownloadBytes(string directory, string fileName);

        [OperationContract]
        RemoteFile DownloadFile(RemoteFile file);

        /// <summary>
        /// Gets the files in the latest synchronized directory
        /// </summary>
        /// <returns>Directory contents</returns>
        [OperationContract]
        IEnumerable<RemoteFile> GetFiles();
    }
}
