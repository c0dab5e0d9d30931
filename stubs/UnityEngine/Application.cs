// Stand-in for Unity (UnityEngine): Application, Screen, Input, RenderSettings, Debug and the Header attribute.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		// The save folder: NAVAL_DATA_PATH, or "saves" under the current directory; created on use.
		public static string persistentDataPath {
			get {
				string path = System.Environment.GetEnvironmentVariable("NAVAL_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Directory.GetCurrentDirectory(), "saves");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// No browser here: the address is printed.
		public static void OpenURL(string url) {
			Console.WriteLine("OpenURL: " + url);
		}
	}

	public enum ScreenOrientation { AutoRotation }

	public static class Screen
	{
		public static ScreenOrientation orientation;
	}

	// No touches or keys: the host drives buttons by message.
	public static class Input
	{
		public static int touchCount { get { return 0; } }
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
	}

	public static class Debug
	{
		// Logs go to standard error, apart from what the screen shows.
		public static void Log(object message) {
			Console.Error.WriteLine(message);
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		/// <summary>
		/// The header text is dropped, while Unity's attribute keeps it in a header field.
		/// </summary>
		public HeaderAttribute(string header) { }
	}
}
