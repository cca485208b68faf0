/*
 * Holds an icon's base filename, fixed at construction, and a list of available sizes that starts
 * empty for callers to fill.
 */
using System.Collections.Generic;

namespace PelteDex.Shared
{
	public class IconInfo
	{
		/// <summary>
		/// The base filename of the icon image.
		/// </summary>
		public string BaseName { get; private set; }

		/// <summary>
		/// Available image icon sizes
		/// </summary>
		public List<int> Sizes { get; set; }

		public IconInfo(string baseName)
		{
			BaseName = baseName;
			Sizes = new List<int>();
		}
	}
}
