/*
 * Binds a list of Ad items to a ListView and can interleave banner rows served by PublisherAdView.
 * With ads on, GetItemViewType marks list positions 0, 6 and every 11th position from 17 as
 * banners. GetIndex subtracts the banners above a position to find its item in mItems; with ads
 * off, positions and item indexes are the same. GetView picks one of five row layouts by type and
 * reuses holders stored as view tags. Item rows get their text and images through the shared
 * ImageLoader, using placeholder options built in the constructor. When the list nears its end,
 * GetView calls LoadMore so the host can supply more items through SetList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lib.Entity;
using Android.Graphics;
using Android.Gms.Ads.DoubleClick;
using MC.Models;
using UniversalImageLoader.Core;
using Android.Gms.Ads;
using MC.Views;
using System.Net;

namespace CYNOVIA.Adapters
{
    public class SearchResultAdapter : BaseAdapter<Ad>
    {
        readonly Context mContext;
        readonly LayoutInflater mInflater;
        List<Ad> mItems;
        /// <summary>
        /// Set only in the constructor; when false there are no banner rows and GetIndex returns
        /// the position unchanged.
        /// </summary>
        bool mShowAds;
        /// <summary>
        /// Applies only to normal rows; highlighted rows show the route icon whenever the ad has a
        /// Seller.
        /// </summary>
        bool mShowRouteIcon;

        /// <summary>
        /// A plain delegate field, not an event, so assigning it replaces any earlier handler;
        /// GetView invokes it when the row three before the end of mItems is bound.
        /// </summary>
        public Action LoadMore;

        /// <summary>
        /// Placeholder and caching options for the big first photo of highlighted rows.
        /// </summary>
        DisplayImageOptions mImageOptionsLarge;

        /// <summary>
        /// Per-kind loader options: each shows its own placeholder while loading, for an empty URI
        /// and on failure, caches in memory and on disk, follows EXIF orientation and decodes as
        /// RGB565.
        /// </summary>
        DisplayImageOptions mImageOptions30;
        DisplayImageOptions mImageOptions45;
        DisplayImageOptions mImageOptionsAV;
        DisplayImageOptions mImageOptionsMC;

        /// <summary>
        /// View type ids returned by GetItemViewType; they must stay distinct and within 0 to
        /// ViewTypeCount - 1, because the list view keeps one recycle pool per id.
        /// </summary>
        const int mTypeAdTop = 0;
        /// <summary>
        /// Banner at list position 6, inflated from the centered ad layout.
        /// </summary>
        const int mTypeAdAfterFive = 4;
        /// <summary>
        /// Banners at positions 17, 28, 39 and so on, inflated from the normal ad layout.
        /// </summary>
        const int mTypeAdAfterTen = 1;
        const int mTypeHighlighted = 2;
        const int mTypeNormal = 3;

        /// <summary>
        /// Caches a row's child views so rebinding skips FindViewById; each layout fills only the
        /// fields it has, and ad rows use only AdView and PreloadView.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public LinearLayout Background;
            public ImageView Image;
            public TextView Counter;
            public MyTextView BoldLabel;
            public MyTextView SecondLabel;
            public MyTextView ThirdLabel;
            public MyTextView ForthLabel;
            public MyTextView PriceLabel;
            public ImageView RouteIcon;
            public LinearLayout ThumbnailView;
            public ImageView ThumbnailOne;
            public ImageView ThumbnailTwo;
            public ImageView ThumbnailThree;


            public PublisherAdView AdView;
            public ImageView PreloadView;
        }

        /// <summary>
        /// With ads on, the banner rows above the last item are counted: one up to 5 items, two up
        /// to 15, then one more per 10 items. For example, 10 items give 10 + 2 = 12 rows, 16 items
        /// 16 + 3 = 19, and with no items one row remains for the top banner.
        /// </summary>
        public override int Count { get { return mItems.Count() + (!mShowAds ? 0 : mItems.Count <= 5 ? 1 : mItems.Count <= 15 ? 2 : 2 + (mItems.Count - 6) / 10);  } }

        /// <summary>
        /// Indexes mItems directly, so it expects an item index from GetIndex, not a list position
        /// that counts banners.
        /// </summary>
        public override Ad this[int position] { get { return mItems.ElementAt(position); } }

        /// <summary>
        /// showAds and showRouteIcon are fixed for the adapter's lifetime, and the list stays empty
        /// until SetList is called.
        /// </summary>
        public SearchResultAdapter(Context context, bool showAds = false, bool showRouteIcon = true)
        {
            mShowRouteIcon = showRouteIcon;
            mShowAds = showAds;
            mItems = new List<Ad>();

            mContext = context;
            mInflater = (LayoutInflater)mContext.GetSystemService(Context.LayoutInflaterService);

            mImageOptions30 = new DisplayImageOptions.Builder()
                   .ShowImageOnLoading(Resource.Drawable.miniphoto_noimage)
                   .ShowImageForEmptyUri(Resource.Drawable.miniphoto_noimage)
                   .ShowImageOnFail(Resource.Drawable.miniphoto_noimage)
                   .CacheInMemory(true)
                   .CacheOnDisk(true)
                   .ConsiderExifParams(true)
                   .BitmapConfig(Bitmap.Config.Rgb565)
                   .Build();

            mImageOptions45 = new DisplayImageOptions.Builder()
                   .ShowImageOnLoading(Resource.Drawable.miniphotoM_noimage)
                   .ShowImageForEmptyUri(Resource.Drawable.miniphotoM_noimage)
                   .ShowImageOnFail(Resource.Drawable.miniphotoM_noimage)
                   .CacheInMemory(true)
                   .CacheOnDisk(true)
                   .ConsiderExifParams(true)
                   .BitmapConfig(Bitmap.Config.Rgb565)
                   .Build();

            mImageOptionsAV = new DisplayImageOptions.Builder()
                   .ShowImageOnLoading(Resource.Drawable.miniphotoAV_noimage)
                   .ShowImageForEmptyUri(Resource.Drawable.miniphotoAV_noimage)
                   .ShowImageOnFail(Resource.Drawable.miniphotoAV_noimage)
                   .CacheInMemory(true)
                   .CacheOnDisk(true)
                   .ConsiderExifParams(true)
                   .BitmapConfig(Bitmap.Config.Rgb565)
                   .Build();

            mImageOptionsMC = new DisplayImageOptions.Builder()
                   .ShowImageOnLoading(Resource.Drawable.miniphotoMC_noimage)
                   .ShowImageForEmptyUri(Resource.Drawable.miniphotoMC_noimage)
                   .ShowImageOnFail(Resource.Drawable.miniphotoMC_noimage)
                   .CacheInMemory(true)
                   .CacheOnDisk(true)
                   .ConsiderExifParams(true)
                   .BitmapConfig(Bitmap.Config.Rgb565)
                   .Build();

            mImageOptionsLarge = new DisplayImageOptions.Builder()
                              .ShowImageOnLoading(Resource.Drawable.miniphotoxl_noimage)
                              .ShowImageForEmptyUri(Resource.Drawable.miniphotoxl_noimage)
                              .ShowImageOnFail(Resource.Drawable.miniphotoxl_noimage)
                              .CacheInMemory(true)
                              .CacheOnDisk(true)
                              .ConsiderExifParams(true)
                              .BitmapConfig(Bitmap.Config.Rgb565)
                              .Build();
        }

        /// <summary>
        /// Keeps the caller's list by reference, so later changes to it show up in Count and
        /// GetView; the list view redraws only after the adapter is notified.
        /// </summary>
        public void SetList(List<Ad> list)
        {
            mItems = list;
        }

        public void SetTotal(int total)
        {
        }

        /// <summary>
        /// If the base lookup throws a Java exception, the message is logged and null is returned.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            try
            {
                return base.GetItem(position);
            }
            catch (Java.Lang.Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Row ids are list positions with banners included, so an id names a row slot, not a
        /// particular Ad.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Builds or rebinds one row. The view type picks the layout, and a recycled convertView
        /// gives back its holder from the tag stored under its layout id. Item rows read their Ad
        /// at GetIndex(position).
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            int type = GetItemViewType(position);
            Console.WriteLine("Position: {0} => type: {1}", position, type);
            // This fresh holder is filled only when a view is inflated; for a recycled view it is
            // replaced by the tagged one.
            var holder = new ViewHolder();

            switch (type)
            {
                case mTypeAdTop:
                    // The list view recycles per view type, so a non-null convertView here was
                    // inflated from the same ad layout.
                    if (convertView == null)
                    {
                        convertView = mInflater.Inflate(Resource.Layout.fragment_search_result_ad, parent, false);

                        holder.PreloadView = convertView.FindViewById<ImageView>(Resource.Id.preload_image);
                        holder.AdView = convertView.FindViewById<PublisherAdView>(Resource.Id.adView);
                        // Kept hidden until the first ad arrives, so the preload image fills its
                        // place.
                        holder.AdView.Visibility = ViewStates.Invisible;

                        // The loaded callback swaps the preload image for the banner; it captures
                        // this holder, which stays tied to this convertView through its tag.
                        var listener = new CustomAdListener();
                        listener.AdLoaded += delegate {
                            holder.PreloadView.Visibility = ViewStates.Gone;
                            holder.AdView.Visibility = ViewStates.Visible;
                        };

                        // Banners are requested at 320 x 160.
                        holder.AdView.SetAdSizes(new AdSize(320, 160));
                        holder.AdView.AdListener = listener;
                        convertView.SetTag(Resource.Layout.fragment_search_result_ad, holder);
                    }
                    else
                    {
                        holder = (ViewHolder)convertView.GetTag(Resource.Layout.fragment_search_result_ad);
                    }

                    // A banner already on screen is not requested again. Otherwise the preload
                    // image is shown and a new request starts, and the banner stays hidden until
                    // AdLoaded fires.
                    if (!holder.AdView.IsShown)
                    {
                        var ad = new PublisherAdRequest.Builder().Build();

                        holder.PreloadView.Visibility = ViewStates.Visible;
                        holder.AdView.Visibility = ViewStates.Invisible;
                        holder.AdView.LoadAd(ad);
                    }

                    break;
                case mTypeAdAfterTen:
                case mTypeAdAfterFive:
                    if (convertView == null)
                    {
                        // Position 6 uses the centered layout and later banners use the normal
                        // one; the rest of the setup is shared.
                        if (type == mTypeAdAfterFive)
                            convertView = mInflater.Inflate(Resource.Layout.fragment_search_result_ad_center, parent, false);
                        else
                            convertView = mInflater.Inflate(Resource.Layout.fragment_search_result_ad_normal, parent, false);

                        holder.PreloadView = convertView.FindViewById<ImageView>(Resource.Id.preload_image);
                        holder.AdView = convertView.FindViewById<PublisherAdView>(Resource.Id.adView);

                        var listener = new CustomAdListener();
                        listener.AdLoaded += delegate
                        {
                            holder.PreloadView.Visibility = ViewStates.Gone;
                            holder.AdView.Visibility = ViewStates.Visible;
                        };

                        holder.AdView.SetAdSizes(new AdSize(320, 160));
                        holder.AdView.AdListener = listener;
                        // Both ad layouts store and read their holder under the centered layout's
                        // id, so the lookup in the else branch works for either.
                        convertView.SetTag(Resource.Layout.fragment_search_result_ad_center, holder);

                    }
                    else
                    {
                        holder = (ViewHolder)convertView.GetTag(Resource.Layout.fragment_search_result_ad_center);
                    }

                    if (!holder.AdView.IsShown)
                    {
                        var ad = new PublisherAdRequest.Builder().Build();

                        holder.PreloadView.Visibility = ViewStates.Visible;
                        holder.AdView.Visibility = ViewStates.Invisible;
                        holder.AdView.LoadAd(ad);
                    }
                    break;

                case mTypeHighlighted:
                    // Skips the banners above this row; for example, with ads on, position 9 has
                    // two banners above it and shows item 7.
                    int index = GetIndex(position);
                    Ad highlightedAd = mItems.ElementAt(index);

                    if (convertView == null)
                    {
                        convertView = mInflater.Inflate(Resource.Layout.fragment_result_highlighted_list_item, parent, false);

                        holder.Background = convertView.FindViewById<LinearLayout>(Resource.Id.background);

                        holder.Image = convertView.FindViewById<ImageView>(Resource.Id.image);

                        holder.ThumbnailView = convertView.FindViewById<LinearLayout>(Resource.Id.thumbnails);
                        holder.ThumbnailOne = convertView.FindViewById<ImageView>(Resource.Id.thumbnail_one);
                        holder.ThumbnailTwo = convertView.FindViewById<ImageView>(Resource.Id.thumbnail_two);
                        holder.ThumbnailThree = convertView.FindViewById<ImageView>(Resource.Id.thumbnail_three);

                        holder.Counter = convertView.FindViewById<TextView>(Resource.Id.image_counter);
                        holder.BoldLabel = convertView.FindViewById<MyTextView>(Resource.Id.label_bold);

                        holder.SecondLabel = convertView.FindViewById<MyTextView>(Resource.Id.label_two);
                        holder.ThirdLabel = convertView.FindViewById<MyTextView>(Resource.Id.label_four);
                        holder.PriceLabel = convertView.FindViewById<MyTextView>(Resource.Id.label_price);

                        holder.RouteIcon = convertView.FindViewById<ImageView>(Resource.Id.route_icon);

                        convertView.SetTag(Resource.Layout.fragment_result_highlighted_list_item, holder);
                    }
                    else
                    {
                        holder = (ViewHolder)convertView.GetTag(Resource.Layout.fragment_result_highlighted_list_item);
                    }

                    // Brand and model may contain HTML entities, so they are decoded before
                    // display.
                    holder.BoldLabel.Text = String.Format("{0} {1}", DecodeHtml(highlightedAd.Brand), DecodeHtml(highlightedAd.Model));

                    // Stripes alternate by list position, banner rows included, so an item's
                    // colour depends on how many banners precede it.
                    if (position % 2 == 0)
                    {
                        holder.Background.SetBackgroundColor(mContext.Resources.GetColor(Resource.Color.similar_result_even));
                    }
                    else
                    {
                        holder.Background.SetBackgroundColor(mContext.Resources.GetColor(Resource.Color.similar_result_odd));
                    }

                    // With no photos, the big placeholder is shown and the counter and every
                    // thumbnail are hidden, so a recycled row keeps none of its earlier images.
                    if (highlightedAd.Images.Count == 0)
                    {
                        holder.Image.SetImageResource(Resource.Drawable.bigphoto_noimage);
                        holder.Counter.Visibility = ViewStates.Gone;
                        holder.ThumbnailView.Visibility = ViewStates.Gone;
                        holder.ThumbnailOne.Visibility = ViewStates.Gone;
                        holder.ThumbnailTwo.Visibility = ViewStates.Gone;
                        holder.ThumbnailThree.Visibility = ViewStates.Gone;

                    }
                    else {
                        // Every "mcimg" in the first photo's large URL is replaced by "mcimage"
                        // before loading.
                        var imageLarge = highlightedAd.Images[0].Large;
                        if (imageLarge.Contains("mcimg"))
                            imageLarge = imageLarge.Replace("mcimg", "mcimage");

                        ImageLoader.Instance.DisplayImage(imageLarge, holder.Image, mImageOptionsLarge);
                        holder.Counter.Visibility = ViewStates.Visible;
                        // The counter shows the total number of photos, the big one included.
                        holder.Counter.Text = highlightedAd.Images.Count.ToString();

                        // Photos 2 to 4 fill the three thumbnail slots in order, and a slot
                        // without a photo is hidden; for example, 3 photos show thumbnails one and
                        // two and hide three.
                        if (highlightedAd.Images.Count > 1)
                        {
                            ImageLoader.Instance.DisplayImage(highlightedAd.Images[1].ThumbnailMedium, holder.ThumbnailOne, mImageOptionsMC);
                            holder.ThumbnailOne.Visibility = ViewStates.Visible;
                        }
                        else {
                            holder.ThumbnailOne.Visibility = ViewStates.Gone;
                        }

                        if (highlightedAd.Images.Count > 2)
                        {
                            ImageLoader.Instance.DisplayImage(highlightedAd.Images[2].ThumbnailMedium, holder.ThumbnailTwo, mImageOptionsMC);
                            holder.ThumbnailTwo.Visibility = ViewStates.Visible;
                        }
                        else {
                            holder.ThumbnailTwo.Visibility = ViewStates.Gone;
                        }

                        if (highlightedAd.Images.Count > 3)
                        {
                            ImageLoader.Instance.DisplayImage(highlightedAd.Images[3].ThumbnailMedium, holder.ThumbnailThree, mImageOptionsMC);
                            holder.ThumbnailThree.Visibility = ViewStates.Visible;
                        }
                        else {
                            holder.ThumbnailThree.Visibility = ViewStates.Gone;
                        }

                        // The thumbnail strip is hidden when all three slots are hidden, which
                        // happens exactly when there is one photo.
                        if (holder.ThumbnailOne.Visibility == ViewStates.Gone && holder.ThumbnailTwo.Visibility == ViewStates.Gone && holder.ThumbnailThree.Visibility == ViewStates.Gone)
                        {
                            holder.ThumbnailView.Visibility = ViewStates.Gone;
                        }
                        else {
                            holder.ThumbnailView.Visibility = ViewStates.Visible;
                        }
                    }


                    // Engine size and horsepower are added only when positive, while distance is
                    // always shown with the current culture's group separators. For example, CCM
                    // 600, HorsePower 0 and Distance 12345 give "600 ccm, 12,345 km" under en-US.
                    string text = String.Empty;
                    if (highlightedAd.CCM > 0)
                        text = string.Format("{0} ccm, ", highlightedAd.CCM);
                    if (highlightedAd.HorsePower > 0)
                        text += string.Format("{0} hk, ", highlightedAd.HorsePower);
                    text += string.Format("{0} km", highlightedAd.Distance.ToString("N0"));

                    // Unlike normal rows, the kind is not HTML-decoded here, and the details share
                    // one line with year and kind.
                    holder.SecondLabel.Text = String.Format("{0}, {1}, {2}", highlightedAd.Year, highlightedAd.Kind, text);

                    // Here the route icon depends on whether the ad has a seller, not on
                    // mShowRouteIcon.
                    if (highlightedAd.Seller != null)
                    {
                        holder.RouteIcon.Visibility = ViewStates.Visible;
                        holder.ThirdLabel.Text = string.Format("{0} {1}", highlightedAd.Seller.Zip, highlightedAd.Seller.City);
                    }
                    else
                    {
                        holder.RouteIcon.Visibility = ViewStates.Gone;
                        holder.ThirdLabel.Text = string.Empty;
                    }

                    // Ads with Duty equal to 1 get the literal "(u. afgift)" before the price from
                    // GetPrice; any other value shows the price alone.
                    holder.PriceLabel.Text = highlightedAd.Duty == 1 ? string.Format("(u. afgift) {0}", highlightedAd.GetPrice()) : string.Format("{0}", highlightedAd.GetPrice());

                    break;
                case mTypeNormal:
                    {
                        // Same position-to-item mapping as for highlighted rows.
                        int normalIndex = GetIndex(position);
                        Ad ad = mItems.ElementAt(normalIndex);

                        if (convertView == null)
                        {
                            convertView = mInflater.Inflate(Resource.Layout.fragment_result_list_item, parent, false);

                            holder.Background = convertView.FindViewById<LinearLayout>(Resource.Id.background);
                            holder.Counter = convertView.FindViewById<TextView>(Resource.Id.image_counter);
                            holder.Image = convertView.FindViewById<ImageView>(Resource.Id.image);
                            holder.BoldLabel = convertView.FindViewById<MyTextView>(Resource.Id.label_bold);
                            holder.SecondLabel = convertView.FindViewById<MyTextView>(Resource.Id.label_two);
                            holder.ThirdLabel = convertView.FindViewById<MyTextView>(Resource.Id.label_three);
                            holder.ForthLabel = convertView.FindViewById<MyTextView>(Resource.Id.label_four);
                            holder.PriceLabel = convertView.FindViewById<MyTextView>(Resource.Id.label_price);
                            holder.RouteIcon = convertView.FindViewById<ImageView>(Resource.Id.route_icon);

                            convertView.SetTag(Resource.Layout.fragment_result_list_item, holder);
                        }
                        else
                        {
                            holder = (ViewHolder)convertView.GetTag(Resource.Layout.fragment_result_list_item);
                        }

                        // For normal rows the constructor flag alone decides the route icon.
                        if (mShowRouteIcon)
                        {
                            holder.RouteIcon.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            holder.RouteIcon.Visibility = ViewStates.Gone;
                        }

                        if (position % 2 == 0)
                        {
                            holder.Background.SetBackgroundColor(mContext.Resources.GetColor(Resource.Color.similar_result_even));
                        }
                        else
                        {
                            holder.Background.SetBackgroundColor(mContext.Resources.GetColor(Resource.Color.similar_result_odd));
                        }

                        // Loader options are chosen by lowercased Kind, so each kind gets its own
                        // placeholder while loading or on failure; unknown kinds use the
                        // "motorcykel" options.
                        if (ad.Images.Count > 0)
                        {

                            switch (ad.Kind.ToLower())
                            {
                                case "motorcykel":
                                    ImageLoader.Instance.DisplayImage(ad.Images[0].ThumbnailLarge, holder.Image, mImageOptionsMC);
                                    break;
                                case "30":
                                    ImageLoader.Instance.DisplayImage(ad.Images[0].ThumbnailLarge, holder.Image, mImageOptions30);
                                    break;
                                case "45":
                                    ImageLoader.Instance.DisplayImage(ad.Images[0].ThumbnailLarge, holder.Image, mImageOptions45);
                                    break;
                                case "atv":
                                    ImageLoader.Instance.DisplayImage(ad.Images[0].ThumbnailLarge, holder.Image, mImageOptionsAV);
                                    break;
                                default:
                                    ImageLoader.Instance.DisplayImage(ad.Images[0].ThumbnailLarge, holder.Image, mImageOptionsMC);
                                    break;
                            }

                            holder.Counter.Text = ad.Images.Count.ToString();
                            holder.Counter.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            // Without photos, the same kind-to-placeholder mapping sets the
                            // drawable directly. The counter is hidden so a recycled row shows no
                            // old count.
                            switch (ad.Kind.ToLower())
                            {
                                case "motorcykel":
                                    holder.Image.SetImageResource(Resource.Drawable.miniphotoMC_noimage);
                                    break;
                                case "30":
                                    holder.Image.SetImageResource(Resource.Drawable.miniphoto_noimage);
                                    break;
                                case "45":
                                    holder.Image.SetImageResource(Resource.Drawable.miniphotoM_noimage);
                                    break;
                                case "atv":
                                    holder.Image.SetImageResource(Resource.Drawable.miniphotoAV_noimage);
                                    break;
                                default:
                                    holder.Image.SetImageResource(Resource.Drawable.miniphotoMC_noimage);
                                    break;
                            }

                            holder.Counter.Visibility = ViewStates.Gone;
                        }

                        string details = String.Empty;
                        if (ad.CCM > 0)
                            details = string.Format("{0} ccm, ", ad.CCM);
                        if (ad.HorsePower > 0)
                            details += string.Format("{0} hk, ", ad.HorsePower);
                        details += string.Format("{0} km", ad.Distance.ToString("N0"));

                        holder.BoldLabel.Text = string.Format("{0} {1}", DecodeHtml(ad.Brand), DecodeHtml(ad.Model));
                        // Year and decoded kind share the second label, and the details go to the
                        // third. Seller zip and city go to the fourth, which is blank when there
                        // is no seller.
                        holder.SecondLabel.Text = string.Format("{0}, {1}", ad.Year, DecodeHtml(ad.Kind));
                        holder.ThirdLabel.Text = details;

                        if (ad.Seller != null)
                        {
                            holder.ForthLabel.Text = string.Format("{0} {1}", DecodeHtml(ad.Seller.Zip), DecodeHtml(ad.Seller.City));
                        }
                        else
                        {
                            holder.ForthLabel.Text = string.Empty;
                        }

                        holder.PriceLabel.Text = ad.Duty == 1 ? string.Format("(u. afgift) {0}", ad.GetPrice()) : string.Format("{0}", ad.GetPrice());
                        break;
                    }
            }

            // The position here counts banner rows but mItems.Count does not, so with ads on the
            // trigger row is measured in list rows. With ads off and 20 items, binding position 17
            // triggers the call, and it runs again on every later bind of that position.
            if (position + 3 == mItems.Count && LoadMore != null)
            {
                LoadMore();
            }

            return convertView;
        }

        /// <summary>
        /// Returns the placeholder drawable id for a kind, the same mapping GetView applies inline,
        /// but it compares the string as given, without lowercasing.
        /// </summary>
        int GetBrokenPath(string type)
        {
            int id = 0;
            switch (type)
            {
                case "motorcykel":
                    id = Resource.Drawable.miniphotoMC_noimage;
                    break;
                case "30":
                    id = Resource.Drawable.miniphoto_noimage;
                    break;
                case "45":
                    id = Resource.Drawable.miniphotoM_noimage;
                    break;
                case "atv":
                    id = Resource.Drawable.miniphotoAV_noimage;
                    break;
                default:
                    id = Resource.Drawable.miniphotoMC_noimage;
                    break;
            }

            return id;
        }

        /// <summary>
        /// Must match the five type ids, 0 to 4, that GetItemViewType can return.
        /// </summary>
        public override int ViewTypeCount
        {
            get
            {
                return 5;
            }
        }

        /// <summary>
        /// Turns a list position into an index in mItems by subtracting the banners counted for
        /// that position.
        /// </summary>
        public int GetIndex(int pos)
        {
            if (!mShowAds)
                return pos;

            var offset = GetNumberOfAdsInList(pos);
            return pos - offset;
        }

        /// <summary>
        /// Counts banners up to a position: 1 up to position 5 (the top banner), 2 up to 16 (adding
        /// the one at 6), then one more per 11 positions. For example, position 20 gives 2 + 13 /
        /// 11 = 3, and position 29 gives 2 + 22 / 11 = 4, covering the banners at 0, 6, 17 and 28.
        /// </summary>
        int GetNumberOfAdsInList(int position)
        {
            if (!mShowAds)
                return 0;

            if (position < 17)
            {
                if (position <= 5)
                    return 1;

                return 2;
            }

            return 2 + (position - 7) / 11;
        }

        /// <summary>
        /// True for positions 17, 28, 39 and so on; the position &gt; 16 test is what excludes 6,
        /// for which (6 - 17) % 11 is also 0 in C#.
        /// </summary>
        bool IsPositionAd(int position)
        {
            return ((position - 17) % 11 == 0) && position > 16 && position != 1;
        }

        /// <summary>
        /// Banner positions are tested first, so GetIndex is reached only for item rows; the item's
        /// IsHighlighted flag then chooses between the two item layouts.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (mShowAds && position == 0)
                return mTypeAdTop;
            if (mShowAds && position == 6)
                return mTypeAdAfterFive;
            if (mShowAds && IsPositionAd(position))
                return mTypeAdAfterTen;
            int index = GetIndex(position);
            if (index > mItems.Count)
                return mTypeNormal;

            if (!mItems.ElementAt(index).IsHighlighted)
                return mTypeNormal;
            return mTypeHighlighted;
        }

        /// <summary>
        /// Turns HTML entities such as &amp;amp; back into characters for the text labels.
        /// </summary>
        string DecodeHtml(string text)
        {
            return WebUtility.HtmlDecode(text);
        }
    }
}
