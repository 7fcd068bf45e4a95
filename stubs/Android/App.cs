// Stand-in for Android.App (activities, the application, services, dialogs) and Android.Support.V4.App / V7.App,
// run by the device in Device.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android
{
	/// <summary>
	/// Activities, dialogs and fragments here have no platform lifecycle of their own. The device
	/// drives each activity through Launch, PerformCreate, PerformResume and PerformPause, and
	/// keeps shown dialogs in its Dialogs list. There, Print renders a dialog as text and Act
	/// carries out a typed command by calling the matching handler.
	/// </summary>
	public static class Manifest
	{
		public static class Permission
		{
			public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}

	public static class Resource
	{
		public static class Id
		{
			public const int Home = 16908332;
		}

		public static class Layout
		{
			public const int SimpleListItemSingleChoice = 17367055;
		}
	}
}

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1
	}

	public enum ProgressDialogStyle
	{
		Spinner = 0
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public bool Exported { get; set; }
		public bool HardwareAccelerated { get; set; }
		public string Icon { get; set; }
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public string Theme { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
	}

	public class Application : Context
	{
		public Application(IntPtr handle, Runtime.JniHandleOwnership transfer)
		{
			Context = this;
		}

		public static Context Context { get; private set; }

		public virtual void OnCreate()
		{
		}
	}

	public class Service : Context
	{
		public virtual void OnCreate()
		{
		}

		/// <summary>
		/// Returns 0 as the start result, whereas Android's default returns START_STICKY.
		/// </summary>
		public virtual int OnStartCommand(Intent intent, int flags, int startId)
		{
			return 0;
		}
	}

	public class Activity : Context
	{
		string mTitle;

		public Activity()
		{
			Window = new Window(this);
		}

		internal Activity Caller { get; private set; }
		internal int RequestCode { get; private set; } = -1;
		internal Result ResultCode { get; private set; } = Result.Canceled;
		internal Intent ResultData { get; private set; }
		internal bool Finished { get; set; }
		internal Menu OptionsMenu { get; private set; }

		internal void Launch(Intent intent, Activity caller, int requestCode)
		{
			Intent = intent;
			Caller = caller;
			RequestCode = requestCode;
			mTitle = GetType().GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().FirstOrDefault()?.Label;
		}

		/// <summary>
		/// Always passes a null bundle, so unlike Android an activity here is never recreated with
		/// saved state.
		/// </summary>
		internal void PerformCreate() { OnCreate(null); }

		internal void PerformResume()
		{
			OnResume();
			if (OptionsMenu == null && !Finished)
			{
				OptionsMenu = new Menu();
				OnCreateOptionsMenu(OptionsMenu);
			}
		}

		internal void PerformPause() { OnPause(); }
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnActivityResult(int requestCode, [Runtime.GeneratedEnum] Result resultCode, Intent data) { }
		public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
		public virtual void OnConfigurationChanged(Content.Res.Configuration newConfig) { }

		public virtual void OnBackPressed()
		{
			Finish();
		}

		public void SetContentView(int layoutResId)
		{
			Window.Root.RemoveAllViews();
			LayoutInflater.Inflate(layoutResId, Window.Root, true);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return Window.DecorView.FindViewById<T>(id);
		}

		public void Finish()
		{
			Finished = true;
			Device.Finish(this);
		}

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		public void StartActivityForResult(Intent intent, int requestCode)
		{
			Device.StartActivity(this, intent, requestCode);
		}

		public void RunOnUiThread(Action action)
		{
			if (Device.IsUiThread)
				action();
			else
				Device.Post(action);
		}

		/// <summary>
		/// Ignores nonRoot and always returns true; on Android, with nonRoot false, a call from an
		/// activity that is not the task root does nothing and returns false.
		/// </summary>
		public bool MoveTaskToBack(bool nonRoot)
		{
			Device.MoveTaskToBack();
			return true;
		}

		public string Title
		{
			get { return mTitle; }
			set { mTitle = value; }
		}

		public Intent Intent { get; set; }
		public bool IsTaskRoot { get { return Device.Stack.FirstOrDefault() == this; } }
		public LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }
		public Window Window { get; private set; }
		/// <summary>
		/// Only stored; unlike on Android, setting it never rotates or recreates the activity.
		/// </summary>
		public Content.PM.ScreenOrientation RequestedOrientation { get; set; }
	}

	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		protected string mTitle;

		public Dialog(Context context)
		{
			Context = context;
			Window = new Window(context);
		}

		public Context Context { get; private set; }
		public Window Window { get; private set; }
		public bool IsShowing { get; private set; }
		internal bool Cancelable { get; private set; } = true;
		internal virtual View ContentRoot { get { return Window.Root; } }

		public void SetContentView(int layoutResId)
		{
			Window.Root.RemoveAllViews();
			new LayoutInflater(Context).Inflate(layoutResId, Window.Root, true);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return Window.DecorView.FindViewById<T>(id);
		}

		public void SetTitle(string title) { mTitle = title; }
		public void SetCancelable(bool cancelable) { Cancelable = cancelable; }

		public void Show()
		{
			IsShowing = true;
			if (!Device.Current.Dialogs.Contains(this))
				Device.Current.Dialogs.Add(this);
		}

		public void Dismiss()
		{
			IsShowing = false;
			Device.Current.Dialogs.Remove(this);
		}

		public void Cancel() { Dismiss(); }

		internal virtual void Print(StringBuilder text)
		{
			if (!string.IsNullOrEmpty(mTitle))
				text.AppendLine("title: " + mTitle);
			Window.DecorView.Print(text, 0);
		}

		/// <summary>The typed dialog command: a button by its text, or a row by its number.</summary>
		internal virtual void Act(string what)
		{
			throw new InvalidOperationException("this dialog has no buttons or items; act on its views");
		}
	}

	public interface IDialogInterface
	{
	}

	public class AlertDialog : Dialog
	{
		internal string mMessage;
		internal readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> mButtons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();
		internal string[] mItems;
		internal IListAdapter mChoices;
		internal int mChecked = -1;
		internal EventHandler<DialogClickEventArgs> mItemHandler;

		public AlertDialog(Context context) : base(context) { }

		public void SetMessage(string message) { mMessage = message; }

		internal override void Print(StringBuilder text)
		{
			base.Print(text);
			if (!string.IsNullOrEmpty(mMessage))
				text.AppendLine("message: " + mMessage);
			if (mItems != null)
				for (int i = 0; i < mItems.Length; i++)
					text.AppendLine("  " + i + ": " + mItems[i]);
			if (mChoices != null)
				for (int i = 0; i < mChoices.Count; i++)
					text.AppendLine("  " + i + ": (" + (i == mChecked ? "x" : " ") + ") " + View.TextOf(mChoices.GetView(i, null, null)));
			if (mButtons.Count > 0)
				text.AppendLine("buttons: " + string.Join(" | ", mButtons.Select(b => b.Key)));
		}

		internal override void Act(string what)
		{
			if (int.TryParse(what, out int position) && (mItems != null || mChoices != null))
			{
				if (position < 0 || position >= (mItems?.Length ?? mChoices.Count))
					throw new ArgumentOutOfRangeException(nameof(what), "no row " + position);
				if (mChoices != null)
					mChecked = position;
				else
					Dismiss();
				mItemHandler?.Invoke(this, new DialogClickEventArgs(position));
				return;
			}
			var index = mButtons.FindIndex(b => string.Equals(b.Key, what, StringComparison.OrdinalIgnoreCase));
			if (index < 0)
				throw new ArgumentException("no button " + what);
			var button = mButtons[index];
			Dismiss();
			button.Value?.Invoke(this, new DialogClickEventArgs(ButtonWhich[index]));
		}

		internal readonly List<int> ButtonWhich = new List<int>();

		internal void AddButton(string text, int which, EventHandler<DialogClickEventArgs> handler)
		{
			mButtons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
			ButtonWhich.Add(which);
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog mDialog;

			public Builder(Context context) { mDialog = new AlertDialog(context); }

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { mDialog.AddButton(text, -1, handler); return this; }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { mDialog.AddButton(text, -3, handler); return this; }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { mDialog.AddButton(text, -2, handler); return this; }
			public Builder SetTitle(string title) { mDialog.SetTitle(title); return this; }
			public Builder SetMessage(string message) { mDialog.mMessage = message; return this; }
			public Builder SetCancelable(bool cancelable) { mDialog.SetCancelable(cancelable); return this; }
			public AlertDialog Show() { mDialog.Show(); return mDialog; }
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }

		/// <summary>
		/// The style is ignored; Print shows a one-line working message whatever style is set.
		/// </summary>
		public void SetProgressStyle(ProgressDialogStyle style) { }

		internal override void Print(StringBuilder text)
		{
			text.AppendLine("(working) " + mTitle + (string.IsNullOrEmpty(mMessage) ? "" : ": " + mMessage));
		}
	}

	/// <summary>A date dialog: "dialog yyyy-MM-dd" fills it in and presses OK.</summary>
	public class DatePickerDialog : AlertDialog
	{
		DateTime mDate;
		readonly IOnDateSetListener mListener;

		public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
		{
			mListener = listener;
			mDate = new DateTime(year, month + 1, dayOfMonth);
			DatePicker = new DatePicker();
		}

		public DatePicker DatePicker { get; private set; }

		internal override void Print(StringBuilder text)
		{
			text.AppendLine("date: " + mDate.ToString("yyyy-MM-dd") + "   (dialog yyyy-MM-dd to set it)");
		}

		internal override void Act(string what)
		{
			var date = DateTime.ParseExact(what, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
			var millis = (long)(date - new DateTime(1970, 1, 1)).TotalMilliseconds;
			if ((DatePicker.MinDate != 0 && millis < DatePicker.MinDate) || (DatePicker.MaxDate != 0 && millis > DatePicker.MaxDate))
				throw new ArgumentOutOfRangeException(nameof(what), "the date is outside the allowed range");
			mDate = date;
			Dismiss();
			mListener.OnDateSet(DatePicker, date.Year, date.Month - 1, date.Day);
		}

		public interface IOnDateSetListener
		{
			void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
		}
	}
}

