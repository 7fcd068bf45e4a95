/*
 * Lets the user build an ordered list of images, which starts from a JSON list passed in and goes
 * back as JSON when saved. Every handler edits the same mList: adapter row buttons move or delete
 * entries, and tapping past the last image adds pictures from the camera or a multi-select
 * gallery. Tapping an existing image opens it in Gallery. Camera and gallery results come back
 * through OnActivityResult, which appends entries and refreshes the adapter. Camera photos are
 * first downscaled, turned upright from their EXIF orientation and saved as a new JPEG.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.IO;
using Lib.Entity;
using Lib.ViewModels.Ads;
using CYNOVIA.Adapters;
using CYNOVIA.Views;
using Newtonsoft.Json;
using System.Linq;
using Xamarin.Media;
using Uri = Android.Net.Uri;
using static System.Console;
using Android.Content.PM;
using Android.Provider;
using System.Collections.Generic;
using Android.Support.V4.Content;


namespace CYNOVIA.Activities.AdsContent.Configuration
{
    [Activity(Label = "pritatia")]
    public class ImagePicker : Activity
    {
        private ImagePickerAdaptor mAdapter;
        /// <summary>
        /// Request codes for StartActivityForResult, matched again in OnActivityResult to tell a
        /// gallery pick from a camera shot.
        /// </summary>
        int mGallery = 1;
        int mNewPhoto = 2;

        /// <summary>
        /// Set when the camera is launched and read back in OnActivityResult, because the capture
        /// intent writes the photo into this file instead of returning it.
        /// </summary>
        public Java.IO.File mImageFile;
        public Uri mImageUri;

        const int mPhotoFromCamera = 12;

        MyButton mCloseButton;
        MyButton mSaveButton;
        ListView mListView;
        List<ImagePick> mList;

        Lib.ViewModels.Ads.ImagePicker mModel;

        Java.IO.File mFile;

        protected override void OnCreate(Bundle bundle)
        {
            RequestedOrientation = ScreenOrientation.Portrait;

            mModel = new Lib.ViewModels.Ads.ImagePicker();

            base.OnCreate(bundle);

            // The caller's current images arrive as JSON under listOfImages; a missing or empty
            // extra starts an empty list.
            string items = Intent.GetStringExtra("listOfImages");

            if (!string.IsNullOrEmpty(items))
            {
                mList = JsonConvert.DeserializeObject<List<ImagePick>>(items);
            }
           
            else
            {
                mList = new List<ImagePick>();
            }

            SetContentView(Resource.Layout.ImagePicker);

            // Each later change to mList is followed by SetList and NotifyDataSetChanged, so the
            // adapter redraws from the current list.
            mAdapter = new ImagePickerAdaptor(this);
            mAdapter.SetList(mList);

            mListView = FindViewById<ListView>(Resource.Id.listOfImages);
            mListView.ItemClick += OnListClicked;
            mListView.Adapter = mAdapter;

            mCloseButton = FindViewById<MyButton>(Resource.Id.closeButton);
            mSaveButton = FindViewById<MyButton>(Resource.Id.saveButton);

            mCloseButton.Text = mModel.Close;
            mSaveButton.Text = mModel.Save;

            mCloseButton.Click += OnCloseClicked;
            mSaveButton.Click += OnSaveClicked;


            // The adapter reports row button taps by position, and these handlers edit mList at
            // that position.
            mAdapter.UpClicked += OnUpClicked;
            mAdapter.DownClicked += OnDownClicked;
            mAdapter.DeleteClicked += OnDeleteClicked;
        }

        void OnDeleteClicked(int index)
        {
            mList.RemoveAt(index);
            mAdapter.NotifyDataSetChanged();
            mAdapter.SetList(mList);
            mAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Moves the item up one place by removing it and reinserting at index - 1; e.g. index 2 in
        /// [A,B,C] gives [A,C,B]. Index must be at least 1, or Insert receives -1 and throws.
        /// </summary>
        void OnUpClicked(int index)
        {
            ImagePick selectedItem = mList.ElementAt(index);
            mList.RemoveAt(index);
            mList.Insert(index - 1, selectedItem);
            mAdapter.SetList(mList);
            mAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Moves the item down one place. After RemoveAt the list holds Count - 1 items, so index +
        /// 1 is valid only when index is not the last position; e.g. index 0 in [A,B,C] gives
        /// [B,A,C].
        /// </summary>
        void OnDownClicked(int index)
        {
            ImagePick selectedItem = mList.ElementAt(index);
            mList.RemoveAt(index);
            mList.Insert(index + 1, selectedItem);
            mAdapter.SetList(mList);
            mAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns the whole edited list, with reorders, deletions and additions, as JSON under
        /// selected with Result.Ok; the calling activity receives it in its own OnActivityResult.
        /// </summary>
        void OnSaveClicked(object sender, EventArgs e)
        {
            try
            {
                var items = this.mList;

                var returnIntent = new Intent();
                returnIntent.PutExtra("selected", JsonConvert.SerializeObject(items));
                SetResult(Android.App.Result.Ok, returnIntent);
                Finish();
            }
            catch (Exception ex)
            {
                WriteLine(ex);
            }
        }

        /// <summary>
        /// Finishes without SetResult, so the caller receives Result.Canceled and no selected
        /// extra.
        /// </summary>
        void OnCloseClicked(object sender, EventArgs e)
        {
            Finish();
        }

        void OnListClicked(object sender, AdapterView.ItemClickEventArgs e)
        {

            // A position equal to mList.Count lies past the last image, so it starts adding a
            // picture instead of indexing mList.
            if (e.Position == mList.Count)
            {
                MediaPicker mp = new MediaPicker(this);

                // With a camera, the user chooses between a new photo and the album; without one,
                // the album opens directly.
                if (mp.IsCameraAvailable)
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetPositiveButton(mModel.New, (a, b) =>
                    {
                        this.TakePhoto(false);
                        alert.Dispose();
                    });
                    alert.SetNeutralButton(mModel.FromAlbum, (a, b) =>
                    {
                        this.TakePhoto(true);
                        alert.Dispose();
                    });
                    alert.SetMessage(mModel.Question);
                    alert.Show();
                }
                else
                {
                    this.TakePhoto(true);
                }
            }

            else
            {
                // An existing image opens in the Gallery activity, which gets its file path under
                // single.
                ImagePick selected = this.mList[e.Position];
                Intent getImage = new Intent(this, typeof(Gallery));
                getImage.PutExtra("single", selected.FilePath);
                StartActivity(getImage);
            }
        }

        void TakePhoto(bool fromGallery)
        {
            // Album picks go through Google Photos because OpenPhotoPick only starts an activity
            // from that package. When Photos is missing, the dialog offers to install it or to
            // continue.
            if (fromGallery)
            {
                bool useNormalGallery = false;

                if (!IsAppInstalled("com.google.android.apps.photos"))
                {
                    Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this);
                    alert.SetPositiveButton("Hent Photos", (a, b) =>
                    {
                        try
                        {
                            // The market scheme needs a store app to handle it. If starting it
                            // throws, the same listing opens through the https store page instead.
                            var i = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=com.google.android.apps.photos"));
                            StartActivity(i);
                        }
                        catch (Exception ex)
                        {
                            WriteLine(ex);
                            var i = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.google.android.apps.photos"));
                            StartActivity(i);
                        }
                        alert.Dispose();
                    });
                    alert.SetNegativeButton("Fortsæt som normalt", (a, b) =>
                    {
                        alert.Dispose();
                        this.OpenPhotoPick();
                    });
                    alert.SetTitle("Du har ikke installeret Google Photos");
                    alert.SetMessage("For at vælge flere billeder ad gangen foreslår vi at du henter 'Photos'.");

                    var shownAlert = alert.Show();
                    this.SetDialogColor(shownAlert);
                }
                else
                {
                    useNormalGallery = true;
                }

                // True only when Photos is installed; otherwise OpenPhotoPick runs from the
                // dialog's negative button, not here.
                if(useNormalGallery)
                    this.OpenPhotoPick();
            }

            else
            {
                // The temp file goes in the app's external Pictures folder under a random GUID
                // name, so repeated shots do not collide.
                this.mImageFile = Java.IO.File.CreateTempFile(Guid.NewGuid().ToString(), ".jpg", this.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures));
                // SDK 19 and below take a plain file URI. Newer versions hand the camera a
                // FileProvider content URI, because newer platform versions reject file URIs
                // passed to other apps. The authority string must match the provider declared in
                // the app manifest.
                if ((int)Android.OS.Build.VERSION.SdkInt <= 19)
                {
                    this.mImageUri = Uri.FromFile(this.mImageFile);
                }
                else
                {
                    this.mImageUri = FileProvider.GetUriForFile(this,
                        "dk.tallalio.app.fileprovider", this.mImageFile);
                }

                Intent intent = new Intent(MediaStore.ActionImageCapture);
                intent.PutExtra(MediaStore.ExtraOutput, this.mImageUri);
                intent.PutExtra("android.intent.extra.sizeLimit", 1024);
                this.StartActivityForResult(intent, this.mNewPhoto);
            }
        }

        /// <summary>
        /// Builds a multi-select ACTION_PICK intent for images and starts it only when one of the
        /// matching activities belongs to the Google Photos package, pinning the intent to that
        /// component. If none matches, no picker starts and no result comes back.
        /// </summary>
        void OpenPhotoPick()
        {
            var googleGalleryPackage = "com.google.android.apps.photos";


            var imageIntent = new Intent();
            imageIntent.SetAction(Intent.ActionPick);
            imageIntent.PutExtra(Intent.ExtraAllowMultiple, true);
            imageIntent.SetType("image/*");
            IList<ResolveInfo> availableActivities = this.PackageManager.QueryIntentActivities(imageIntent, 0);
            for (int i = 0; i < availableActivities.Count(); i++)
            {
                if (availableActivities[i] != null)
                {
                    var packageName = availableActivities[i].ActivityInfo.PackageName;
                    if (googleGalleryPackage.Equals(packageName))
                    {
                        imageIntent.SetComponent(new ComponentName(packageName, availableActivities[i].ActivityInfo.Name));
                        this.StartActivityForResult(imageIntent, this.mGallery);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// GetPackageInfo throws NameNotFoundException for a package that is not installed, so
        /// reaching the next line means the package exists.
        /// </summary>
        bool IsAppInstalled(string packageName)
        {
            PackageManager pm = this.PackageManager;
            bool appInstalled = false;
            try
            {
                pm.GetPackageInfo(packageName, PackageInfoFlags.Activities);
                appInstalled = true;
            }
            catch (PackageManager.NameNotFoundException ex)
            {
                WriteLine(ex);
                appInstalled = false;
            }
            return appInstalled;
        }

        /// <summary>
        /// The dialog's title and divider are framework views, found by name in the android
        /// package. GetIdentifier gives 0 for an absent name, and the null checks skip views the
        /// current dialog does not contain. The same dialog is returned.
        /// </summary>
        public Dialog SetDialogColor(Dialog dialog)
        {
            View alertTitle = dialog.Window.DecorView.FindViewById(this.Resources.GetIdentifier("alertTitle", "id", "android"));
            if (alertTitle != null)
            {
                ((TextView)alertTitle).SetTextColor(this.Resources.GetColor(Resource.Color.white));
            }

            View titleDivider = dialog.Window.DecorView.FindViewById(this.Resources.GetIdentifier("titleDivider", "id", "android"));
            if (titleDivider != null)
            {
                titleDivider.SetBackgroundColor(this.Resources.GetColor(Resource.Color.white));
            }

            return dialog;
        }

        /// <summary>
        /// Runs when the camera or gallery activity ends. A cancel returns before the adapter
        /// refresh; every other result, even one with an unknown request code, reaches the SetList
        /// call at the end.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            if (resultCode == Android.App.Result.Canceled)
            {
                return;
            }

            else if (requestCode == this.mGallery)
            {
                if (data != null)
                {
                    // Multiple selections arrive in ClipData, one URI per item, while a single
                    // pick has no ClipData and uses Data instead. Each path is resolved through
                    // the media store and added with Id -1.
                    var clipData = data.ClipData;
                    if (clipData != null)
                    {
                        for (int i = 0; i < clipData.ItemCount; i++)
                        {
                            var item = clipData.GetItemAt(i);
                            var path = this.GetPathToImage(item.Uri);
                            ImagePick image = new ImagePick(false);
                            image.FilePath = path;
                            image.Id = -1;
                            this.mList.Add(image);
                        }
                    }

                    else
                    {
                        Android.Net.Uri imageUri = data.Data;
                        string path = this.GetPathToImage(imageUri);
                        ImagePick image = new ImagePick(false);
                        image.FilePath = path;
                        image.Id = -1;
                        this.mList.Add(image);
                    }
                }
            }

            else if (requestCode == this.mNewPhoto)
            {
                // The resized copy is written to a new file in the root of external storage, named
                // with the current tick count. FileMode.CreateNew throws if that name already
                // exists.
                string newPath = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.ToString(), "pritatia" + DateTime.Now.Ticks + ".jpg");
                // Both sides are bounded by ImageSizeForUpload, and quality 100 is the highest
                // JPEG quality setting. The entry is added to mList only after the awaited write
                // has finished.
                using (Bitmap bitmap = this.LoadAndResizeBitmap(this.mImageFile.Path, Lib.Constants.ImageSizeForUpload, Lib.Constants.ImageSizeForUpload))
                using (var filestream = new FileStream(newPath, FileMode.CreateNew))
                    await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 100, filestream);

                var image = new ImagePick(false);
                image.FilePath = newPath;
                image.Id = -1;
                this.mList.Add(image);
            }

            this.mAdapter.SetList(this.mList);
            this.mAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Picks the largest power-of-two subsample factor that keeps both decoded sides at or
        /// above the requested size. E.g. 4000x3000 with 1000x1000: the halves are 2000 and 1500,
        /// factor 1 passes and doubles to 2, then 750 &lt; 1000 stops the loop, so the result is 2
        /// and the image decodes at 2000x1500. If either side already fits within its bound, the
        /// factor stays 1.
        /// </summary>
        public int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;
            if (height > reqHeight || width > reqWidth)
            {
                int halfHeight = height / 2;
                int halfWidth = width / 2;
                while ((halfHeight / inSampleSize) >= reqHeight
                    && (halfWidth / inSampleSize) >= reqWidth)
                    inSampleSize *= 2;
            }
            return inSampleSize;
        }

        public Bitmap LoadAndResizeBitmap(string fileName, int width, int height)
        {
            // The first decode with InJustDecodeBounds only reads the dimensions into options
            // without allocating pixels. The second decode produces the real bitmap at the
            // computed sample size.
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };

            BitmapFactory.DecodeFile(fileName, options);
            options.InSampleSize = this.CalculateInSampleSize(options, width, height);
            options.InJustDecodeBounds = false;
            Bitmap resizedBitmap = BitmapFactory.DecodeFile(fileName, options);
            Matrix matrix = new Matrix();

            // Orientation is read from the file's EXIF data, because the decoded bitmap carries no
            // rotation of its own.
            ExifInterface exif = new ExifInterface(fileName);
            // A missing tag means the photo is upright, as orientation 1 does.
            string rotation = exif.GetAttribute(ExifInterface.TagOrientation) ?? "1";

            // EXIF orientation 3, 6 and 8 rotate by 180, 90 and 270 degrees. Mirrored values are
            // left as is. An unknown value gets a 90-degree turn.
            if (rotation != null)
            {
                switch (rotation)
                {
                    case "0":
                    case "1":
                    case "2":
                    case "4":
                    case "5":
                    case "7":
                        break;
                    case "3":
                        matrix.PreRotate(180);
                        // CreateBitmap draws the whole bitmap through the matrix into a new one,
                        // so a 90 or 270 degree turn swaps the sides; e.g. 2000x1500 becomes
                        // 1500x2000.
                        resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                        matrix.Dispose();
                        matrix = null;
                        break;
                    case "6":
                        matrix.PreRotate(90);
                        resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                        matrix.Dispose();
                        matrix = null;
                        break;
                    case "8":
                        matrix.PreRotate(270);
                        resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                        matrix.Dispose();
                        matrix = null;
                        break;
                    default:
                        matrix.PreRotate(90);
                        resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                        matrix.Dispose();
                        matrix = null;
                        break;
                }
            }
            else
            {
                matrix.PreRotate(90);
                resizedBitmap = Bitmap.CreateBitmap(resizedBitmap, 0, 0, resizedBitmap.Width, resizedBitmap.Height, matrix, false);
                matrix.Dispose();
                matrix = null;
            }

            return resizedBitmap;
        }

        /// <summary>
        /// Queries the content resolver for the media store's Data column, which holds the file
        /// path, and reads it from the first row. A null cursor leaves the result null.
        /// </summary>
        string GetPathToImage(Uri uri)
        {
            string path = null;
            string[] projection = new[] { MediaStore.Images.Media.InterfaceConsts.Data };
            using (var cursor = ContentResolver.Query(uri, projection, null, null, null))
            {
                if (cursor != null)
                {
                    var columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
                    cursor.MoveToFirst();
                    path = cursor.GetString(columnIndex);
                }
            }
            return path;
        }

        /// <summary>
        /// Runs the same query as GetPathToImage but collects the Data column from every row; a
        /// null cursor gives an empty list.
        /// </summary>
        List<string> GetImagePaths(Uri uri)
        {
            List<string> list = new List<string>();
            string[] projection = new[] { MediaStore.Images.Media.InterfaceConsts.Data };
            using (var cursor = ContentResolver.Query(uri, projection, null, null, null))
            {
                if (cursor != null)
                {
                    while (cursor.MoveToNext())
                    {
                        var columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
                        list.Add(cursor.GetString(columnIndex));
                    }
                }
            }
            return list;
        }
    }
}
