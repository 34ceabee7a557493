using System.Globalization;

namespace PRIDARO.NX.Management.Tools
{
	/// <summary>
	/// A class that can be used to generate a localized exception.
	/// </summary>
	internal static class Utility
	{
		/// <summary>
		/// Wrap the Format() method so that it doesn't choke when embedded quotes are inserted in the string.
		/// </summary>
		/// <param name="msg">The message that needs to be formatted.</param>
		/// <param name="parameters">The parameters that should be incorporated into the message.</param>
		/// <returns>The formatted string</returns>
		internal static string Format(string msg, params object[] parameters )
		{
			// Formats with the current culture, so numbers and dates in the parameters follow the
			// caller's regional settings; a message with an unmatched brace throws
			// FormatException.
			return string.Format(CultureInfo.CurrentCulture, msg, parameters);
		}
	}
}
