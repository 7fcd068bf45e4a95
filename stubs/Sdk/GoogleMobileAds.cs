// Stand-in for Google Mobile Ads (Android.Gms.Ads): an ad service, not rebuilt. The ad view takes its requests and
// never loads an ad, so the app's banner spaces stay as it leaves them without one.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Gms.Ads
{
	public abstract class AdListener : Java.Lang.Object
	{
		protected AdListener() { }

		public virtual void OnAdLoaded() { }
	}

	public class AdSize : Java.Lang.Object
	{
		public AdSize(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
	}
}

namespace Android.Gms.Ads.DoubleClick
{
	public class PublisherAdRequest : Java.Lang.Object
	{
		PublisherAdRequest() { }

		public class Builder : Java.Lang.Object
		{
			public PublisherAdRequest Build() { return new PublisherAdRequest(); }
		}
	}

	public class PublisherAdView : ViewGroup
	{
		public PublisherAdView(Context context) : base(context) { }
		public PublisherAdView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public AdListener AdListener { get; set; }
		public void SetAdSizes(params AdSize[] adSizes) { }
		public void LoadAd(PublisherAdRequest adRequest) { }
	}
}
