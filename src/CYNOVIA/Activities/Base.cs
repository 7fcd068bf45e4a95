/*
 * Shared base for the app's screens. OnCreate picks a layout mode from the ShowMenu and ShowBack
 * overrides, and subclasses then place their own layout through AddView, which either adds it to
 * the slide menu's main_layout or makes it the whole content view. When the menu is shown,
 * SetupEnableMenu builds the drawer items and DrawerListItemClick maps a clicked position back to
 * an action, so the item order and the switch cases must stay in step. OnResume records a screen
 * view under AnalyticsKey and asks for missing storage permissions. The rest are helpers for
 * spinners, alerts, validation, service errors and dialing, plus extension classes for reflection
 * casts and epoch milliseconds.
 */
using System;
using System.Threading.Tasks;
using System.Reflection;
using System.Collections.Generic;

using Android;
using Android.OS;
using Android.App;
using Android.Util;
using Android.Net;
using Android.Widget;
using Android.Runtime;
using Android.Content;
using Android.Text;
using Android.Content.PM;
using Android.Content.Res;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Android.Support.Design.Circularreveal.Coordinatorlayout;

namespace CYNOVIA.Activities
{
	[Activity(Label = "Base")]
	public class Base : AppCompatActivity
	{
		#region Properties

		/// <summary>
		/// Screen name sent to analytics on each resume; while it is null or empty no screen view
		/// is recorded.
		/// </summary>
		public string AnalyticsKey { get; set; }
		/// <summary>
		/// Subclasses override these to choose the layout mode in OnCreate. ShowMenu wins over
		/// ShowBack, and it also decides whether Home toggles the drawer or acts as Back in
		/// OnOptionsItemSelected.
		/// </summary>
		protected virtual bool ShowBack { get { return true; } }
		protected virtual bool ShowMenu { get { return false; } }
		protected Android.Support.V7.App.AlertDialog mAlertDialog;

		#endregion

		#region Fields

		private ProgressDialog mSpinner;
		private DrawerLayout mDrawerLayout;
		private ActionBarDrawerToggle mDrawerToggle;
		private ListView mDrawerList;
		public Action ReloadMyWork;
		/// <summary>
		/// Created in OnCreate; the spinner and alert helpers read the OK label and the default
		/// wait text from it, so they need OnCreate to have run.
		/// </summary>
		Lib.ViewModels.BaseModel mModel;

		public const string ReadExternalStorage = Android.Manifest.Permission.ReadExternalStorage;
		public const string WriteExternalStorage = Android.Manifest.Permission.WriteExternalStorage;

		/// <summary>
		/// True for two seconds after the first Back press on the task root; a second press inside
		/// that window moves the task to the back.
		/// </summary>
		private bool mDoubleBackExit = false;

		#endregion

		#region Events

		protected override void OnCreate(Bundle savedInstanceState)
		{
			mModel = new Lib.ViewModels.BaseModel ();
			base.OnCreate(savedInstanceState);

			// SetupEnableMenu must follow SetContentView, because it looks up the drawer views
			// inside the slide-menu layout. The login state passed in decides whether the last
			// drawer item is Logout or LogIn.
			if (ShowMenu)
			{
				this.SetContentView (Resource.Layout.Slide_Menu);
				SupportActionBar.SetDisplayHomeAsUpEnabled(true);
				SupportActionBar.SetHomeButtonEnabled(true);
				SetupEnableMenu (Lib.Helper.Current.CurrentUser != null);
			}
			else if (ShowBack)
			{
				SupportActionBar.SetDisplayHomeAsUpEnabled(true);
				SupportActionBar.SetHomeButtonEnabled(true);
			}
		}

		bool mPermissionsRequested;

		protected override void OnResume()
		{
			base.OnResume ();

			if (!string.IsNullOrEmpty (AnalyticsKey))
			{
				Utils.GoogleAnalyticsManager.Current.HandleActionScreenView (AnalyticsKey, this);
			}

			// Missing permissions are requested together with request code 2, once per screen, so
			// the resume that follows a denial does not ask again.
			if (!mPermissionsRequested && (ContextCompat.CheckSelfPermission(this, ReadExternalStorage) != Permission.Granted
				|| ContextCompat.CheckSelfPermission(this, WriteExternalStorage) != Permission.Granted))
			{
				mPermissionsRequested = true;
				ActivityCompat.RequestPermissions(this, new[] { Base.ReadExternalStorage, Base.WriteExternalStorage }, 2);
			}
		}

