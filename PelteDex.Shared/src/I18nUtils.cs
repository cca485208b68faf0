/*
 * Looks up localized text in one of three resource bundles chosen by name. It can also fill
 * positional placeholders in the text, and it hands out new instances of the generated resource
 * classes.
 */
using System;
using System.Resources;
using PelteDex.Shared.Properties;

namespace PelteDex.Shared
{
	public class I18nUtils
	{
		private static ResourceManager resStrings = Properties.Strings.ResourceManager;
		private static ResourceManager resErrors = Properties.Errors.ResourceManager;
		private static ResourceManager resDeviceSync = Properties.DeviceSynchronization.ResourceManager;

		public static string GetString(string bundle, string key)
		{
			string result = string.Empty;
			
			// A bundle name other than "Strings", "Errors" or "DeviceSynchronization" matches no
			// case, so the method returns an empty string.
			switch (bundle) {
			case "Strings":
				// ResourceManager.GetString returns null for a key the bundle lacks, so callers
				// can get null here.
				result = PelteDex.Shared.Properties.Strings.ResourceManager.GetString(key);
				break;
			case "Errors":
				result = PelteDex.Shared.Properties.Errors.ResourceManager.GetString(key);
				break;
			case "DeviceSynchronization":
				result = PelteDex.Shared.Properties.DeviceSynchronization.ResourceManager.GetString(key);
				break;
			}
			
			return result;
		}
		
		public static string GetString(string bundle, string key, params string[] formatArguments)
		{
			string s = GetString(bundle, key);
			// An empty or missing text yields an empty string rather than a format error.
			// Otherwise String.Format fills {0}, {1} and so on from formatArguments in order.
			return String.IsNullOrEmpty(s) ? string.Empty : String.Format(s, formatArguments);
		}

		public static Properties.Strings GetStrings()
		{
			return new Properties.Strings();
		}

		public static Properties.Errors GetErrors()
		{
			return new Properties.Errors();
		}
		
		public static Properties.DeviceSynchronization GetDeviceSynchronization()
		{
			return new Properties.DeviceSynchronization();
		}
	}
}
