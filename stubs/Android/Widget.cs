// Stand-in for Android.Widget, Android.Text, Android.Webkit and the support-library views (ViewPager, DrawerLayout,
// TabLayout): each keeps its state (text, hint, checked, adapter, bitmap, page) and raises its events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Host;
using Android.Util;
using Android.Views;

namespace Android.Text
{
	public enum FromHtmlOptions
	{
		ModeLegacy = 0,
		ModeCompact = 63
	}

	public interface ISpanned : Java.Lang.ICharSequence
	{
	}

	public class Html : Java.Lang.Object
	{
		public static ISpanned FromHtml(string source)
		{
			return new Spanned(source);
		}

		public static ISpanned FromHtml(string source, FromHtmlOptions flags)
		{
			return new Spanned(source);
		}

		/// <summary>The text of an HTML fragment: tags dropped, line breaks kept, entities decoded.</summary>
		class Spanned : Java.Lang.Object, ISpanned
		{
			readonly string mText;

			public Spanned(string html)
			{
				var text = Regex.Replace(html ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
				// Each link becomes its text followed by its address in parentheses, unlike
				// Android, whose text keeps only the link text.
				text = Regex.Replace(text, @"<a\s[^>]*href\s*=\s*['""]([^'""]*)['""][^>]*>(.*?)</a>", "$2 ($1)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				mText = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", "")).Trim();
			}

			public override string ToString()
			{
				return mText;
			}
		}
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }
	}

	public static class TextUtils
	{
		public static bool IsEmpty(string str)
		{
			return string.IsNullOrEmpty(str);
		}
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod
	{
	}

	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static IMovementMethod Instance { get; } = new LinkMovementMethod();
	}
}

namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}

	public class Toast : Java.Lang.Object
	{
		readonly string mText;

		Toast(string text)
		{
			mText = text;
		}

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			// The duration is ignored here, unlike Android, which shows the toast for a short or a
			// long time.
			return new Toast(text);
		}

		public void Show()
		{
			Device.Current.Toast(mText);
		}
	}

	public class TextView : View
	{
		string mText = "";

		public TextView(Context context) : base(context) { }

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			mText = Device.Current.Resources.Value(Attr(attrs, "text")) ?? "";
			Hint = Device.Current.Resources.Value(Attr(attrs, "hint"));
			Password = (Attr(attrs, "inputType") ?? "").Contains("Password");
		}

		public TextView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }
		protected TextView(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

		internal static string Attr(IAttributeSet attrs, string name)
		{
			return (attrs as AttributeSet)?[name];
		}

		internal bool Password { get; private set; }

		public string Text
		{
			get { return mText; }
			set
			{
				var text = value ?? "";
				// Setting the same text raises no TextChanged here, unlike Android, whose setText
				// notifies text watchers every time.
				if (text == mText)
					return;
				mText = text;
				TextChanged?.Invoke(this, new Text.TextChangedEventArgs(text));
			}
		}

		public string Hint { get; set; }
		public Java.Lang.ICharSequence TextFormatted { set { Text = value?.ToString(); } }
		public Text.Method.IMovementMethod MovementMethod { get; set; }
		public Graphics.Color TextColor { get; private set; }

		public event EventHandler<Text.TextChangedEventArgs> TextChanged;

		public void SetTextColor(Graphics.Color color) { TextColor = color; }
		public void SetText(Java.Lang.ICharSequence text, BufferType type) { Text = text?.ToString(); }
		string mCompound;

		public void SetCompoundDrawablesWithIntrinsicBounds(Graphics.Drawables.Drawable left, Graphics.Drawables.Drawable top, Graphics.Drawables.Drawable right, Graphics.Drawables.Drawable bottom)
		{
			var names = new[] { left, top, right, bottom }.OfType<Graphics.Drawables.ResourceDrawable>().Select(d => d.Name);
			mCompound = names.Any() ? " [" + string.Join(" ", names) + "]" : null;
		}

		internal override string Describe()
		{
			if (!string.IsNullOrEmpty(mText))
				return "\"" + (Password ? new string('*', mText.Length) : mText) + "\"" + mCompound;
			return string.IsNullOrEmpty(Hint) ? (this is EditText ? "\"\"" : null) : "hint: " + Hint;
		}

		public enum BufferType
		{
			Normal = 0
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public EditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
		protected EditText(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public Button(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
		protected Button(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

		internal override bool DefaultClickable { get { return true; } }
	}

	public abstract class CompoundButton : Button
	{
		bool mChecked;

		public CompoundButton(Context context) : base(context) { }

		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			mChecked = Attr(attrs, "checked") == "true";
		}

		public bool Checked
		{
			get { return mChecked; }
			set
			{
				if (value == mChecked)
					return;
				mChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public override bool PerformClick()
		{
			// A button that is not clickable neither toggles nor calls the handler here, unlike
			// Android, whose performClick toggles and calls the listener without checking the
			// clickable flag.
			if (!Clickable)
				return false;
			Checked = !Checked;
			base.PerformClick();
			return true;
		}

		internal override string Describe()
		{
			return (mChecked ? "(x) " : "( ) ") + base.Describe();
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; private set; }
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ImageView : View
	{
		Graphics.Bitmap mBitmap;
		string mImage;
		ScaleType mScaleType = ScaleType.FitCenter;

		public ImageView(Context context) : base(context) { }

		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var src = TextView.Attr(attrs, "src");
			if (src != null)
				mImage = src.Substring(src.IndexOf('/') + 1);
		}

		public ImageView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }
		protected ImageView(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

		public Graphics.Matrix ImageMatrix { get; set; }
		public Graphics.Bitmap Bitmap { get { return mBitmap; } }

		public Graphics.Drawables.Drawable Drawable
		{
			get { return mBitmap != null ? new Graphics.Drawables.BitmapDrawable(mBitmap) : mImage != null ? new Graphics.Drawables.ResourceDrawable(mImage) : null; }
		}

		public void SetImageResource(int resId)
		{
			mBitmap = null;
			mImage = Device.Current.Resources.Name(resId);
		}

		public void SetImageBitmap(Graphics.Bitmap bm)
		{
			mBitmap = bm;
			mImage = null;
		}

		public virtual void SetImageURI(Net.Uri uri)
		{
			// Only the URI's path is read, as a file, whatever its scheme, unlike Android, which
			// also resolves content and resource URIs.
			mBitmap = uri == null ? null : Graphics.BitmapFactory.DecodeFile(uri.Path, null);
			mImage = null;
		}

		public virtual void SetScaleType(ScaleType scaleType) { mScaleType = scaleType; }
		public ScaleType GetScaleType() { return mScaleType; }

		internal override string Describe()
		{
			if (mBitmap != null)
				return "[image " + mBitmap.Width + "x" + mBitmap.Height + "]";
			return mImage == null ? null : "[" + mImage + "]";
		}

		public enum ScaleType
		{
			Center,
			CenterCrop,
			CenterInside,
			FitCenter,
			FitXy,
			Matrix
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { }
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal override bool DefaultClickable { get { return true; } }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public Graphics.Drawables.Drawable IndeterminateDrawable { get; } = new Graphics.Drawables.ResourceDrawable("progress");

		internal override string Describe() { return "(working)"; }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class NumberPicker : LinearLayout
	{
		string[] mDisplayed;
		int mValue;

		public NumberPicker(Context context) : base(context) { }
		public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>
		/// MinValue and MaxValue are stored as given, unlike Android, whose setters also move the
		/// current value into the new range.
		/// </summary>
		public int MinValue { get; set; }
		public int MaxValue { get; set; }
		public bool WrapSelectorWheel { get; set; }
		public event EventHandler<ValueChangeEventArgs> ValueChanged;

		public int Value
		{
			get { return mValue; }
			// The value is always clamped here, even with WrapSelectorWheel set, unlike Android,
			// which wraps it around the range in that case.
			set { mValue = Math.Max(MinValue, Math.Min(MaxValue, value)); }
		}

		public void SetDisplayedValues(string[] displayedValues) { mDisplayed = displayedValues; }

		/// <summary>The user turns the wheel to value.</summary>
		internal void Pick(int value)
		{
			if (value < MinValue || value > MaxValue)
				throw new ArgumentOutOfRangeException(nameof(value), "the picker takes " + MinValue + " to " + MaxValue);
			var old = mValue;
			mValue = value;
			ValueChanged?.Invoke(this, new ValueChangeEventArgs(old, value));
		}

		internal override string Describe()
		{
			Func<int, string> shown = i => mDisplayed != null && i - MinValue < mDisplayed.Length ? mDisplayed[i - MinValue] : i.ToString();
			return mValue + ": \"" + shown(mValue) + "\" (" + MinValue + ".." + MaxValue + ": " +
				string.Join(", ", Enumerable.Range(MinValue, MaxValue - MinValue + 1).Select(i => i + "=" + shown(i))) + ")";
		}

		internal override void Print(StringBuilder text, int depth)
		{
			if (Visibility == ViewStates.Visible)
				text.Append(new string(' ', 2 * depth)).Append(IdName ?? "-").Append(" [NumberPicker] ").AppendLine(Describe());
		}

		public class ValueChangeEventArgs : EventArgs
		{
			public ValueChangeEventArgs(int oldVal, int newVal)
			{
				OldVal = oldVal;
				NewVal = newVal;
			}

			public int OldVal { get; private set; }
			public int NewVal { get; private set; }
		}
	}

	public interface IListAdapter
	{
		int Count { get; }
		View GetView(int position, View convertView, ViewGroup parent);
		int GetItemViewType(int position);
	}

	public interface ISectionIndexer
	{
		int GetPositionForSection(int sectionIndex);
		int GetSectionForPosition(int position);
		Java.Lang.Object[] GetSections();
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		protected BaseAdapter() { }
		protected BaseAdapter(IntPtr handle, Runtime.JniHandleOwnership transfer) { }

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual int ViewTypeCount { get { return 1; } }
		public virtual int GetItemViewType(int position) { return 0; }
		/// <summary>
		/// This does nothing in the stub, unlike Android, which tells the list to rebuild its rows;
		/// here the list rebinds whenever it is printed.
		/// </summary>
		public void NotifyDataSetChanged() { }
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter() { }
		protected BaseAdapter(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position)
		{
			var item = this[position];
			return item as Java.Lang.Object ?? new Java.Lang.Boxed(item);
		}
	}

	public class ArrayAdapter : BaseAdapter
	{
		readonly Context mContext;
		readonly System.Collections.IList mItems;

		protected ArrayAdapter(Context context, System.Collections.IList items)
		{
			mContext = context;
			mItems = items;
		}

		public override int Count { get { return mItems.Count; } }
		public override Java.Lang.Object GetItem(int position) { return new Java.Lang.Boxed(mItems[position]); }
		public override long GetItemId(int position) { return position; }

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			return new TextView(mContext) { Text = mItems[position]?.ToString() };
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		/// <summary>
		/// The text view resource id is ignored and GetView always builds a plain TextView, unlike
		/// Android, which inflates that resource.
		/// </summary>
		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, objects.ToList()) { }
		public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, objects.ToList()) { }
	}

	public abstract class AdapterView : ViewGroup
	{
		const int VisibleRows = 10;
		IListAdapter mAdapter;
		int mFirst;
		readonly Dictionary<int, View> mRows = new Dictionary<int, View>();

		public AdapterView(Context context) : base(context) { }
		public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public IListAdapter Adapter
		{
			get { return mAdapter; }
			set { mAdapter = value; mFirst = 0; Unbind(); }
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		void Unbind()
		{
			foreach (var row in mRows.Values)
				RemoveView(row);
			mRows.Clear();
		}

		/// <summary>Binds the rows in view through the adapter, as laying out the list does.</summary>
		internal void Bind()
		{
			if (mAdapter == null)
				return;
			var count = mAdapter.Count;
			mFirst = Math.Max(0, Math.Min(mFirst, count - VisibleRows));
			var old = new Dictionary<int, View>(mRows);
			Unbind();
			for (int i = mFirst; i < Math.Min(count, mFirst + VisibleRows); i++)
			{
				old.TryGetValue(i, out View convert);
				var row = mAdapter.GetView(i, convert, this);
				mRows[i] = row;
				AddView(row);
			}
		}

		internal void ScrollToEnd()
		{
			mFirst = int.MaxValue;
			Bind();
		}

		internal int RowOf(View view)
		{
			return mRows.Where(r => r.Value == view).Select(r => r.Key).DefaultIfEmpty(-1).First();
		}

		internal void PerformItemClick(int position)
		{
			if (mAdapter == null || position < 0 || position >= mAdapter.Count)
				throw new ArgumentOutOfRangeException(nameof(position), "the list has no row " + position);
			mRows.TryGetValue(position, out View row);
			ItemClick?.Invoke(this, new ItemClickEventArgs(this, row, position, position));
		}

		internal override void Print(StringBuilder text, int depth)
		{
			if (Visibility != ViewStates.Visible)
				return;
			Bind();
			var count = mAdapter?.Count ?? 0;
			text.Append(new string(' ', 2 * depth)).Append(IdName ?? "-").Append(" [").Append(GetType().Name).Append("] ")
				.AppendLine(count + " rows" + (count > mFirst + VisibleRows ? " (scroll for more)" : ""));
			foreach (var row in mRows.OrderBy(r => r.Key))
				text.Append(new string(' ', 2 * depth + 2)).Append('[').Append(row.Key).Append("] ").AppendLine(TextOf(row.Value));
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}
	}

	public class ListView : AdapterView
	{
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public bool FastScrollEnabled { get; set; }
		/// <summary>
		/// This does nothing in the stub, unlike Android, which scrolls the list to the position.
		/// </summary>
		public void SetSelection(int position) { }
	}
}

namespace Android.Webkit
{
	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
		public virtual void OnPageStarted(WebView view, string url, Graphics.Bitmap favicon) { }
		public virtual void OnPageFinished(WebView view, string url) { }
	}

	/// <summary>Fetches nothing: it shows the address or the size of the page it was given.</summary>
	public class WebView : ViewGroup
	{
		WebViewClient mClient;

		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }
		public string Data { get; private set; }

		public void SetWebViewClient(WebViewClient client) { mClient = client; }

		public void LoadUrl(string url)
		{
			// The client is asked to override even this call, unlike Android, which does not call
			// shouldOverrideUrlLoading for pages loaded through loadUrl.
			if (mClient != null && mClient.ShouldOverrideUrlLoading(this, url))
				return;
			Url = url;
			Data = null;
			mClient?.OnPageStarted(this, url, null);
			mClient?.OnPageFinished(this, url);
		}

		public void LoadData(string data, string mimeType, string encoding)
		{
			Url = "data:" + mimeType;
			Data = data;
			mClient?.OnPageStarted(this, Url, null);
			mClient?.OnPageFinished(this, Url);
			// The page's scripts from other sites run through their stand-ins, if any.
			foreach (Match script in Regex.Matches(data, @"<script[^>]*\ssrc=""([^""]+)""", RegexOptions.IgnoreCase))
				foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).Where(t => typeof(Host.IPageScript).IsAssignableFrom(t) && !t.IsInterface))
				{
					var stand = (Host.IPageScript)Activator.CreateInstance(type);
					if (stand.Url == script.Groups[1].Value)
						stand.Run(this, data);
				}
		}

		internal override string Describe()
		{
			return Data == null ? Url : "(a page of " + Data.Length + " characters)";
		}
	}
}

namespace Android.Host
{
	/// <summary>
	/// A script that a page loads from another site. The WebView fetches nothing, so a stand-in of that site's
	/// script implements this, and the WebView runs it when a page it loads names its address.
	/// </summary>
	public interface IPageScript
	{
		string Url { get; }
		void Run(Android.Webkit.WebView view, string page);
	}
}

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public const int PositionNone = -2;
		internal event Action Changed;

		public abstract int Count { get; }
		public virtual int GetItemPosition(Java.Lang.Object item) { return -1; }
		public void NotifyDataSetChanged() { Changed?.Invoke(); }
		internal abstract Android.Views.View Page(ViewGroup container, int position);
	}

	public class ViewPager : ViewGroup
	{
		PagerAdapter mAdapter;
		int mCurrent;

		public ViewPager(Context context) : base(context) { }
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
		protected ViewPager(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

		public PagerAdapter Adapter
		{
			get { return mAdapter; }
			set
			{
				if (mAdapter != null)
					mAdapter.Changed -= ShowPage;
				mAdapter = value;
				// A null adapter throws NullReferenceException here, unlike Android, which accepts
				// null.
				mAdapter.Changed += ShowPage;
				mCurrent = 0;
				ShowPage();
			}
		}

		public int CurrentItem
		{
			get { return mCurrent; }
			set { SetCurrentItem(value, false); }
		}

		public void SetCurrentItem(int item, bool smoothScroll)
		{
			// An out-of-range page throws here, unlike Android, which clamps it to the first or
			// last page.
			if (mAdapter != null && (item < 0 || item >= mAdapter.Count))
				throw new ArgumentOutOfRangeException(nameof(item), "the pager has no page " + item);
			mCurrent = item;
			ShowPage();
		}

		/// <summary>The current page, made through the adapter.</summary>
		void ShowPage()
		{
			RemoveAllViews();
			if (mAdapter == null || mAdapter.Count == 0)
				return;
			mCurrent = Math.Min(mCurrent, mAdapter.Count - 1);
			var page = mAdapter.Page(this, mCurrent);
			if (page != null)
				AddView(page);
		}

		internal override string Describe()
		{
			return "page " + mCurrent + " of " + (mAdapter?.Count ?? 0);
		}
	}

	public static class MenuItemCompat
	{
		public static void SetShowAsAction(IMenuItem item, int actionEnum)
		{
			item.SetShowAsAction((ShowAsAction)actionEnum);
		}
	}
}

