using System.IO;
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
	}
}
