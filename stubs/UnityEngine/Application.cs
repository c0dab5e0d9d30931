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

		// The last address asked for (no browser here).
		public static string lastURL { get; private set; }

		public static void OpenURL(string url) {
			lastURL = url;
			Console.WriteLine("OpenURL: " + url);
		}
	}

	public enum ScreenOrientation { LandscapeLeft, AutoRotation }

	public static class Screen
	{
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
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
		public readonly string header;

		public HeaderAttribute(string header) { this.header = header; }
	}
}
