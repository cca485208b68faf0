/*
 * Describes one file or directory entry in a sync listing, taking its size from a string. The
 * generic subclass attaches an arbitrary payload.
 */
using System;
using System.Text.RegularExpressions;

namespace PelteDex.Shared
{
	public class SyncItem
	{
		public string Path { get; set; }
		public long Size { get; set; }
		public bool IsDirectory { get; set; }
		public bool IsRemote { get; set; }
		public DateTime Modified { get; set; }

		public SyncItem(){}
		public SyncItem(string path, bool isDir, bool isRemote, DateTime lastMod, string size)
		{
			this.Path = path;
			this.IsDirectory = isDir;
			this.IsRemote = isRemote;
			this.Modified = lastMod;

			long result = 0;
			// "1024" parses directly. "12.1 kB" fails, then has its letters, whitespace and dots
			// stripped to "121". Null or still-unparseable input leaves Size at 0.
			if (Int64.TryParse(size, out result)) {
				this.Size = result;
			} else if (size != null) {
				// The Cloud Files API returns formatted results e.g. "12.1 kB" although the
				// formatting can vary by language
				if ( Int64.TryParse(Regex.Replace(size, @"[\p{L}\s\.]+", String.Empty, RegexOptions.CultureInvariant),
					out result)) {
					this.Size = result;
				}
			}
		}

		public override string ToString()
		{
			return Path;
		}
	}

	public class SyncItem<T> : SyncItem
	{
		public T Data { get; set; }

		public SyncItem(){}
		/// <summary>
		/// Chaining to the empty constructor leaves Path, Size and Modified at their defaults.
		/// </summary>
		public SyncItem(T data): this() { this.Data = data; }

		public SyncItem(string path, bool isDir, bool isRemote, DateTime lastMod, string size, T data):
			base(path, isDir, isRemote, lastMod, size)
		{
			this.Data = data;
		}
	}
}