		/// <summary>
		/// Builds ten items whose indexes 0 to 9 match the cases in DrawerListItemClick; index 9 is
		/// Logout or LogIn depending on loggedIn. The last constructor argument is whether this
		/// activity is of that entry's screen type, and Create, SendIdea, SendComplain and Logout
		/// always pass false.
		/// </summary>
		protected void SetupEnableMenu (bool loggedIn)
		{
			Lib.ViewModels.SlideMenu menuModel = new Lib.ViewModels.SlideMenu ();

			List<Models.SlideMenuModel> items = new List<Models.SlideMenuModel> ();
			items.Add (new Models.SlideMenuModel (Models.SlideMenuModel.SlideMenuType.Search, menuModel.Search, Resource.Drawable.ic_search, this is Menu.Search));
			items.Add(new Models.SlideMenuModel(Models.SlideMenuModel.SlideMenuType.Create, menuModel.CreateAd, Resource.Drawable.ic_create, false));
			items.Add(new Models.SlideMenuModel(Models.SlideMenuModel.SlideMenuType.Favorites, menuModel.Favorites, Resource.Drawable.ic_favorite, this is Menu.Favorites));
			items.Add(new Models.SlideMenuModel(Models.SlideMenuModel.SlideMenuType.MyAds, menuModel.MyAds, Resource.Drawable.ic_mylist, this is Menu.MyAds));
			items.Add(new Models.SlideMenuModel(Models.SlideMenuModel.SlideMenuType.Terms, menuModel.Terms, Resource.Drawable.ic_menu_contract, this is Menu.Terms));
			items.Add(new Models.SlideMenuModel(Models.SlideMenuModel.SlideMenuType.Agreement, menuModel.Agreement, Resource.Drawable.ic_menu_contract, this is Menu.Aggreement));
			items.Add(new Models.SlideMenuModel(Models.SlideMenuModel.SlideMenuType.About, menuModel.About, Resource.Drawable.ic_about, this is Menu.About));
			items.Add(new Models.SlideMenuModel(Models.SlideMenuModel.SlideMenuType.SendIdea, menuModel.SendIdea, Resource.Drawable.ic_idea, false));
			items.Add(new Models.SlideMenuModel(Models.SlideMenuModel.SlideMenuType.SendComplain, menuModel.SendComplain, Resource.Drawable.ic_complain, false));
			if (loggedIn)
			{
				items.Add(new Models.SlideMenuModel(Models.SlideMenuModel.SlideMenuType.Logout, menuModel.Logout, Resource.Drawable.ic_logout, false));
			}
			else
			{
				items.Add(new Models.SlideMenuModel(Models.SlideMenuModel.SlideMenuType.LogIn, menuModel.LogIn, Resource.Drawable.ic_login, this is Menu.Welcome));
			}



			mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
			mDrawerList = FindViewById<ListView>(Resource.Id.left_drawer);
			mDrawerList.Adapter = new CYNOVIA.Adapters.SlideMenuAdapter(this, items);
			mDrawerList.ItemClick += DrawerListItemClick;

			// The toggle links the action bar's Home icon to the drawer. SyncState sets the icon
			// to the drawer's current state, and registering the toggle as listener keeps the icon
			// in step while the drawer slides.
			mDrawerToggle = new ActionBarDrawerToggle(this, mDrawerLayout, Resource.String.draw_open, Resource.String.draw_close);
			mDrawerToggle.SyncState();
			mDrawerLayout.SetDrawerListener(mDrawerToggle);
		}

		private void DrawerListItemClick (object sender, AdapterView.ItemClickEventArgs e)
		{
			// Without a logged-in user, positions 1 to 3 (Create, Favorites, MyAds) only show the
			// login prompt and return before the drawer is toggled. Every other click runs its
			// action and then calls OpenCloseDrawer, which closes the drawer, since it is open
			// while an item is clicked.
			if (!IsUserLoggedIn ()) {
				if (e.Position == 1 || e.Position == 2 || e.Position == 3) {
					ShowNotLoggedOn ();
					return;
				}
			}

			switch (e.Position)
			{
			case 0:
				OpenSearch ();
				break;
			case 1:
				OpenCreate ();
				break;
			case 2:
				OpenFavorites ();
				break;
			case 3:
				OpenMyAds ();
				break;
			case 4:
				OpenTerms ();
				break;
			case 5:
				OpenAggreement ();
				break;
			case 6:
				OpenAbout ();
				break;
			case 7:
				SendIdea ();
				break;
			case 8:
				SendComplain ();
				break;
			case 9:
				// Reads the login state again at click time instead of relying on which item type
				// was built.
				if (Lib.Helper.Current.CurrentUser != null)
				{
					LogOut ();
				}
				else
				{
					LogIn ();
				}
				break;
			default:
				break;
			}

			OpenCloseDrawer ();
		}

