// Stand-in for Android.Views and Android.Views.InputMethods: views keep their state and raise their events when
// the device acts on them; layouts are inflated from the app's embedded XML. Nothing is drawn or measured.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.Content;
using Android.Host;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public enum DescendantFocusability
	{
		BeforeDescendants = 131072,
		BlockDescendants = 393216
	}

	public enum ScrollbarStyles
	{
		InsideOverlay = 0
	}

	[Flags]
	public enum ShowAsAction
	{
		Never = 0,
		IfRoom = 1,
		Always = 2
	}

	public class InflateException : Exception
	{
		public InflateException(string message) : base(message) { }
	}

	public class MotionEvent : Java.Lang.Object
	{
	}

	public interface IMenu
	{
		IMenuItem Add(string title);
	}

	public interface IMenuItem
	{
		IMenuItem SetIcon(int iconRes);
		void SetShowAsAction(ShowAsAction actionEnum);
		IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum);
		int ItemId { get; }
	}

	class Menu : IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();

		public IMenuItem Add(string title)
		{
			var item = new MenuItem(0, title);
			Items.Add(item);
			return item;
		}
	}

	class MenuItem : Java.Lang.Object, IMenuItem
	{
		readonly string mTitle;
		int mIcon;

		public MenuItem(int id, string title)
		{
			ItemId = id;
			mTitle = title;
		}

		public int ItemId { get; private set; }
		public IMenuItem SetIcon(int iconRes) { mIcon = iconRes; return this; }
		/// <summary>
		/// This stub ignores the action flags, unlike Android, which records them to decide where
		/// the item is shown.
		/// </summary>
		public void SetShowAsAction(ShowAsAction actionEnum) { }
		public IMenuItem SetShowAsActionFlags(ShowAsAction actionEnum) { return this; }

		internal string Describe()
		{
			return !string.IsNullOrEmpty(mTitle) ? mTitle : "[" + Device.Current.Resources.Name(mIcon) + "]";
		}
	}

	class AttributeSet : IAttributeSet
	{
		readonly Dictionary<string, string> mValues;

		public AttributeSet(XElement element)
		{
			mValues = element.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value);
		}

		public string this[string name] { get { return mValues.TryGetValue(name, out string value) ? value : null; } }
	}

	public class View : Java.Lang.Object
	{
		readonly Dictionary<int, Java.Lang.Object> mTags = new Dictionary<int, Java.Lang.Object>();
		EventHandler mClick;
		bool? mClickable;

		public View(Context context)
		{
			Context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context)
		{
			var a = attrs as AttributeSet;
			if (a == null)
				return;
			var res = Device.Current.Resources;
			if (a["id"] != null)
				Id = res.Id("Id", a["id"].Substring(a["id"].IndexOf('/') + 1));
			if (a["visibility"] != null)
				Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), a["visibility"], true);
			if (a["clickable"] != null)
				mClickable = bool.Parse(a["clickable"]);
			if (a["enabled"] != null)
				Enabled = bool.Parse(a["enabled"]);
		}

		public View(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

		protected View(IntPtr handle, Runtime.JniHandleOwnership transfer) { }

		public int Id { get; set; }
		public Context Context { get; private set; }
		public ViewGroup Parent { get; internal set; }
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public Java.Lang.Object Tag { get; set; }
		/// <summary>
		/// Width and Height are always 0 in this stub, because nothing is measured, unlike Android,
		/// which gives the laid-out size.
		/// </summary>
		public int Width { get { return 0; } }
		public int Height { get { return 0; } }
		public OS.IBinder WindowToken { get; } = new WindowBinder();
		public ScrollbarStyles ScrollBarStyle { get; set; }
		public Graphics.Color BackgroundColor { get; private set; }
		public int BackgroundResource { get; private set; }

		public bool Clickable
		{
			get { return mClickable ?? (mClick != null || DefaultClickable); }
			set { mClickable = value; }
		}

		internal virtual bool DefaultClickable { get { return false; } }

		public event EventHandler Click
		{
			add { mClick += value; mClickable = true; }
			remove { mClick -= value; }
		}

		/// <summary>The view's click, as a tap does; false when it takes none.</summary>
		public virtual bool PerformClick()
		{
			// Here a view that is not clickable returns false without calling the handler, unlike
			// Android, whose performClick calls a set listener whatever the clickable flag says.
			if (!Clickable || mClick == null)
				return false;
			mClick(this, EventArgs.Empty);
			return true;
		}

		public bool IsShown
		{
			get
			{
				View view = this;
				for (; view.Parent != null; view = view.Parent)
					if (view.Visibility != ViewStates.Visible)
						return false;
				return view.Visibility == ViewStates.Visible && view is ViewGroup.Root;
			}
		}

		public void SetTag(int key, Java.Lang.Object tag) { mTags[key] = tag; }
		public Java.Lang.Object GetTag(int key) { return mTags.TryGetValue(key, out var tag) ? tag : null; }
		public void SetBackgroundResource(int resid) { BackgroundResource = resid; }
		public void SetBackgroundColor(Graphics.Color color) { BackgroundColor = color; }

		protected virtual void OnDraw(Graphics.Canvas canvas) { }
		protected virtual void OnAttachedToWindow() { }
		protected virtual void OnDetachedFromWindow() { }
		internal void Attached(bool attached) { if (attached) OnAttachedToWindow(); else OnDetachedFromWindow(); }

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}

		public View FindViewById(int id)
		{
			if (id == 0)
				return null;
			return Descendants().FirstOrDefault(v => v.Id == id);
		}

		internal virtual IEnumerable<View> Children { get { return Enumerable.Empty<View>(); } }

		/// <summary>This view and every view under it, depth first.</summary>
		internal IEnumerable<View> Descendants(bool visibleOnly = false)
		{
			if (visibleOnly && Visibility != ViewStates.Visible)
				yield break;
			yield return this;
			foreach (var child in Children.ToList())
				foreach (var view in child.Descendants(visibleOnly))
					yield return view;
		}

		// ---- printing

		internal string IdName { get { return Id == 0 ? null : Device.Current.Resources.IdName(Id); } }

		/// <summary>What the screen shows of this view itself, or null.</summary>
		internal virtual string Describe() { return null; }

		internal virtual void Print(StringBuilder text, int depth)
		{
			if (Visibility != ViewStates.Visible)
				return;
			var described = Describe();
			if (described == null && !(Clickable && mClick != null))
				return;
			text.Append(new string(' ', 2 * depth)).Append(IdName ?? "-").Append(" [").Append(GetType().Name).Append(']');
			if (described != null)
				text.Append(' ').Append(described);
			if (!Enabled)
				text.Append(" (disabled)");
			text.AppendLine();
		}

		/// <summary>A row of a list in one line: the texts and images of its shown views.</summary>
		internal static string TextOf(View row)
		{
			if (row == null)
				return "";
			var parts = row.Descendants(visibleOnly: true).Select(v => new { v.IdName, Text = v.Describe() }).Where(p => !string.IsNullOrEmpty(p.Text));
			return string.Join(" | ", parts.Select(p => (p.IdName == null ? "" : p.IdName + ": ") + p.Text.Replace("\n", " / ")));
		}

		class WindowBinder : OS.IBinder
		{
		}
	}

	public abstract class ViewGroup : View
	{
		internal readonly List<View> mChildren = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
		protected ViewGroup(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

		public DescendantFocusability DescendantFocusability { get; set; }
		public int ChildCount { get { return mChildren.Count; } }
		public View GetChildAt(int index) { return mChildren[index]; }

		public void AddView(View child)
		{
			// A child that already has a parent is moved here, unlike Android, which throws
			// IllegalStateException for it.
			child.Parent?.RemoveView(child);
			mChildren.Add(child);
			child.Parent = this;
			if (IsShown)
				foreach (var view in child.Descendants())
					view.Attached(true);
		}

		/// <summary>
		/// This stub ignores width and height, unlike Android, which uses them as the child's
		/// layout parameters.
		/// </summary>
		public void AddView(View child, int width, int height)
		{
			AddView(child);
		}

		public void RemoveView(View child)
		{
			if (mChildren.Remove(child))
			{
				child.Parent = null;
				foreach (var view in child.Descendants())
					view.Attached(false);
			}
		}

		public void RemoveAllViews()
		{
			foreach (var child in mChildren.ToList())
				RemoveView(child);
		}

		public virtual bool OnInterceptTouchEvent(MotionEvent ev)
		{
			return false;
		}

		internal override IEnumerable<View> Children { get { return mChildren; } }

		internal override void Print(StringBuilder text, int depth)
		{
			if (Visibility != ViewStates.Visible)
				return;
			var length = text.Length;
			base.Print(text, depth);
			var childDepth = text.Length > length ? depth + 1 : depth;
			foreach (var child in Children.ToList())
				child.Print(text, childDepth);
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;
		}

		/// <summary>The top of a window's view tree.</summary>
		internal class Root : ViewGroup
		{
			public Root(Context context) : base(context) { }
		}
	}

	public class Window : Java.Lang.Object
	{
		internal Window(Context context)
		{
			Root = new ViewGroup.Root(context);
		}

		internal ViewGroup Root { get; private set; }
		internal View Focus { get; set; }

		public View DecorView { get { return Root; } }
		/// <summary>
		/// With nothing focused this stub gives the root view, unlike Android, which gives null.
		/// </summary>
		public View CurrentFocus { get { return Focus ?? Root; } }
	}

	public class LayoutInflater : Java.Lang.Object
	{
		static readonly Dictionary<string, Type> cTypes = new Dictionary<string, Type>();
		readonly Context mContext;

		internal LayoutInflater(Context context)
		{
			mContext = context;
		}

		public View Inflate(int resource, ViewGroup root)
		{
			return Inflate(resource, root, root != null);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			XElement element;
			using (var stream = Device.Current.Resources.Layout(resource))
				element = XDocument.Load(stream).Root;
			if (element.Name.LocalName == "merge")
			{
				// A merge layout is always added to root here, whatever attachToRoot says, and a
				// null root gives NullReferenceException, unlike Android, which throws
				// InflateException in both cases.
				foreach (var child in element.Elements())
					root.AddView(Build(child));
				return root;
			}
			var view = Build(element);
			if (attachToRoot && root != null)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		View Build(XElement element)
		{
			var attrs = new AttributeSet(element);
			if (element.Name.LocalName == "include")
			{
				var included = Inflate(Device.Current.Resources.LayoutId(attrs["layout"].Substring("@layout/".Length)), null, false);
				if (attrs["id"] != null)
					included.Id = Device.Current.Resources.Id("Id", attrs["id"].Substring(attrs["id"].IndexOf('/') + 1));
				if (attrs["visibility"] != null)
					included.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), attrs["visibility"], true);
				return included;
			}
			var type = ViewType(element.Name.LocalName);
			var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) })
				?? throw new InflateException(type.FullName + " has no (Context, IAttributeSet) constructor");
			View view;
			try
			{
				view = (View)ctor.Invoke(new object[] { mContext, attrs });
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
			if (view is ViewGroup group)
				foreach (var child in element.Elements())
					group.AddView(Build(child));
			return view;
		}

		/// <summary>A layout's element name: a framework widget, a Java name of a support-library view, or a .NET full name.</summary>
		static Type ViewType(string name)
		{
			lock (cTypes)
			{
				if (cTypes.TryGetValue(name, out Type known))
					return known;
				var candidates = name.Contains('.')
					? new[] { name, name.StartsWith("com.google.") ? name.Substring("com.google.".Length) : name }
					: new[] { "Android.Widget." + name, "Android.Views." + name, "Android.Webkit." + name };
				var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
					.FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && candidates.Any(c => string.Equals(t.FullName.Replace('+', '.'), c, StringComparison.OrdinalIgnoreCase)))
					?? throw new InflateException("no view class " + name);
				return cTypes[name] = type;
			}
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags
	{
		None = 0
	}

	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(OS.IBinder windowToken, HideSoftInputFlags flags)
		{
			return true;
		}
	}
}

namespace Android.Util
{
	public interface IAttributeSet
	{
	}

	public static class Log
	{
		public static int Debug(string tag, string msg)
		{
			// This stub writes nothing to any log and always returns 0, unlike Android, which logs
			// the message and returns the number of bytes written.
			return 0;
		}
	}

	public static class Patterns
	{
		public static Java.Util.Regex.Pattern EmailAddress { get; } = new Java.Util.Regex.Pattern(
			@"[a-zA-Z0-9\+\._%\-\+]{1,256}@[a-zA-Z0-9][a-zA-Z0-9\-]{0,64}(\.[a-zA-Z0-9][a-zA-Z0-9\-]{0,25})+");
		public static Java.Util.Regex.Pattern Phone { get; } = new Java.Util.Regex.Pattern(@"(\+[0-9]+[\- \.]*)?(\([0-9]+\)[\- \.]*)?([0-9][0-9\- \.]+[0-9])");
	}
}
