// Stand-in for the Android device: one UI thread with its message loop, the activity stack, dialogs, toasts,
// intents that no activity of the app handles, and a screen printed as text that takes typed commands.
// It draws nothing: no pixels, measuring or animation.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Android.Content.Res;

namespace Android.Host
{
	public class Device
	{
		public static Device Current { get; private set; }

		readonly BlockingCollection<Action> mQueue = new BlockingCollection<Action>();
		readonly Thread mUiThread;
		int mBusy;
		int mOperations;
		internal readonly List<Activity> Stack = new List<Activity>();
		internal readonly List<Dialog> Dialogs = new List<Dialog>();
		readonly List<string> mEvents = new List<string>();
		PendingPick mPendingPick;

		public Assembly App { get; private set; }
		public string DataFolder { get; private set; }
		public Application Application { get; private set; }
		internal Resources Resources { get; private set; }
		public TextWriter Log { get; set; } = Console.Out;
		public bool InBackground { get; private set; }

		public Device(Assembly app, string dataFolder = null)
		{
			App = app;
			DataFolder = dataFolder ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			Directory.CreateDirectory(DataFolder);
			Resources = new Resources(app);
			Current = this;
			mUiThread = new Thread(Loop) { IsBackground = true, Name = "UI" };
			mUiThread.Start();
		}

		public Activity Top { get { return Stack.LastOrDefault(); } }
		public Dialog TopDialog { get { return Dialogs.LastOrDefault(d => d.IsShowing); } }
		public bool IsUiThread { get { return Thread.CurrentThread == mUiThread; } }

		// ---- the UI thread

