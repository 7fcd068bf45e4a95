// Stand-in for Android.Content, Android.Content.PM, Android.Content.Res, Android.Database, Android.Preferences,
// Android.Net and Android.OS: plain C# that keeps its state in the device's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;

namespace Android.Content
{
	/// <summary>
	/// Context, intents, preferences and resources answer from plain C# state. Context reaches the
	/// current device for its data folder and resources. Preferences are read from and written to
	/// an XML file under that folder. Resources reads the app's generated Resource class and its
	/// embedded values and manifest once, when it is built.
	/// </summary>
	[Flags]
	public enum ActivityFlags
	{
		ClearTask = 32768,
		NewTask = 268435456
	}

	public enum FileCreationMode
	{
		Private = 0
	}

	public abstract class Context : Java.Lang.Object
	{
		public const string LayoutInflaterService = "layout_inflater";
		public const string InputMethodService = "input_method";
		public const string ClipboardService = "clipboard";

		internal static Device Device { get { return Device.Current; } }

		public virtual void StartActivity(Intent intent)
		{
			Device.StartActivity(this, intent, -1);
		}

		public ComponentName StartService(Intent intent)
		{
			// Sends the service intent down the same path as an activity start, with no request
			// code, rather than starting a separate service.
			Device.StartActivity(this, intent, -1);
			return new ComponentName(PackageName, intent.ComponentType.FullName);
		}