		private void OpenSearch ()
		{
			StartActivityOfType (typeof(Menu.Search));
		}

		private void OpenFavorites ()
		{
			StartActivityOfType (typeof(Menu.Favorites));
		}

		private void OpenMyAds ()
		{
			StartActivityOfType (typeof(Menu.MyAds));
		}

		private void OpenCreate ()
		{
			StartActivityOfType (typeof(Menu.Create));
		}

		private void OpenTerms ()
		{
			StartActivityOfType (typeof(Menu.Terms));
		}

		private void OpenAggreement ()
		{
			StartActivityOfType (typeof(Menu.Aggreement));
		}

		private void OpenAbout ()
		{
			StartActivityOfType (typeof(Menu.About));
		}

		/// <summary>
		/// Plain explicit intent, so the current activity stays on the back stack.
		/// </summary>
		private void StartActivityOfType (System.Type type)
		{
			StartActivity (new Android.Content.Intent(this, type));
		}

		/// <summary>
		/// Clears the signed-in user, then starts Search as the only activity of a new task, so
		/// Back cannot return to screens opened while logged in.
		/// </summary>
		private void LogOut ()
		{
			Lib.Helper.Current.LogOff ();

			var intent = new Intent (this, typeof(Menu.Search));
			intent.AddFlags (ActivityFlags.ClearTask | ActivityFlags.NewTask);
			StartActivity (intent);
		}

		private void LogIn ()
		{
			StartActivityOfType (typeof(Menu.Welcome));
		}

		private void SendIdea ()
		{
			string appInfo = "Hej, jeg har en idé til Android app'en.\n\n";
			// A send intent with type message/rfc822 asks for an email handler, prefilled with
			// recipient, subject and body text.
			var intent = new Intent (Intent.ActionSend);
			intent.PutExtra (Intent.ExtraEmail, new[] { "kontakt@motomarked.example" });
			intent.PutExtra (Intent.ExtraSubject, "Angående Motomarked Android app");
			intent.PutExtra (Intent.ExtraText, appInfo);
			intent.SetType ("message/rfc822");
			StartActivity (intent);
		}

		private void SendComplain ()
		{
			// The body ends with the device model, manufacturer, Android release and the app's
			// version name from the package manager.
			var appInfo = "Hej Motomarked support\n\nskriv dit spørgsmål eller hvad du ønsker hjælp til\n\n" +
				"Device: " + Android.OS.Build.Model + "\n" +
				"Mærke: " + Android.OS.Build.Manufacturer + "\n" +
				"Android version: " + Android.OS.Build.VERSION.Release + "\n" +
				"App version: " + PackageManager.GetPackageInfo (PackageName, 0).VersionName;
			var intent = new Intent (Intent.ActionSend);
			intent.PutExtra (Intent.ExtraEmail, new[] { "kontakt@motomarked.example" });
			intent.PutExtra (Intent.ExtraSubject, "Angående Motomarked Android app");
			intent.PutExtra (Intent.ExtraText, appInfo);
			intent.SetType ("message/rfc822");
			StartActivity (intent);
		}

		/// <summary>
		/// Only Home is handled here; the base call still runs for every item, Home included, and
		/// its result is returned.
		/// </summary>
		public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
		{
			if (item.ItemId == Android.Resource.Id.Home) 
			{
				if (ShowMenu)
				{
					OpenCloseDrawer();
				}
				else
				{
					OnBackPressed();
				}
			}
			return base.OnOptionsItemSelected(item);
		}

		public bool IsUserLoggedIn ()
		{
			return Lib.Helper.Current.CurrentUser != null;
		}

