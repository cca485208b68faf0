/*
 * Stand-in for balticSD's Windows Mobile file access (balticSD.WindowsMobile.IO). Paths are kept and
 * named as given, but with no device connected every access to the device's files fails with an
 * IOException.
 */
using System;
using System.IO;

namespace balticSD.WindowsMobile.IO
{
    public enum CeFileAccess
    {
        Read,
        GENERIC_READ
    }

    public enum CeFileMode
    {
        Open,
        OPEN_EXISTING
    }

    public enum CeShareMode
    {
        None,
        Create,
        Inherit
    }

    public enum CeSpecialFolder
    {
        MyDocuments
    }

    public class CeFileInfo
    {
        /// <summary>
        /// The device argument is ignored and only the path is kept. Every device access below
        /// throws instead of reaching a device, as the real library would.
        /// </summary>
        public CeFileInfo(WindowsMobileDevice device, string path)
        {
            FullName = path;
        }

        public string FullName { get; private set; }

        public string Name
        {
            get { return FullName.Substring(FullName.LastIndexOfAny(new[] { '\\', '/' }) + 1); }
        }

        public bool Exists
        {
            get { throw WindowsMobileDevice.NotConnected(); }
        }

        public static CeDirectoryInfo GetSpecialFolder(CeSpecialFolder folder, WindowsMobileDevice device)
        {
            throw WindowsMobileDevice.NotConnected();
        }

        public CeFileStream Open(CeFileAccess access, CeFileMode mode, CeShareMode share)
        {
            throw WindowsMobileDevice.NotConnected();
        }

        public CeFileStream Create(bool overwrite)
        {
            throw WindowsMobileDevice.NotConnected();
        }
    }

    public class CeDirectoryInfo
    {
        public CeDirectoryInfo(WindowsMobileDevice device, string path)
        {
            FullName = path;
        }

        public string FullName { get; private set; }

        public bool Exists
        {
            get { throw WindowsMobileDevice.NotConnected(); }
        }

        public void Create()
        {
            throw WindowsMobileDevice.NotConnected();
        }

        public void Refresh()
        {
            throw WindowsMobileDevice.NotConnected();
        }
    }

    public class CeFileStream : IDisposable
    {
        private CeFileStream()
        {
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            throw WindowsMobileDevice.NotConnected();
        }

        public void Write(Stream source)
        {
            throw WindowsMobileDevice.NotConnected();
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
