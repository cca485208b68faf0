/*
 * Carries one transferred file across the service: location, kind and size, plus either whole
 * Content or a single base64 part with its 1-based number, part count, finished flag and error
 * text.
 */
using System.Runtime.Serialization;
using System.IO;

namespace PelteDex.Mobile.Sync
{
    [DataContract]
    public class RemoteFile
    {
        [DataMember]
        public string Directory {get;set;}
        [DataMember]
        public string FileName {get;set;}
        [DataMember]
        public FileType FileType { get; set; }
        [DataMember]
        public byte[] Content { get; set; }     
        [DataMember]
        public bool IsFinished { get; set; }
        [DataMember]
        public string PartContent { get; set; }
        [DataMember]
        public int CurrentPart { get; set; }
        [DataMember]
        public int TotalPart { get; set; }
        [DataMember]
        public string ErrorMessage { get; set; }
        [DataMember]
        public long FileSize { get; set; }

        public RemoteFile()
        {
            // Strings start empty rather than null, so path joins on a blank object still work.
            Directory = string.Empty;
            FileName = string.Empty;
            FileType = FileType.None;
        }

        /// <summary>
        /// FileInfo splits the path into the parent's full path and the bare name, resolving
        /// relative paths against the current directory; FileType is left at None for callers to
        /// set.
        /// </summary>
        public RemoteFile(string fullPath)
        {
            FileInfo fileInfo = new FileInfo(fullPath);
            Directory = fileInfo.Directory.FullName;
            FileName = fileInfo.Name;
            
        }

    }
}
