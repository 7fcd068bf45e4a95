/*
 * Final screen of the ad setup flow. It fills the title, analytics key, paragraph and two button
 * labels from the Completed view model. Each button then opens a top-level screen as a fresh task:
 * either the user's ads or the ad creation screen.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using CYNOVIA.Activities.Menu;

namespace CYNOVIA.Activities.AdsContent.Configuration
{
    [Activity(Label = "pritatia")]
    public class Completed : Base
    {
        Button mMyAdsButton;
        Button mCreateButton;
        Lib.ViewModels.Ads.Completed mModel;

        /// <summary>
        /// The back arrow is hidden and the menu is shown, so the only ways forward from here are
        /// the menu and the two buttons below.
        /// </summary>
        protected override bool ShowBack {
            get {
                return false;
            }
        }

        protected override bool ShowMenu
        {
            get
            {
                return true;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.AddView(Resource.Layout.Completed);

            mModel = new Lib.ViewModels.Ads.Completed();
            this.Title = mModel.Title;
            this.AnalyticsKey = mModel.AnalyticsKey;

            this.FindViewById<TextView>(Resource.Id.paragraph).Text = mModel.Paragraph;

            mMyAdsButton = FindViewById<Button>(Resource.Id.myAdsButton);
            mMyAdsButton.Text = mModel.MyAds;
            mMyAdsButton.Click += OnMyAdsClicked;

            mCreateButton = FindViewById<Button>(Resource.Id.createButton);
            mCreateButton.Text = mModel.CreateAd;
            mCreateButton.Click += OnCreateClicked;

        }

        void OnCreateClicked(object sender, EventArgs e)
        {
            Intent myIntent = new Intent(this, typeof(Menu.Create));
            // NewTask with ClearTask discards the activities in the current task before the target
            // starts, so pressing back afterwards does not return to this screen or the setup
            // steps before it.
            myIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            this.StartActivity(myIntent);
        }

        void OnMyAdsClicked(object sender, EventArgs e)
        {
            Intent myIntent = new Intent(this, typeof(Menu.MyAds));
            myIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            this.StartActivity(myIntent);
        }
    }
}