		public void ShowNotLoggedOn ()
		{
			// The positive button opens the Welcome screen. Both button handlers dispose the
			// builder after their action.
			var alert = new Android.Support.V7.App.AlertDialog.Builder (this);

			alert.SetPositiveButton("Opret/log ind", (a, b) =>
			{
				var intent = new Intent (this, typeof(Menu.Welcome));
				StartActivity (intent);
				alert.Dispose ();
			});

			alert.SetNegativeButton(mModel.Ok, (a, b) =>
			{
				alert.Dispose ();
			});
			alert.SetTitle("Du er ikke logget ind");
			alert.SetMessage("For at benytte denne funktion skal du være registreret som bruger af motomarked.example");
			SetDialogColor(alert.Show());
		}

		protected void OpenCloseDrawer ()
		{
			// Needs SetupEnableMenu to have run, because mDrawerLayout and mDrawerList are null on
			// screens without the menu.
			if (mDrawerLayout.IsDrawerOpen (mDrawerList))
			{
				mDrawerLayout.CloseDrawer(mDrawerList);
			}
			else
			{
				mDrawerLayout.OpenDrawer (mDrawerList);
			}
		}

		public override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			// Screens without the menu never create the toggle, so only the base handling runs for
			// them.
			if (mDrawerToggle == null)
				return;
			
			mDrawerToggle.OnConfigurationChanged(newConfig);
		}

		/// <summary>
		/// Subclasses call this after base.OnCreate. With the menu, the layout is inflated and
		/// appended to main_layout inside the slide-menu layout. Without it, the layout replaces
		/// the content view.
		/// </summary>
		protected void AddView (int resourceId)
		{
			if (ShowMenu)
			{
				AddView (LayoutInflater.Inflate (resourceId, null));
			}
			else
			{
				this.SetContentView (resourceId);
			}
		}

