/*
 * An ImageView that gets its picture from a URL through a process-wide loader, optionally backed
 * by a SQLite blob cache, and shows it plainly, as a circular crop, or enlarged and pannable.
 * LoadAsync records the wanted URL and passes the view to WebImageLoader.Start, which either
 * answers from the disk cache at once or queues the request for one background thread. That thread
 * downloads, caches and decodes, then posts to the view's Activity UI thread, where SetBitmap
 * installs the result only if the view is not disposed and its ImageUrl still matches. The loader
 * guards its queue and the cache's single shared command with locks.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Android.Widget;
using Android.Util;
using System.IO;
using Mono.Data.Sqlite;
using Android.Net;
using Android.App;
using Android.Graphics;
using Android.Content;
using Android.Media;
using ImageViews.Photo;
using System.Security.Cryptography;

namespace CYNOVIA.Utils
{
	public class WebImageView : ImageView
	{
		public enum ImageModeType
		{
			Normal,
			Gyro,
			Rounded
		}

		/// <summary>
		/// Nothing in this class raises DidFinish.
		/// </summary>
		public event Action DidFinish;

		public string ImageUrl
		{
			get;
			set;
		}

		public int SpecificBrokenImageFile
		{
			get;
			set;
		}

		public bool WaitingOnLoadAsync
		{
			get;
			private set;
		}

		public bool IsDisposed
		{
			get;
			private set;
		}

		public ImageModeType ImageMode
		{
			get;
			set;
		}

		public int RoundedRadius
		{
			get;
			set;
		}

		/// <summary>
		/// Keeps the last scale type so ImgScaleType can report it; setting the property also
		/// applies it to the base ImageView.
		/// </summary>
		Android.Widget.ImageView.ScaleType mScaleType;
		public Android.Widget.ImageView.ScaleType ImgScaleType
		{
			get { return mScaleType; }
			set
			{
				mScaleType = value;
				base.SetScaleType(mScaleType);
			}
		}

		/// <summary>
		/// False until the Gyro matrix has been computed for the current bitmap and view size;
		/// SetBitmap and CleanUp reset it so the next OnDraw rebuilds the matrix.
		/// </summary>
		bool mIsInit;
		Bitmap mBitmap;
		Matrix mMatrix;
		/// <summary>
		/// Shared scratch buffer for GetValue; each call overwrites it.
		/// </summary>
		readonly float[] mMatrixValues = new float[9];
		/// <summary>
		/// Bitmap dimensions captured in SetBitmap; Cutting multiplies them by the current matrix
		/// scale to find the displayed size.
		/// </summary>
		int mIntrinsicWidth;
		int mIntrinsicHeight;
		PhotoViewAttacher mAttacher;

		public static void InitializeDiskCache(string cacheFilePath)
		{
			WebImageLoader.Instance.InitializeDiskCache(cacheFilePath);
		}

		public static void PruneDiskCacheNotAccessedSince(DateTime sinceDate)
		{
			WebImageLoader.Instance.PruneDiskCacheNotAccessedSince(sinceDate);
		}

		public WebImageView (Android.Content.Context context) : base (context)
		{
			Initialize ();
		}

		public WebImageView (Android.Content.Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize ();
		}

		public WebImageView (Android.Content.Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize ();
		}

		/// <summary>
		/// Used when the runtime wraps an existing Java object, so Initialize is not run and
		/// mMatrix stays null on this path.
		/// </summary>
		public WebImageView(IntPtr intptr, Android.Runtime.JniHandleOwnership ownership) : base(intptr, ownership)
		{
			
		}

		void Initialize()
		{
			mMatrix = new Matrix();
			ImageMode = ImageModeType.Normal;
			mIsInit = false;
			mScaleType = GetScaleType();
		}

		protected override void OnDraw(Canvas canvas)
		{
			// Gyro mode draws mBitmap directly with mMatrix and skips the ImageView drawing path;
			// the other modes use the base drawing.
			if(mBitmap != null && ImageMode == ImageModeType.Gyro)
			{
				// マトリクスを初期化
				if(! mIsInit)
				{
					var matrix = mMatrix;
					matrix.Reset();    // 回転・スケーリング・移動のすべてを初期化
					// ディスプレイに映すイメージをディスプレイサイズの1.3倍になるように拡大
					var vw = this.Width * 1.3f;
					var vh = this.Height * 1.3f;
					var dw = mBitmap.Width;     // 画像ファイルの幅
					var dh = mBitmap.Height;    // 画像ファイルの高さ
					var wScale = vw / dw;     // 横方向（幅）の倍率
					var hScale = vh / dh;     // 縦方向（高さ）の倍率
					// Takes the larger factor so the image covers 1.3 times the view in both
					// directions. For a 1000x500 view and a 2000x2000 bitmap, wScale is 0.65 and
					// hScale 0.325, so the scale is 0.65, the image becomes 1300x1300 and the
					// translation is (-150, -400).
					var scale = (wScale < hScale) ? hScale : wScale;
					var width = dw * scale;
					var height = dh * scale;
					var translateX = (int) ((width - this.Width) / 2f);
					var translateY = (int) ((height - this.Height) / 2f);
					matrix.PostScale(scale, scale);
					matrix.PostTranslate(- translateX, - translateY);
					mMatrix = matrix;
					mIsInit = true;
				}
				canvas.DrawBitmap(mBitmap, mMatrix, null);
				return;
			}

			base.OnDraw(canvas);
		}

		public void Move(float x, float y)
		{
			if(this.ImageMode == ImageModeType.Gyro)
			{
				// Distances are truncated to whole pixels, so a move of 2.7 shifts the image by 2.
				var xDist = (int)x;
				var yDist = (int)y;
				mMatrix.PostTranslate(- xDist, - yDist);
				Cutting();
			}
		}

		protected float GetValue(Matrix matrix, int whichValue)
		{
			matrix.GetValues(mMatrixValues);
			return mMatrixValues[whichValue];
		}

		protected float GetScale()
		{
			return GetValue(mMatrix, Matrix.MscaleX);
		}

		protected float GetTranslateX()
		{
			return GetValue(mMatrix, Matrix.MtransX);
		}

		protected float GetTranslateY()
		{
			return GetValue(mMatrix, Matrix.MtransY);
		}

		public void Cutting()
		{
			// Only the X scale is read, so both dimensions assume uniform scaling, which is all
			// that OnDraw applies.
			var currentImageWidth = (int)(mIntrinsicWidth * GetScale());
			var currentImageHeight = (int)(mIntrinsicHeight * GetScale());

			// These checks keep the image edges from moving inside the view: a translation past
			// the right or bottom limit is pulled back to that limit, and a positive one back to
			// 0.
			if (GetTranslateX() < (-(currentImageWidth - this.Width)))
			{
				mMatrix.PostTranslate (-(GetTranslateX () + currentImageWidth - this.Width), 0);
			}
			if (GetTranslateX () > 0)
			{
				mMatrix.PostTranslate (-GetTranslateX (), 0);
			}
			if (GetTranslateY () < (- (currentImageHeight - this.Height)))
			{
				mMatrix.PostTranslate (0, -(GetTranslateY () + currentImageHeight - this.Height));
			}
			if (GetTranslateY () > 0)
			{
				mMatrix.PostTranslate (0, -GetTranslateY ());
			}
			// An image smaller than the view along an axis is centred on that axis instead.
			if (currentImageWidth < this.Width)
			{
				mMatrix.PostTranslate ((this.Width - currentImageWidth) / 2, 0);
			}
			if (currentImageHeight < this.Height)
			{
				mMatrix.PostTranslate (0, (this.Height - currentImageHeight) / 2);
			}

			this.ImageMatrix = mMatrix;
		}

		public void CleanUp()
		{
			// Setting IsDisposed stops the loader from installing later results and SetBitmap from
			// creating an attacher.
			IsDisposed = true;
			mIsInit = false;
			WaitingOnLoadAsync = false;

			if (mBitmap != null)
			{
				// The bitmap is recycled but the field keeps its reference, unlike RemoveBitmap,
				// which also clears it and leaves IsDisposed unchanged.
				mBitmap.Recycle();
			}

			if (mAttacher != null)
			{
				mAttacher.Dispose();
				mAttacher = null;
			}

			SetImageBitmap(null);
	   
		}

		public void RemoveBitmap()
		{
			System.Console.WriteLine("RemoveBitmap");
			if (mBitmap != null)
			{
				mBitmap.Recycle();
				mBitmap = null;
			}

			if (mAttacher != null)
			{
				mAttacher.Dispose();
				mAttacher = null;
			}

			SetImageBitmap(null);
		}

		public bool ShouldAttach
		{
			get;
			set;
		}

		protected override void Dispose(bool disposing)
		{
			System.Console.WriteLine("######## DID DISPOSE WEBIMAGEVIEW");
			// IsDisposed is set before SetBitmap(null) so that call cannot create a new attacher.
			IsDisposed = true;
			if (mAttacher != null)
			{
				mAttacher.Dispose();
			}
			mAttacher = null;

			Log.Debug("MonodroidUtils", "WebImageView.Dispose: " + disposing);

			if (disposing)
			{
				SetBitmap(null);
			}
			base.Dispose(disposing);
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
		}

		protected override void OnDetachedFromWindow()
		{
			if(WaitingOnLoadAsync)
			{
				// Removes only a request still waiting in the queue; one already taken by the
				// loader thread is dropped later by its IsDisposed and ImageUrl checks.
				WebImageLoader.Instance.Abort(this);
				WaitingOnLoadAsync = false;
			}
			base.OnDetachedFromWindow();
		}

		/// <summary>
		/// In Rounded mode a circular copy is stored instead of the given bitmap. A null bitmap
		/// leaves the intrinsic sizes at their previous values. The attacher is created only once
		/// while ShouldAttach is set and the view is not disposed.
		/// </summary>
		public void SetBitmap(Bitmap bitmap)
		{
			if (ImageMode == ImageModeType.Rounded && bitmap != null)
			{
				if (RoundedRadius > 0)
				{
					mBitmap = ImageHelper.GetRoundedBitmap(bitmap, RoundedRadius);
				}
				else
				{
					mBitmap = ImageHelper.GetRoundedBitmap(bitmap);
				}

			}
			else
			{
				mBitmap = bitmap;
			}

			SetImageBitmap(mBitmap);

			if (ShouldAttach && !IsDisposed)
			{
				if (mAttacher == null)
				{
					mAttacher = new PhotoViewAttacher(this);
					mAttacher.Update();
				}
			}

			// A new bitmap, or a null one, forces OnDraw to recompute the Gyro matrix.
			mIsInit = false;
			WaitingOnLoadAsync = false;

			if (mBitmap != null)
			{
				mIntrinsicWidth = mBitmap.Width;
				mIntrinsicHeight = mBitmap.Height;
			}
		}

		public override void SetImageURI(Android.Net.Uri uri)
		{
			base.SetImageURI(uri);
			if (ImageMode == ImageModeType.Rounded)
			{
				RoundImage();

			}
		}

		public void RoundImage()
		{
			// Assumes the current drawable is a BitmapDrawable; any other drawable type fails the
			// cast, and a missing drawable throws.
			var bitmap = ((Android.Graphics.Drawables.BitmapDrawable)Drawable).Bitmap;
			SetBitmap(bitmap);

		}


		public void ShowSpinner(int spinnerLayoutRes = 2131165654)
		{
			// Shows the SpecificBrokenImageFile resource as a placeholder while the image loads.
			this.SetImageResource(SpecificBrokenImageFile);
		}

		public void LoadAsync(string imageUrl, bool putInCache)
		{
			// Requesting the URL already recorded does nothing, even if its earlier load failed.
			if (ImageUrl != imageUrl)
			{
				// ImageUrl is set before the loader starts because the loader compares it with
				// each request's URL to discard stale results.
				ImageUrl = imageUrl;
				ShowSpinner();
				WaitingOnLoadAsync = true;

				// For a null or empty URL the placeholder is shown and WaitingOnLoadAsync stays
				// set, but no load is started.
				if (!string.IsNullOrEmpty(ImageUrl))
				{
					WebImageLoader.Instance.Start(this, ImageUrl, putInCache);
				}
			}
		}




		/// <summary>
		///  You can change your loader class, but make this one a singleton
		/// </summary>
		public class WebImageLoader
		{
			class QueueItem
			{
				public WebImageView View
				{
					get;
					set;
				}

				public string Url
				{
					get;
					set;
				}

				public bool PutInCache
				{
					get;
					set;
				}

				public int Retries
				{
					get;
					set;
				}

				public QueueItem(WebImageView view, string url, bool putInCache)
				{
					this.Url = url;
					View = view;
					PutInCache = putInCache;
					Retries = 0;
				}

			}

			#region Singleton
			static WebImageLoader instance;

			public static WebImageLoader Instance
			{
				get
				{
					// Creation is not locked, so Instance should be first used from one thread.
					if (instance == null)
					{
						instance = new WebImageLoader();
					}
					return instance;
				}
			}

			public static void ResetInstance()
			{
				instance = null;
			}

			public static bool IsInstanceCreated()
			{
				return instance != null;
			}
			#endregion

			SqliteDataCache mDiskCache;
			readonly List<QueueItem> mQueue;
			/// <summary>
			/// An auto-reset event: a Set while the worker is busy stays signalled, so its next
			/// WaitOne returns at once and no request is left waiting.
			/// </summary>
			readonly AutoResetEvent mWakeUpEvent;
			Thread mThread;
			bool mAbortThread;

			public WebImageLoader()
			{
				instance = this;
				mQueue = new List<QueueItem>();
				mAbortThread = false;
				mWakeUpEvent = new AutoResetEvent(false);
			}

			~WebImageLoader() {
				if(mThread != null)
				{
					mAbortThread = true;
					mThread.Join();
				}
			}

			public void InitializeDiskCache(string cacheFilePath)
			{
				// A cache is only replaced when the path changes; calling again with the same path
				// keeps the open cache.
				if(mDiskCache == null || cacheFilePath != mDiskCache.FilePath)
				{
					mDiskCache = new SqliteDataCache(cacheFilePath);
				}
			}

			public void PruneDiskCacheNotAccessedSince(DateTime sinceDate)
			{
				if(mDiskCache != null)
				{
					lock(mDiskCache)
					{
						WebImageLoader.Instance.mDiskCache.PruneNotAccessedSince(sinceDate);
					}
				}
			}

			public void ClearDiskCache()
			{
				if(mDiskCache != null)
				{
					lock(mDiskCache)
					{
						mDiskCache.Clear();
					}
				}
			}

			public Bitmap ByteArrayToBitmap(byte[] bytes)
			{
				try
				{
					// BitmapFactory returns null for bytes it cannot decode, and exceptions also
					// map to null, so callers only check for null.
					var options = new BitmapFactory.Options {InDither = false, InPurgeable = true, InInputShareable = true};

					return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options);
				}
				catch (Exception)
				{
					// Kind of crappy to consume all exceptions, but we obviously want to avoid 
					// disk cache bitmaps that are corrupt from crashing the app. We could check the extension or something,
					// but I just want to consume this exception here and recover and keep going.
					return null;
				}
			}

			public void Start(WebImageView view, string url, bool putInCache)
			{
				// Look for the requested bitmap in our disk cache and give that back if we have it.
				byte[] bytes = null;
				if(mDiskCache != null)
				{
					lock(mDiskCache)
					{
						DateTime date;
						mDiskCache.Get(url, out date, out bytes);
					}
				}
				if(bytes != null)
				{
					// A cache hit is decoded and set synchronously on the caller's thread with no
					// queueing.
					Bitmap bmp = ByteArrayToBitmap(bytes);
					if(bmp != null)
					{
						view.SetBitmap(bmp);
						return;
					}
				}
				else
				{
					// SETUP THE todoDICTIONARY TO MONITOR THREADS
					lock (mQueue) {
						// REMOVE IF THE VIEW IS ALREADY IN THE todoDICTIONARY
						Abort (view);

						// ADD TO TODO LIST TO GET THE BITMAP
						Log.Debug("MonodroidUtils", "Thread added: " + url);

						mQueue.Add (new QueueItem (view, url, putInCache));

					}


					// Let the BG thread know there is work to do
					mWakeUpEvent.Set();

					// SETUP THE BG THREAD
					if(mThread == null)
					{
						mThread = new Thread(Run);
						mThread.Priority = ThreadPriority.BelowNormal;	// Leave UI thread some room
						mThread.Start();
					}
				}
			}

			public void Abort(WebImageView view)
			{
				lock(mQueue)
				{
					for(int i = 0; i < mQueue.Count; i++)
					{
						if(mQueue[i].View == view)
						{
							Log.Debug("MonodroidUtils", "Thread aborted: " + mQueue[i].Url);
							mQueue.RemoveAt(i);
							// Only the first matching entry is removed.
							break;
						}
					}
				}
			}

			void Run()
			{
				while(true)
				{
					// Wait forever until something wakes us up
					mWakeUpEvent.WaitOne();
					// The abort flag is only read after a wake-up.
					if(mAbortThread)
					{
						break;
					}

					// Read new itemf from the todoqueue until all have been viewed
					// Load the bitmap
					// then check to see if the diplayed image is what we queued
					// set the bitmap if it still is
					// remove it .... from the list 
					// do the next one 

					bool moreitems = true;
					while(moreitems)
					{
						QueueItem item = null;
						lock(mQueue)
						{
							// continue here ends the loop, because moreitems was just cleared.
							if(mQueue.Count == 0)
							{
								moreitems = false;
								continue;
							}


							item = mQueue[0];
							mQueue.RemoveAt(0);
							Log.Debug("MonodroidUtils", "Thread removed in run: " + item.Url);

						}
						if(item != null)
						{
							// Check the disk cache first
							byte[] bytes = null;
							// The cache is checked again because an earlier queue entry for the
							// same URL may have stored the bytes since Start looked.
							if(mDiskCache != null)
							{
								lock(mDiskCache)
								{
									DateTime date;
									mDiskCache.Get(item.Url, out date, out bytes);
								}
							}
							if(bytes == null)
							{
								try
								{
									bytes = new WebClient().DownloadData(item.Url);

									if(mDiskCache != null && bytes != null && item.PutInCache)
									{
										lock(mDiskCache)
										{
											var dt = DateTime.UtcNow;
											mDiskCache.Put(item.Url, dt, bytes);
										}
									}
								}
								catch(Exception ex)
								{
									bytes = null;

									Log.Debug("MonodroidUtils", "Run: " + ex.Message + " - " + ex.StackTrace);
								}
							}

							// A bit clunky we gotta pass the url along as a ref test....
							string itemRef = null;
							Activity act = null;
							try
							{
								// The view is only read when it is not disposed; otherwise itemRef
								// stays null and the result is dropped.
								if(item.View != null && !item.View.IsDisposed)
								{
									itemRef = item.View.ImageUrl;
									// RunOnUiThread needs an Activity, so a view whose context is
									// not an Activity never receives a result from this thread.
									act = item.View.Context as Activity;
								}
							}
							catch(Exception ex)
							{
								Log.Debug("MonodroidUtils", "View property exception: " + ex.Message + " - " + ex.StackTrace);
							}


							if((act != null) && (itemRef == item.Url))
							{
								if(bytes != null)
								{

									var bitmap = ByteArrayToBitmap(bytes);

									if(bitmap != null)
									{
										act.RunOnUiThread(() =>
											{
												// Check if it's still around and still wants this URL
												if(! item.View.IsDisposed && item.View.ImageUrl == item.Url)
												{
													try
													{
														item.View.SetBitmap(bitmap);
													}
													catch(Exception ex)
													{
														// A decoded bitmap that is not installed is recycled
														// here, in this branch and the else below.
														bitmap.Recycle();
														Log.Debug("MonodroidUtils", "View.SetBitmap exception: " + ex.Message + " - " + ex.StackTrace);
													}
												}
												else
												{
													bitmap.Recycle();
												}
											});
									}
								}
								else
								{
									//retry loading the image
									if(item.Retries < 5)
									{
										// A failed download goes to the back of the queue up to
										// five times, so six attempts in all. Since the drain loop
										// runs until the queue is empty, retries follow without
										// any delay.
										item.Retries++;
										//add back to the queue 
										lock(mQueue)
										{
											Log.Debug("MonodroidUtils", "Thread added in run: " + item.Url);

											mQueue.Add(item);

										}
									}
								}
							}
						}


					}
				}
			}
		}

		/// <summary>
		///  Handles disk cache for WebImageLoader singleton
		/// </summary>
		public class SqliteDataCache : IDisposable
		{
			public string FilePath
			{
				get;
				private set;
			}

			/// <summary>
			/// One connection and one reused command serve every query; each method resets
			/// CommandText and Parameters, so calls must not overlap, which the loader ensures by
			/// locking on the cache object.
			/// </summary>
			SqliteConnection mConnection;
			SqliteCommand mCommand;

			public SqliteDataCache(string filePath)
			{
				FilePath = filePath;
				InitializeDatabase();
			}

			public void Dispose()
			{
				ReleaseDatabase();
				GC.SuppressFinalize(this);
			}

			public void Clear()
			{
				try
				{
					// Errors while releasing or deleting are ignored, and InitializeDatabase then
					// creates a new empty file.
					ReleaseDatabase();
					File.Delete(FilePath);
				}
				catch(Exception)
				{ }
				InitializeDatabase();
			}

			public void PruneNotAccessedSince(DateTime sinceDate)
			{
				if(mCommand != null)
				{
					try
					{
						// Removes rows whose AccessDate is older than sinceDate. Because Get
						// refreshes AccessDate only after 24 hours, an entry read recently can
						// still look up to a day older than its last read.
						mCommand.CommandText = "DELETE FROM Cache WHERE AccessDate<@date";
						mCommand.Parameters.Clear();
						mCommand.Parameters.AddWithValue("@date", sinceDate);
						mCommand.ExecuteNonQuery();
					}
					catch(Exception)
					{
						// Ignore
					}
				}
			}


			bool InitializeDatabase()
			{
				try
				{
					SqliteConnectionStringBuilder sb = new SqliteConnectionStringBuilder();
					sb.DataSource = FilePath;

					// Creates the file if it is missing, then opens it and ensures the Cache
					// table; Id uses COLLATE NOCASE, so URLs that differ only in letter case share
					// one row.
					if(!File.Exists(FilePath))
					{
						SqliteConnection.CreateFile(FilePath);
					}
					if(File.Exists(FilePath))
					{
						mConnection = new SqliteConnection(sb.ConnectionString);
						mCommand = mConnection.CreateCommand();

						mCommand.CommandType = System.Data.CommandType.Text;
						mConnection.Open();
						mCommand.CommandText = "CREATE TABLE IF NOT EXISTS " +
							"Cache (Id TEXT PRIMARY KEY COLLATE NOCASE, AccessDate REAL, Date REAL, Bytes BLOB)";
						mCommand.ExecuteNonQuery();

						return true;
					}
				}
				catch(Exception)
				{
					// Ignore for now
				}
				// On failure mCommand may be null; later queries then throw inside their own try
				// blocks and return their default results.
				return false;
			}

			void ReleaseDatabase()
			{
				if(mCommand != null)
				{
					mCommand.Dispose();
					mCommand = null;
				}
				if(mConnection != null)
				{
					if(mConnection.State != System.Data.ConnectionState.Closed)
					{
						mConnection.Close();
					}
					mConnection.Dispose();
					mConnection = null;
				}
			}

			public long GetFileSize()
			{
				var fileInfo = new FileInfo(FilePath);
				if(fileInfo == null)
				{
					return 0;
				}
				return fileInfo.Length;
			}

			public int GetCount()
			{
				// Returns -1 when the count query fails.
				int rtnValue = -1;
				try
				{
					mCommand.Parameters.Clear();
					mCommand.CommandText = "SELECT COUNT(*) FROM Cache";
					rtnValue = Convert.ToInt32(mCommand.ExecuteScalar());
				}
				catch(Exception)
				{
					// Ignore for now
				}
				return rtnValue;
			}

			public bool Get(string id, out DateTime date)
			{
				// When no row matches, date stays at DateTime.Now and false is returned.
				date = DateTime.Now;
				try
				{
					mCommand.CommandText = "SELECT Date FROM Cache WHERE Id=@id";
					mCommand.Parameters.Clear();
					mCommand.Parameters.AddWithValue("@id", id);
					using(SqliteDataReader reader = mCommand.ExecuteReader())
					{
						if(reader.Read())
						{
							date = reader.GetDateTime(0);
							return true;
						}
					}
				}
				catch(Exception)
				{
					// Ignore for now
				}
				return false;
			}

			public bool Get(string id, out DateTime date, out byte[] bytes)
			{
				bytes = null;
				date = DateTime.Now;
				try
				{
					mCommand.CommandText = "SELECT AccessDate,Date,Bytes FROM Cache WHERE Id=@id";
					mCommand.Parameters.Clear();
					mCommand.Parameters.AddWithValue("@id", id);
					DateTime accessDate = DateTime.Now;
					using(SqliteDataReader reader = mCommand.ExecuteReader())
					{
						if(reader.Read())
						{
							accessDate = reader.GetDateTime(0);
							date = reader.GetDateTime(1);
							bytes = (byte[])reader["Bytes"];
						}
					}
					if(bytes != null)
					{
						// One day of inactivity minimum before updating last access date
						if((DateTime.UtcNow - accessDate).TotalHours > 24)
						{

							mCommand.CommandText = "UPDATE Cache SET AccessDate=@accessdate WHERE Id=@id";
							mCommand.Parameters.Clear();
							mCommand.Parameters.AddWithValue("@id", id);
							mCommand.Parameters.AddWithValue("@accessdate", DateTime.UtcNow);
							mCommand.ExecuteNonQuery();
						}
					}
				}
				catch(Exception)
				{
					// Ignore for now
				}
				return bytes != null;
			}

			public bool Put(string id, DateTime date, byte[] bytes)
			{
				try
				{
					// INSERT OR REPLACE overwrites any row with the same Id and sets its
					// AccessDate to now; true means at least one row was written.
					mCommand.CommandText = "INSERT OR REPLACE INTO Cache (Id,AccessDate,Date,Bytes) VALUES (@id,@accessdate,@date,@bytes)";
					mCommand.Parameters.Clear();
					mCommand.Parameters.AddWithValue("@id", id);
					mCommand.Parameters.AddWithValue("@accessdate", DateTime.UtcNow);
					mCommand.Parameters.AddWithValue("@date", date);
					mCommand.Parameters.AddWithValue("@bytes", bytes);
					if(mCommand.ExecuteNonQuery() > 0)
					{
						return true;
					}
				}
				catch(Exception)
				{
					// Ignore for now
				}
				return false;
			}
		}
	}
}
