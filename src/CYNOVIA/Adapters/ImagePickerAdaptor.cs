/*
 * Feeds a list view with one row per picked photo and a final add row. Rows are recycled, and each
 * keeps a holder in its tag. The row buttons raise UpClicked, DownClicked or DeleteClicked with
 * the position the row shows at that moment. The adaptor never changes the list itself: the owner
 * must change it and then refresh the view. SetList keeps the caller's list by reference.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using CYNOVIA.Utils;
using Lib.Entity;

namespace CYNOVIA.Adapters
{
    /// <summary>
    /// The picked photos, each with buttons that move it up or down or delete it, and after them
    /// one row that adds a photo.
    /// </summary>
    public class ImagePickerAdaptor : BaseAdapter<ImagePick>
    {
        /// <summary>
        /// Kept on a recycled row through SetTag, which takes a Java object, so the type derives
        /// from Java.Lang.Object.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public WebImageView Image;
            public TextView Text;
            public ImageButton Up;
            public ImageButton Down;
            public ImageButton Delete;
            /// <summary>
            /// The row this view shows now. The click handlers are attached once, at inflation, and
            /// read this field at click time, so a reused view reports its current row.
            /// </summary>
            public int Position;
        }

        /// <summary>
        /// Target edge in pixels when decoding local files.
        /// </summary>
        const int ThumbnailSize = 300;
        readonly LayoutInflater mInflater;
        List<ImagePick> mItems = new List<ImagePick>();

        /// <summary>
        /// Each event carries the row position; the handler decides what to do with the list.
        /// </summary>
        public event Action<int> UpClicked;
        public event Action<int> DownClicked;
        public event Action<int> DeleteClicked;

        public ImagePickerAdaptor(Context context)
        {
            mInflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        }

        public void SetList(List<ImagePick> list)
        {
            mItems = list;
        }

        /// <summary>
        /// One more than the photos: the last row adds a photo.
        /// </summary>
        public override int Count { get { return mItems.Count + 1; } }

        /// <summary>
        /// Any position past the photos gives a new add-row item on each call.
        /// </summary>
        public override ImagePick this[int position] { get { return position < mItems.Count ? mItems[position] : new ImagePick(addPhoto: true); } }

        public override long GetItemId(int position)
        {
            // Ids are positions, so a photo's id changes when it moves.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder holder;

            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.image_picker_item, parent, false);
                holder = new ViewHolder
                {
                    Image = convertView.FindViewById<WebImageView>(Resource.Id.image_picker_image),
                    Text = convertView.FindViewById<TextView>(Resource.Id.image_picker_text),
                    Up = convertView.FindViewById<ImageButton>(Resource.Id.image_picker_up),
                    Down = convertView.FindViewById<ImageButton>(Resource.Id.image_picker_down),
                    Delete = convertView.FindViewById<ImageButton>(Resource.Id.image_picker_delete),
                };
                holder.Up.Click += (sender, e) => UpClicked?.Invoke(holder.Position);
                holder.Down.Click += (sender, e) => DownClicked?.Invoke(holder.Position);
                holder.Delete.Click += (sender, e) => DeleteClicked?.Invoke(holder.Position);
                convertView.SetTag(Resource.Layout.image_picker_item, holder);
            }
            else
                holder = (ViewHolder)convertView.GetTag(Resource.Layout.image_picker_item);

            // Set on every bind, not only on inflation, because the view may have shown another
            // row before.
            holder.Position = position;
            // The add row is the one just past the photos: with 3 photos, rows 0 to 2 are photos
            // and row 3 adds one.
            var addRow = position == mItems.Count;
            holder.Text.Visibility = addRow ? ViewStates.Visible : ViewStates.Gone;
            holder.Image.Visibility = addRow ? ViewStates.Gone : ViewStates.Visible;
            holder.Delete.Visibility = addRow ? ViewStates.Gone : ViewStates.Visible;
            // The first photo cannot move up, nor the last one down.
            holder.Up.Visibility = !addRow && position > 0 ? ViewStates.Visible : ViewStates.Gone;
            // With 3 photos, Down shows on rows 0 and 1 and Up on rows 1 and 2.
            holder.Down.Visibility = !addRow && position < mItems.Count - 1 ? ViewStates.Visible : ViewStates.Gone;

            if (!addRow)
                ShowThumbnail(holder.Image, mItems[position].FilePath);

            return convertView;
        }

        /// <summary>
        /// A photo already on the server is loaded from its URL; a new one is decoded from its file,
        /// shrunk to about the thumbnail's size.
        /// </summary>
        static void ShowThumbnail(WebImageView image, string path)
        {
            // Any path starting with "http" in any case, https included, counts as remote and goes
            // to the view's loader.
            if (path.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                image.LoadAsync(path, true);
                return;
            }
            // The first decode reads only the image's size and makes no bitmap.
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(path, options);
            // Example: a 4000×3000 photo gives 4000 / 300 = 13 by integer division. An image of
            // 300 pixels or less gives 0, which Math.Max raises to 1.
            options.InSampleSize = Math.Max(1, Math.Max(options.OutWidth, options.OutHeight) / ThumbnailSize);
            options.InJustDecodeBounds = false;
            image.SetImageBitmap(BitmapFactory.DecodeFile(path, options));
        }
    }
}
