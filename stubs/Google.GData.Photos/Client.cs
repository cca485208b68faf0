/*
 * Stand-in for the Google Data client types the Picasa stand-in uses: an Atom entry with its media, the
 * media file source, and the asynchronous operation events and their data.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Google.GData.Client
{
    /// <summary>
    /// Event data, media source and entry types for asynchronous uploads; progress percentage is
    /// position times 100 over the complete size, or 100 when that size is zero.
    /// </summary>
    public delegate void AsyncOperationProgressEventHandler(object sender, AsyncOperationProgressEventArgs e);

    public delegate void AsyncOperationCompletedEventHandler(object sender, AsyncOperationCompletedEventArgs e);

    public class AsyncOperationProgressEventArgs : ProgressChangedEventArgs
    {
        internal AsyncOperationProgressEventArgs(long position, long completeSize, object userState)
            : base(completeSize == 0 ? 100 : (int)(position * 100 / completeSize), userState)
        {
            Position = position;
            CompleteSize = completeSize;
        }

        public long Position { get; private set; }

        public long CompleteSize { get; private set; }
    }

    public class AsyncOperationCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal AsyncOperationCompletedEventArgs(AtomEntry entry, Exception error, object userState)
            : base(error, false, userState)
        {
            Entry = entry;
        }

        public AtomEntry Entry { get; private set; }
    }

    public class MediaFileSource
    {
        public MediaFileSource(Stream data, string fileName, string contentType)
        {
            Data = data;
            Name = fileName;
        }

        internal Stream Data { get; private set; }

        internal string Name { get; private set; }
    }

    public abstract class AtomEntry
    {
        public MediaFileSource MediaSource { get; set; }
    }
}