		public Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case LayoutInflaterService: return new Views.LayoutInflater(this);
				case InputMethodService: return new Views.InputMethods.InputMethodManager();
				case ClipboardService: return ClipboardManager.Device;
			}
			return null;
		}

		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			// The mode is ignored, and each call builds a new object over the same file.
			return new SharedPreferences(Path.Combine(Device.DataFolder, "shared_prefs", name + ".xml"));
		}

		public Java.IO.File GetExternalFilesDir(string type)
		{
			var path = Path.Combine(Device.DataFolder, "external", "Android", "data", PackageName, "files", type ?? "");
			Directory.CreateDirectory(path);
			return new Java.IO.File(path);
		}

		public Resources Resources { get { return Device.Resources; } }
		public PackageManager PackageManager { get; } = new PackageManager();
		public string PackageName { get { return Device.Resources.PackageName; } }
		public ContentResolver ContentResolver { get; } = new ContentResolver();
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(string package, string className)
		{
			PackageName = package;
			ClassName = className;
		}

		public string PackageName { get; private set; }
		public string ClassName { get; private set; }
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; private set; }
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionPick = "android.intent.action.PICK";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";

		readonly Dictionary<string, object> mExtras = new Dictionary<string, object>();

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context context, Type type) { ComponentType = type; }

		public string Action { get; private set; }
		public Net.Uri Data { get; private set; }
		public string Type { get; private set; }
		public ActivityFlags Flags { get; private set; }
		public ClipData ClipData { get; set; }
		public Type ComponentType { get; private set; }
		public ComponentName Component { get; private set; }

		public Intent PutExtra(string name, string value) { mExtras[name] = value; return this; }
		public Intent PutExtra(string name, string[] value) { mExtras[name] = value; return this; }
		public Intent PutExtra(string name, int value) { mExtras[name] = value; return this; }
		public Intent PutExtra(string name, bool value) { mExtras[name] = value; return this; }
		public Intent PutExtra(string name, OS.IParcelable value) { mExtras[name] = value; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetData(Net.Uri uri) { Data = uri; return this; }
		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetComponent(ComponentName component) { Component = component; return this; }

		public string GetStringExtra(string name)
		{
			return mExtras.TryGetValue(name, out object value) ? value as string : null;
		}

		public int GetIntExtra(string name, int defaultValue)
		{
			return mExtras.TryGetValue(name, out object value) && value is int i ? i : defaultValue;
		}

		public bool GetBooleanExtra(string name, bool defaultValue)
		{
			return mExtras.TryGetValue(name, out object value) && value is bool b ? b : defaultValue;
		}

		internal object GetParcelable(string name)
		{
			return mExtras.TryGetValue(name, out object value) ? value : null;
		}

		/// <summary>Action, data, type and extras, as the device prints an intent that no app here handles.</summary>
		internal string Describe()
		{
			var text = new StringBuilder(Action ?? "(no action)");
			if (Data != null) text.Append(" data=" + Data);
			if (Type != null) text.Append(" type=" + Type);
			if (Component != null) text.Append(" component=" + Component.PackageName + "/" + Component.ClassName);
			foreach (var extra in mExtras)
				text.Append("\n    " + extra.Key + ": " + (extra.Value is string[] list ? string.Join(", ", list) : extra.Value?.ToString()).Replace("\n", "\n      "));
			return text.ToString();
		}
	}

	/// <summary>The device's clipboard; what is put on it shows with the next screen.</summary>
	public class ClipboardManager : Java.Lang.Object
	{
		internal static readonly ClipboardManager Device = new ClipboardManager();
		ClipData mClip;

		public ClipData PrimaryClip
		{
			get { return mClip; }
			set { mClip = value; Host.Device.Current.Event("clipboard: " + value?.Text); }
		}
	}

	public class ClipData : Java.Lang.Object
	{
		readonly List<Item> mItems = new List<Item>();

		ClipData(string text)
		{
			Text = text;
		}

		internal string Text { get; private set; }

		/// <summary>
		/// The label is ignored and the text is kept apart from the items, so ItemCount is 0,
		/// unlike Android's one-item clip.
		/// </summary>
		public static ClipData NewPlainText(string label, string text)
		{
			return new ClipData(text);
		}

		public ClipData(IEnumerable<Net.Uri> uris)
		{
			mItems.AddRange(uris.Select(u => new Item { Uri = u }));
		}

		public int ItemCount { get { return mItems.Count; } }

		public Item GetItemAt(int index)
		{
			return mItems[index];
		}

		public class Item : Java.Lang.Object
		{
			public Net.Uri Uri { get; internal set; }
		}
	}

	public class ContentResolver : Java.Lang.Object
	{
		/// <summary>The media store's answer for a file URI: the file's path as its data column.</summary>
		public Database.ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			// Only the projection is used: selection, arguments and sort order are ignored, and
			// the cursor holds one row whose every column gives the URI's path.
			return new Database.Cursor(projection, uri.Path);
		}
	}

	public interface ISharedPreferences
	{
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		bool Commit();
		void Apply();
	}

	/// <summary>Preferences in an XML file of the device's data folder, so they outlast a restart of the app.</summary>
	class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		readonly string mFile;
		readonly Dictionary<string, string> mPending = new Dictionary<string, string>();

		public SharedPreferences(string file)
		{
			mFile = file;
		}

		Dictionary<string, string> Load()
		{
			if (!File.Exists(mFile))
				return new Dictionary<string, string>();
			return XDocument.Load(mFile).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
		}

		public string GetString(string key, string defValue)
		{
			return Load().TryGetValue(key, out string value) ? value : defValue;
		}

		public ISharedPreferencesEditor Edit()
		{
			// Returns this object rather than a new editor, so pending values are shared by every
			// editor taken from it.
			return this;
		}

		public ISharedPreferencesEditor PutString(string key, string value)
		{
			mPending[key] = value;
			return this;
		}

		public bool Commit()
		{
			lock (typeof(SharedPreferences))
			{
				var values = Load();
				foreach (var pending in mPending)
					values[pending.Key] = pending.Value;
				mPending.Clear();
				Directory.CreateDirectory(Path.GetDirectoryName(mFile));
				new XDocument(new XElement("map", values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value)))).Save(mFile);
			}
			return true;
		}

		public void Apply()
		{
			// Writes at once, where Android's Apply writes in the background.
			Commit();
		}
	}
}

namespace Android.Content.PM
{
	public enum PackageInfoFlags
	{
		Activities = 1
	}

	public enum Permission
	{
		Granted = 0,
		Denied = -1
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Portrait = 1
	}

	public class ActivityInfo : Java.Lang.Object
	{
		public string Name { get; internal set; }
		public string PackageName { get; internal set; }
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string VersionName { get; internal set; }
	}

