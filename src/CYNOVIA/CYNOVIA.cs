/*
 * Provides a hex-encoding extension for byte arrays and three caches that map string ids to byte
 * arrays. The two memory caches keep the first bytes stored for an id: one holds strong
 * references, the other weak references that the garbage collector may clear. The SQLite cache
 * keeps one connection and one reusable command, opened by the constructor and released by Dispose
 * or Clear. It stores each entry with a caller-given date and a last-access date. Most of its
 * methods catch exceptions and report failure as false, -1 or null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Animation;
using Android.App;
using Android.Provider;
using Android.Preferences;
using Android.Graphics;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CYNOVIA.Utils;

namespace CYNOVIA {
	public static class ExtensionMethods {
		/// <summary>
		/// Each byte becomes two uppercase hex digits, high nibble first, so {0x1F, 0xA0} gives
		/// "1FA0".
		/// </summary>
		public static string ToHexString (this byte[] bytes) {
			var sb = new System.Text.StringBuilder ();
			var hexAlphabet = "0123456789ABCDEF";
			foreach (byte b in bytes) {
				sb.Append (hexAlphabet [b >> 4]);
				sb.Append (hexAlphabet [b & 0xF]);
			}
			return sb.ToString ();
		}
	}
}

namespace CYNOVIA.Utils {
	/// <summary>
	/// Memory cache that never forgets. If you put stuff on, it will stay
	/// until 
	/// you kill it.
	/// </summary>
	public class StrongMemoryDataCache {
		/// <summary>
		/// Entries leave only through Clear, so memory grows with every new id.
		/// </summary>
		private Dictionary<string, byte[]> mDict = new Dictionary<string, byte[]> ();

		public void Clear () {
			mDict.Clear ();
		}

		public byte[] Get (string id) {
			byte[] bytes;

			if (mDict.TryGetValue (id, out bytes)) {
				return bytes;
			}
			else {
				return null;
			}
		}

		/// <summary>
		/// A Put for an id already present is ignored, so the first bytes stored for an id stay.
		/// </summary>
		public void Put (string id, byte[] bytes) {
			if (!mDict.ContainsKey (id)) {
				mDict.Add (id, bytes);
			}
		}
	}

	/// <summary>
	/// In-memory cache that takes advantage of garbage collection. If no
	/// more variables point to something, then it will be GC'ed, effectively
	/// removing it from the cache.
	/// </summary>
	public class WeakMemoryDataCache {
		private Dictionary<string, WeakReference> mDict = new Dictionary<string, WeakReference> ();

		public void Clear () {
			mDict.Clear ();
		}

		public byte[] Get (string id) {
			WeakReference wr;

			if (mDict.TryGetValue (id, out wr)) {
				// A cleared target is removed here. A dead entry therefore stays in the dictionary
				// until its id is looked up or Clear runs.
				if (wr.Target == null) {
					mDict.Remove (id);
				}
				else {
					return wr.Target as byte[];
				}
			}

			return null;
		}

		/// <summary>
		/// An id whose target was collected still counts as present, so Put cannot refresh it until
		/// Get has removed it.
		/// </summary>
		public void Put (string id, byte[] bytes) {
			if (!mDict.ContainsKey (id)) {
				mDict.Add (id, new WeakReference (bytes));
			}
		}
	}

	public class SqliteDataCache : IDisposable {
		public string FilePath {
			get;
			private set;
		}
		/// <summary>
		/// All queries share this connection and command, and each query resets CommandText and
		/// Parameters first, so calls must not overlap.
		/// </summary>
		private Mono.Data.Sqlite.SqliteConnection mConnection;
		private Mono.Data.Sqlite.SqliteCommand mCommand;

		public SqliteDataCache (string filePath) {
			FilePath = filePath;
			InitializeDatabase ();
		}

		public void Dispose () {
			ReleaseDatabase ();
			GC.SuppressFinalize (this);
		}

		/// <summary>
		/// The connection is released before the file is deleted, and delete errors are ignored.
		/// Reopening then creates a fresh file with an empty table.
		/// </summary>
		public void Clear () {
			try {
				ReleaseDatabase ();
				File.Delete (FilePath);
			}
			catch (Exception) {
			}

			InitializeDatabase ();
		}

		/// <summary>
		/// Removes rows whose AccessDate is earlier than sinceDate. It does nothing if no command
		/// was created.
		/// </summary>
		public void PruneNotAccessedSince (DateTime sinceDate) {
			if (mCommand != null) {
				try {
					mCommand.CommandText = "DELETE FROM Cache WHERE AccessDate<@date";
					mCommand.Parameters.Clear ();
					mCommand.Parameters.AddWithValue ("@date", sinceDate);
					mCommand.ExecuteNonQuery ();
				}
				catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Creates the file if missing, opens it and ensures the table exists. Id uses NOCASE, so
		/// "Key" and "key" name one row. On failure, later queries fail inside their own catch
		/// blocks.
		/// </summary>
		private bool InitializeDatabase () {
			try {
				var connBldr = new Mono.Data.Sqlite.SqliteConnectionStringBuilder ();
				connBldr.DataSource = FilePath;
				if (!File.Exists (FilePath)) {
					Mono.Data.Sqlite.SqliteConnection.CreateFile (FilePath);
				}
				if (File.Exists (FilePath)) {
					mConnection = new Mono.Data.Sqlite.SqliteConnection (connBldr.ConnectionString);
					mCommand = mConnection.CreateCommand ();
					mCommand.CommandType = System.Data.CommandType.Text;
					mConnection.Open ();
					mCommand.CommandText = "CREATE TABLE IF NOT EXISTS Cache (Id TEXT PRIMARY KEY COLLATE NOCASE, AccessDate REAL, Date REAL, Bytes BLOB)";
					mCommand.ExecuteNonQuery ();
					return true;
				}
			}
			catch (Exception) {
			}

			return false;
		}

		/// <summary>
		/// The null checks let this run more than once, as when Dispose follows Clear.
		/// </summary>
		private void ReleaseDatabase () {
			if (mCommand != null) {
				mCommand.Dispose ();
				mCommand = null;
			}

			if (mConnection != null) {
				if (mConnection.State != System.Data.ConnectionState.Closed) {
					mConnection.Close ();
				}
				mConnection.Dispose ();
				mConnection = null;
			}
		}

		public long GetFileSize () {
			var fi = new FileInfo(FilePath);
			if (fi == null) {
				return 0L;
			}
			return fi.Length;
		}

		public int GetCount () {
			// -1 marks a failed query, apart from an empty table's 0.
			var ret = -1;
			try {
				mCommand.Parameters.Clear ();
				mCommand.CommandText = "SELECT COUNT(*) FROM Cache";
				ret = Convert.ToInt32 (mCommand.ExecuteScalar ());
			}
			catch (Exception) {
			}
			return ret;
		}

		/// <summary>
		/// Reads only the stored date and leaves AccessDate untouched. On a miss or an error it
		/// returns false, with date set to the current local time.
		/// </summary>
		public bool Get (string id, out DateTime date) {
			date = DateTime.Now;
			try {
				mCommand.CommandText = "SELECT Date FROM Cache WHERE Id=@id";
				mCommand.Parameters.Clear ();
				mCommand.Parameters.AddWithValue ("@id", id);
				using (var r = mCommand.ExecuteReader ()) {
					if (r.Read ()) {
						date = r.GetDateTime (0);
						return true;
					}
				}
			}
			catch (Exception) {
			}

			return false;
		}

		public bool Get (string id, out DateTime date, out byte[] bytes) {
			bytes = null;
			date = DateTime.Now;
			try {
				mCommand.CommandText = "SELECT AccessDate,Date,Bytes FROM Cache WHERE Id=@id";
				mCommand.Parameters.Clear ();
				mCommand.Parameters.AddWithValue ("@id", id);
				var accessDate = DateTime.Now;
				// The using block disposes the reader before the same command is reused for the
				// UPDATE below.
				using (var r = mCommand.ExecuteReader ()) {
					if (r.Read ()) {
						accessDate = r.GetDateTime (0);
						date = r.GetDateTime (1);
						bytes = (byte[])r["Bytes"];
					}
				}
				if (bytes != null) {
					// update access date
					if ((DateTime.UtcNow - accessDate).TotalHours > 24.0) { // once per day!
						mCommand.CommandText = "UPDATE Cache SET AccessDate=@accessdate WHERE Id=@id";
						mCommand.Parameters.Clear ();
						mCommand.Parameters.AddWithValue ("@id", id);
						mCommand.Parameters.AddWithValue ("@accessdate", DateTime.UtcNow);
						mCommand.ExecuteNonQuery ();
					}
				}
			}
			catch (Exception) {
			}

			return bytes != null;
		}

		/// <summary>
		/// INSERT OR REPLACE overwrites a row with the same id, unlike the memory caches. It also
		/// resets AccessDate to now and returns true when a row was written.
		/// </summary>
		public bool Put (string id, DateTime date, byte[] bytes) {
			try {
				mCommand.CommandText = "INSERT OR REPLACE INTO Cache (Id,AccessDate,Date,Bytes) VALUES (@id,@accessdate,@date,@bytes)";

				mCommand.Parameters.Clear ();
				mCommand.Parameters.AddWithValue ("@id", id);
				mCommand.Parameters.AddWithValue ("@accessdate", DateTime.UtcNow);
				mCommand.Parameters.AddWithValue ("@date", date);
				mCommand.Parameters.AddWithValue ("@bytes", bytes);
				if (mCommand.ExecuteNonQuery () > 0) {
					return true;
				}
			}
			catch (Exception) {
			}

			return false;
		}
	}
}
