using System;
using Android.App;
using CYNOVIA.Utils;
using Android.Util;
using Android.Widget;
using Type = System.Type;
using FB = Xamarin.Facebook;
using Firebase.Analytics;
using Android.OS;

namespace CYNOVIA.Utils
{
	/// <summary> A manager handling GA calls. </summary>
	public class GoogleAnalyticsManager
	{
        /// <summary> The single instance. </summary>
		private static GoogleAnalyticsManager mInstance;

        /// <summary> Gets the current. </summary>
		public static GoogleAnalyticsManager Current
		{
			// The instance is created lazily on first access without locking, so two threads
			// reading this at once may each build one; callers are expected to use it from the UI
			// thread.
			get
			{
				if (mInstance == null)
				{
					mInstance = new GoogleAnalyticsManager();
				}
				return mInstance;
			}
		}


        /// <summary>
        /// Handle an action.
        /// </summary>
        /// <param name="category">     The action's category. </param>
        /// <param name="action">       The action's action. </param>
        /// <param name="label">        (Optional) The action's label. </param>
        /// <param name="adId">         (Optional) Identifier for the ad. </param>
		public void HandleActionEvent(string category, string action, string label = "", int? adId = null)
		{
            var bundle = new Bundle();
            bundle.PutString("category", category);
            bundle.PutString("action", action);
            // An empty label is sent as an empty string rather than left out. The adId argument is
            // accepted but never put into the bundle.
            bundle.PutString("label", label);
            FirebaseAnalytics.GetInstance(Application.Context).LogEvent("select_content", bundle);
        }

        /// <summary> Handle pageview. </summary>
        ///
        /// <param name="screenName"> Name of the screen. </param>
        /// <param name="activity">     Handle of the activity to use. </param>
        public void HandleActionScreenView(string screenName, Activity activity)
        {
            // Screen name is set against the given activity; the null class override lets the
            // activity's own class name be recorded.
            FirebaseAnalytics.GetInstance(Application.Context).SetCurrentScreen(activity, screenName, null);
        }
	}
}
