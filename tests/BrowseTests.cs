/*
 * Exercises the search, results and detail screens. Each test makes a seller and ads through
 * TestServer, searches the device for that seller's unique description word, then filters, sorts,
 * pages or opens ads and asserts on the returned screen text. Seller supplies the word and the
 * ads, and SearchFor starts a fresh device with the free-text filter set. Row turns a screen's
 * text into the row index that item and dialog commands take. Server state is checked through
 * Helper.Current, whose current user is the seller just signed up.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Host;
using Lib;
using Lib.Entity;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A visitor's jobs from the search screen on, through the device, with ads made by the operations the app uses.
	/// Each test's ads carry a word of their own in the description, which the free-text filter finds.
	/// </summary>
	public class BrowseTests
	{
		/// <summary>
		/// Signs up one seller and saves ads for i = 0 to ads - 1: even i gets the first model and
		/// odd i the second, with year 2000 + i and price 30000 + 1000 * i, so three ads cost
		/// 30000, 31000 and 32000. The fill callback runs after Description and Color are set, so
		/// it can override them or add fields per ad.
		/// </summary>
		static async Task<string> Seller(int ads, bool dealer = true, string zip = "8000", Action<Ad, int> fill = null)
		{
			var word = "ord" + Guid.NewGuid().ToString("N").Substring(0, 10);
			await TestServer.SignUp(dealer, zip);
			for (int i = 0; i < ads; i++)
				await TestServer.SaveAd("Suzuki", i % 2 == 0 ? "GSX-R1000" : "V-Strom 650", 2000 + i, 30000 + 1000 * i, a =>
				{
					a.Description = word;
					a.Color = 7;
					fill?.Invoke(a, i);
				});
			return word;
		}

		static Device SearchFor(string word)
		{
			return AppDevice.Start().SearchFor(word);
		}

		/// <summary>
		/// Looks up which row of a listed screen holds the text; the result is passed as the index
		/// of item and dialog commands.
		/// </summary>
		static int Row(string screen, string text)
		{
			return AppDevice.Row(screen, text);
		}

		static string OpenFirstAd(Device device)
		{
			return device.OpenFirstAd();
		}

		[Fact]
		public async Task BrandAndModelArePickedAndCounted()
		{
			var word = await Seller(3);
			var device = SearchFor(word);
			Assert.Contains("\"Søg (3)\"", device.Screen());
			var brands = device.Run("click brandview");
			Assert.StartsWith("== SimpleSelect", brands);
			// All three ads share the brand, so picking it keeps the count at 3, while the second
			// model matches only the one odd-numbered ad (i = 1).
			Assert.Contains("\"Søg (3)\"", device.Run("item listView " + Row(brands, "\"Suzuki\"")));
			var models = device.Run("click modelview");
			var search = device.Run("item listView " + Row(models, "\"V-Strom 650\""));
			Assert.Contains("modelvalue [MyTextView] \"V-Strom 650\"", search);
			Assert.Contains("\"Søg (1)\"", search);
		}

		[Fact]
		public async Task RangeAndListDialogsFilterTheCount()
		{
			// Prices become 30000, 50000 and 70000, so the price range picked below leaves two of
			// the three.
			var word = await Seller(3, fill: (a, i) => a.Price = 30000 + 20000 * i);
			var device = SearchFor(word);
			Assert.Contains("title: Vælg pris", device.Run("click priceview"));
			device.Run("item np 10");
			Assert.Contains("\"Søg (2)\"", device.Run("click btn_ok"));
			Assert.Contains("title: Vælg forhandlertype", device.Run("click dealertypeview"));
			// Choosing the second dealer type excludes this seller's ads entirely.
			Assert.Contains("\"Søg (0)\"", device.Run("dialog 1"));
		}

		[Fact]
		public async Task KindColourRegionAndAccessoriesFilterTheCount()
		{
			// Only ad 0 gets an accessory, so ticking the first accessory box narrows the count
			// from 2 to 1; the seller's zip decides which region keeps both ads.
			var word = await Seller(2, zip: "9000", fill: (a, i) => a.Accessories = i == 0 ? new System.Collections.Generic.List<int> { 1 } : null);
			var device = SearchFor(word);
			Assert.Contains("\"Søg (2)\"", device.Run("item listView " + Row(device.Run("click kindview"), "Motorcykel")));
			Assert.Contains("\"Søg (2)\"", device.Run("item listView " + Row(device.Run("click colorview"), "Rød")));
			Assert.Contains("\"Søg (0)\"", device.Run("item listView " + Row(device.Run("click regionview"), "Region Sjælland")));
			Assert.Contains("\"Søg (2)\"", device.Run("item listView " + Row(device.Run("click regionview"), "Region Nordjylland")));
			Assert.Contains("\"Søg (1)\"", device.Run("check checkBox1 0"));
		}

		[Fact]
		public async Task TheResetIconClearsTheFilters()
		{
			var word = await Seller(1);
			var device = SearchFor(word);
			device.Run("click priceview");
			device.Run("item np 20");
			// The price range leaves no hits; the reset option then clears the price and the
			// free-text word alike.
			Assert.Contains("\"Søg (0)\"", device.Run("click btn_ok"));
			var fresh = device.Run("option 0");
			Assert.Contains("pricevalue [MyTextView] hint: Alle", fresh);
			Assert.DoesNotContain("freetextvalue [MyEditText] \"", fresh);
		}

		[Fact]
		public async Task ASearchWithoutHitsSaysSo()
		{
			// A random word matches nothing, so proceeding stays on the search screen and reports
			// zero results.
			var device = SearchFor("ingensteds" + Guid.NewGuid().ToString("N"));
			var screen = device.Run("click btn_proceed");
			Assert.StartsWith("== Search", screen);
			Assert.Contains("0 resultater", screen);
		}

		[Fact]
		public async Task ResultsShowThumbnailsAndOpenTheAd()
		{
			var word = await Seller(1);
			// Single relies on the freshly signed-up seller owning exactly one ad; the uploaded
			// image then appears as the result's thumbnail with a counter of 1.
			var ad = (await Helper.Current.GetMyAds(new MyAds())).Data.Ads.Single();
			await Helper.Current.UploadImage(ad.Id, TestImages.Png(64, 48));
			var device = SearchFor(word);
			var results = device.Run("click btn_proceed");
			Assert.StartsWith("== ResultList", results);
			Assert.Contains("image: [image 64x48] | image_counter: \"1\" | label_bold: \"Suzuki GSX-R1000\"", results);
			Assert.StartsWith("== Detail \u2014 Suzuki GSX-R1000", device.Run("item list " + Row(results, "Suzuki")));
		}

		[Fact]
		public async Task ScrollingToTheEndLoadsTheNextPage()
		{
			// 26 ads are more than the first page holds, so the list ends in a scroll marker.
			var word = await Seller(26);
			var device = SearchFor(word);
			Assert.Contains("list [ListView] 23 rows (scroll for more)", device.Run("click btn_proceed"));
			// A page that fails to load is asked for again, not skipped.
			Assert.Contains("list [ListView] 23 rows", TestServer.WhileOffline(() => device.Run("scroll list")));
			device.Run("scroll list");
			var end = device.Run("scroll list");
			// After the offline attempt, two more scrolls reach the end of the list, where the
			// first-saved ad with year 2000 is shown.
			Assert.Contains("list [ListView] 30 rows\n", end);
			Assert.Contains("label_two: \"2000, motorcykel\"", end);
		}

		[Fact]
		public async Task TheSortDialogReloadsInTheChosenOrder()
		{
			var word = await Seller(3);
			var device = SearchFor(word);
			device.Run("click btn_proceed");
			var dialog = device.Run("option 0");
			var sorted = device.Run("dialog " + Row(dialog, "Pris - Billigste"));
			// Prices are read from each row in screen order with the thousands dots stripped, so
			// 31.000,- becomes 31000; the two sorts must give ascending and then descending order
			// of the three prices.
			var prices = Regex.Matches(sorted, @"label_price: ""([\d\.]+),-""").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value.Replace(".", ""))).ToList();
			Assert.Equal(new[] { 30000, 31000, 32000 }, prices);
			sorted = device.Run("dialog " + Row(device.Run("option 0"), "Pris - Dyreste"));
			prices = Regex.Matches(sorted, @"label_price: ""([\d\.]+),-""").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value.Replace(".", ""))).ToList();
			Assert.Equal(new[] { 32000, 31000, 30000 }, prices);
		}

		[Fact]
		public async Task DetailShowsTheAdItsPhotosAndTheFee()
		{
			// Distance 12000 shows as 12.000 km and Duty 1 adds the fee note to the price; the two
			// photos, uploaded in order, make a two-page gallery that starts at the 40x30 one.
			var word = await Seller(1, fill: (a, i) => { a.Duty = 1; a.Distance = 12000; a.Variant = "Race"; });
			var ad = (await Helper.Current.GetMyAds(new MyAds())).Data.Ads.Single();
			await Helper.Current.UploadImage(ad.Id, TestImages.Png(40, 30));
			await Helper.Current.UploadImage(ad.Id, TestImages.Png(80, 60));
			var detail = OpenFirstAd(SearchFor(word));
			Assert.Contains("TextViewPriceTop [MyTextView] \"30.000,- (u. afgift)\"", detail);
			Assert.Contains("TextViewKey [MyTextView] \"12.000 km\"", detail);
			Assert.Contains("TextViewKey [MyTextView] \"Rød\"", detail);
			Assert.Contains("TextViewDescription [MyTextView] \"" + word + "\"", detail);
			Assert.Contains("TextViewName [MyTextView] \"Ole\"", detail);
			Assert.Contains("GalleryViewPager [ViewPager] page 0 of 2", detail);
			Assert.Contains("ImageView [WebImageView] [image 40x30]", detail);
		}

		[Fact]
		public async Task APhotoOpensFullScreen()
		{
			var word = await Seller(1);
			var ad = (await Helper.Current.GetMyAds(new MyAds())).Data.Ads.Single();
			await Helper.Current.UploadImage(ad.Id, TestImages.Png(40, 30));
			await Helper.Current.UploadImage(ad.Id, TestImages.Png(80, 60));
			var device = SearchFor(word);
			OpenFirstAd(device);
			// Paging the detail gallery to the second photo and clicking it opens the full-screen
			// gallery on that same page.
			Assert.Contains("ImageView [WebImageView] [image 80x60]", device.Run("page GalleryViewPager 1"));
			var gallery = device.Run("click ImageView");
			Assert.StartsWith("== Gallery", gallery);
			Assert.Contains("gallery_pager [PhotoViewViewPager] page 1 of 2", gallery);
			Assert.Contains("gallery_item [WebImageView] [image 80x60]", gallery);
		}

		[Fact]
		public async Task CallDialsTheSeller()
		{
			var device = SearchFor(await Seller(1));
			OpenFirstAd(device);
			// The call button hands the seller's phone number to the dialler intent.
			Assert.Contains("intent: android.intent.action.DIAL data=tel:12345678", device.Run("click ButtonCall"));
		}

		[Fact]
		public async Task AMessageReachesTheServerAndNeedsAName()
		{
			var device = SearchFor(await Seller(1));
			OpenFirstAd(device);
			Assert.StartsWith("== SendMessage", device.Run("click ButtonMessage"));
			// Sending with no name is refused with a dialog; once the form is filled, the message
			// text arrives in the mail TestServer records.
			Assert.Contains("message: Du mangler at indtaste dit navn", device.Run("click proceed_button"));
			device.Run("dialog OK");
			device.Run("type name_value Karl");
			device.Run("type phone_value 87654321");
			device.Run("type email_value karl@example.dk");
			device.Run("type message_value Er den solgt?");
			Assert.StartsWith("== Detail", device.Run("click proceed_button"));
			Assert.Contains("Er den solgt?", TestServer.Current.Mails.Last());
		}

		[Fact]
		public async Task ShareByMailSmsAndCopiedLink()
		{
			var word = await Seller(1);
			var ad = (await Helper.Current.GetMyAds(new MyAds())).Data.Ads.Single();
			// The uploaded image's Large URL is what the mail intent carries and what the copy
			// option puts on the clipboard; the SMS carries the ad's description word.
			var image = (await Helper.Current.UploadImage(ad.Id, TestImages.Png(40, 30))).Data.Large;
			var device = SearchFor(word);
			OpenFirstAd(device);
			Assert.Contains("title: Del annonce", device.Run("click ButtonShare"));
			var mail = device.Run("dialog 0");
			Assert.Contains("intent: android.intent.action.SEND type=message/rfc822", mail);
			Assert.Contains(image, mail);
			device.Run("click ButtonShare");
			var sms = device.Run("dialog 1");
			Assert.Contains("intent: android.intent.action.SENDTO data=smsto:", sms);
			Assert.Contains(word, sms);
			device.Run("click ButtonShare");
			var copied = device.Run("dialog 2");
			Assert.Contains("clipboard: " + image, copied);
			Assert.Contains("toast: Kopier link", copied);
		}

		[Fact]
		public async Task RouteShowsTheSellersPlaceOnTheMap()
		{
			// The seller's zip decides the coordinates in the route intent.
			var device = SearchFor(await Seller(1, zip: "5000"));
			OpenFirstAd(device);
			Assert.Contains("intent: android.intent.action.VIEW data=http://maps.google.com/maps?daddr=55.3959,10.3883", device.Run("click RouteButton"));
		}

		[Fact]
		public async Task TheDealersOtherAdsAreListed()
		{
			var word = await Seller(3);
			var device = SearchFor(word);
			OpenFirstAd(device);
			// With the server offline, the dealer-ads button stays on the detail screen with an
			// error and no lingering wait dialog; after the error is dismissed, a second click
			// lists all three of the dealer's ads.
			var failed = TestServer.WhileOffline(() => device.Run("click DealerAdsButton"));
			Assert.StartsWith("== Detail", failed);
			Assert.Contains("title: Fejl", failed);
			Assert.DoesNotContain("Vent venligst", failed);
			device.Run("dialog OK");
			var dealerAds = device.Run("click DealerAdsButton");
			Assert.StartsWith("== ResultList", dealerAds);
			Assert.Equal(3, Regex.Matches(dealerAds, "label_bold: \"Suzuki").Count);
		}

		[Fact]
		public async Task AViewIsReportedOnceAnHourAndItsTimeKept()
		{
			var word = await Seller(1);
			var device = SearchFor(word);
			// The time is taken before opening, so the stored watch time can be compared to it
			// within a minute.
			var opened = DateTime.Now;
			OpenFirstAd(device);
			device.Run("back");
			// Opening the same ad again at once is not counted, so the server's view count stays
			// at 1.
			OpenFirstAd(device);
			var ad = (await Helper.Current.Search(new Search { FreeText = word })).Data.Ads.Single();
			Assert.Equal(1, ad.Views);
			// The time of the counted view is kept in the app's default shared preferences under
			// adwatched plus the ad id.
			var stored = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(device.Application).GetString("adwatched " + ad.Id, null);
			Assert.Contains(opened.ToString("yyyy-MM-dd"), stored);
			Assert.True(Math.Abs((DateTime.Parse(stored) - opened).TotalMinutes) < 1);
		}
	}
}
