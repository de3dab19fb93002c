// Stand-in for the maker's toolkit: MgUnityExtension, the log helpers part.
using System.Globalization;

public static partial class MgUnityExtension
{
	/// <summary>The message prefixed with the game time, e.g. "[12.50] message".</summary>
	public static string AddTime(string message) {
		return "[" + UnityEngine.Time.time.ToString("F2", CultureInfo.InvariantCulture) + "] " + message;
	}
}
