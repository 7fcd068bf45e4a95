using System;
using System.IO;
using Android.App;
using Android.Runtime;
using CYNOVIA.Utils;
using UniversalImageLoader.Core;

namespace CYNOVIA
{
    /// <summary>
    /// Starts before any screen: the image loader of the result lists and the disk cache of
    /// WebImageView need their set-up before the first image is shown.
    /// </summary>
    [Application(Label = "@string/app_name", Icon = "@drawable/icon")]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            ImageLoader.Instance.Init(ImageLoaderConfiguration.CreateDefault(this));
            WebImageView.InitializeDiskCache(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Lib.Constants.ImageDBName));
        }
    }
}