	public class ResolveInfo : Java.Lang.Object
	{
		public ActivityInfo ActivityInfo { get; internal set; }
	}

	/// <summary>The device's apps: this app, a camera and a photo app.</summary>
	public class PackageManager : Java.Lang.Object
	{
		internal const string PhotoApp = "com.google.android.apps.photos";

		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			if (packageName == Host.Device.Current.Resources.PackageName)
				return new PackageInfo { VersionName = Host.Device.Current.Resources.VersionName };
			if (packageName == PhotoApp)
				return new PackageInfo { VersionName = "1.0" };
			throw new NameNotFoundException();
		}

		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
		{
			var list = new List<ResolveInfo>();
			if (intent.Action == Intent.ActionPick || intent.Action == Provider.MediaStore.ActionImageCapture)
				list.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = PhotoApp, Name = PhotoApp + ".PickActivity" } });
			return list;
		}

		public bool HasSystemFeature(string name)
		{
			// Fixed answer: telephony and any camera feature are reported present, and all else
			// absent.
			return name == "android.hardware.telephony" || name.StartsWith("android.hardware.camera");
		}

		public class NameNotFoundException : System.Exception
		{
		}
	}
}

namespace Android.Content.Res
{
	public class Configuration : Java.Lang.Object
	{
	}

	/// <summary>The app's resources: ids from its generated Resource class, values and layouts from the embedded files.</summary>
	public class Resources : Java.Lang.Object
	{
		readonly Assembly mApp;
		readonly Dictionary<string, Dictionary<string, int>> mIds = new Dictionary<string, Dictionary<string, int>>();
		readonly Dictionary<int, string> mNames = new Dictionary<int, string>();
		readonly Dictionary<string, string> mValues = new Dictionary<string, string>();

		internal Resources(Assembly app)
		{
			mApp = app;
			var resource = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
			if (resource != null)
				foreach (var kind in resource.GetNestedTypes())
				{
					var ids = mIds[kind.Name] = new Dictionary<string, int>();
					foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
					{
						var value = (int)field.GetValue(null);
						ids[field.Name] = value;
						mNames[value] = field.Name;
					}
				}
			foreach (var name in app.GetManifestResourceNames().Where(n => n.StartsWith("Resources/values/")))
				foreach (var element in XDocument.Load(app.GetManifestResourceStream(name)).Root.Elements())
					mValues[element.Name.LocalName + "/" + (string)element.Attribute("name")] = element.Value;
			var manifest = app.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("AndroidManifest.xml"));
			if (manifest != null)
			{
				var root = XDocument.Load(app.GetManifestResourceStream(manifest)).Root;
				PackageName = (string)root.Attribute("package");
				VersionName = (string)root.Attribute(XName.Get("versionName", "http://schemas.android.com/apk/res/android"));
			}
		}

		internal string PackageName { get; private set; } = "app";
		internal string VersionName { get; private set; } = "1.0";

		public int GetIdentifier(string name, string defType, string defPackage)
		{
			// Returns 0 for the android package, where Android would look up the platform's own
			// ids.
			if (defPackage == "android")
				return 0;
			var kind = char.ToUpperInvariant(defType[0]) + defType.Substring(1);
			return mIds.TryGetValue(kind, out var ids) && ids.TryGetValue(name, out int id) ? id : 0;
		}

		internal int Id(string kind, string name)
		{
			return mIds.TryGetValue(kind, out var ids) && ids.TryGetValue(name, out int id) ? id : 0;
		}

		internal string Name(int id)
		{
			return mNames.TryGetValue(id, out string name) ? name : null;
		}

		internal string IdName(int id)
		{
			return Name(id) ?? id.ToString();
		}

		/// <summary>A value such as "@string/draw_open" or "@color/white", else the text itself.</summary>
		internal string Value(string reference)
		{
			if (reference == null || !reference.StartsWith("@") || reference.StartsWith("@+"))
				return reference;
			return mValues.TryGetValue(reference.Substring(1), out string value) ? Value(value) : reference;
		}

