/*
 * Runs the app through AppDevice, which starts it, takes text commands and returns the current
 * screen as text; each test asserts on that text, the device log and the back stack. Every test
 * starts its own device, so no state carries between tests, and within a test the commands run in
 * order.
 */
using Xunit;

namespace Tests
{
	/// <summary>
	/// The start and the drawer's simple screens, through the device.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void TheAppStartsOnTheSearchScreenWithTheGemiusService()
		{
			// At start only the search screen exists, so the stack holds exactly one entry.
			var device = AppDevice.Start();
			var screen = device.Screen();
			Assert.StartsWith("== Search", screen);
			Assert.Contains("btn_proceed [MyButton] \"Søg (", screen);
			Assert.Contains("service started: Com.Gemius.Sdk.MobilePlugin", screen);
			Assert.Contains("[analytics] screen Søg on Search", device.Log());
			Assert.Single(device.Stack);
		}

		[Fact]
		public void TermsAndConsentShowTheirPages()
		{
			var device = AppDevice.Start();
			Assert.Contains("ImageView [WebView] https://www.pritatia.example/terms.php", device.Run("menu 4"));
			// Back returns to search, so the next drawer entry opens from there.
			device.Run("back");
			Assert.Contains("ImageView [WebView] https://www.pritatia.example/samtykke.php", device.Run("menu 5"));
		}

		[Fact]
		public void AboutShowsItsTextAndBackReturns()
		{
			var device = AppDevice.Start();
			var about = device.Run("menu 6");
			Assert.StartsWith("== About", about);
			Assert.Contains("Danmarks største handelsplads for motorcykler", about);
			Assert.StartsWith("== Search", device.Run("back"));
		}

		[Fact]
		public void LogInOpensWelcome()
		{
			var device = AppDevice.Start();
			var welcome = device.Run("menu 9");
			Assert.StartsWith("== Welcome", welcome);
			Assert.Contains("welcome_signup [Button] \"Opret bruger\"", welcome);
		}

		[Fact]
		public void EntriesThatNeedALoginAskForOne()
		{
			var device = AppDevice.Start();
			// Entries 1 to 3 stay on search and show a not-logged-in dialog instead of opening a
			// screen.
			foreach (var entry in new[] { 1, 2, 3 })
			{
				var screen = device.Run("menu " + entry);
				Assert.StartsWith("== Search", screen);
				Assert.Contains("title: Du er ikke logget ind", screen);
				Assert.StartsWith("== Welcome", device.Run("dialog Opret/log ind"));
				// Leaving Welcome puts the next entry back on search.
				device.Run("back");
			}
		}

		[Fact]
		public void IdeaAndErrorReportPrintTheirMails()
		{
			var device = AppDevice.Start();
			var idea = device.Run("menu 7");
			// Both mail entries print a send intent with its extras rather than a new screen.
			Assert.Contains("intent: android.intent.action.SEND type=message/rfc822", idea);
			Assert.Contains("android.intent.extra.EMAIL: kontakt@motomarked.example", idea);
			Assert.Contains("Hej, jeg har en idé til Android app'en.", idea);
			var error = device.Run("menu 8");
			Assert.Contains("android.intent.extra.SUBJECT: Angående Motomarked Android app", error);
			Assert.Contains("App version: 1.0", error);
		}

		[Fact]
		public void BackOnTheRootScreenWarnsBeforeClosing()
		{
			var device = AppDevice.Start();
			// The first back on the root screen only shows a toast; a further back sends the app
			// to the background.
			var screen = device.Run("back");
			Assert.StartsWith("== Search", screen);
			Assert.Contains("toast: Klik på 'BACK' igen for at lukke app'en", screen);
			screen = device.Run("back 2");
			Assert.StartsWith("(no app on the screen)", screen);
			Assert.Contains("the app went to the background", screen);
		}
	}
}