		protected void AddView (Android.Views.View v)
		{
			// main_layout must exist as a LinearLayout in the current content view; the added view
			// fills it in both directions.
			var layout = FindViewById<LinearLayout> (Resource.Id.main_layout);
			layout.AddView (v, Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
		}

		#endregion

		#region Methods

		public bool IsValidEmail(string email)
		{
			// Null or empty input returns false before the pattern is tried. Otherwise the whole
			// string must match the platform pattern, and IsValidPhoneNumber follows the same
			// rule.
			return !TextUtils.IsEmpty(email) && Android.Util.Patterns.EmailAddress.Matcher(email).Matches();
		}

		public bool IsValidPhoneNumber(string phoneNumber)
		{
			return !TextUtils.IsEmpty(phoneNumber) && Android.Util.Patterns.Phone.Matcher(phoneNumber).Matches();
		}

		public void ShowSpinner()
		{
			ShowSpinner (mModel.WaitPlease);
		}

		public void ShowSpinner(string title)
		{
			ShowSpinner (title, null);
		}

		public void ShowSpinnerWithDefaultMessage(string title)
		{
			ShowSpinner (title, mModel.WaitPlease);
		}

		/// <summary>
		/// All spinner work is posted to the UI thread, so background code can call it. A spinner
		/// that is showing is dismissed and replaced, so only one is tracked. The user cannot
		/// cancel it, and a message is set only when it is not blank. Exceptions are written to the
		/// console and do not propagate.
		/// </summary>
		public void ShowSpinner(string title, string message)
		{
			RunOnUiThread (() => {
				try
				{
					if (mSpinner != null && mSpinner.IsShowing)
					{
						mSpinner.Dismiss();
					}

					mSpinner = new ProgressDialog(this);
					mSpinner.SetCancelable(false);
					mSpinner.SetTitle(title);

					if (!string.IsNullOrWhiteSpace(message))
					{
						mSpinner.SetMessage(message);
					}

					mSpinner.SetProgressStyle(ProgressDialogStyle.Spinner);
					mSpinner.Show();
					SetDialogColor(mSpinner);
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
				}
			});
		}

		public void StopSpinner()
		{
			// Also posted to the UI thread. It does nothing when no spinner was created or the
			// spinner is already hidden.
			RunOnUiThread(() => {
				try
				{
					if (mSpinner != null && mSpinner.IsShowing)
					{
						mSpinner.Dismiss();
					}
				}
				catch (Exception e)
				{
					Console.WriteLine(e.ToString());
				}
			});
		}

		/// <summary>
		/// Below the task root, Back behaves normally. On the root, the first press sets
		/// mDoubleBackExit and shows a toast, and the awaited delay clears the flag 2000 ms later.
		/// A second press inside that window moves the task to the background instead of finishing
		/// the activity. Example: presses at 0 ms and 1500 ms move it back, while presses at 0 ms
		/// and 2500 ms each show the toast.
		/// </summary>
		public override async void OnBackPressed()
		{
			if (!this.IsTaskRoot)
			{
				base.OnBackPressed();
			}
			else
			{
				if (mDoubleBackExit)
				{
					this.MoveTaskToBack(true);
					return;
				}

				this.mDoubleBackExit = true;

				Toast.MakeText(this, "Klik på 'BACK' igen for at lukke app'en", ToastLength.Short).Show();
				await Task.Delay(2000);
				this.mDoubleBackExit = false;
			}
		}

		public string DecodeHtml (string text)
		{
			return System.Net.WebUtility.HtmlDecode(text);
		}

		public void HandleServiceException (Lib.Entity.ServiceException exception)
		{
			// The server message is shown only when the exception carries a response; the
			// exception is logged either way.
			if (exception.Response != null) {
				ShowResponse (exception.Response);
			}
			Console.WriteLine (exception);
		}

		public void ShowResponse (Lib.Entity.Response response)
		{
			// An empty message shows nothing; any other message is HTML-decoded before it is
			// shown.
			if (!string.IsNullOrEmpty (response.Message)) {
				ShowAlert ("Fejl", System.Net.WebUtility.HtmlDecode (response.Message));
			}
		}

		public void ShowAlert (string title, string message)
		{
			var alert = new Android.Support.V7.App.AlertDialog.Builder (this);
			alert.SetPositiveButton (mModel.Ok, (a, b) => {
				alert.Dispose ();
			});
			alert.SetTitle (title);
			alert.SetMessage (message);
			SetDialogColor (alert.Show ());
		}

		/// <summary>
		/// Finds the platform's alertTitle and titleDivider views by resource name and skips each
		/// one that is not found. Both callers here pass the dialog after Show. The same dialog is
		/// returned, so the call can wrap Show.
		/// </summary>
		public Dialog SetDialogColor(Dialog dialog)
		{
			var title = dialog.Window.DecorView.FindViewById(Resources.GetIdentifier("alertTitle", "id", "android"));
			if (title != null)
			{
				((TextView)title).SetTextColor (Resources.GetColor (Resource.Color.black_trans));
			}

			var titleDivider = dialog.Window.DecorView.FindViewById(Resources.GetIdentifier("titleDivider", "id", "android"));
			if (titleDivider != null)
			{
				titleDivider.SetBackgroundColor (Resources.GetColor (Resource.Color.black_trans));
			}
			return dialog;
		}

		public bool HasTelephony()
		{
			return PackageManager.HasSystemFeature("android.hardware.telephony");
		}

		/// <summary>
		/// The tel: URI with ActionDial opens the dialer with the number filled in but does not
		/// place the call. A missing handler or any other failure is only logged.
		/// </summary>
		protected void MakePhoneCall(string phoneNumber)
		{
			try
			{
				var uri = "tel:" + phoneNumber;
				var intent = new Intent(Intent.ActionDial);
				intent.SetData(Android.Net.Uri.Parse(uri));
				StartActivity(intent);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.ToString());
			}
		}
	}

	/// <summary>
	/// Extension method that reads a public property named Instance by reflection. It returns null
	/// when the runtime type has no such property or the value is not a T.
	/// </summary>
	public static class ObjectTypeHelper
	{
		public static T Cast<T>(this Java.Lang.Object obj) where T : class
		{
			PropertyInfo propertyInfo = obj.GetType().GetProperty("Instance");
			return propertyInfo == null ? null : propertyInfo.GetValue (obj, null) as T;
		}
	}

	public static class DateTimeExtensions
	{
		/// <summary>
		/// Epoch in UTC. Both methods subtract it and cast TotalMilliseconds to long, which drops
		/// the fraction: a date 1.0004 seconds after the epoch gives 1000.
		/// </summary>
		static readonly DateTime mJan1T1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static long CurrentTimeMillis()
		{
			return (long) (DateTime.UtcNow - mJan1T1970).TotalMilliseconds;
		}

		public static long CurrentTimeMillis(DateTime date)
		{
			return (long)(date - mJan1T1970).TotalMilliseconds;
		}
	}
	#endregion
}
