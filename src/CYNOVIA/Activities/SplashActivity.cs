/*
 * Launcher splash screen. On each resume it stores the server prefix in the MobilePlugin's shared
 * preferences, starts the MobilePlugin service with an identifier extra and opens Search in a new
 * task. NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Util;
using Com.Gemius.Sdk;

namespace CYNOVIA.Activities
{
	[Activity (Icon = "@drawable/icon", Theme = "@style/Theme.Splash", Exported = true, HardwareAccelerated = false, ScreenOrientation = ScreenOrientation.Portrait, MainLauncher = true, NoHistory = true)]
	public class SplashActivity : Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		protected override void OnResume()
		{
			base.OnResume ();
			LoadApp ();
		}

		void LoadApp()
		{
			var editor = GetSharedPreferences (MobilePlugin.SharedPrefsName, 0).Edit();
			editor.PutString(MobilePlugin.Serverprefix, "pro");
			// Commit writes synchronously, so the prefix is stored before the service is started.
			editor.Commit ();

			Intent mobilePlugIn = new Intent(this, typeof(MobilePlugin));
			mobilePlugIn.PutExtra(MobilePlugin.Identifier, "YOUR_GEMIUS_IDENTIFIER");
			StartService(mobilePlugIn);

			var intent = new Intent(this, typeof(Menu.Search));
			intent.AddFlags(ActivityFlags.NewTask);
			StartActivity(intent);
		}
	}
}