namespace Android.Widget
{
	public class DatePicker : Java.Lang.Object
	{
		/// <summary>
		/// Both start at 0, which Act in DatePickerDialog reads as no bound, whereas Android's
		/// picker starts with its own fixed range of years.
		/// </summary>
		public long MinDate { get; set; }
		public long MaxDate { get; set; }
	}
}

namespace Android.Support.V4.App
{
	public class FragmentManager : Java.Lang.Object
	{
		internal FragmentManager(Context context)
		{
			Context = context;
		}

		internal Context Context { get; private set; }
	}

	public class Fragment : Java.Lang.Object
	{
		public Context Context { get; internal set; }
		public Android.App.Activity Activity { get { return Context as Android.App.Activity; } }

		public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}
	}

	public class DialogFragment : Fragment
	{
		public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			return new Android.App.Dialog(Context);
		}

		public void Show(FragmentManager manager, string tag)
		{
			Context = manager.Context;
			// Ignores the tag and any fragment transaction: each call builds a new dialog through
			// OnCreateDialog and shows it at once.
			OnCreateDialog(null).Show();
		}
	}

	public abstract class FragmentPagerAdapter : V4.View.PagerAdapter
	{
		protected FragmentPagerAdapter(FragmentManager manager)
		{
			Manager = manager;
		}

		internal FragmentManager Manager { get; private set; }

		public abstract Fragment GetItem(int position);

		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) { return null; }

		public virtual IParcelable SaveState() { return null; }

		internal override Android.Views.View Page(ViewGroup container, int position)
		{
			// GetItem runs for every page asked for, unlike Android's adapter, which reuses a
			// fragment it already added for that position.
			var fragment = GetItem(position);
			fragment.Context = Manager.Context;
			return fragment.OnCreateView(new LayoutInflater(Manager.Context), container, null);
		}
	}

	public class ActivityCompat : V4.Content.ContextCompat
	{
		/// <summary>
		/// Empty: unlike on Android, the user is never asked and no permission result ever comes
		/// back to the activity.
		/// </summary>
		public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
		{
		}
	}
}

