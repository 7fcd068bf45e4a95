using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Host;
using Lib;

namespace Tests
{
	/// <summary>
	/// Starts the app on a new device, as Launch does, against the test server.
	/// </summary>
	public static class AppDevice
	{
		public static Device Start(bool logOff = true)
		{
			var server = TestServer.Current;
			if (logOff)
				Helper.Current.LogOff();
			var device = new Device(typeof(CYNOVIA.MainApplication).Assembly) { Log = new StringWriter() };
			device.Start();
			return device;
		}

		public static string Log(this Device device)
		{
			return device.Log.ToString();
		}

		/// <summary>The row of a list or dialog on the screen that shows the text.</summary>
		public static int Row(string screen, string text)
		{
			var match = Regex.Matches(screen, @"^\s*\[?(\d+)(?:\]|:) (.*)$", RegexOptions.Multiline).Cast<Match>().First(m => m.Groups[2].Value.Contains(text));
			return int.Parse(match.Groups[1].Value);
		}

		/// <summary>Types the word into the search screen's free text, once its 2 s pause has run the count.</summary>
		public static Device SearchFor(this Device device, string word)
		{
			device.Run("click btn_extended");
			device.Run("type freetextvalue " + word);
			Thread.Sleep(2500);
			return device;
		}

		/// <summary>Searches and opens the first ad of the results.</summary>
		public static string OpenFirstAd(this Device device)
		{
			var results = device.Run("click btn_proceed");
			return device.Run("item list " + Row(results, "label_bold"));
		}
	}
}
