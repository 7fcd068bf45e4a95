// Small working replacement of Universal Image Loader: it downloads the image, keeps it in memory and on disk as the
// options ask, and shows it in the image view once decoded; the loading, empty and failure images in between.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Widget;

namespace UniversalImageLoader.Core
{
	public class ImageLoaderConfiguration : Java.Lang.Object
	{
		ImageLoaderConfiguration(string cacheFolder)
		{
			CacheFolder = cacheFolder;
		}

		internal string CacheFolder { get; private set; }

		/// <summary>Default settings: the disk cache in the app's files.</summary>
		public static ImageLoaderConfiguration CreateDefault(Context context)
		{
			return new ImageLoaderConfiguration(System.IO.Path.Combine(Device.Current.DataFolder, "cache", "uil-images"));
		}
	}

	public class ImageLoader : Java.Lang.Object
	{
		/// <summary>
		/// This cache has no size limit or eviction, unlike the library's default memory cache,
		/// which drops least recently used bitmaps past its limit.
		/// </summary>
		readonly Dictionary<string, Bitmap> mMemory = new Dictionary<string, Bitmap>();
		readonly ConditionalWeakTable<ImageView, string> mWanted = new ConditionalWeakTable<ImageView, string>();
		ImageLoaderConfiguration mConfiguration;

		public static ImageLoader Instance { get; } = new ImageLoader();

		public void Init(ImageLoaderConfiguration configuration)
		{
			mConfiguration = configuration;
		}

		public void DisplayImage(string uri, ImageView imageView, DisplayImageOptions options)
		{
			if (mConfiguration == null)
				throw new InvalidOperationException("ImageLoader must be init with configuration before using");
			mWanted.Remove(imageView);
			if (string.IsNullOrEmpty(uri))
			{
				Show(imageView, options.EmptyImage);
				return;
			}
			lock (mMemory)
				if (mMemory.TryGetValue(uri, out Bitmap cached))
				{
					imageView.SetImageBitmap(cached);
					return;
				}
			mWanted.Add(imageView, uri);
			Show(imageView, options.LoadingImage);
			var device = Device.Current;
			device.BeginOperation();
			Task.Run(() => Load(uri, options)).ContinueWith(task => device.Post(() =>
			{
				device.EndOperation();
				if (!mWanted.TryGetValue(imageView, out string wanted) || wanted != uri)
					return;
				mWanted.Remove(imageView);
				if (task.Status == TaskStatus.RanToCompletion && task.Result != null)
					imageView.SetImageBitmap(task.Result);
				else
					Show(imageView, options.FailImage);
			}));
		}

		static void Show(ImageView view, int resource)
		{
			if (resource != 0)
				view.SetImageResource(resource);
		}

		Bitmap Load(string uri, DisplayImageOptions options)
		{
			var file = System.IO.Path.Combine(mConfiguration.CacheFolder, Hash(uri));
			byte[] bytes;
			if (options.OnDisk && File.Exists(file))
				bytes = File.ReadAllBytes(file);
			else
			{
				using (var client = new WebClient())
					bytes = client.DownloadData(uri);
				if (options.OnDisk)
				{
					Directory.CreateDirectory(mConfiguration.CacheFolder);
					File.WriteAllBytes(file, bytes);
				}
			}
			// The whole image is decoded at full size here, whereas the library scales it down
			// toward the view's size while decoding.
			var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, null);
			if (bitmap != null && options.InMemory)
				lock (mMemory)
					mMemory[uri] = bitmap;
			return bitmap;
		}

		static string Hash(string uri)
		{
			using (var md5 = MD5.Create())
				return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(uri))).Replace("-", "");
		}
	}

	public class DisplayImageOptions : Java.Lang.Object
	{
		internal int LoadingImage, EmptyImage, FailImage;
		internal bool InMemory, OnDisk;

		public class Builder : Java.Lang.Object
		{
			readonly DisplayImageOptions mOptions = new DisplayImageOptions();

			public Builder ShowImageOnLoading(int imageRes) { mOptions.LoadingImage = imageRes; return this; }
			public Builder ShowImageForEmptyUri(int imageRes) { mOptions.EmptyImage = imageRes; return this; }
			public Builder ShowImageOnFail(int imageRes) { mOptions.FailImage = imageRes; return this; }
			public Builder CacheInMemory(bool cacheInMemory) { mOptions.InMemory = cacheInMemory; return this; }
			public Builder CacheOnDisk(bool cacheOnDisk) { mOptions.OnDisk = cacheOnDisk; return this; }
			/// <summary>
			/// The flag is ignored here, while the library turns images by their EXIF orientation
			/// when it is set.
			/// </summary>
			public Builder ConsiderExifParams(bool considerExifParams) { return this; }
			/// <summary>
			/// The config is ignored here, while the library decodes with the bitmap config given.
			/// </summary>
			public Builder BitmapConfig(Bitmap.Config bitmapConfig) { return this; }
			public DisplayImageOptions Build() { return mOptions; }
		}
	}
}
