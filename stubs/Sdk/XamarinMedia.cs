// Stand-in for Xamarin.Media: the device has a camera.
using Android.Content;

namespace Xamarin.Media
{
	public class MediaPicker
	{
		public MediaPicker(Context context) { }

		public bool IsCameraAvailable { get { return true; } }
	}
}
