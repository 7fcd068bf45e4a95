/*
 * Drives the app's account screens end to end: each test starts a device, sends it text commands
 * through Run and asserts on the screen text each command returns. Users and ads are mostly made
 * directly through TestServer and Helper. The device is then started either logged off, or with
 * logOff: false so it keeps the user that TestServer.SignUp left signed in. NewEmail, SignUpForm,
 * LogIn and OpenAd bundle the command sequences the tests share.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Host;
using Lib;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Sign up, log in, forgotten password, log out and favourites, through the device.
	/// </summary>
	public class AccountTests
	{
		/// <summary>
		/// A fresh GUID makes every address unique, so repeated runs never sign up an email the
		/// server already holds.
		/// </summary>
		static string NewEmail() { return Guid.NewGuid().ToString("N") + "@example.dk"; }

		/// <summary>
		/// Opens the login screen from menu entry 9 and returns the screen after submitting, so
		/// callers can check either the search screen or an error dialog.
		/// </summary>
		static string LogIn(Device device, string email, string password)
		{
			device.Run("menu 9");
			device.Run("click welcome_login");
			device.Run("type nameView " + email);
			device.Run("type passwordView " + password);
			return device.Run("click login");
		}

		/// <summary>
		/// Fills every sign-up field but does not submit, leaving the terms checkbox and the
		/// proceed click to each test.
		/// </summary>
		static Device SignUpForm(string email, string password)
		{
			var device = AppDevice.Start();
			device.Run("menu 9");
			Assert.StartsWith("== SignUp", device.Run("click welcome_signup"));
			device.Run("type firstNameValue Jens");
			device.Run("type LastNameValue Nielsen");
			device.Run("type addressValue Vejgade 1");
			device.Run("type zipValue 8000");
			device.Run("type phoneValue 12345678");
			device.Run("type emailValue " + email);
			device.Run("type passValue " + password);
			return device;
		}

		[Fact]
		public void SignUpMakesTheUserAndLogsIn()
		{
			var email = NewEmail();
			var device = SignUpForm(email, "Hemmelig1");
			// The suburb is filled in from the zip typed above, without the test typing it.
			Assert.Contains("suburbValue [MyEditText] \"Aarhus C\"", device.Screen());
			// Proceeding before the terms are accepted shows a message dialog, which must be
			// dismissed before the checkbox can be ticked.
			Assert.Contains("message: Du skal acceptere forretningsbetingelser", device.Run("click proceedButton"));
			device.Run("dialog OK");
			device.Run("check checkboxAccept");
			var search = device.Run("click proceedButton");
			Assert.StartsWith("== Search", search);
			Assert.Contains("| 9 Log ud", search);
			Assert.Equal(email, Helper.Current.GetUser().Email);
		}

		[Fact]
		public void AWeakPasswordIsRefusedBeforeSending()
		{
			var email = NewEmail();
			var device = SignUpForm(email, "svag");
			device.Run("check checkboxAccept");
			// The short password is rejected on the device, so no user reaches the current Helper.
			Assert.Contains("message: Dit password er ugyldig.", device.Run("click proceedButton"));
			Assert.Null(Helper.Current.GetUser());
		}

		[Fact]
		public void TheDealerBoxChangesTheLabels()
		{
			var device = SignUpForm(NewEmail(), "Hemmelig1");
			var dealer = device.Run("check checkBox1");
			Assert.Contains("firstName [MyTextView] \"CVR\"", dealer);
			Assert.Contains("lastName [MyTextView] \"Firmanavn\"", dealer);
			Assert.DoesNotContain("Er du medlem af MC Touring Club?", dealer);
			// Ticking the box a second time restores the private-seller labels.
			Assert.Contains("firstName [MyTextView] \"Fornavn*: \"", device.Run("check checkBox1"));
		}

		[Fact]
		public async Task LogInKeepsTheUserAcrossARestart()
		{
			var user = await TestServer.SignUp();
			var device = AppDevice.Start();
			// A wrong password leaves no user stored; after the error is dismissed only the
			// password is retyped, since the email field keeps its text.
			var wrong = LogIn(device, user.Email, "Forkert1");
			Assert.Contains("title: Fejl", wrong);
			Assert.Contains("message: Forkert e-mail eller adgangskode", wrong);
			Assert.Null(Helper.Current.GetUser());
			device.Run("dialog OK");
			device.Run("type passwordView Hemmelig1");
			Assert.StartsWith("== Search", device.Run("click login"));
			// Starting again with logOff: false shows that the signed-in user survives the
			// restart.
			var restarted = AppDevice.Start(logOff: false);
			Assert.Contains("| 9 Log ud", restarted.Screen());
			Assert.Equal(user.Id, Helper.Current.GetUser().Id);
		}

		[Fact]
		public async Task AForgottenPasswordIsMailed()
		{
			var user = await TestServer.SignUp();
			var device = AppDevice.Start();
			device.Run("menu 9");
			device.Run("click welcome_login");
			device.Run("click forgot");
			device.Run("type nameView " + user.Email);
			var sent = device.Run("click Button");
			Assert.Contains("message: Vi har nu sendt en email til dig med dit password.", sent);
			Assert.Contains("Mail til " + user.Email, TestServer.Current.Mails.Last());
		}

		[Fact]
		public async Task LogOutForgetsTheUser()
		{
			await TestServer.SignUp();
			var device = AppDevice.Start(logOff: false);
			// TestServer.SignUp leaves the new user signed in, so menu 9 here logs out and the
			// menu then offers a login instead.
			var search = device.Run("menu 9");
			Assert.StartsWith("== Search", search);
			Assert.Contains("| 9 Log ind", search);
			Assert.Null(Helper.Current.GetUser());
		}

		[Fact]
		public async Task AFavouriteIsAddedListedOpenedAndRemoved()
		{
			// A dealer signs up to own the ad; the second sign-up then becomes the current user
			// who marks it as a favourite.
			await TestServer.SignUp(dealer: true);
			// A random word in the description lets the free-text search find only this test's ad.
			var word = "fav" + Guid.NewGuid().ToString("N").Substring(0, 10);
			await TestServer.SaveAd("Harley-Davidson", "Street Glide", 2018, 150000, a => a.Description = word);
			var user = await TestServer.SignUp();
			var device = AppDevice.Start(logOff: false);
			Assert.Contains("favorites_empty [TextView] \"Ingen favoritter\"", device.Run("menu 2"));
			device.Run("back");
			var detail = OpenAd(device, word);
			Assert.Contains("ButtonFavorite [Button] \"Favorit\" [iconFavoriteOff]", detail);
			Assert.Contains("ButtonFavorite [Button] \"Favorit\" [iconFavorite]", device.Run("click ButtonFavorite"));
			device.Run("back");
			device.Run("back");
			var favorites = device.Run("menu 2");
			Assert.Contains("label_bold: \"Harley-Davidson Street Glide\"", favorites);
			// Opening the first favourites row leads to the ad's detail; toggling the button there
			// and going back shows the list empty again.
			Assert.StartsWith("== Detail \u2014 Harley-Davidson Street Glide", device.Run("item favorites_list 0"));
			device.Run("click ButtonFavorite");
			Assert.Contains("favorites_empty [TextView] \"Ingen favoritter\"", device.Run("back"));
		}

		[Fact]
		public async Task LoggedOutAFavouriteAsksForALogin()
		{
			await TestServer.SignUp(dealer: true);
			var word = "fav" + Guid.NewGuid().ToString("N").Substring(0, 10);
			await TestServer.SaveAd("Harley-Davidson", "Sportster S", 2021, 120000, a => a.Description = word);
			// Started without logOff: false, the device is logged off, so the favourite button
			// asks for a login.
			var device = AppDevice.Start();
			OpenAd(device, word);
			Assert.Contains("title: Du er ikke logget ind", device.Run("click ButtonFavorite"));
		}

		[Fact]
		public async Task AfterLogInTheAdShowsAsFavourite()
		{
			await TestServer.SignUp(dealer: true);
			var word = "fav" + Guid.NewGuid().ToString("N").Substring(0, 10);
			var ad = await TestServer.SaveAd("Harley-Davidson", "Sportster S", 2021, 120000, a => a.Description = word);
			var user = await TestServer.SignUp();
			// The favourite is stored on the server before the device logs in, so the filled icon
			// can only come from the server after login.
			await Helper.Current.AddFavorite(ad);
			var device = AppDevice.Start();
			LogIn(device, user.Email, "Hemmelig1");
			Assert.Contains("\"Favorit\" [iconFavorite]", OpenAd(device, word));
		}

		/// <summary>
		/// Searches the device for the word and returns the detail screen of the first hit.
		/// </summary>
		static string OpenAd(Device device, string word)
		{
			return device.SearchFor(word).OpenFirstAd();
		}
	}
}
