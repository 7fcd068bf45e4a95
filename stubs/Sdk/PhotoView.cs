// Stand-in for PhotoView: pinch zoom on an image view, which a screen without touch has no use for.
using Android.Widget;

namespace ImageViews.Photo
{
	public class PhotoViewAttacher : Java.Lang.Object
	{
		public PhotoViewAttacher(ImageView imageView) { }

		public void Update() { }
	}
}