		internal string Value(string kind, int id)
		{
			return Value("@" + kind + "/" + Name(id));
		}

		internal Stream Layout(int id)
		{
			var name = mApp.GetManifestResourceNames().FirstOrDefault(n => n == "Resources/layout/" + Name(id) + ".xml")
				?? throw new Views.InflateException("no layout with the id " + id);
			return mApp.GetManifestResourceStream(name);
		}

		internal int LayoutId(string name)
		{
			return Id("Layout", name);
		}

		public Graphics.Color GetColor(int id)
		{
			return Graphics.Color.ParseColor(Value("color", id));
		}

		public Graphics.Drawables.Drawable GetDrawable(int id)
		{
			return new Graphics.Drawables.ResourceDrawable(Name(id));
		}
	}
}

namespace Android.Database
{
	public interface ICursor : IDisposable
	{
		int GetColumnIndexOrThrow(string columnName);
		bool MoveToFirst();
		bool MoveToNext();
		string GetString(int columnIndex);
	}

	class Cursor : Java.Lang.Object, ICursor
	{
		readonly string[] mColumns;
		readonly string mPath;
		int mRow = -1;

		public Cursor(string[] columns, string path)
		{
			mColumns = columns;
			mPath = path;
		}

		public int GetColumnIndexOrThrow(string columnName)
		{
			var index = Array.IndexOf(mColumns, columnName);
			if (index < 0)
				throw new ArgumentException("column " + columnName + " does not exist");
			return index;
		}

		/// <summary>
		/// Always true, even where Android would report an empty cursor. MoveToNext gives true only
		/// when stepping from before the first row, so the cursor has exactly one row.
		/// </summary>
		public bool MoveToFirst() { mRow = 0; return true; }
		public bool MoveToNext() { mRow++; return mRow == 0; }
		public string GetString(int columnIndex) { return mPath; }
	}
}

namespace Android.Preferences
{
	public class PreferenceManager : Java.Lang.Object
	{
		public static Content.ISharedPreferences GetDefaultSharedPreferences(Content.Context context)
		{
			return context.GetSharedPreferences(context.PackageName + "_preferences", Content.FileCreationMode.Private);
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object, OS.IParcelable
	{
		readonly string mText;

		Uri(string text)
		{
			mText = text;
		}

		public static Uri Parse(string text)
		{
			return new Uri(text);
		}

		public static Uri FromFile(Java.IO.File file)
		{
			return new Uri("file://" + file.Path);
		}

		public string Scheme { get { var colon = mText.IndexOf(':'); return colon < 0 ? null : mText.Substring(0, colon); } }
		/// <summary>
		/// For any scheme other than file, returns the whole text, whereas Android's Path gives
		/// only the path part.
		/// </summary>
		public string Path { get { return mText.StartsWith("file://") ? mText.Substring(7) : mText; } }

		public override string ToString()
		{
			return mText;
		}
	}
}

namespace Android.OS
{
	public interface IParcelable
	{
	}

	public interface IBinder
	{
	}

	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, string> mValues = new Dictionary<string, string>();

		public void PutString(string key, string value)
		{
			mValues[key] = value;
		}

		public override string ToString()
		{
			return string.Join(", ", mValues.Select(v => v.Key + "=" + v.Value));
		}
	}

	public enum BuildVersionCodes
	{
		N = 24
	}

	/// <summary>Fixed stand-in values of the device.</summary>
	public static class Build
	{
		public static string Model { get { return "Stand-in"; } }
		public static string Manufacturer { get { return "Stand-in"; } }

		public static class VERSION
		{
			public static string Release { get { return "7.0"; } }
			public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.N; } }
		}
	}

	public static class Environment
	{
		public static string DirectoryPictures { get { return "Pictures"; } }

		public static Java.IO.File ExternalStorageDirectory
		{
			get
			{
				var path = System.IO.Path.Combine(Device.Current.DataFolder, "external");
				Directory.CreateDirectory(path);
				return new Java.IO.File(path);
			}
		}
	}
}
