// Stand-in for the marketplace backend: a small working replacement of the service that the app's
// Lib posts to (one JSON endpoint dispatching on "referer", the raw image upload, the ePay payment
// callback). It keeps users, keys, ads, images, favourites, messages, views and payments in SQLite in
// a data folder of its own; the lookup lists come from data.json beside it. Mails it would send are
// printed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var port = int.Parse(args[0]);
			var dataFolder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
			var server = MarketServer.Start(port, dataFolder);
			Console.WriteLine("Serving " + server.Address);
			Thread.Sleep(Timeout.Infinite);
		}
	}

	public class MarketServer : IDisposable
	{
		const int PageSize = 20;
		const string DateFormat = "yyyy-MM-dd HH:mm:ss";
		const string NeverRan = "0000-00-00 00:00:00";
		static readonly string[] EditableFields = { "year", "brand", "model", "type", "color", "accessories", "price", "km", "new_price", "ccm", "hk",
			"acceleration", "topspeed", "km_liter", "service_km", "service_book", "variant", "description", "afgift", "reg_year", "reg_month", "reg_day",
			"syn_year", "syn_month", "syn_day", "stelnr", "regnr", "modelyear", "productionyear", "weight_tax", "nysyn" };
		static readonly Dictionary<string, int> ImageWidths = new Dictionary<string, int> { { "large", 0 }, { "medium", 800 }, { "small", 400 },
			{ "thumbnail-large", 300 }, { "thumbnail-medium", 200 }, { "thumbnail-small", 100 } };

		readonly HttpListener mListener = new HttpListener();
		readonly SqliteConnection mDb;
		readonly JObject mData;
		readonly string mImageFolder;

		/// <summary>The mails the server would have sent, in order; each is also printed.</summary>
		public readonly List<string> Mails = new List<string>();
		public string Address { get; private set; }

		public static MarketServer Start(int port, string dataFolder)
		{
			return new MarketServer(port, dataFolder);
		}

		MarketServer(int port, string dataFolder)
		{
			mImageFolder = Path.Combine(dataFolder, "images");
			Directory.CreateDirectory(mImageFolder);
			mData = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
			mDb = new SqliteConnection("Data Source=" + Path.Combine(dataFolder, "server.db") + ";Version=3");
			mDb.Open();
			Exec(@"CREATE TABLE IF NOT EXISTS users (id INTEGER PRIMARY KEY AUTOINCREMENT, email TEXT, salt TEXT, passhash TEXT, dealer INTEGER,
					cvrnr TEXT, name TEXT, lastname TEXT, address TEXT, postalnumber TEXT, city TEXT, tlf1 TEXT, tlf2 TEXT, mctcnumber TEXT, homepage TEXT, latlng TEXT);
				CREATE TABLE IF NOT EXISTS keys (ckey TEXT PRIMARY KEY, userid INTEGER);
				CREATE TABLE IF NOT EXISTS ads (id INTEGER PRIMARY KEY AUTOINCREMENT, userid INTEGER, saved INTEGER, active INTEGER, ishighlighted INTEGER,
					is_subscripted INTEGER, createdate TEXT, outrundate TEXT, views INTEGER, lastview TEXT, fields TEXT);
				CREATE TABLE IF NOT EXISTS images (id INTEGER PRIMARY KEY AUTOINCREMENT, adid INTEGER, position INTEGER, file TEXT);
				CREATE TABLE IF NOT EXISTS favorites (userid INTEGER, adid INTEGER, PRIMARY KEY (userid, adid));
				CREATE TABLE IF NOT EXISTS messages (id INTEGER PRIMARY KEY AUTOINCREMENT, adid INTEGER, touser INTEGER, fromuser INTEGER, name TEXT,
					phone TEXT, email TEXT, sendcopy INTEGER, comment TEXT, created TEXT);
				CREATE TABLE IF NOT EXISTS payments (id INTEGER PRIMARY KEY AUTOINCREMENT, adid INTEGER, productid INTEGER, created TEXT);");
			Address = "http://127.0.0.1:" + port + "/";
			mListener.Prefixes.Add(Address);
			mListener.Start();
			new Thread(Listen) { IsBackground = true }.Start();
		}

		/// <summary>Takes the server off the network, as a dropped connection does, or back on.</summary>
		public bool Offline
		{
			set
			{
				if (value)
					mListener.Stop();
				else
				{
					mListener.Start();
					new Thread(Listen) { IsBackground = true }.Start();
				}
			}
		}

		public void Dispose()
		{
			mListener.Close();
			lock (mDb) mDb.Dispose();
		}

		void Listen()
		{
			while (mListener.IsListening)
			{
				HttpListenerContext context;
				try { context = mListener.GetContext(); }
				catch { return; }
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			try
			{
				var path = request.Url.AbsolutePath;
				var baseUrl = request.Url.GetLeftPart(UriPartial.Authority);
				if (request.HttpMethod == "GET" && path.StartsWith("/images/"))
				{
					var bytes = ImageBytes(path.Substring("/images/".Length));
					if (bytes == null)
						response.StatusCode = 404;
					else
					{
						response.ContentType = "image/jpeg";
						response.OutputStream.Write(bytes, 0, bytes.Length);
					}
					response.Close();
					return;
				}
				JObject reply;
				lock (mDb)
				{
					if (path == "/app/service-secure.php" && request.HttpMethod == "POST")
					{
						var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
						reply = Dispatch(JObject.Parse(body), baseUrl);
					}
					else if (path == "/app/imageupload-secure.php" && request.HttpMethod == "POST")
					{
						var memory = new MemoryStream();
						request.InputStream.CopyTo(memory);
						reply = Upload(request.QueryString, memory.ToArray(), baseUrl);
					}
					else if (path == "/functions/accepted_abonnement.php")
						reply = PaymentAccepted(request.QueryString);
					else
					{
						response.StatusCode = 404;
						reply = Fail("Ukendt adresse");
					}
				}
				Write(response, reply);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				response.StatusCode = 500;
				Write(response, Fail(e.Message));
			}
		}

		static void Write(HttpListenerResponse response, JObject reply)
		{
			var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
			response.ContentType = "application/json; charset=utf-8";
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		static JObject Ok(JToken data = null)
		{
			var reply = new JObject { ["Response"] = true };
			if (data != null)
				reply["T"] = data;
			return reply;
		}

		static JObject Fail(string message)
		{
			return new JObject { ["Response"] = false, ["Message"] = message };
		}

		JObject Dispatch(JObject q, string baseUrl)
		{
			var referer = (string)q["referer"];
			switch (referer)
			{
				case "login": return Login(q);
				case "createuser": return CreateUser(q);
				case "forgotpassword": return ForgotPassword(q);
				case "getregions": return Ok(new JArray(mData["regions"].Select(r => new JObject { ["landsdel_key"] = r["key"], ["landsdel"] = r["name"] })));
				case "getcity":
					var postal = PostalCode((int?)q["postalnumber"] ?? 0);
					return postal == null ? Fail("Ukendt postnummer") : Ok(new JObject { ["postalnumber"] = postal["zip"], ["city"] = postal["city"] });
				case "getcolors": return Ok(mData["colors"]);
				case "getmotorcycletypes": return Ok(mData["kinds"]);
				case "getaccessories": return Ok(mData["accessories"]);
				case "getpaymenttypes": return Ok(new JArray(mData["paymenttypes"].OrderBy(p => (int)p["id"])));
				case "getbrands": return Brands((bool?)q["isactive"] ?? false);
				case "getmodels": return Models((bool?)q["isactive"] ?? false, (string)q["brand"]);
				case "getmodeldata": return ModelData(q);
				case "search": return Search(q, baseUrl);
				case "getadbyid":
					var found = AdRow((long?)q["id"] ?? 0);
					return found == null ? Fail("Annoncen findes ikke") : Ok(AdJson(found, baseUrl));
				case "viewonid":
					var views = Exec("UPDATE ads SET views = views + 1, lastview = @p0 WHERE id = @p1", Now(), (long?)q["id"] ?? 0);
					return views == 1 ? Ok() : Fail("Annoncen findes ikke");
				case "sendmessage": return SendMessage(q);
			}
			long userId;
			if (!Authorized(q, out userId))
				return Fail("Du er ikke logget ind");
			switch (referer)
			{
				case "favoritadd":
					if (AdRow((long?)q["id"] ?? 0) == null)
						return Fail("Annoncen findes ikke");
					Exec("INSERT OR IGNORE INTO favorites (userid, adid) VALUES (@p0, @p1)", userId, (long)q["id"]);
					return Ok();
				case "favoritremove":
					Exec("DELETE FROM favorites WHERE userid = @p0 AND adid = @p1", userId, (long?)q["id"] ?? 0);
					return Ok();
				case "getfavorits":
					var favorites = Query("SELECT ads.* FROM ads JOIN favorites f ON f.adid = ads.id WHERE f.userid = @p0 ORDER BY f.rowid DESC", userId);
					return Ok(new JObject { ["annonce"] = new JArray(favorites.Select(a => AdJson(a, baseUrl))) });
				case "createad":
					var now = Now();
					Exec("INSERT INTO ads (userid, saved, active, ishighlighted, is_subscripted, createdate, outrundate, views, lastview, fields) VALUES (@p0, 0, 0, 0, 0, @p1, @p2, 0, '', '{}')",
						userId, now, NeverRan);
					return Ok(AdJson(AdRow((long)Scalar("SELECT last_insert_rowid()")), baseUrl));
				case "getmyads":
					var mine = Query("SELECT * FROM ads WHERE userid = @p0 AND saved = 1", userId).Select(a => AdJson(a, baseUrl));
					return Ok(Page(Sort(mine, (string)q["ot"], (string)q["or"]), (int?)q["p"] ?? 0));
				case "regnrdata": return Registration(q);
			}
			var ad = AdRow((long?)q["id"] ?? 0);
			if (ad == null || (long)ad["userid"] != userId)
				return Fail("Annoncen findes ikke");
			var adId = (long)ad["id"];
			switch (referer)
			{
				case "updatead": return UpdateAd(ad, q, baseUrl);
				case "deletead":
					foreach (var image in Query("SELECT * FROM images WHERE adid = @p0", adId))
						DeleteImage(image);
					Exec("DELETE FROM favorites WHERE adid = @p0; DELETE FROM ads WHERE id = @p0", adId);
					return Ok();
				case "imagesort":
					var order = (q["sortorder"] as JArray ?? new JArray()).Select(i => (long)i).ToList();
					var images = Query("SELECT id FROM images WHERE adid = @p0 ORDER BY position, id", adId).Select(i => (long)i["id"])
						.OrderBy(i => order.Contains(i) ? order.IndexOf(i) : order.Count).ToList();
					for (int i = 0; i < images.Count; i++)
						Exec("UPDATE images SET position = @p0 WHERE id = @p1", i, images[i]);
					return Ok();
				case "imagedelete":
					var row = Query("SELECT * FROM images WHERE id = @p0 AND adid = @p1", (long?)q["imageid"] ?? 0, adId).FirstOrDefault();
					if (row == null)
						return Fail("Billedet findes ikke");
					DeleteImage(row);
					return Ok();
			}
			return Fail("Ukendt handling: " + referer);
		}

		// ---- users

		JObject Login(JObject q)
		{
			var user = UserByEmail((string)q["email"]);
			if (user == null || Hash((string)user["salt"], (string)q["password"]) != (string)user["passhash"])
				return Fail("Forkert e-mail eller adgangskode");
			var key = NewKey();
			Exec("INSERT INTO keys (ckey, userid) VALUES (@p0, @p1)", key, user["id"]);
			var json = UserJson(user);
			json["cKey"] = key;
			json["email"] = user["email"]?.ToString();
			return Ok(json);
		}

		JObject CreateUser(JObject q)
		{
			var email = ((string)q["email"] ?? "").Trim();
			var password = (string)q["password"];
			if (email == "" || string.IsNullOrEmpty(password))
				return Fail("E-mail og adgangskode skal udfyldes");
			if (UserByEmail(email) != null)
				return Fail("Der findes allerede en bruger med denne e-mail");
			var zip = (string)q["postalnumber"] ?? "";
			int zipNumber;
			var postal = int.TryParse(zip, out zipNumber) ? PostalCode(zipNumber) : null;
			var salt = NewKey();
			Exec(@"INSERT INTO users (email, salt, passhash, dealer, cvrnr, name, lastname, address, postalnumber, city, tlf1, tlf2, mctcnumber, homepage, latlng)
				VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14)",
				email, salt, Hash(salt, password), (bool?)q["dealer"] ?? false, (string)q["cvrnr"] ?? "", (string)q["name"] ?? "", (string)q["lastname"] ?? "",
				(string)q["address"] ?? "", zip, postal != null ? (string)postal["city"] : (string)q["city"] ?? "", (string)q["tlf1"] ?? "", (string)q["tlf2"] ?? "",
				(string)q["mctcnumber"] ?? "", (string)q["homepage"] ?? "", postal != null ? (string)postal["latlng"] : "");
			return Ok();
		}

		JObject ForgotPassword(JObject q)
		{
			var user = UserByEmail((string)q["email"]);
			if (user == null)
				return Fail("Der findes ingen bruger med denne e-mail");
			var password = NewKey().Substring(0, 10);
			var salt = NewKey();
			Exec("UPDATE users SET salt = @p0, passhash = @p1 WHERE id = @p2", salt, Hash(salt, password), user["id"]);
			Mail((string)user["email"], "Ny adgangskode", "Din nye adgangskode er: " + password);
			return Ok();
		}

		Dictionary<string, object> UserByEmail(string email)
		{
			return Query("SELECT * FROM users WHERE lower(email) = lower(@p0)", (email ?? "").Trim()).FirstOrDefault();
		}

		bool Authorized(JObject q, out long userId)
		{
			userId = (long?)q["userid"] ?? 0;
			return Query("SELECT 1 FROM keys WHERE ckey = @p0 AND userid = @p1", (string)q["cKey"] ?? "", userId).Count == 1;
		}

		static JObject UserJson(Dictionary<string, object> user)
		{
			var json = new JObject { ["id"] = (long)user["id"], ["dealer"] = Convert.ToBoolean(user["dealer"]), ["dealerishighlighted"] = false };
			foreach (var field in new[] { "cvrnr", "name", "lastname", "address", "postalnumber", "city", "tlf1", "tlf2", "mctcnumber", "homepage", "latlng" })
				json[field] = user[field]?.ToString() ?? "";
			return json;
		}

		// ---- ads

		Dictionary<string, object> AdRow(long id)
		{
			return Query("SELECT * FROM ads WHERE id = @p0", id).FirstOrDefault();
		}

		JObject AdJson(Dictionary<string, object> row, string baseUrl)
		{
			var ad = new JObject { ["id"] = (long)row["id"], ["active"] = Convert.ToBoolean(row["active"]), ["ishighlighted"] = Convert.ToBoolean(row["ishighlighted"]),
				["is_subscripted"] = Convert.ToBoolean(row["is_subscripted"]), ["createdate"] = row["createdate"].ToString(),
				["outrundate"] = row["outrundate"].ToString(), ["views"] = (long)row["views"], ["lastview"] = row["lastview"].ToString(),
				["issold"] = false, ["solddate"] = "", ["userid"] = (long)row["userid"] };
			foreach (var field in EditableFields)
				ad[field] = field == "accessories" ? (JToken)new JArray() : IsText(field) ? "" : (JToken)0;
			ad.Merge(JObject.Parse((string)row["fields"]), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
			var accessories = ad["accessories"].Select(a => (int)a).ToList();
			var names = mData["accessories"].Where(a => accessories.Contains((int)a["id"])).Select(a => (string)a["text"]);
			ad["full_description"] = string.Join("\n", new[] { string.Join(", ", names), (string)ad["description"] }.Where(s => s != ""));
			ad["images"] = new JArray(Query("SELECT * FROM images WHERE adid = @p0 ORDER BY position, id", row["id"]).Select(i => ImageJson(i, baseUrl)));
			var seller = Query("SELECT * FROM users WHERE id = @p0", row["userid"]).FirstOrDefault();
			if (seller != null)
				ad["parent_user"] = UserJson(seller);
			return ad;
		}

		static bool IsText(string field)
		{
			return new[] { "brand", "model", "type", "service_book", "variant", "description", "stelnr", "regnr" }.Contains(field);
		}

		JObject UpdateAd(Dictionary<string, object> row, JObject q, string baseUrl)
		{
			var fields = JObject.Parse((string)row["fields"]);
			foreach (var field in EditableFields)
				if (q[field] != null && q[field].Type != JTokenType.Null)
					fields[field] = q[field];
			if ((int?)fields["year"] > 0 && ((bool?)UserJson(Query("SELECT * FROM users WHERE id = @p0", row["userid"]).First())["dealer"] ?? false))
			{
				if (((int?)fields["modelyear"] ?? 0) == 0)
					fields["modelyear"] = fields["year"];
				Exec("UPDATE ads SET active = 1, outrundate = @p0 WHERE id = @p1", DateTime.Now.AddYears(10).ToString(DateFormat), row["id"]);
			}
			Exec("UPDATE ads SET saved = 1, fields = @p0 WHERE id = @p1", fields.ToString(Formatting.None), row["id"]);
			return Ok(AdJson(AdRow((long)row["id"]), baseUrl));
		}

		/// <summary>Ads a visitor may see: saved, active and not run out.</summary>
		List<JObject> PublicAds(string baseUrl)
		{
			return Query("SELECT * FROM ads WHERE saved = 1 AND active = 1 AND outrundate > @p0", Now()).Select(a => AdJson(a, baseUrl)).ToList();
		}

		JObject Search(JObject q, string baseUrl)
		{
			IEnumerable<JObject> ads = PublicAds(baseUrl);
			Func<string, string> text = key => string.IsNullOrEmpty((string)q[key]) ? null : (string)q[key];
			Func<string, int> number = key => (int?)q[key] ?? 0;
			if (text("d") != null)
				ads = ads.Where(a => (bool)a["parent_user"]["dealer"] == (text("d") == "1"));
			foreach (var filter in new[] { new[] { "t", "type" }, new[] { "mk", "brand" }, new[] { "mo", "model" } })
				if (text(filter[0]) != null)
					ads = ads.Where(a => string.Equals((string)a[filter[1]], text(filter[0]), StringComparison.OrdinalIgnoreCase));
			foreach (var range in new[] { new[] { "ys", "ye", "year" }, new[] { "kms", "kme", "km" }, new[] { "ccms", "ccme", "ccm" }, new[] { "hks", "hke", "hk" }, new[] { "ps", "pe", "price" } })
			{
				double start = number(range[0]), end = q[range[1]] == null ? double.MaxValue : number(range[1]);
				ads = ads.Where(a => (double)a[range[2]] >= start && (double)a[range[2]] <= end);
			}
			if (text("afg") != null)
				ads = ads.Where(a => (string)a["afgift"] == text("afg"));
			if (number("col") != 0)
				ads = ads.Where(a => (int)a["color"] == number("col"));
			if (number("per") != 0)
				ads = ads.Where(a => string.CompareOrdinal((string)a["createdate"], DateTime.Now.AddDays(-number("per")).ToString(DateFormat)) >= 0);
			if ((bool?)q["pics"] ?? false)
				ads = ads.Where(a => a["images"].Any());
			if ((bool?)q["syn"] ?? false)
				ads = ads.Where(a => (int)a["nysyn"] == 1);
			if ((bool?)q["ser"] ?? false)
				ads = ads.Where(a => (string)a["service_book"] == "Ja" || (string)a["service_book"] == "Delvist");
			if (text("key") != null)
				ads = ads.Where(a => new[] { "brand", "model", "variant", "description", "type" }.Any(f => ((string)a[f]).IndexOf(text("key"), StringComparison.OrdinalIgnoreCase) >= 0));
			if (text("area") != null)
				ads = ads.Where(a => RegionOf((string)a["parent_user"]["postalnumber"]) == text("area"));
			if (q["u"] is JArray wanted)
				ads = ads.Where(a => wanted.All(u => a["accessories"].Any(h => (int)h == (int)u)));
			if (number("did") != 0)
				ads = ads.Where(a => (int)a["userid"] == number("did"));
			return Ok(Page(Sort(ads, text("ot") ?? "date", text("or") ?? "desc"), number("p")));
		}

		static IEnumerable<JObject> Sort(IEnumerable<JObject> ads, string key, string direction)
		{
			Func<JObject, IComparable> by;
			switch (key)
			{
				case "brand": by = a => (string)a["brand"] + "\u0001" + (string)a["model"]; break;
				case "price": case "year": case "km": case "ccm": by = a => (double)a[key]; break;
				default: by = a => (string)a["createdate"] + ((int)a["id"]).ToString("D10"); break;
			}
			return direction == "asc" ? ads.OrderBy(by) : ads.OrderByDescending(by);
		}

		static JObject Page(IEnumerable<JObject> ads, int page)
		{
			var all = ads.ToList();
			return new JObject { ["total"] = all.Count, ["annoncer"] = new JArray(all.Skip(page * PageSize).Take(PageSize)) };
		}

		string RegionOf(string zip)
		{
			int number;
			if (!int.TryParse(zip, out number))
				return null;
			return (string)mData["regions"].FirstOrDefault(r => r["zips"].Any(z => number >= (int)z[0] && number <= (int)z[1]))?["key"];
		}

		JObject PostalCode(int zip)
		{
			return (JObject)mData["postalcodes"].FirstOrDefault(p => (int)p["zip"] == zip);
		}

		JObject Brands(bool active)
		{
			var counts = PublicAds("").GroupBy(a => (string)a["brand"]).ToDictionary(g => g.Key, g => g.Count());
			var brands = mData["brands"].Select(b => new JObject { ["brand"] = b["brand"], ["ispopular"] = b["ispopular"],
				["num"] = counts.ContainsKey((string)b["brand"]) ? counts[(string)b["brand"]] : 0 });
			return Ok(new JArray(brands.Where(b => !active || (int)b["num"] > 0)));
		}

		JObject Models(bool active, string brand)
		{
			var counts = PublicAds("").Where(a => (string)a["brand"] == brand).GroupBy(a => (string)a["model"]).ToDictionary(g => g.Key, g => g.Count());
			var catalogue = mData["brands"].FirstOrDefault(b => (string)b["brand"] == brand);
			var models = (catalogue == null ? new JToken[0] : catalogue["models"].ToArray()).Select(m => new JObject { ["brand"] = brand, ["model"] = m["model"],
				["ispopular"] = m["ispopular"], ["num"] = counts.ContainsKey((string)m["model"]) ? counts[(string)m["model"]] : 0 });
			return Ok(new JArray(models.Where(m => !active || (int)m["num"] > 0)));
		}

		JObject ModelData(JObject q)
		{
			var year = (int?)q["year"] ?? 0;
			var data = mData["modeldata"].Where(m => (string)m["brand"] == (string)q["brand"] && (string)m["model"] == (string)q["model"])
				.OrderBy(m => Math.Abs((int)m["year"] - year)).FirstOrDefault();
			if (data == null)
				return Fail("Ingen data for denne model");
			var reply = (JObject)data.DeepClone();
			reply.Remove("brand"); reply.Remove("model"); reply.Remove("year");
			return Ok(reply);
		}

		JObject Registration(JObject q)
		{
			var regnr = ((string)q["regnr"] ?? "").Replace(" ", "").ToUpperInvariant();
			var data = (JObject)mData["registrations"].FirstOrDefault(r => (string)r["regnr"] == regnr);
			if (data == null)
				return Fail("Ukendt registreringsnummer");
			var reply = (JObject)data.DeepClone();
			reply["id"] = (int?)q["id"] ?? 0;
			return Ok(reply);
		}

		JObject SendMessage(JObject q)
		{
			var ad = AdRow((long?)q["id"] ?? 0);
			if (ad == null)
				return Fail("Annoncen findes ikke");
			var seller = Query("SELECT * FROM users WHERE id = @p0", ad["userid"]).First();
			Exec("INSERT INTO messages (adid, touser, fromuser, name, phone, email, sendcopy, comment, created) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
				ad["id"], ad["userid"], (long?)q["userid"] ?? 0, (string)q["name"], (string)q["phone"], (string)q["email"], (int?)q["sendcopy"] ?? 0, (string)q["comment"], Now());
			var fields = JObject.Parse((string)ad["fields"]);
			var text = string.Format("Besked om din annonce {0} {1} (nr. {2}) fra {3}, tlf. {4}, {5}:\n{6}",
				fields["brand"], fields["model"], ad["id"], q["name"], q["phone"], q["email"], q["comment"]);
			Mail((string)seller["email"], "Besked om din annonce", text);
			if ((int?)q["sendcopy"] == 1)
				Mail((string)q["email"], "Kopi af din besked", text);
			return Ok();
		}

		// ---- images

		JObject Upload(System.Collections.Specialized.NameValueCollection query, byte[] bytes, string baseUrl)
		{
			long userId;
			if (!Authorized(new JObject { ["userid"] = query["userid"], ["cKey"] = query["cKey"] }, out userId))
				return Fail("Du er ikke logget ind");
			var ad = AdRow(long.TryParse(query["id"], out long adId) ? adId : 0);
			if (ad == null || (long)ad["userid"] != userId)
				return Fail("Annoncen findes ikke");
			try
			{
				using (var image = System.Drawing.Image.FromStream(new MemoryStream(bytes))) { }
			}
			catch (Exception)
			{
				return Fail("Filen er ikke et billede");
			}
			var file = Guid.NewGuid().ToString("N");
			File.WriteAllBytes(Path.Combine(mImageFolder, file), bytes);
			var position = Scalar("SELECT COUNT(*) FROM images WHERE adid = @p0", adId);
			Exec("INSERT INTO images (adid, position, file) VALUES (@p0, @p1, @p2)", adId, position, file);
			return Ok(ImageJson(Query("SELECT * FROM images WHERE id = last_insert_rowid()").First(), baseUrl));
		}

		static JObject ImageJson(Dictionary<string, object> image, string baseUrl)
		{
			var json = new JObject { ["id"] = (long)image["id"], ["parent_annonce_id"] = (long)image["adid"] };
			foreach (var variant in ImageWidths.Keys)
				json[variant] = string.Format("{0}/images/{1}/{2}/{3}.jpg", baseUrl, image["file"], image["id"], variant);
			return json;
		}

		/// <summary>"{file}/{id}/{variant}.jpg": the stored photo, scaled down to the variant's width.</summary>
		byte[] ImageBytes(string name)
		{
			var parts = name.Split('/');
			var file = Path.Combine(mImageFolder, parts[0]);
			if (parts.Length != 3 || parts[0].Any(c => !char.IsLetterOrDigit(c)) || !File.Exists(file) || !ImageWidths.ContainsKey(Path.GetFileNameWithoutExtension(parts[2])))
				return null;
			var width = ImageWidths[Path.GetFileNameWithoutExtension(parts[2])];
			using (var image = System.Drawing.Image.FromFile(file))
			{
				if (width == 0 || image.Width <= width)
					width = image.Width;
				using (var scaled = new Bitmap(image, width, Math.Max(1, image.Height * width / image.Width)))
				{
					var output = new MemoryStream();
					scaled.Save(output, ImageFormat.Jpeg);
					return output.ToArray();
				}
			}
		}

		void DeleteImage(Dictionary<string, object> image)
		{
			Exec("DELETE FROM images WHERE id = @p0", image["id"]);
			File.Delete(Path.Combine(mImageFolder, (string)image["file"]));
		}

		// ---- payment

		/// <summary>The payment service's callback once a package is paid: the ad runs for the package's weeks.</summary>
		JObject PaymentAccepted(System.Collections.Specialized.NameValueCollection query)
		{
			var ad = AdRow(long.TryParse(query["id"], out long adId) ? adId : 0);
			var types = mData["paymenttypes"].OrderBy(p => (int)p["id"]).ToList();
			var type = types.FirstOrDefault(p => (string)p["id"] == query["productid"]);
			if (ad == null || type == null)
				return Fail("Ukendt annonce eller pakke");
			var highlighted = types.Skip(types.Count - 2).Contains(type);
			Exec("UPDATE ads SET active = 1, is_subscripted = 1, ishighlighted = @p0, outrundate = @p1 WHERE id = @p2",
				highlighted, DateTime.Now.AddDays(7 * (int)type["weeks"]).ToString(DateFormat), adId);
			Exec("INSERT INTO payments (adid, productid, created) VALUES (@p0, @p1, @p2)", adId, (int)type["id"], Now());
			return Ok();
		}

		// ---- helpers

		void Mail(string to, string subject, string text)
		{
			var mail = string.Format("Mail til {0}: {1}\n{2}", to, subject, text);
			Mails.Add(mail);
			Console.WriteLine(mail);
		}

		static string Now()
		{
			return DateTime.Now.ToString(DateFormat);
		}

		static string NewKey()
		{
			var bytes = new byte[16];
			using (var random = RandomNumberGenerator.Create())
				random.GetBytes(bytes);
			return string.Concat(bytes.Select(b => b.ToString("x2")));
		}

		static string Hash(string salt, string password)
		{
			using (var sha = SHA256.Create())
				return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password ?? "")));
		}

		SqliteCommand Command(string sql, object[] args)
		{
			var cmd = mDb.CreateCommand();
			cmd.CommandText = sql;
			for (int i = 0; i < args.Length; i++)
				cmd.Parameters.AddWithValue("@p" + i, args[i]);
			return cmd;
		}

		int Exec(string sql, params object[] args)
		{
			using (var cmd = Command(sql, args))
				return cmd.ExecuteNonQuery();
		}

		object Scalar(string sql, params object[] args)
		{
			using (var cmd = Command(sql, args))
				return cmd.ExecuteScalar();
		}

		List<Dictionary<string, object>> Query(string sql, params object[] args)
		{
			var rows = new List<Dictionary<string, object>>();
			using (var cmd = Command(sql, args))
			using (var reader = cmd.ExecuteReader())
				while (reader.Read())
				{
					var row = new Dictionary<string, object>();
					for (int i = 0; i < reader.FieldCount; i++)
						row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
					rows.Add(row);
				}
			return rows;
		}
	}
}
