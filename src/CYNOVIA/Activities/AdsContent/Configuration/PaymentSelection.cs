/*
 * Lets the user pick one of four payment types for an ad received as JSON under mAd, then hands
 * both to the Payment screen. Each resume fetches payment types from
 * Lib.Helper.Current.GetPaymentTypes. ReloadData sorts them by Id and writes the first four into
 * two normal and two highlighted boxes, but only on the first successful load. Tapping a box
 * recolors all four and stores its index, 0 to 3, in mSelectedIndex, and Proceed looks up that
 * index in the same Id-sorted order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Lib.Entity;
using Lib.ViewModels.Ads;
using Newtonsoft.Json;
using static System.Console;

namespace CYNOVIA.Activities.AdsContent.Configuration
{
    [Activity(Label = "pritatia")]
    public class PaymentSelection : Base
    {
        Ad mAd;

        private LinearLayout mNormalOne;
        private LinearLayout mNormalTwo;
        private LinearLayout mHighlightedOne;
        private LinearLayout mHighlightedTwo;
        private Button mProceed;
        /// <summary>
        /// Position 0 to 3 in the Id-sorted list. Only SetSelectedColors sets it, so it stays 0
        /// until a box is tapped or ReloadData preselects 3.
        /// </summary>
        private int mSelectedIndex;
        private List<PaymentType> mPaymentTypes;
        private Lib.ViewModels.Ads.PaymentSelection mModel;
        /// <summary>
        /// Set after the first fill. Later resumes still replace mPaymentTypes but keep the box
        /// texts and the user's chosen box.
        /// </summary>
        private bool mLoaded;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.AddView(Resource.Layout.PaymentSelection);

            string item = this.Intent.GetStringExtra("mAd");
            mAd = JsonConvert.DeserializeObject<Ad>(item);

            mModel = new Lib.ViewModels.Ads.PaymentSelection();
            this.Title = mModel.Title;

            mNormalOne = FindViewById<LinearLayout>(Resource.Id.normalOne);
            mNormalOne.FindViewById<ImageView>(Resource.Id.statusIcon).SetImageResource(Resource.Drawable.thumb_white_icon);
            mNormalOne.Click += OnNormalOneClicked;

            mNormalTwo = FindViewById<LinearLayout>(Resource.Id.normalTwo);
            mNormalTwo.FindViewById<ImageView>(Resource.Id.statusIcon).SetImageResource(Resource.Drawable.thumb_white_icon);
            mNormalTwo.Click += OnNormalTwoClicked;


            mHighlightedOne = FindViewById<LinearLayout>(Resource.Id.highlightedOne);
            mHighlightedOne.FindViewById<ImageView>(Resource.Id.statusIcon).SetImageResource(Resource.Drawable.thumb_color_icon);
            mHighlightedOne.Click += OnHighlightedOneClicked;

            mHighlightedTwo = FindViewById<LinearLayout>(Resource.Id.highlightedTwo);
            mHighlightedTwo.FindViewById<ImageView>(Resource.Id.statusIcon).SetImageResource(Resource.Drawable.thumb_color_icon);
            mHighlightedTwo.Click += OnHighlightedTwoClicked;

            FindViewById<CheckBox>(Resource.Id.subscriptionCheckbox).Checked = true;
            FindViewById<TextView>(Resource.Id.subscriptionInformation).Text = mModel.AutomaticSubscription;
            FindViewById<TextView>(Resource.Id.subscriptionDetail).Text = mModel.SubscriptionDetail;

            mProceed = FindViewById<Button>(Resource.Id.proceed);
            mProceed.Text = mModel.Proceed;
            mProceed.Click += OnProceedClicked;

        }

        void OnProceedClicked(object sender, EventArgs e)
        {
            // This uses the same Id ordering as ReloadData, so the index matches the box that was
            // tapped. mPaymentTypes is null until the products have loaded, and then nothing is chosen.
            if (mPaymentTypes == null) return;
            PaymentType selected = mPaymentTypes.OrderBy(a => a.Id).ToList()[mSelectedIndex];

            Intent intent = new Intent(this, typeof(Payment));
            intent.PutExtra("paymentType", JsonConvert.SerializeObject(selected));
            intent.PutExtra("mAd", JsonConvert.SerializeObject(this.mAd));
            this.StartActivity(intent);
        }

        /// <summary>
        /// Each box handler resets the other three and marks its own, so exactly one box looks
        /// selected and its index is the one Proceed uses.
        /// </summary>
        void OnNormalOneClicked(object sender, EventArgs e)
        {
            this.SetSelectedColors(mNormalOne, 0);
            this.ResetColors(mNormalTwo);
            this.ResetColors(mHighlightedOne);
            this.ResetColors(mHighlightedTwo);
        }

        void OnNormalTwoClicked(object sender, EventArgs e)
        {
            this.ResetColors(mNormalOne);
            this.SetSelectedColors(mNormalTwo, 1);
            this.ResetColors(mHighlightedOne);
            this.ResetColors(mHighlightedTwo);
        }

        void OnHighlightedOneClicked(object sender, EventArgs e)
        {
            this.ResetColors(mNormalOne);
            this.ResetColors(mNormalTwo);
            this.SetSelectedColors(mHighlightedOne, 2);
            this.ResetColors(mHighlightedTwo);
        }

        void OnHighlightedTwoClicked(object sender, EventArgs e)
        {
            this.ResetColors(mNormalOne);
            this.ResetColors(mNormalTwo);
            this.ResetColors(mHighlightedOne);
            this.SetSelectedColors(mHighlightedTwo, 3);
        }

        void ResetColors(LinearLayout layout)
        {
            layout.SetBackgroundResource(Resource.Color.transparent);
            layout.FindViewById<TextView>(Resource.Id.noImages).SetTextColor(this.Resources.GetColor(Resource.Color.dark_grey));
            layout.FindViewById<TextView>(Resource.Id.freeDescription).SetTextColor(this.Resources.GetColor(Resource.Color.white));
        }

        /// <summary>
        /// A selected box gets a white background and transparent texts; ResetColors restores a
        /// transparent background with dark grey and white text.
        /// </summary>
        void SetSelectedColors(LinearLayout layout, int index)
        {
            layout.SetBackgroundResource(Resource.Color.white);
            layout.FindViewById<TextView>(Resource.Id.noImages).SetTextColor(this.Resources.GetColor(Resource.Color.transparent));
            layout.FindViewById<TextView>(Resource.Id.freeDescription).SetTextColor(this.Resources.GetColor(Resource.Color.transparent));
            this.mSelectedIndex = index;
        }

        /// <summary>
        /// Runs on every resume, including the return from Payment, so the products are fetched
        /// again each time.
        /// </summary>
        protected async override void OnResume()
        {
            base.OnResume();

            await GetProducts();
        }

        async Task GetProducts()
        {
            // StopSpinner runs before the success check and again in the catch, so the spinner
            // stops on success, on an unsuccessful response and on an exception. An unsuccessful
            // response shows nothing further.
            ShowSpinner();
            try
            {
                var response = await Lib.Helper.Current.GetPaymentTypes();
                StopSpinner();

                if (response.Success)
                {
                    this.mPaymentTypes = response.Data;
                    // ReloadData runs inside the try, so an exception it throws, such as from
                    // fewer than four payment types, is also shown as an alert.
                    this.ReloadData();
                }
            }
            catch (Exception ex)
            {
                WriteLine(ex.ToString());
                StopSpinner();
                ShowAlert(mModel.ErrorTitle, ex.Message);
            }
        }

        void ReloadData()
        {

            if (mLoaded) return;

            // Sorting by Id fixes which type lands in which box: items 0 and 1 fill the normal
            // boxes and 2 and 3 the highlighted ones. At least four entries are required.
            var items = this.mPaymentTypes.OrderBy(a => a.Id).ToList();
            this.mNormalOne.FindViewById<TextView>(Resource.Id.noImages).Text = items[0].Description;
            this.mNormalOne.FindViewById<TextView>(Resource.Id.freeDescription).Text = $"{items[0].Price} kr.";

            this.mNormalTwo.FindViewById<TextView>(Resource.Id.noImages).Text = items[1].Description;
            this.mNormalTwo.FindViewById<TextView>(Resource.Id.freeDescription).Text = $"{items[1].Price} kr.";

            // The highlighted boxes render their description through Html.FromHtml so that the
            // appended note appears in bold.
            Android.Text.ISpanned html1 = Android.Text.Html.FromHtml($"{items[2].Description} <b>{"(5 x flere visninger)"}");
            this.mHighlightedOne.FindViewById<TextView>(Resource.Id.noImages).SetText(html1, Android.Widget.TextView.BufferType.Normal);
            this.mHighlightedOne.FindViewById<TextView>(Resource.Id.freeDescription).Text = $"{items[2].Price} kr.";

            Android.Text.ISpanned html2 = Android.Text.Html.FromHtml($"{items[3].Description} <b>{"(5 x flere visninger)"}");
            this.mHighlightedTwo.FindViewById<TextView>(Resource.Id.noImages).SetText(html2, Android.Widget.TextView.BufferType.Normal);
            this.mHighlightedTwo.FindViewById<TextView>(Resource.Id.freeDescription).Text = $"{items[3].Price} kr.";

            // Preselects the last highlighted box. The handler ignores its arguments, so a null
            // sender and null args are accepted.
            OnHighlightedTwoClicked(null, null);

            mLoaded = true;
        }
    }
}