namespace Android.Support.V4.Content
{
	public class ContextCompat : Java.Lang.Object
	{
		/// <summary>Permissions are granted on this device.</summary>
		public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission)
		{
			return Android.Content.PM.Permission.Granted;
		}
	}

	public class FileProvider : Java.Lang.Object
	{
		public static Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
		{
			// Ignores the authority and returns a file URI, where Android's provider returns a
			// content URI.
			return Net.Uri.FromFile(file);
		}
	}
}

namespace Android.Support.V7.App
{
	public class AppCompatActivity : Android.App.Activity
	{
		public AppCompatActivity()
		{
			SupportFragmentManager = new V4.App.FragmentManager(this);
		}

		public V4.App.FragmentManager SupportFragmentManager { get; private set; }
		public ActionBar SupportActionBar { get; } = new ActionBar();
	}

	public class ActionBar : Java.Lang.Object
	{
		public bool HomeAsUp { get; private set; }

		public void SetDisplayHomeAsUpEnabled(bool enabled) { HomeAsUp = enabled; }
		public void SetHomeButtonEnabled(bool enabled) { }
	}

	public class ActionBarDrawerToggle : Java.Lang.Object, V4.Widget.DrawerLayout.IDrawerListener
	{
		public ActionBarDrawerToggle(Android.App.Activity activity, V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
		{
		}

		public void SyncState() { }
		public void OnConfigurationChanged(Content.Res.Configuration newConfig) { }
	}

	public class AlertDialog : Android.App.AlertDialog
	{
		public AlertDialog(Context context) : base(context) { }

		public new class Builder : Java.Lang.Object
		{
			readonly AlertDialog mDialog;

			public Builder(Context context) { mDialog = new AlertDialog(context); }

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { mDialog.AddButton(text, -1, handler); return this; }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { mDialog.AddButton(text, -2, handler); return this; }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { mDialog.AddButton(text, -3, handler); return this; }
			public Builder SetTitle(string title) { mDialog.SetTitle(title); return this; }
			public Builder SetMessage(string message) { mDialog.mMessage = message; return this; }

			public Builder SetSingleChoiceItems(IListAdapter adapter, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				mDialog.mChoices = adapter;
				mDialog.mChecked = checkedItem;
				mDialog.mItemHandler = handler;
				return this;
			}

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				mDialog.mItems = items;
				mDialog.mItemHandler = handler;
				return this;
			}

			/// <summary>
			/// Returns the same dialog on every call, whereas Android's builder creates a new one
			/// each time.
			/// </summary>
			public AlertDialog Create() { return mDialog; }
			public AlertDialog Show() { mDialog.Show(); return mDialog; }
		}
	}
}
