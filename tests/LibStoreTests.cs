/*
 * Stores and reads back the signed-in user and a lookup list in the local SQLite store, through
 * the UserManager and AdManager singletons.
 */
using System.Collections.Generic;
using System.Linq;
using Lib.Database;
using Lib.Entity;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The local store on a real SQLite file under HOME (tests.runsettings points it at a temporary folder).
	/// </summary>
	public class LibStoreTests
	{
		[Fact]
		public void UserManagerKeepsTheSignedInUserAndForgetsItOnLogOff()
		{
			UserManager.Current.Save(new User { Id = 42, Dealer = true, CKey = "key", FirstName = "Ole", Email = "ole@example.dk", Zip = "8000", Password = "Hemmelig1" });
			var user = UserManager.Current.Get();
			Assert.Equal(42, user.Id);
			Assert.True(user.Dealer);
			Assert.Equal("key", user.CKey);
			Assert.Equal("ole@example.dk", user.Email);
			// The password saved with the user comes back as an empty string.
			Assert.Equal("", user.Password);

			// Saving a second user replaces the first, and Remove leaves Get returning null.
			UserManager.Current.Save(new User { Id = 7, Email = "ny@example.dk" });
			Assert.Equal(7, UserManager.Current.Get().Id);

			UserManager.Current.Remove();
			Assert.Null(UserManager.Current.Get());
		}

		[Fact]
		public void AdManagerReplacesALookupListAndReadsItBack()
		{
			AdManager.Current.SaveColors(new List<Color> { new Color { Id = 1, Name = "Rød" }, new Color { Id = 2, Name = "Blå" } });
			// The second save replaces the whole list rather than adding to it.
			AdManager.Current.SaveColors(new List<Color> { new Color { Id = 3, Name = "Sort" } });
			var colors = AdManager.Current.GetColors();
			Assert.Equal(new[] { "Sort" }, colors.Select(c => c.Name));
			Assert.Equal(3, colors[0].Id);
		}
	}
}
