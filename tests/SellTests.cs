/*
 * Drives selling an ad on the device: filling the create screen through pickers, attaching photos,
 * choosing and paying a package, then listing, editing and deleting the seller's own ads. Each
 * test signs up through TestServer and starts the device with logOff: false, so that user stays
 * signed in. Results are checked both on screen and on the server through Helper.Current, where
 * MyOnlyAd expects exactly one ad. Pick and Row turn a visible label into the list index that the
 * item command needs, and PaymentWindowScript.AnswerPaid decides how the payment step answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Host;
using EU.Epay.Library;
using Lib;
using Lib.Entity;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Creating an ad with photos, payment, my ads, edit and delete, through the device.
	/// </summary>
	public class SellTests
	{
		static int Row(string screen, string text)
		{
			return AppDevice.Row(screen, text);
		}

		static void Pick(Device device, string view, string text)
		{
			// The text is matched in quotes so that a longer label that merely contains it is not
			// picked by mistake.
			device.Run("item listView " + Row(device.Run("click " + view), "\"" + text + "\""));
		}

		/// <summary>The sell screen, filled in with the required fields.</summary>
		static Device FilledIn(bool dealer)
		{
			// Keeps the user that TestServer.SignUp left signed in.
			var device = AppDevice.Start(logOff: false);
			Assert.StartsWith("== Create", device.Run("menu 1"));
			Pick(device, "simple", "2019");
			Pick(device, "brandView", "Kawasaki");
			Pick(device, "modelView", "Z900");
			device.Run("type textview_price_value 85000");
			device.Run("type textview_km_value 12000");
			return device;
		}

		static string Photo(string name, int width, int height)
		{
			// A GUID in the name keeps files from different tests apart; the returned path is what
			// the pick command loads.
			var path = Path.Combine(Path.GetTempPath(), name + Guid.NewGuid().ToString("N") + ".png");
			File.WriteAllBytes(path, TestImages.Png(width, height));
			return path;
		}

		static async Task<Ad> MyOnlyAd()
		{
			// Single throws unless the current user has exactly one ad, which is why each test
			// signs up a fresh user.
			return (await Helper.Current.GetMyAds(new MyAds())).Data.Ads.Single();
		}

		[Fact]
		public async Task ADealersAdIsCreatedFromThePickersAndCompleted()
		{
			await TestServer.SignUp(dealer: true);
			var device = FilledIn(dealer: true);
			var screen = device.Screen();
			// Picking the model fills in its engine size and horsepower without typing.
			Assert.Contains("textview_cubiccm_value [MyEditText] \"948\"", screen);
			Assert.Contains("textview_hestekraft_value [MyEditText] \"125\"", screen);
			Pick(device, "colorView", "Sort");
			device.Run("click equipmentView");
			// The first equipment row is ticked and option 0 closes the list, which ends up stored
			// as Accessories containing only 1.
			device.Run("item list 0");
			device.Run("option 0");
			device.Run("click firstRegistrationView");
			device.Run("dialog 2020-04-03");
			// A dealer's ad goes straight to the completed screen and is active, with no payment
			// step.
			var completed = device.Run("click proceed_button");
			Assert.StartsWith("== Completed", completed);
			Assert.Contains("i menu'en.\"\n", completed);
			var ad = await MyOnlyAd();
			Assert.True(ad.Active);
			Assert.Equal("Kawasaki", ad.Brand);
			Assert.Equal(948, ad.CCM);
			Assert.Equal(8, ad.Color);
			Assert.Equal(new[] { 1 }, ad.Accessories);
			Assert.Equal(new[] { 2020, 4, 3 }, new[] { ad.RegistrationYear, ad.RegistrationMonth, ad.RegistrationDay });
		}

		[Fact]
		public async Task TheRegistrationLookupFillsInWhatTheServerKnows()
		{
			await TestServer.SignUp(dealer: true);
			var device = AppDevice.Start(logOff: false);
			device.Run("menu 1");
			device.Run("type simple_edit XY 98765");
			var filled = device.Run("click simple_edit_button");
			Assert.Contains("textview_cubiccm_value [MyEditText] \"1.254\"", filled);
			Assert.Contains("textview_topspeed_value [MyEditText] \"220\"", filled);
			Assert.Contains("activity_advertising_gallery_gallery [ViewPager] page 0 of 1", filled);
			// The dot is a thousands separator here, so typing 1.260 stores 1260.
			device.Run("type textview_cubiccm_value 1.260");
			device.Run("type textview_price_value 185000");
			device.Run("type textview_km_value 12000");
			Assert.StartsWith("== Completed", device.Run("click proceed_button"));
			Assert.Equal(1260, (await MyOnlyAd()).CCM);
		}

		[Fact]
		public async Task AMissingYearIsAskedFor()
		{
			await TestServer.SignUp();
			var device = AppDevice.Start(logOff: false);
			device.Run("menu 1");
			Assert.Contains("message: Du skal udfylde årgang", device.Run("click proceed_button"));
		}

		[Fact]
		public async Task PhotosFromTheCameraAndTheAlbumAreUploadedInTheirOrder()
		{
			await TestServer.SignUp(dealer: true);
			var device = FilledIn(dealer: true);
			// The header opens the photo picker, where each slot offers the camera or the album.
			Assert.StartsWith("== ImagePicker", device.Run("click simple_header 0"));
			device.Run("item listOfImages 0");
			Assert.Contains("the camera waits for an image", device.Run("dialog Tag nyt"));
			Assert.Contains("[0] image_picker_image: [image", device.Run("pick " + Photo("camera", 4000, 3000)));
			device.Run("item listOfImages 1");
			device.Run("dialog Vælg fra album");
			device.Run("pick " + Photo("album", 800, 600));
			device.Run("item listOfImages 2");
			device.Run("dialog Vælg fra album");
			Assert.Contains("listOfImages [ListView] 4 rows", device.Run("pick " + Photo("extra", 100, 100)));
			// Deleting the third row drops the 100x100 photo; the up button then swaps the
			// remaining two, so the album photo is uploaded first.
			Assert.Contains("listOfImages [ListView] 3 rows", device.Run("click image_picker_delete 2"));
			var moved = device.Run("click image_picker_up 0");
			Assert.Contains("[0] image_picker_image: [image 400x300]", moved);
			var create = device.Run("click saveButton");
			Assert.StartsWith("== Create", create);
			Assert.Contains("activity_advertising_gallery_gallery [ViewPager] page 0 of 2", create);
			Assert.Contains("activity_advertising_gallery_image [WebImageView] [image 800x600]", create);
			Assert.StartsWith("== Completed", device.Run("click proceed_button"));
			var ad = await MyOnlyAd();
			// The completed ad is found by a search on its brand and model, and its two images are
			// stored in the order the picker showed.
			Assert.Contains(ad.Id, (await Helper.Current.Search(new Search { Brand = "Kawasaki", Model = "Z900" })).Data.Ads.Select(a => a.Id));
			var images = ad.Images;
			Assert.Equal(2, images.Count);
			using (var client = new System.Net.WebClient())
			{
				Assert.Equal(800, System.Drawing.Image.FromStream(new MemoryStream(client.DownloadData(images[0].Large))).Width);
				// The camera's photo is scaled down and, having no orientation tag, sent upright.
				var camera = System.Drawing.Image.FromStream(new MemoryStream(client.DownloadData(images[1].Large)));
				Assert.Equal(new[] { 2000, 1500 }, new[] { camera.Width, camera.Height });
			}
		}

		[Fact]
		public async Task APrivateSellerChoosesAPackageAndAnUnpaidAdStaysUnlisted()
		{
			await TestServer.SignUp();
			var device = FilledIn(dealer: false);
			// A private seller is sent to package selection instead of straight to completion.
			var packages = device.Run("click proceed_button");
			Assert.StartsWith("== PaymentSelection", packages);
			Assert.Contains("noImages [TextView] \"12 uger (5 x flere visninger)\"", packages);
			Assert.Contains("freeDescription [TextView] \"449 kr.\"", packages);
			device.Run("click normalTwo");
			var window = device.Run("click proceed");
			Assert.StartsWith("== Payment", window);
			Assert.Contains("message: Betal 299 kr.", window);
			// Without AnswerPaid, the payment window answers unpaid and returns to package
			// selection, leaving the ad inactive and out of search results.
			Assert.StartsWith("== PaymentSelection", device.Run("dialog Betal"));
			var ad = await MyOnlyAd();
			Assert.False(ad.Active);
			Assert.DoesNotContain(ad.Id, (await Helper.Current.Search(new Search { Brand = "Kawasaki", Model = "Z900" })).Data.Ads.Select(a => a.Id));
		}

		[Fact]
		public void PackagesThatDidNotLoadLeaveProceedWithoutAChoice()
		{
			var device = AppDevice.Start();
			// Opens package selection directly with a minimal ad while the server is offline, so
			// the packages fail to load; Send starts the activity on the device and WaitIdle waits
			// for the error dialog before it is dismissed.
			var intent = new Android.Content.Intent(device.Top, typeof(CYNOVIA.Activities.AdsContent.Configuration.PaymentSelection));
			intent.PutExtra("mAd", "{\"id\":1}");
			TestServer.WhileOffline(() =>
			{
				device.Send(() => device.Top.StartActivity(intent));
				device.WaitIdle();
				return device.Run("dialog OK");
			});
			// Proceeding with no package chosen then stays on the screen without an error.
			var proceed = device.Run("click proceed");
			Assert.StartsWith("== PaymentSelection", proceed);
			Assert.DoesNotContain("error:", proceed);
		}

		[Fact]
		public async Task APaidAdIsCompletedAndListed()
		{
			await TestServer.SignUp();
			var device = FilledIn(dealer: false);
			device.Run("click proceed_button");
			device.Run("click proceed");
			// AnswerPaid is static, so it is reset in finally to keep a failure here from making
			// other tests' payments succeed.
			PaymentWindowScript.AnswerPaid = true;
			string completed;
			try { completed = device.Run("dialog Betal"); }
			finally { PaymentWindowScript.AnswerPaid = false; }
			Assert.StartsWith("== Completed", completed);
			var ad = await MyOnlyAd();
			Assert.True(ad.Active);
			// A paid ad is active, highlighted and listed in search.
			Assert.True(ad.IsHighlighted);
			Assert.Contains(ad.Id, (await Helper.Current.Search(new Search { Brand = "Kawasaki", Model = "Z900" })).Data.Ads.Select(a => a.Id));
		}

		[Fact]
		public async Task MyAdsListsSortsAndLoadsMore()
		{
			await TestServer.SignUp(dealer: true);
			// 22 ads exceed the first page of 20 rows; their years run from 2000 to 2021.
			for (int i = 0; i < 22; i++)
				await TestServer.SaveAd("Yamaha", "R1", 2000 + i, 50000 + i);
			var device = AppDevice.Start(logOff: false);
			var mine = device.Run("menu 3");
			Assert.Contains("myads_list [ListView] 20 rows (scroll for more)", mine);
			// Sorting oldest year first puts the year-2000 ad on row 0.
			var sorted = device.Run("dialog " + Row(device.Run("option 0"), "Årgang - Ældste"));
			Assert.Contains("[0] image: [miniphotoMC_noimage] | label_bold: \"Yamaha R1\" | label_two: \"2000, motorcykel\"", sorted);
			// A page that fails to load is asked for again, not skipped.
			Assert.Contains("myads_list [ListView] 20 rows", TestServer.WhileOffline(() => device.Run("scroll myads_list")));
			// Error dialogs are dismissed until none is left, so the following scrolls act on the
			// list.
			while (device.Screen().Contains("title: Fejl"))
				device.Run("dialog OK");
			device.Run("scroll myads_list");
			var end = device.Run("scroll myads_list");
			Assert.Contains("myads_list [ListView] 22 rows", end);
			// The last page brings the count to 22 and shows the newest year, 2021 (i = 21).
			Assert.Contains("label_two: \"2021, motorcykel\"", end);
		}

		[Fact]
		public async Task NoAdsOffersToSellOne()
		{
			await TestServer.SignUp();
			var device = AppDevice.Start(logOff: false);
			var empty = device.Run("menu 3");
			Assert.Contains("myads_empty [TextView] \"Ingen annoncer\"", empty);
			// The empty list's sell button opens the create screen.
			Assert.StartsWith("== Create", device.Run("click myads_sell_button"));
		}

		[Fact]
		public async Task APaidOwnAdIsEditedAndSaved()
		{
			await TestServer.SignUp();
			var ad = await TestServer.SaveAd("BMW", "S 1000 RR", 2020, 150000, a => a.Distance = 5000);
			// Calling the server's acceptance page for the ad turns it into a paid subscription,
			// so its detail shows a renewal date 28 days from today.
			TestServer.Get("functions/accepted_abonnement.php?id=" + ad.Id + "&type=a&url=accepted&productid=1&refsite=AppAndroid");
			var device = AppDevice.Start(logOff: false);
			device.Run("menu 3");
			var detail = device.Run("item myads_list 0");
			Assert.Contains("TextViewPriceTop [MyTextView] \"Fornyer: " + DateTime.Now.AddDays(28).ToString("dd.MM.yyyy") + "\"", detail);
			var edit = device.Run("click ButtonEdit");
			Assert.StartsWith("== Create", edit);
			// The edit form is prefilled with the formatted price, and its button saves changes
			// rather than creating a new ad.
			Assert.Contains("textview_price_value [MyEditText] \"150.000\"", edit);
			Assert.Contains("proceed_button [MyButton] \"Gem ændringer\"", edit);
			device.Run("type textview_price_value 140000");
			// Saving returns to my ads, with the new price both on screen and on the server.
			var mine = device.Run("click proceed_button");
			Assert.StartsWith("== MyAds", mine);
			Assert.Contains("label_price: \"140.000,-\"", mine);
			Assert.Equal(140000, (await MyOnlyAd()).Price);
		}

		[Fact]
		public async Task AnOwnAdIsDeletedAfterAsking()
		{
			await TestServer.SignUp(dealer: true);
			await TestServer.SaveAd("BMW", "S 1000 RR", 2020, 150000, a => a.Distance = 5000);
			var device = AppDevice.Start(logOff: false);
			device.Run("menu 3");
			device.Run("item myads_list 0");
			// Delete asks for confirmation; answering yes empties both the list and this user's
			// ads on the server.
			Assert.Contains("message: Er du sikker på at du ønsker at slette annoncen?", device.Run("click ButtonDelete"));
			var mine = device.Run("dialog Ja");
			Assert.StartsWith("== MyAds", mine);
			Assert.Contains("myads_empty [TextView] \"Ingen annoncer\"", mine);
			Assert.Empty((await Helper.Current.GetMyAds(new MyAds())).Data.Ads);
		}
	}
}
