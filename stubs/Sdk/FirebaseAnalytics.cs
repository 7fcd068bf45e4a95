// Stand-in for Firebase Analytics: an analytics service, not rebuilt. It prints each call to the device's log.
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
	public class FirebaseAnalytics : Java.Lang.Object
	{
		static readonly FirebaseAnalytics cInstance = new FirebaseAnalytics();

		public static FirebaseAnalytics GetInstance(Context context)
		{
			return cInstance;
		}

		public void LogEvent(string name, Bundle parameters)
		{
			Print("event " + name + " (" + parameters + ")");
		}

		public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride)
		{
			Print("screen " + screenName + " on " + activity.GetType().Name);
		}

		static void Print(string text)
		{
			Android.Host.Device.Current?.Log?.WriteLine("[analytics] " + text);
		}
	}
}
