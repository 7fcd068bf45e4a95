/*
 * Checks entity rules without a device: price text, dealer approval, coordinate parsing, seller
 * name and address layout, and the defaults of a new search. Tests that format or parse numbers
 * set the thread culture to da-DK first, because the expected strings use its separators.
 */
using System;
using System.Globalization;
using System.Threading;
using Lib.Entity;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The rules in Lib/Entity that the screens show.
	/// </summary>
	public class EntityRuleTests
	{
		[Fact]
		public void PriceBelowOneHundredAsksForACall()
		{
			// A thousands dot is expected; 100 is the lowest price shown as a number, while 99 or
			// 0 ask for a call.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("da-DK");
			Assert.Equal("125.000,-", new Ad { Price = 125000 }.GetPrice());
			Assert.Equal("100,-", new Ad { Price = 100 }.GetPrice());
			Assert.Equal("Ring for pris", new Ad { Price = 99 }.GetPrice());
			Assert.Equal("Ring for pris", new Ad { Price = 0 }.GetPrice());
		}

		[Fact]
		public void DealerIsApprovedOnlyWithAPhoneNumber()
		{
			Assert.True(new User { Dealer = true, PhoneNumber = "12345678" }.IsApprovedDealer);
			Assert.False(new User { Dealer = true }.IsApprovedDealer);
			Assert.False(new User { Dealer = false, PhoneNumber = "12345678" }.IsApprovedDealer);
		}

		[Fact]
		public void CoordinatesParseFromLatLngTextOrStayEmpty()
		{
			Thread.CurrentThread.CurrentCulture = new CultureInfo("da-DK");
			var user = new User { LatitudeLongitude = "55.67,12.56" };
			Assert.True(user.Coordinate.HasCoordinates);
			Assert.Equal("55.67", user.Latitude);
			Assert.Equal("12.56", user.Longitude);
			// A lone latitude gives no coordinates, and a user with no text yields empty strings.
			Assert.False(new User { LatitudeLongitude = "55.67" }.Coordinate.HasCoordinates);
			Assert.Equal(string.Empty, new User().Latitude);
		}

		[Fact]
		public void SellerNameShowsTheLastNameOnlyForPrivateSellers()
		{
			Assert.Equal("Ole" + Environment.NewLine + "Hansen", new User { FirstName = "Ole", LastName = "Hansen" }.GetSellerName());
			// A dealer's name is the first name alone; a private seller's adds the last name on a
			// new line.
			Assert.Equal("MC Huset", new User { FirstName = "MC Huset", LastName = "ApS", Dealer = true }.GetSellerName());
		}

		[Fact]
		public void AddressJoinsItsPartsAndGroupsThePhoneNumber()
		{
			var nl = Environment.NewLine;
			// The phone number's digits are regrouped in pairs, and missing address parts are left
			// out together with their line breaks.
			Assert.Equal("Vej 1" + nl + "8000 Aarhus" + nl + "Tlf. 12 34 56 78",
				new User { Address = "Vej 1", Zip = "8000", City = "Aarhus", PhoneNumber = "1234 5678" }.GetAddress());
			Assert.Equal("Aarhus", new User { City = "Aarhus" }.GetAddress());
		}

		[Fact]
		public void NewSearchFiltersNothingAndSortsNewestFirst()
		{
			var search = new Search();
			Assert.Equal(1900, search.YearStart);
			Assert.Equal(DateTime.Today.Year + 1, search.YearEnd);
			Assert.Equal("date", search.Sort);
			Assert.Equal("desc", search.Descending);
		}
	}
}
