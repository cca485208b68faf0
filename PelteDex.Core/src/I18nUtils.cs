/* I18n.cs
 * Utility class to provide language-dependant internationalization support which depends on the language picked by the user.
 * */

namespace PelteDex.Core
{
	/// <summary>
	/// Localization utilities, helps with the formatting of variable strings.
	/// </summary>
	public class I18nUtils
	{
		private static System.Resources.ResourceManager resStrings = Properties.Strings.ResourceManager;
		private static System.Resources.ResourceManager resErrors = Properties.ErrorStrings.ResourceManager;
		private static System.Resources.ResourceManager resDeviceSync = Properties.DeviceSynchronization.ResourceManager;

		public static string GetString(string bundle, string key)
		{
			string resString = "";
			switch (bundle)
			{
				case "Strings":
					resString = resStrings.GetString(key);
					break;
				case "ErrorStrings":
					resString = resErrors.GetString(key);
					break;
				case "DeviceSynchronization":
					resString = resDeviceSync.GetString(key);
					break;
			}
			return resString;
		}

		public static string GetString(string bundle, string key, params string[] formatArguments)
		{
			string resString = "";
			switch (bundle)
			{
				case "Strings":
					resString = resStrings.GetString(key);
					break;
				case "ErrorStrings":
					resString = resErrors.GetString(key);
					break;
				case "DeviceSynchronization":
					resString = resDeviceSync.GetString(key);
					break;
			}
			string formattedString = string.Format(resString, formatArguments);
			return formattedString;
		}
	}
}
