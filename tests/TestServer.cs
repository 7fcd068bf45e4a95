using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Lib;
using Lib.Entity;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// One backend replacement for the test run, in a temporary data folder, with CYNOVIA_SERVER pointed at it
	/// before the app's services are first made.
	/// </summary>
	public static class TestServer
	{
		static readonly Lazy<MarketServer> cServer = new Lazy<MarketServer>(() =>
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var folder = Path.Combine(Path.GetTempPath(), "cynovia-server-" + Guid.NewGuid().ToString("N"));
			var server = MarketServer.Start(port, folder);
			// The server's ids start again in each run, so the device's preferences of an earlier run go.
			var preferences = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "shared_prefs");
			if (Directory.Exists(preferences))
				Directory.Delete(preferences, true);
			Environment.SetEnvironmentVariable("CYNOVIA_SERVER", server.Address);
			return server;
		});

		public static MarketServer Current { get { return cServer.Value; } }

		/// <summary>Signs up a new user through the app's library, which then logs in as it.</summary>
		public static async Task<User> SignUp(bool dealer = false, string zip = "8000")
		{
			var server = Current;
			Helper.Current.LogOff();
			var user = new User { Dealer = dealer, Email = Guid.NewGuid().ToString("N") + "@example.dk", Password = "Hemmelig1", FirstName = "Ole", LastName = "Hansen",
				Address = "Vej 1", Zip = zip, City = "", PhoneNumber = "12345678" };
			var response = await Helper.Current.CreateUser(user);
			Assert.True(response.Success, response.Message);
			return Helper.Current.CurrentUser;
		}

		/// <summary>Creates and saves an ad for the signed-in user, as the sell screen does.</summary>
		public static async Task<Ad> SaveAd(string brand, string model, int year, double price, Action<Ad> fill = null)
		{
			var ad = (await Helper.Current.CreateAd()).Data;
			ad.Brand = brand; ad.Model = model; ad.Year = year; ad.Price = price; ad.Kind = "motorcykel";
			fill?.Invoke(ad);
			var response = await Helper.Current.UpdateAd(ad);
			Assert.True(response.Success, response.Message);
			return response.Data;
		}

		/// <summary>Runs the action with the server off the network, as a dropped connection, and returns its screen.</summary>
		public static string WhileOffline(Func<string> action)
		{
			Current.Offline = true;
			try { return action(); }
			finally { Current.Offline = false; }
		}

		public static string Get(string path)
		{
			using (var client = new WebClient())
				return client.DownloadString(Current.Address + path);
		}
	}
}
