using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lib;
using Lib.Entity;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The backend replacement, through Lib.Helper as the app calls it.
	/// </summary>
	public class ServerTests
	{
		[Fact]
		public async Task SignUpLogsInAndAWrongPasswordIsRefused()
		{
			var user = await TestServer.SignUp(zip: "8000");
			Assert.True(user.Id > 0);
			Assert.False(string.IsNullOrEmpty(user.CKey));
			Assert.Equal("Aarhus C", user.City);

			Helper.Current.LogOff();
			var wrong = await Helper.Current.Login(new Login { Username = user.Email, Password = "Forkert1" });
			Assert.False(wrong.Success);
			Assert.False(string.IsNullOrEmpty(wrong.Message));
			Assert.Null(Helper.Current.GetUser());

			var right = await Helper.Current.Login(new Login { Username = user.Email.ToUpper(), Password = "Hemmelig1" });
			Assert.True(right.Success);
			Assert.Equal(user.Id, Helper.Current.GetUser().Id);
		}

		[Fact]
		public async Task ATakenEmailIsRefused()
		{
			var user = await TestServer.SignUp();
			var again = await Helper.Current.CreateUser(new User { Email = user.Email, Password = "Hemmelig1", Zip = "8000" });
			Assert.False(again.Success);
		}

		[Fact]
		public async Task ForgottenPasswordMailsANewOne()
		{
			var user = await TestServer.SignUp();
			Assert.True((await Helper.Current.ForgotPassword(new ForgotPassword { Email = user.Email })).Success);
			var mail = TestServer.Current.Mails.Last();
			Assert.Contains(user.Email, mail);
			var password = mail.Split(' ').Last();
			Assert.True((await Helper.Current.Login(new Login { Username = user.Email, Password = password })).Success);
		}

		[Fact]
		public async Task FavouritesAreAddedListedAndRemoved()
		{
			await TestServer.SignUp(dealer: true);
			var ad = await TestServer.SaveAd("Honda", "CB500F", 2019, 45000);
			await TestServer.SignUp();
			Assert.True((await Helper.Current.AddFavorite(ad)).Success);
			var favorites = await Helper.Current.GetFavorites();
			Assert.Equal(new[] { ad.Id }, favorites.Data.Favorites.Select(a => a.Id));
			Assert.NotNull(favorites.Data.Favorites[0].Seller);
			Assert.True(Helper.Current.IsFavorite(ad));

			Assert.True((await Helper.Current.RemoveFavorite(ad.Id)).Success);
			Assert.Empty((await Helper.Current.GetFavorites()).Data.Favorites);
		}

		[Fact]
		public async Task AnAdIsCreatedUpdatedGivenAnImageFoundAndDeleted()
		{
			await TestServer.SignUp(dealer: true);
			var draft = await Helper.Current.CreateAd();
			Assert.True(draft.Data.Id > 0);
			Assert.False(draft.Data.Active);
			Assert.Equal("0000-00-00 00:00:00", draft.Data.RunsOut);

			var ad = await TestServer.SaveAd("Ducati", "Monster", 2021, 120000, a => { a.Color = 7; a.Accessories = new List<int> { 1 }; a.Description = "Flot"; });
			Assert.True(ad.Active);
			Assert.Equal("ABS\nFlot", ad.FullDescription);

			var image = await Helper.Current.UploadImage(ad.Id, TestImages.Png(40, 20));
			Assert.True(image.Success);
			using (var client = new System.Net.WebClient())
			using (var thumbnail = System.Drawing.Image.FromStream(new MemoryStream(client.DownloadData(image.Data.ThumbnailLarge))))
				Assert.Equal(40, thumbnail.Width);

			var mine = await Helper.Current.GetMyAds(new MyAds());
			Assert.Equal(new[] { ad.Id }, mine.Data.Ads.Select(a => a.Id));
			Assert.Equal(image.Data.Id, mine.Data.Ads[0].Images.Single().Id);

			var found = await Helper.Current.Search(new Search { Brand = "Ducati", Color = 7 });
			Assert.Contains(ad.Id, found.Data.Ads.Select(a => a.Id));

			Assert.True((await Helper.Current.DeleteAd(ad.Id)).Success);
			Assert.Empty((await Helper.Current.GetMyAds(new MyAds())).Data.Ads);
			Assert.DoesNotContain(ad.Id, (await Helper.Current.Search(new Search { Brand = "Ducati" })).Data.Ads.Select(a => a.Id));
		}

		[Fact]
		public async Task AnUploadThatIsNoImageIsRefused()
		{
			await TestServer.SignUp(dealer: true);
			var ad = await TestServer.SaveAd("Honda", "CB500F", 2019, 45000);
			Assert.False((await Helper.Current.UploadImage(ad.Id, new byte[] { 1, 2, 3 })).Success);
		}

		[Fact]
		public async Task ImagesTakeTheSortedOrderAndCanBeDeleted()
		{
			await TestServer.SignUp(dealer: true);
			var ad = await TestServer.SaveAd("Honda", "CB500F", 2019, 45000);
			var first = (await Helper.Current.UploadImage(ad.Id, TestImages.Png(10, 10))).Data.Id;
			var second = (await Helper.Current.UploadImage(ad.Id, TestImages.Png(10, 10))).Data.Id;
			await Helper.Current.SortImages(new SortAdImages { AdId = ad.Id, ImageIds = new List<int> { second } });
			Assert.Equal(new[] { second, first }, await ImageIds());
			Assert.True((await Helper.Current.DeleteImages(second, ad.Id)).Success);
			Assert.False((await Helper.Current.DeleteImages(-1, ad.Id)).Success);
			Assert.Equal(new[] { first }, await ImageIds());
		}

		[Fact]
		public async Task AMessageReachesTheSeller()
		{
			var seller = await TestServer.SignUp(dealer: true);
			var ad = await TestServer.SaveAd("Yamaha", "MT-07", 2018, 60000);
			Helper.Current.LogOff();
			var sent = await Helper.Current.SendMessage(new Message { AdId = ad.Id, Name = "Karl", Phone = "87654321", Email = "karl@example.dk", Comment = "Er den solgt?" });
			Assert.True(sent.Success);
			Assert.Contains(seller.Email, TestServer.Current.Mails.Last());
			Assert.Contains("Er den solgt?", TestServer.Current.Mails.Last());
		}

		[Fact]
		public async Task LookupsAreLoadedIntoTheLocalStore()
		{
			var server = TestServer.Current;
			await Helper.Current.LoadLists();
			Assert.Equal(new[] { "motorcykel", "30", "45", "atv" }.OrderBy(k => k), (await Helper.Current.GetKinds(false)).Data.Select(k => k.Name).OrderBy(k => k));
			Assert.Contains("Rød", (await Helper.Current.GetColors(false)).Data.Select(c => c.Name));
			Assert.True((await Helper.Current.GetPaymentTypes()).Data.Count >= 4);
			Assert.Equal("Odense C", (await Helper.Current.GetCityName(new City { Zip = 5000 })).Data.Name);
			Assert.False((await Helper.Current.GetCityName(new City { Zip = 1 })).Success);
			var model = await Helper.Current.GetBaseMCInfo(new BasicInfoReferer { Brand = "Honda", Model = "CBR600RR", Year = 2020 });
			Assert.Equal(121, model.Data.HorsePower);
		}

		[Fact]
		public async Task TheRegistrationLookupFindsAKnownPlate()
		{
			await TestServer.SignUp();
			var ad = (await Helper.Current.CreateAd()).Data;
			Assert.Equal("MT-07", (await Helper.Current.GetDataFromRegisterId(ad.Id, "ab12345")).Data.Model);
			Assert.False((await Helper.Current.GetDataFromRegisterId(ad.Id, "ZZ00000")).Success);
		}

		[Fact]
		public async Task SearchPagesCountTheTotalAndFiltersExclude()
		{
			await TestServer.SignUp(dealer: true, zip: "9000");
			var dealer = Helper.Current.CurrentUser;
			for (int i = 0; i < 23; i++)
				await TestServer.SaveAd("KTM", "390 Duke", 2000 + i, 30000 + i);
			var search = new Search { Brand = "KTM", DealerId = dealer.Id, Sort = "price", Descending = "asc" };
			var first = await Helper.Current.Search(search);
			Assert.Equal(23, first.Data.Total);
			Assert.Equal(20, first.Data.Ads.Count);
			Assert.Equal(30000, first.Data.Ads[0].Price);
			search.Index = 1;
			Assert.Equal(3, (await Helper.Current.Search(search)).Data.Ads.Count);

			Assert.Equal(3, (await Helper.Current.Search(new Search { Brand = "KTM", DealerId = dealer.Id, YearStart = 2020 })).Data.Total);
			Assert.Equal(0, (await Helper.Current.Search(new Search { Brand = "KTM", DealerId = dealer.Id, Area = "sjaelland" })).Data.Total);
			Assert.Equal(23, (await Helper.Current.Search(new Search { Brand = "KTM", DealerId = dealer.Id, Area = "nordjylland" })).Data.Total);
			Assert.Equal(0, (await Helper.Current.Search(new Search { Brand = "KTM", DealerId = dealer.Id, Dealer = "0" })).Data.Total);
		}

		[Fact]
		public async Task APrivateAdIsListedOnlyOncePaid()
		{
			await TestServer.SignUp();
			var ad = await TestServer.SaveAd("Puch", "Maxi", 1985, 5000, a => a.Kind = "30");
			Assert.False(ad.Active);
			Assert.DoesNotContain(ad.Id, (await Helper.Current.Search(new Search { Brand = "Puch" })).Data.Ads.Select(a => a.Id));
			Assert.Single((await Helper.Current.GetMyAds(new MyAds())).Data.Ads);

			TestServer.Get("functions/accepted_abonnement.php?id=" + ad.Id + "&type=a&url=accepted&productid=4&refsite=AppAndroid");
			var paid = (await Helper.Current.Search(new Search { Brand = "Puch" })).Data.Ads.Single(a => a.Id == ad.Id);
			Assert.True(paid.IsSubscribed);
			Assert.True(paid.IsHighlighted);
		}

		[Fact]
		public async Task AWrongKeyIsRefused()
		{
			var user = await TestServer.SignUp(dealer: true);
			var ad = await TestServer.SaveAd("BMW", "R 1250 GS", 2019, 150000);
			user.CKey = "forkert";
			Assert.False((await Helper.Current.DeleteAd(ad.Id)).Success);
			await TestServer.SignUp();
			Assert.False((await Helper.Current.DeleteAd(ad.Id)).Success);
			Assert.Contains(ad.Id, (await Helper.Current.Search(new Search { Brand = "BMW" })).Data.Ads.Select(a => a.Id));
		}

		static async Task<int[]> ImageIds()
		{
			return (await Helper.Current.GetMyAds(new MyAds())).Data.Ads.Single().Images.Select(i => i.Id).ToArray();
		}
	}
}
