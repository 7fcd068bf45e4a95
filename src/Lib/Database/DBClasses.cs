/*
 * Keeps the app's local data in one SQLite file in the user's personal folder, reached through two
 * singletons created on first use that both point at that file. UserManager stores a single user
 * record in the Users table. AdManager keeps favorite ads as JSON snapshots and caches lookup
 * lists of colors, kinds, accessories, brands, models and regions, each in its own table. Each
 * singleton's constructor creates the file if it is missing, creates its tables and sets the
 * connection string that every later call uses. Each method opens its own connection, and every
 * method apart from the table setup catches its own exceptions, so callers get an empty list, null
 * or false instead of an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lib.Entity;
using Mono.Data.Sqlite;
using Newtonsoft.Json;

namespace Lib.Database
{
	/// <summary>
	/// Stores one user in the Users table; Save keeps the table at one row and Get reads it back.
	/// </summary>
	internal class UserManager
	{
		private static UserManager cCurrentInstance;
		/// <summary>
		/// Built on the first read, so the constructor's table setup runs before any Save, Get or
		/// Remove call can reach the database.
		/// </summary>
		public static UserManager Current
		{
			get
			{
				if (cCurrentInstance == null)
				{
					cCurrentInstance = new UserManager();
				}
				return cCurrentInstance;
			}
		}

		/// <summary>
		/// AdManager builds the same path, so both managers share one database file and each adds
		/// its own tables to it.
		/// </summary>
		private readonly string mDBFilePath = Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), "123MCDB");
		/// <summary>
		/// Stays empty until EnsureDB fills it; the constructor calls EnsureDB, so every method on
		/// the instance sees the full string.
		/// </summary>
		private string mConnectionString = string.Empty;

		private UserManager ()
		{
			this.EnsureDB ();
		}

		/// <summary>
		/// Creates the file when it is absent and then the Users table with IF NOT EXISTS, so
		/// running it again on an existing database leaves the stored data untouched. It has no try
		/// block, so an error here reaches whoever first reads Current.
		/// </summary>
		private void EnsureDB ()
		{
			mConnectionString = "Data Source=" + mDBFilePath + ";Version=3";
			if (!File.Exists (mDBFilePath)) {
				SqliteConnection.CreateFile (mDBFilePath);
			}
			using (SqliteConnection cnn = new SqliteConnection (mConnectionString)) {
				cnn.Open ();

				using (SqliteCommand cmd = cnn.CreateCommand ()) {
					// Id is declared TEXT here, but Get parses it back with Int32.Parse, so a
					// stored Id that is not a whole number makes the read fail.
					cmd.CommandText = @"CREATE TABLE IF NOT EXISTS Users
	                                    (
	                                        Id TEXT PRIMARY KEY,
	                                       	Dealer BOOLEAN,
											CVR TEXT,
											CKey TEXT,
											FirstName TEXT,
											LastName TEXT,
											Address TEXT,
											Zip TEXT,
											City TEXT,
											PhoneNumber TEXT,
											PhoneNumberSecond TEXT,
											MembershipNumber TEXT,
											Email TEXT,
											Link TEXT,
											Password TEXT
	                                    )";
					cmd.ExecuteNonQuery ();
				}
				cnn.Close ();
			}
		}

		/// <summary>
		/// Empties the Users table; afterwards Get returns null. Any error is swallowed.
		/// </summary>
		internal void Remove()
		{
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteCommand cmd = cnn.CreateCommand())
					{
						cmd.CommandText = @"DELETE FROM Users";
						cmd.ExecuteNonQuery();
					}
				}
			} catch { }
		}

		/// <summary>
		/// Replaces whatever user is stored with this one. The delete runs first and the insert
		/// second, so the table never holds more than this single row.
		/// </summary>
		internal void Save (User user)
		{
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteCommand cmd = cnn.CreateCommand()) {
						cmd.CommandText = @"DELETE FROM Users";
						cmd.ExecuteNonQuery();
							// The same command object is reused after the delete; it has no
							// parameters yet, so the fifteen values below are the only ones bound.
							cmd.CommandText = @"INSERT or REPLACE INTO Users
	                        (Id,Dealer,CVR,CKey,FirstName,LastName,Address,Zip,City,PhoneNumber,PhoneNumberSecond,MembershipNumber,Email,Link,Password)
	                        VALUES
	                        (@Id,@Dealer,@CVR,@CKey,@FirstName,@LastName,@Address,@Zip,@City,@PhoneNumber,@PhoneNumberSecond,@MembershipNumber,@Email,@Link,@Password);";
							cmd.Parameters.AddWithValue ("@Id", user.Id);
							cmd.Parameters.AddWithValue ("@Dealer", user.Dealer);
							cmd.Parameters.AddWithValue ("@CVR", user.CVR);
							cmd.Parameters.AddWithValue ("@CKey", user.CKey);
							cmd.Parameters.AddWithValue ("@FirstName", user.FirstName);
							cmd.Parameters.AddWithValue ("@LastName", user.LastName);
							cmd.Parameters.AddWithValue ("@Address", user.Address);
							cmd.Parameters.AddWithValue ("@Zip", user.Zip);
							cmd.Parameters.AddWithValue ("@City", user.City);
							cmd.Parameters.AddWithValue ("@PhoneNumber", user.PhoneNumber);
							cmd.Parameters.AddWithValue ("@PhoneNumberSecond", user.PhoneNumberSecond);
							cmd.Parameters.AddWithValue ("@MembershipNumber", user.MembershipNumber);
							cmd.Parameters.AddWithValue ("@Email", user.Email);
							cmd.Parameters.AddWithValue ("@Link", user.Link);
							// The password is not kept on the device: the column stays empty.
							cmd.Parameters.AddWithValue ("@Password", DBNull.Value);
							// The Password parameter above is DBNull, so Get later reads that
							// column back as an empty string.
							cmd.ExecuteNonQuery ();
					}
				}
			} catch { }
		}

		/// <summary>
		/// Returns null when the table is empty or the connection cannot be opened. If a parse
		/// throws partway through a row, the catch returns the User built so far, with the fields
		/// after the failing one left unset.
		/// </summary>
		internal User Get()
		{
			User user = null;
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteCommand cmd = cnn.CreateCommand())
					{
						cmd.CommandText = @"SELECT * FROM Users";
						using (SqliteDataReader rdr = cmd.ExecuteReader())
						{
							// Each row overwrites the previous user, so if several rows existed
							// the last one read would be returned; Save keeps the table at one
							// row.
							while (rdr.Read())
							{
								user = new User();
								user.Id = Int32.Parse(rdr["Id"].ToString());
								// bool.Parse accepts only text that reads as true or false, so any
								// other stored form ends the read through the catch.
								user.Dealer = bool.Parse(rdr["Dealer"].ToString());
								user.CVR = rdr["CVR"].ToString();
								user.CKey = rdr["CKey"].ToString();
								user.FirstName = rdr["FirstName"].ToString();
								user.LastName = rdr["LastName"].ToString();
								user.Address = rdr["Address"].ToString();
								user.Zip = rdr["Zip"].ToString();
								user.City = rdr["City"].ToString();
								user.PhoneNumber = rdr["PhoneNumber"].ToString();
								user.PhoneNumberSecond = rdr["PhoneNumberSecond"].ToString();
								user.MembershipNumber = rdr["MembershipNumber"].ToString();
								user.Email = rdr["Email"].ToString();
								user.Link = rdr["Link"].ToString();
								user.Password = rdr["Password"].ToString();
							}
							rdr.Close();
						}
					}
					cnn.Close();
				}
			}
			catch { }
			// Null is the "no user" signal, and callers must check for it.
			return user;
		}
	}

    /// <summary>
    /// Stores favorite ads and the cached lookup lists in tables of the shared database file. Every
    /// Save method for a list replaces that table's contents completely.
    /// </summary>
    internal class AdManager
	{
		private static AdManager cInstance;
		/// <summary>
		/// Created on first access, like UserManager.Current, and its constructor creates the
		/// tables before any other call.
		/// </summary>
		public static AdManager Current
		{
			get
			{
				if (cInstance == null)
				{
					cInstance = new AdManager();
				}
				return cInstance;
			}
		}

		private readonly string mDBFilePath = Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), "123MCDB");
		private string mConnectionString = string.Empty;

		private AdManager ()
		{
			this.EnsureDB ();
		}

		/// <summary>
		/// Creates the file if it is missing and every AdManager table with IF NOT EXISTS, reusing
		/// one command by changing its text between executions. Tables that already exist keep
		/// their rows.
		/// </summary>
		private void EnsureDB ()
		{
			mConnectionString = "Data Source=" + mDBFilePath + ";Version=3";
			if (!File.Exists (mDBFilePath)) {
				SqliteConnection.CreateFile (mDBFilePath);
			}
			using (SqliteConnection cnn = new SqliteConnection (mConnectionString)) {
				cnn.Open ();
				using (SqliteCommand cmd = cnn.CreateCommand ()) {
					cmd.CommandText = @"CREATE TABLE IF NOT EXISTS Colors 
	                                    (
	                                        Id INTEGER PRIMARY KEY,
	                                       	Name TEXT
	                                    )";
					cmd.ExecuteNonQuery ();
					cmd.CommandText = @"CREATE TABLE IF NOT EXISTS Kinds 
	                                    (
	                                        Id INTEGER PRIMARY KEY,
	                                       	Name TEXT, 
											Description TEXT
	                                    )";
					cmd.ExecuteNonQuery ();
					cmd.CommandText = @"CREATE TABLE IF NOT EXISTS Accessories
	                                    (
	                                        Id INTEGER PRIMARY KEY,
	                                       	Name TEXT
	                                    )";
					cmd.ExecuteNonQuery ();
					// Brands is keyed by Name, so two brands with the same name cannot both be
					// stored.
					cmd.CommandText = @"CREATE TABLE IF NOT EXISTS Brands
	                                    (
	                                        Name TEXT PRIMARY KEY,
	                                       	Popular BOOLEAN,
											NumberOfAds INTEGER
	                                    )";
					cmd.ExecuteNonQuery ();
					// Models is keyed by Name alone, not by Name and Brand, so two models with the
					// same name under different brands share one row, and the one saved later
					// wins.
					cmd.CommandText = @"CREATE TABLE IF NOT EXISTS Models
	                                    (
	                                        Name TEXT PRIMARY KEY,
	                                       	Brand TEXT,
											Popular BOOLEAN,
											NumberOfAds INTEGER
	                                    )";
					cmd.ExecuteNonQuery ();
					cmd.CommandText = @"CREATE TABLE IF NOT EXISTS Regions
	                                    (
	                                        Key TEXT PRIMARY KEY,
	                                       	Name TEXT
	                                    )";
					cmd.ExecuteNonQuery ();
					// Id is an INTEGER PRIMARY KEY that SaveFavorite never supplies, so SQLite
					// assigns it. AdId carries no uniqueness rule, so the same ad can be stored
					// more than once.
					cmd.CommandText = @"CREATE TABLE IF NOT EXISTS Favorites
	                                    (
	                                        Id INTEGER PRIMARY KEY,
	                                       	AdId INTEGER,
											Ad TEXT
	                                    )";
					cmd.ExecuteNonQuery ();
				}
				cnn.Close ();
			}
		}

		/// <summary>
		/// Appends a row for the ad and does not check for an existing one. Saving the same ad
		/// twice gives two rows, and GetFavorites then returns it twice.
		/// </summary>
		internal void SaveFavorite(Ad ad)
		{
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteTransaction trans = cnn.BeginTransaction())
					{                   
						using (SqliteCommand cmd = cnn.CreateCommand())
						{
							cmd.CommandText = @"INSERT INTO Favorites
                            (AdId,Ad)
                            VALUES
                            (@AdId,@Ad);";
							cmd.Parameters.AddWithValue("@AdId", ad.Id);
							// The whole ad is stored as JSON, so GetFavorites returns the ad as it
							// was at save time, not a fresh copy.
							cmd.Parameters.AddWithValue("@Ad", JsonConvert.SerializeObject(ad));
							cmd.ExecuteNonQuery();
						}
						trans.Commit();
					}
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Deletes every row with this ad's Id, so duplicates from repeated saves all go in one
		/// call. An Id that is not stored deletes nothing.
		/// </summary>
		internal void RemoveFavorite(Ad ad)
		{
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteTransaction trans = cnn.BeginTransaction())
					{                   
						using (SqliteCommand cmd = cnn.CreateCommand())
						{
							cmd.CommandText = @"DELETE FROM Favorites
							WHERE AdId=@AdId;";
							cmd.Parameters.AddWithValue("@AdId", ad.Id);
							cmd.ExecuteNonQuery();
						}
						trans.Commit();
					}
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Rebuilds each favorite from its stored JSON in table order. An empty table gives an
		/// empty list, never null; a failure partway returns the ads read up to that point.
		/// </summary>
		internal List<Ad> GetFavorites()
		{
			List<Ad> returnAds = new List<Ad>();
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteCommand cmd = cnn.CreateCommand())
					{
						cmd.CommandText = @"SELECT * FROM Favorites";
						using (SqliteDataReader rdr = cmd.ExecuteReader())
						{
							while (rdr.Read())
							{
								Ad ad = new Ad();
								// The new Ad made on the line above is replaced at once by the
								// deserialized object, so only the JSON content ends up in the
								// list.
								ad = JsonConvert.DeserializeObject<Ad>(rdr["Ad"].ToString());
								returnAds.Add(ad);
							}
							rdr.Close();
						}
					}
					cnn.Close();
				}
			}
			catch { }
			return returnAds;
		}
        
		/// <summary>
		/// Matches only on AdId, so it answers for any stored snapshot of that ad, whatever its
		/// other fields are.
		/// </summary>
		internal bool IsFavorite(Ad ad)
		{
			bool isFavorite = false;
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteCommand cmd = cnn.CreateCommand())
					{
						// EXISTS gives 1 when at least one row matches and 0 otherwise. For
						// example, after SaveFavorite has stored an ad with Id 42 twice, this
						// query still yields 1.
						cmd.CommandText = @"SELECT EXISTS(SELECT 1 FROM Favorites
						WHERE AdId=@AdId);";
						cmd.Parameters.AddWithValue("@AdId", ad.Id);
						// Any exception is written to the console and the method returns false.
						if (Convert.ToInt32(cmd.ExecuteScalar()) == 1)
						{
							isFavorite = true;
						}
					}
					cnn.Close();
				}
			}
			catch (Exception e) { Console.WriteLine(e.ToString()); }
			return isFavorite;
		}

		/// <summary>
		/// Replaces the whole Colors table with the given list. An empty list just empties the
		/// table. If a statement throws, the catch runs before Commit, so the delete and the
		/// inserts are not committed.
		/// </summary>
		internal void SaveColors(List<Color> colors)
		{
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteTransaction trans = cnn.BeginTransaction())
					{
						using (SqliteCommand cmd = cnn.CreateCommand())
						{
							// Binds the reused command to the transaction so the delete and every
							// insert run inside it.
							cmd.Transaction = trans;
							cmd.CommandText = @"DELETE FROM Colors";
							cmd.ExecuteNonQuery();
							foreach (Color color in colors)
							{
								// The same command runs once per color, and without this clear
								// AddWithValue would add a second @Id and @Name on each pass.
								cmd.Parameters.Clear();
								// INSERT OR REPLACE keeps the last entry when Ids repeat. For
								// example, [{1, Red}, {1, Blue}] leaves a single row with Id 1 and
								// Name Blue.
								cmd.CommandText = @"INSERT or REPLACE INTO Colors
                                (Id,Name) 
                                VALUES
                                (@Id,@Name);";
								cmd.Parameters.AddWithValue("@Id", color.Id);
								cmd.Parameters.AddWithValue("@Name", color.Name);
								cmd.ExecuteNonQuery();
							}
						}
						trans.Commit();
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Reads every stored color in table order. An Id that cannot be parsed ends the read
		/// through the catch, and the colors already collected are returned.
		/// </summary>
		internal List<Color> GetColors()
		{
			List<Color> colors = new List<Color>();
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteCommand cmd = cnn.CreateCommand())
					{
						cmd.CommandText = @"SELECT * FROM Colors";
						using (SqliteDataReader rdr = cmd.ExecuteReader())
						{
							while (rdr.Read())
							{
								Color color = new Color();
								color.Id = Int32.Parse(rdr["Id"].ToString());
								color.Name = rdr["Name"].ToString();
								colors.Add(color);
							}
							rdr.Close();
						}
					}
					cnn.Close();
				}
			}
			catch { }
			return colors;
		}

		/// <summary>
		/// Same replace-all steps as SaveColors, with Description as a third column. Kinds with a
		/// repeated Id collapse to the last one.
		/// </summary>
		internal void SaveKinds(List<Kind> kinds)
		{
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteTransaction trans = cnn.BeginTransaction())
					{
						using (SqliteCommand cmd = cnn.CreateCommand())
						{
							cmd.Transaction = trans;
							cmd.CommandText = @"DELETE FROM Kinds";
							cmd.ExecuteNonQuery();
							foreach (Kind kind in kinds)
							{
								cmd.Parameters.Clear();
								cmd.CommandText = @"INSERT or REPLACE INTO Kinds
                                (Id,Name,Description) 
                                VALUES
                                (@Id,@Name,@Description);";
								cmd.Parameters.AddWithValue("@Id", kind.Id);
								cmd.Parameters.AddWithValue("@Name", kind.Name);
								cmd.Parameters.AddWithValue("@Description", kind.Description);
								cmd.ExecuteNonQuery();
							}
						}
						trans.Commit();
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Returns the stored kinds, or the ones read before a failure; it is never null.
		/// </summary>
		internal List<Kind> GetKinds()
		{
			List<Kind> kinds = new List<Kind>();
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteCommand cmd = cnn.CreateCommand())
					{
						cmd.CommandText = @"SELECT * FROM Kinds";
						using (SqliteDataReader rdr = cmd.ExecuteReader())
						{
							while (rdr.Read())
							{
								Kind kind = new Kind();
								kind.Id = Int32.Parse(rdr["Id"].ToString());
								kind.Name = rdr["Name"].ToString();
								kind.Description = rdr["Description"].ToString();
								kinds.Add(kind);
							}
							rdr.Close();
						}
					}
					cnn.Close();
				}
			}
			catch { }
			return kinds;
		}

		/// <summary>
		/// Same replace-all steps as SaveColors, applied to the Accessories table.
		/// </summary>
		internal void SaveAccessories(List<Accessory> accessories)
		{
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteTransaction trans = cnn.BeginTransaction())
					{
						using (SqliteCommand cmd = cnn.CreateCommand())
						{
							cmd.Transaction = trans;
							cmd.CommandText = @"DELETE FROM Accessories";
							cmd.ExecuteNonQuery();
							foreach (Accessory accessory in accessories)
							{
								cmd.Parameters.Clear();
								cmd.CommandText = @"INSERT or REPLACE INTO Accessories
                                (Id,Name) 
                                VALUES
                                (@Id,@Name);";
								cmd.Parameters.AddWithValue("@Id", accessory.Id);
								cmd.Parameters.AddWithValue("@Name", accessory.Name);
								cmd.ExecuteNonQuery();
							}
						}
						trans.Commit();
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Returns every stored accessory, or the ones read before a parse or connection failure.
		/// </summary>
		internal List<Accessory> GetAccessories()
		{
			List<Accessory> accessories = new List<Accessory>();
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteCommand cmd = cnn.CreateCommand())
					{
						cmd.CommandText = @"SELECT * FROM Accessories";
						using (SqliteDataReader rdr = cmd.ExecuteReader())
						{
							while (rdr.Read())
							{
								Accessory accessory = new Accessory();
								accessory.Id = Int32.Parse(rdr["Id"].ToString());
								accessory.Name = rdr["Name"].ToString();
								accessories.Add(accessory);
							}
							rdr.Close();
						}
					}
					cnn.Close();
				}
			}
			catch { }
			return accessories;
		}

		/// <summary>
		/// Replaces the Brands table. Rows are keyed by Name, so of two brands with the same name
		/// only the later one is kept.
		/// </summary>
		internal void SaveBrands(List<Brand> brands)
		{
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteTransaction trans = cnn.BeginTransaction())
					{
						using (SqliteCommand cmd = cnn.CreateCommand())
						{
							cmd.Transaction = trans;
							cmd.CommandText = @"DELETE FROM Brands";
							cmd.ExecuteNonQuery();
							foreach (Brand brand in brands)
							{
								cmd.Parameters.Clear();
								// Popular and NumberOfAds are stored as given; GetBrands later
								// parses them back with bool.Parse and Int32.Parse.
								cmd.CommandText = @"INSERT or REPLACE INTO Brands
                                (Name,Popular,NumberOfAds) 
                                VALUES
                                (@Name,@Popular,@NumberOfAds);";
								cmd.Parameters.AddWithValue("@Name", brand.Name);
								cmd.Parameters.AddWithValue("@Popular", brand.Popular);
								cmd.Parameters.AddWithValue("@NumberOfAds", brand.NumberOfAds);
								cmd.ExecuteNonQuery();
							}
						}
						trans.Commit();
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// If a stored Popular or NumberOfAds value fails to parse, the catch stops the read and
		/// returns the brands collected so far.
		/// </summary>
		internal List<Brand> GetBrands()
		{
			List<Brand> brands = new List<Brand>();
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteCommand cmd = cnn.CreateCommand())
					{
						cmd.CommandText = @"SELECT * FROM Brands";
						using (SqliteDataReader rdr = cmd.ExecuteReader())
						{
							while (rdr.Read())
							{
								Brand brand = new Brand();
								brand.Name = rdr["Name"].ToString();
								brand.Popular = bool.Parse(rdr["Popular"].ToString());
								brand.NumberOfAds = Int32.Parse(rdr["NumberOfAds"].ToString());
								brands.Add(brand);
							}
							rdr.Close();
						}
					}
					cnn.Close();
				}
			}
			catch { }
			return brands;
		}

		/// <summary>
		/// Replaces the Models table. Because the key is Name only, a list holding two brands'
		/// models with the same name leaves one row, taken from the later entry.
		/// </summary>
		internal void SaveModels(List<Model> models)
		{
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteTransaction trans = cnn.BeginTransaction())
					{
						using (SqliteCommand cmd = cnn.CreateCommand())
						{
							cmd.Transaction = trans;
							cmd.CommandText = @"DELETE FROM Models";
							cmd.ExecuteNonQuery();
							foreach (Model model in models)
							{
								cmd.Parameters.Clear();
								cmd.CommandText = @"INSERT or REPLACE INTO Models
                                (Name,Brand,Popular,NumberOfAds)
                                VALUES
                                (@Name,@Brand,@Popular,@NumberOfAds);";
								cmd.Parameters.AddWithValue("@Name", model.Name);
								cmd.Parameters.AddWithValue("@Brand", model.Brand);
								cmd.Parameters.AddWithValue("@Popular", model.Popular);
								cmd.Parameters.AddWithValue("@NumberOfAds", model.NumberOfAds);
								cmd.ExecuteNonQuery();
							}
						}
						trans.Commit();
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Each row is rebuilt from its four columns. A parse failure on Popular or NumberOfAds
		/// returns the models read so far.
		/// </summary>
		internal List<Model> GetModels()
		{
			List<Model> models = new List<Model>();
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteCommand cmd = cnn.CreateCommand())
					{
						cmd.CommandText = @"SELECT * FROM Models";
						using (SqliteDataReader rdr = cmd.ExecuteReader())
						{
							while (rdr.Read())
							{
								Model model = new Model();
								model.Name = rdr["Name"].ToString();
								model.Brand = rdr["Brand"].ToString();
								model.Popular = bool.Parse(rdr["Popular"].ToString());
								model.NumberOfAds = Int32.Parse(rdr["NumberOfAds"].ToString());
								models.Add(model);
							}
							rdr.Close();
						}
					}
					cnn.Close();
				}
			}
			catch { }
			return models;
		}
        
		/// <summary>
		/// Replaces the Regions table, keyed by the text Key. A repeated Key keeps the later
		/// region's name.
		/// </summary>
		internal void SaveRegions(List<Region> regions)
		{
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteTransaction trans = cnn.BeginTransaction())
					{
						using (SqliteCommand cmd = cnn.CreateCommand())
						{
							cmd.Transaction = trans;
							cmd.CommandText = @"DELETE FROM Regions";
							cmd.ExecuteNonQuery();
							foreach (Region region in regions)
							{
								cmd.Parameters.Clear();
								cmd.CommandText = @"INSERT or REPLACE INTO Regions
                                (Key,Name)
                                VALUES
                                (@Key,@Name);";
								cmd.Parameters.AddWithValue("@Key", region.Key);
								cmd.Parameters.AddWithValue("@Name", region.Name);
								cmd.ExecuteNonQuery();
							}
						}
						trans.Commit();
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// Reads every region in table order. Both columns are kept as text, so no parsing step can
		/// stop the read partway.
		/// </summary>
		internal List<Region> GetRegions()
		{
			List<Region> regions = new List<Region>();
			try
			{
				using (SqliteConnection cnn = new SqliteConnection(mConnectionString))
				{
					cnn.Open();
					using (SqliteCommand cmd = cnn.CreateCommand())
					{
						cmd.CommandText = @"SELECT * FROM Regions";
						using (SqliteDataReader rdr = cmd.ExecuteReader())
						{
							while (rdr.Read())
							{
								Region region = new Region();
								region.Key = rdr["Key"].ToString();
								region.Name = rdr["Name"].ToString();
								regions.Add(region);
							}
							rdr.Close();
						}
					}
					cnn.Close();
				}
			}
			catch { }
			// An empty list means no regions were stored or the read failed; the two cases look
			// the same to the caller.
			return regions;
		}
	}
}
