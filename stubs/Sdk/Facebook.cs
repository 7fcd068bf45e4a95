// Stand-in for the Facebook SDK: a sign-in and sharing service, not rebuilt. Its share dialog is never available.
using Android.App;
using Android.Content;

namespace Xamarin.Facebook
{
	public static class FacebookSdk
	{
		public static void SdkInitialize(Context context) { }
	}
}

namespace Xamarin.Facebook.Share.Model
{
	public abstract class ShareContent : Java.Lang.Object { }

	public class ShareLinkContent : ShareContent
	{
		public class Builder : Java.Lang.Object
		{
			/// <summary>
			/// These setters drop their values and Build returns empty content, whereas the SDK's
			/// builder keeps them for the share.
			/// </summary>
			public Builder SetContentUrl(Android.Net.Uri uri) { return this; }
			public Builder SetContentTitle(string title) { return this; }
			public Builder SetContentDescription(string description) { return this; }
			public Builder SetImageUrl(Android.Net.Uri uri) { return this; }
			public ShareLinkContent Build() { return new ShareLinkContent(); }
		}
	}
}

namespace Xamarin.Facebook.Share.Widget
{
	public class ShareDialog : Java.Lang.Object
	{
		public static bool CanShow(Java.Lang.Class contentType) { return false; }
		public static void Show(Activity activity, Model.ShareContent content) { }
	}
}