namespace Android.Support.V4.Widget
{
	public class DrawerLayout : ViewGroup
	{
		public DrawerLayout(Context context) : base(context) { }
		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal bool Open { get; private set; }
		internal Android.Widget.ListView List { get { return mChildren.OfType<Android.Widget.ListView>().FirstOrDefault(); } }

		/// <summary>
		/// The drawer view is ignored and the listener is never stored or called, unlike Android,
		/// which tracks each drawer and notifies the listener.
		/// </summary>
		public bool IsDrawerOpen(Android.Views.View drawerView) { return Open; }
		public void OpenDrawer(Android.Views.View drawerView) { Open = true; }
		public void CloseDrawer(Android.Views.View drawerView) { Open = false; }
		public void SetDrawerListener(IDrawerListener listener) { }

		/// <summary>The drawer's entries in one line, then the screen's content.</summary>
		internal override void Print(StringBuilder text, int depth)
		{
			var list = List;
			if (list?.Adapter != null)
				text.AppendLine("menu: " + string.Join(" | ", Enumerable.Range(0, list.Adapter.Count).Select(i => i + " " + string.Join(" ", list.Adapter.GetView(i, null, list).Descendants(visibleOnly: true).OfType<Android.Widget.TextView>().Select(t => t.Text)))));
			foreach (var child in mChildren.Where(c => c != list))
				child.Print(text, depth);
		}

		public interface IDrawerListener
		{
		}
	}
}

namespace Android.Support.Design.Widget
{
	public class TabLayout : ViewGroup
	{
		public TabLayout(Context context) : base(context) { }
		public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>
		/// This does nothing in the stub, unlike Android, which builds one tab for each of the
		/// pager's pages and keeps the tabs in step with the pager.
		/// </summary>
		public void SetupWithViewPager(V4.View.ViewPager viewPager) { }
	}
}