		void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new UiContext(this));
			// The device's locale.
			Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("da-DK");
			foreach (var action in mQueue.GetConsumingEnumerable())
			{
				// An exception from a posted action is only recorded as an event and the loop goes
				// on, whereas on Android an uncaught exception on the UI thread ends the app.
				try { action(); }
				catch (Exception e) { Event("exception: " + e); }
				finally { Interlocked.Decrement(ref mBusy); }
			}
		}

		public void Post(Action action)
		{
			Interlocked.Increment(ref mBusy);
			mQueue.Add(action);
		}

		/// <summary>Runs action on the UI thread and waits for it.</summary>
		public T Send<T>(Func<T> action)
		{
			if (IsUiThread)
				return action();
			T result = default(T);
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() => { try { result = action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
				done.Wait();
			}
			if (error != null)
				throw new TargetInvocationException(error);
			return result;
		}

		public void Send(Action action)
		{
			Send(() => { action(); return 0; });
		}

		internal void BeginOperation() { Interlocked.Increment(ref mOperations); }
		internal void EndOperation() { Interlocked.Decrement(ref mOperations); }

		bool Idle { get { return Volatile.Read(ref mBusy) == 0 && Volatile.Read(ref mOperations) == 0; } }

		/// <summary>Waits until the queue is empty and no async handler is running, and stays so for a moment.</summary>
		public void WaitIdle(int timeoutMs = 30000)
		{
			var end = DateTime.Now.AddMilliseconds(timeoutMs);
			var quietSince = DateTime.MinValue;
			while (DateTime.Now < end)
			{
				if (!Idle)
					quietSince = DateTime.MinValue;
				else if (quietSince == DateTime.MinValue)
					quietSince = DateTime.Now;
				else if ((DateTime.Now - quietSince).TotalMilliseconds >= 100)
					return;
				Thread.Sleep(10);
			}
		}

		class UiContext : SynchronizationContext
		{
			readonly Device mDevice;

			public UiContext(Device device)
			{
				mDevice = device;
			}

			public override void Post(SendOrPostCallback d, object state) { mDevice.Post(() => d(state)); }
			public override void Send(SendOrPostCallback d, object state) { mDevice.Send(() => d(state)); }
			public override void OperationStarted() { mDevice.BeginOperation(); }
			public override void OperationCompleted() { mDevice.EndOperation(); }
			public override SynchronizationContext CreateCopy() { return this; }
		}

		// ---- starting, as Android does from the manifest

		/// <summary>Creates the [Application] class, then the activity marked MainLauncher.</summary>
		public void Start()
		{
			Send(() =>
			{
				var appType = App.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null) ?? typeof(Application);
				Application = (Application)Activator.CreateInstance(appType, IntPtr.Zero, Runtime.JniHandleOwnership.DoNotTransfer);
				Application.OnCreate();
				var launcher = App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
				var intent = new Intent(Application, launcher);
				intent.AddFlags(ActivityFlags.NewTask);
				StartActivity(Application, intent, -1);
			});
			WaitIdle();
			Layout();
		}

		// ---- activities and intents

		internal void StartActivity(Context from, Intent intent, int requestCode)
		{
			var type = intent.ComponentType;
			if (type != null && typeof(Activity).IsAssignableFrom(type))
			{
				InBackground = false;
				var caller = from as Activity;
				if ((intent.Flags & ActivityFlags.ClearTask) != 0 && (intent.Flags & ActivityFlags.NewTask) != 0)
				{
					foreach (var old in Stack.ToList())
						Remove(old);
					caller = null;
				}
				var below = Top;
				below?.PerformPause();
				var activity = (Activity)Activator.CreateInstance(type);
				activity.Launch(intent, requestCode >= 0 ? caller : null, requestCode);
				Stack.Add(activity);
				if (below != null && below.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
					Remove(below);
				activity.PerformCreate();
				if (Top == activity)
					activity.PerformResume();
				return;
			}
			if (type != null && typeof(Service).IsAssignableFrom(type))
			{
				// Each start makes a new service object, calls OnCreate again and always passes
				// start id 1, whereas Android keeps one running instance, calls OnCreate only the
				// first time and gives each start its own id.
				var service = (Service)Activator.CreateInstance(type);
				service.OnCreate();
				service.OnStartCommand(intent, 0, 1);
				Event("service started: " + type.FullName);
				return;
			}
			if (requestCode >= 0 && (intent.Action == Intent.ActionPick || intent.Action == Provider.MediaStore.ActionImageCapture))
			{
				mPendingPick = new PendingPick { Activity = (Activity)from, RequestCode = requestCode, Intent = intent };
				Event((intent.Action == Intent.ActionPick ? "the photo app" : "the camera") + " waits for an image: pick FILE");
				return;
			}
			Event("intent: " + intent.Describe());
		}

		/// <summary>Pops the activity; the one below it gets its result, then resumes.</summary>
		internal void Finish(Activity activity)
		{
			var wasTop = Top == activity;
			Remove(activity);
			if (!wasTop)
				return;
			var top = Top;
			if (top == null)
			{
				Event("the app is closed");
				return;
			}
			if (activity.Caller == top && activity.RequestCode >= 0)
				top.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
			top.PerformResume();
		}

		void Remove(Activity activity)
		{
			if (!Stack.Contains(activity))
				return;
			if (Top == activity)
				activity.PerformPause();
			Stack.Remove(activity);
			Dialogs.RemoveAll(d => d.Context == activity);
			activity.Finished = true;
		}

		internal void MoveTaskToBack()
		{
			// Only a flag is set here, and the top activity is not paused or stopped as Android
			// does when its task goes to the back.
			InBackground = true;
			Event("the app went to the background");
		}

		class PendingPick
		{
			public Activity Activity;
			public int RequestCode;
			public Intent Intent;
		}

		/// <summary>The camera or photo app answers the waiting intent with the image file (the photo app with one or more).</summary>
		void Pick(string names)
		{
			var pick = mPendingPick;
			if (pick == null)
				throw new InvalidOperationException("no app waits for an image");
			var files = names.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Path.GetFullPath).ToList();
			foreach (var file in files.Where(f => !File.Exists(f)))
				throw new FileNotFoundException("no such image", file);
			mPendingPick = null;
			Intent data = null;
			if (pick.Intent.Action == Intent.ActionPick)
			{
				var uris = files.Select(f => Net.Uri.FromFile(new Java.IO.File(f))).ToList();
				data = new Intent();
				if (uris.Count == 1)
					data.SetData(uris[0]);
				else
					data.ClipData = new ClipData(uris);
			}
			else
			{
				var output = pick.Intent.GetParcelable(Provider.MediaStore.ExtraOutput) as Net.Uri;
				if (output != null)
					File.Copy(files.Single(), output.Path, true);
			}
			if (pick.Activity == Top)
				pick.Activity.PerformActivityResult(pick.RequestCode, Result.Ok, data);
		}

		// ---- events shown with the next screen

		internal void Event(string text)
		{
			lock (mEvents)
				mEvents.Add(text);
			Log?.WriteLine("[device] " + text);
		}

		internal void Toast(string text)
		{
			Event("toast: " + text);
		}

		/// <summary>Toasts, intents and other events since the last call.</summary>
		public List<string> TakeEvents()
		{
			lock (mEvents)
			{
				var events = mEvents.ToList();
				mEvents.Clear();
				return events;
			}
		}

		// ---- commands

		/// <summary>Runs one typed command, waits until the device is idle and returns the screen.</summary>
		public string Run(string line)
		{
			var parts = line.Trim().Split(new[] { ' ' }, 3);
			var command = parts[0].ToLowerInvariant();
			Func<int, string> arg = i => i < parts.Length ? parts[i] : throw new ArgumentException("missing argument to " + command);
			try
			{
				Send(() =>
				{
					switch (command)
					{
						case "":
						case "screen": break;
						case "type": Type(arg(1), parts.Length > 2 ? parts[2] : ""); break;
						case "click": Click(arg(1), parts.Length > 2 ? int.Parse(parts[2]) : 0); break;
						case "check": Find<CompoundButton>(arg(1), parts.Length > 2 ? int.Parse(parts[2]) : 0); Click(arg(1), parts.Length > 2 ? int.Parse(parts[2]) : 0); break;
						case "item": Item(arg(1), int.Parse(arg(2))); break;
						case "scroll": Find<AdapterView>(arg(1), 0).ScrollToEnd(); break;
						case "page": Find<ViewPager>(arg(1), 0).CurrentItem = int.Parse(arg(2)); break;
						case "dialog": DialogCommand(line.Trim().Substring(6).Trim()); break;
						case "back": for (var n = parts.Length > 1 ? int.Parse(parts[1]) : 1; n > 0; n--) Back(); break;
						case "home": Top.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home, "")); break;
						case "menu": Menu(int.Parse(arg(1))); break;
						case "option": var item = Top.OptionsMenu.Items[int.Parse(arg(1))]; Top.OnOptionsItemSelected(item); break;
						case "pick": Pick(line.Trim().Substring(4).Trim()); break;
						default: throw new ArgumentException("unknown command: " + command);
					}
				});
			}
			catch (TargetInvocationException e)
			{
				Event("error: " + e.InnerException.Message);
			}
			WaitIdle();
			Layout();
			return Screen();
		}

		void Type(string id, string text)
		{
			var view = Find<TextView>(id, 0);
			view.Text = text;
			Top.Window.Focus = view;
		}

		/// <summary>A tap: the view takes it, or else the nearest parent that takes clicks, or the list row it is in.</summary>
		void Click(string id, int index)
		{
			var view = Find<View>(id, index);
			if (!view.Enabled)
				throw new InvalidOperationException(id + " is disabled");
			for (var parent = view.Parent; ; view = parent, parent = parent.Parent)
			{
				if (view.PerformClick())
					return;
				if (parent is AdapterView list && list.RowOf(view) >= 0)
				{
					list.PerformItemClick(list.RowOf(view));
					return;
				}
				if (parent == null)
					throw new InvalidOperationException(id + " does not take clicks");
			}
		}

		void Item(string id, int position)
		{
			var view = Find<View>(id, 0);
			if (view is NumberPicker picker)
				picker.Pick(position);
			else
				((AdapterView)view).PerformItemClick(position);
		}

		void Back()
		{
			var dialog = TopDialog;
			if (dialog != null)
			{
				if (dialog.Cancelable)
					dialog.Dismiss();
				return;
			}
			var drawer = Top.Window.DecorView.Descendants().OfType<DrawerLayout>().FirstOrDefault(d => d.Open);
			if (drawer != null)
			{
				drawer.CloseDrawer(null);
				return;
			}
			Top.OnBackPressed();
		}

		void Menu(int position)
		{
			var drawer = Top.Window.DecorView.Descendants().OfType<DrawerLayout>().FirstOrDefault();
			var list = drawer?.List;
			if (list == null)
				throw new InvalidOperationException("this screen has no menu");
			if (!drawer.Open)
				drawer.OpenDrawer(list);
			list.PerformItemClick(position);
		}

		void DialogCommand(string what)
		{
			var dialog = TopDialog ?? throw new InvalidOperationException("no dialog is open");
			dialog.Act(what);
		}

		/// <summary>The index-th shown view with that id, in the open dialog or else the screen.</summary>
		public T Find<T>(string id, int index) where T : View
		{
			var root = (View)TopDialog?.ContentRoot ?? Top.Window.DecorView;
			foreach (var list in root.Descendants(visibleOnly: true).OfType<AdapterView>().ToList())
				list.Bind();
			var views = root.Descendants(visibleOnly: true).Where(v => v.Id != 0 && Resources.IdName(v.Id) == id).ToList();
			if (views.Count <= index)
				throw new InvalidOperationException("no view " + id + (index > 0 ? " " + index : "") + " on the screen");
			return (T)views[index];
		}

		// ---- the screen

		/// <summary>Binds the lists in view, as laying out the screen does, and waits for what that starts.</summary>
		void Layout()
		{
			Send(() =>
			{
				var root = (View)TopDialog?.ContentRoot ?? Top?.Window.DecorView;
				foreach (var list in root?.Descendants(visibleOnly: true).OfType<AdapterView>().ToList() ?? new List<AdapterView>())
					list.Bind();
			});
			WaitIdle();
		}

		public string Screen()
		{
			return Send(() =>
			{
				var text = new StringBuilder();
				var top = Top;
				if (top == null || InBackground)
					text.AppendLine("(no app on the screen)");
				else
				{
					text.AppendLine("== " + top.GetType().Name + (string.IsNullOrEmpty(top.Title) ? "" : " \u2014 " + top.Title));
					var options = top.OptionsMenu?.Items;
					if (options != null && options.Count > 0)
						text.AppendLine("options: " + string.Join("  ", options.Select((o, i) => i + ": " + o.Describe())));
					top.Window.DecorView.Print(text, 0);
					var dialog = TopDialog;
					if (dialog != null)
					{
						text.AppendLine("-- dialog");
						dialog.Print(text);
					}
				}
				foreach (var e in TakeEvents())
					text.AppendLine("* " + e);
				return text.ToString();
			});
		}

		/// <summary>Reads commands, one a line, and prints the screen after each, until quit or the input ends.</summary>
		public void Serve(TextReader input, TextWriter output)
		{
			Log = null;
			output.Write(Screen());
			string line;
			while ((line = input.ReadLine()) != null && line.Trim() != "quit")
			{
				output.WriteLine("> " + line);
				output.Write(Run(line));
				output.Flush();
			}
		}
	}
}
