/*
 * Shows a swipeable gallery of images for either an ad or a single photo, both passed in through
 * intent extras. OnCreate reads the extras into mAd or mSinglePhoto and inflates the layout. It
 * then hands an empty fragment pager adaptor to LoadImages, which registers one page per image.
 * Only after that is the adaptor attached to the pager and the starting page selected. Web images
 * load through WebImageView, while local files are decoded at reduced size by FileToBitmap. The
 * nested pager subclass swallows exceptions thrown while intercepting touches.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using Lib.Entity;
using Lib.ViewModels.Ads;
using CYNOVIA.Adapters;
using CYNOVIA.Utils;
using Newtonsoft.Json;
using System;

namespace CYNOVIA.Activities.AdsContent
{
    [Activity(Label = "pritatia")]
    public class Gallery : Base
    {
        /// <summary>
        /// Set when the data extra holds an ad as JSON. LoadImages checks it first and, when it is
        /// non-null, shows its images instead of mSinglePhoto.
        /// </summary>
        private Ad mAd;
        private PhotoViewViewPager mGalleryPager;
        private string mSinglePhoto;
        private Lib.ViewModels.Ads.Gallery mModel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            mModel = new Lib.ViewModels.Ads.Gallery();

            // Extras: data is a serialized ad, single is a web address or file path, title
            // overrides the model title, and index picks the first page shown, defaulting to 0.
            string data = Intent.GetStringExtra("data");
            string singlePhoto = Intent.GetStringExtra("single");
            string title = Intent.GetStringExtra("title");
            int index = Intent.GetIntExtra("index", 0);

            if(!string.IsNullOrEmpty(title))
            {
                Title = title;
            }
            else
            {
                Title = mModel.Title;
            }

            if(string.IsNullOrEmpty(data) && string.IsNullOrEmpty(singlePhoto))
            {
                Finish();
            }

            // When both data and single are given, data wins and the single photo is ignored.
            if(!string.IsNullOrEmpty(data))
            {
                mAd = Newtonsoft.Json.JsonConvert.DeserializeObject<Ad>(data);
            }
            else
            {
                mSinglePhoto = singlePhoto;
            }
            
            AddView(Resource.Layout.GalleryLayout);

            mGalleryPager = FindViewById<PhotoViewViewPager>(Resource.Id.gallery_pager);
            GenericFragmentPagerAdaptor adaptor = new GenericFragmentPagerAdaptor(this.SupportFragmentManager);

            // Pages are registered before the adaptor is set on the pager, so the starting index
            // below is applied against the full page count.
            LoadImages(adaptor);

            mGalleryPager.Adapter = adaptor;
            mGalleryPager.CurrentItem = index;
            mGalleryPager.SetCurrentItem(index, true);
        }

        private void LoadImages(GenericFragmentPagerAdaptor adaptor)
        {
            if (mAd != null)
            {
                // One page per image in the ad, each loading the Large version of its image. The
                // foreach variable is captured per iteration, so every page keeps its own image.
                foreach (Image item in mAd.Images)
                {
                    adaptor.AddFragmentView((i, v, b) =>
                    {
                        var view = i.Inflate(Resource.Layout.GalleryItemLayout, null, false);

                        WebImageView image = view.FindViewById<WebImageView>(Resource.Id.gallery_item);
                        image.ShouldAttach = true;
                        image.LoadAsync(item.Large, true);
                        return view;
                    }, 0);
                }
            }
            else
            {
                adaptor.AddFragmentView((i, v, b) =>
                {
                    // Unlike the ad pages, this single page inflates against its container without
                    // attaching to it.
                    var view = i.Inflate(Resource.Layout.GalleryItemLayout, v, false);

                    // The check ignores case and also matches https, so any web address goes to
                    // LoadAsync and everything else is treated as a local file path.
                    if (mSinglePhoto.ToLower().StartsWith("http"))
                    {
                        WebImageView image = view.FindViewById<WebImageView>(Resource.Id.gallery_item);
                        image.ShouldAttach = true;
                        image.LoadAsync(mSinglePhoto, true);
                    }
                    else
                    {
                        // Local files are decoded down-sampled toward 600 by 600. The result is
                        // null if the file cannot be read or decoded.
                        Bitmap customBitmap = FileToBitmap(mSinglePhoto, 600, 600);
                        WebImageView image = view.FindViewById<WebImageView>(Resource.Id.gallery_item);
                        image.ShouldAttach = true;
                        image.SetImageBitmap(customBitmap);
                    }
                    return view;

                }, 0);                
            }            
        }

        /// <summary>
        /// Decodes an image file in two passes: the first reads only its size, and the second
        /// decodes pixels with a power-of-two sample size. Any exception is logged and null is
        /// returned.
        /// </summary>
        private Bitmap FileToBitmap(string path, int reqWidth = 600, int reqHeight = 600)
        {
            try
            {
                BitmapFactory.Options options = new BitmapFactory.Options();
                options.InJustDecodeBounds = true;
                BitmapFactory.DecodeFile(path, options);

                // The bounds pass reports -1 for width or height when the file is not a decodable
                // image.
                if (options.OutWidth == -1 || options.OutHeight == -1)
                    return null;

                int height = options.OutHeight;
                int width = options.OutWidth;
                int inSampleSize = 1;

                // Doubles the sample size while both halved dimensions still exceed the requested
                // ones. For a 2400 by 1800 image and 600 by 600, a size of 2 gives 1200 by 900,
                // while 4 would give 450 on one side, so it stops at 2.
                if (height > reqHeight || width > reqWidth)
                {
                    while ((height / (inSampleSize * 2)) > reqHeight && (width / (inSampleSize * 2)) > reqWidth) inSampleSize *= 2;
                }

                // Caps the reduction at one eighth of each side, however large the file.
                if (inSampleSize > 8)
                {
                    inSampleSize = 8;
                }

                BitmapFactory.Options options2 = new BitmapFactory.Options();
                options2.InJustDecodeBounds = false;
                options2.InDither = false;
                options2.InPurgeable = true;
                options2.InInputShareable = true;
                options2.InSampleSize = inSampleSize;

                System.Console.WriteLine("inSampleSize: " + inSampleSize.ToString());

                return BitmapFactory.DecodeFile(path, options2);
            }
            catch (Exception exc)
            {
                System.Console.WriteLine(exc);
                return null;
            }
        }

        /// <summary>
        /// ViewPager variant whose touch interception returns false, leaving the touch to the child
        /// page, whenever the base implementation throws.
        /// </summary>
        public class PhotoViewViewPager : ViewPager
        {
            public PhotoViewViewPager(Context context) : base(context)
            {
            }

            public PhotoViewViewPager(IntPtr ptr, JniHandleOwnership owner) : base(ptr, owner)
            {
            }

            public PhotoViewViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
            {
            }

            public override bool OnInterceptTouchEvent(MotionEvent ev)
            {
                try
                {
                    return base.OnInterceptTouchEvent(ev);
                }
                catch (Exception)
                {
                    Console.Write("bob");
                }
                return false;
            }
        }
    }
}
