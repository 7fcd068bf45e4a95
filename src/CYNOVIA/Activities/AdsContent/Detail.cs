using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using CYNOVIA.Adapters;
using Android.Support.V4.View;
using CYNOVIA.Utils;
using Newtonsoft.Json;
using System;
using Android.Gms.Ads.DoubleClick;
using Android.Gms.Ads;
using MC.Models;
using System.Threading.Tasks;
using System.Net;
using System.Linq;
using Lib.Entity;
using Android.Net;
using CYNOVIA.Activities.Menu;
using MC.Views;
using Xamarin.Facebook.Share.Widget;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Preferences;

namespace CYNOVIA.Activities.AdsContent
{
    [Activity(Label = "pritatia")]
    public class Detail : Base
    {
        /// <summary>
        /// mWorking is shared by delete and dealer-ads, so only one of those network actions runs
        /// at a time.
        /// </summary>
        private bool mMine, mWorking;
        private Ad mAd;
        private Lib.ViewModels.Ads.Detail mModel;
        private bool mIsDealer;
        private MyTextView mPriceTop;
        private Button mCallButton, mCall2Button, mMessageButton, mMessage2Button;
        private Button mFavoriteButton;
        private Button mShareButton;
        private Button mEditButton;
        private Button mDeleteButton;
        private ViewPager mGalleryPager;
        private TabLayout mTabLayout;
        private PublisherAdView mAdView;
        private LinearLayout mPriceView;
        private LinearLayout mModelYearView;
        private LinearLayout mProductionYearView;
        private LinearLayout mNewPriceView;
        private LinearLayout mYearView;
        private LinearLayout mBrandView;
        private LinearLayout mModelView;
        private LinearLayout mKindView;
        private LinearLayout mVarientView;
        private LinearLayout mColorView;
        private LinearLayout mDistanceView;
        private LinearLayout mCCMView;
        private LinearLayout mTopSpeedView;
        private LinearLayout mAccellerationView;
        private LinearLayout mHorsePowerView;
        private LinearLayout mFuelEfficiencyView;
        private LinearLayout mRegistrationView;
        private LinearLayout mViewsView;
        private LinearLayout mLastViewView;
        private LinearLayout mDescriptionSectionView, mContactSectionView;
        private LinearLayout mServiceBookView;
        private Button mRouteButton, mDealerAdsButton;
        private ImageView mCloseButton;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            mModel = new Lib.ViewModels.Ads.Detail();
            // The Facebook SDK is initialised before base.OnCreate, so it is ready before the base
            // class does its own setup.
            FacebookSdk.SdkInitialize(this);
            base.OnCreate(savedInstanceState);
            var data = Intent.GetStringExtra("data");
            mMine = Intent.GetBooleanExtra("mine", false);
            // Without listing data there is nothing to show, so the screen closes at once.
            if (string.IsNullOrEmpty(data))
            {
                Finish();
                return;
            }
            mAd = JsonConvert.DeserializeObject<Ad>(data);
            // The dealer flag decides which year fields appear. In owner mode it comes from the
            // logged-in user; otherwise it comes from the seller, and a listing with no seller is
            // treated as a private one.
            if (!mMine)
            {
                if (mAd.Seller != null)
                {
                    mIsDealer = mAd.Seller.Dealer;
                }
            }
            else
            {
                mIsDealer = mModel.GetUser.Dealer;
            }

            // The seller id falls back to "0" so the open event is still sent for listings that
            // have no seller.
            GoogleAnalyticsManager.Current.HandleActionEvent(mModel.AnalyticsCategory, mModel.AnalyticsActionOpen, mAd.Seller == null ? "0" : mAd.Seller.Id.ToString(), mAd.Id);
            Title = string.Format("{0} {1}", mAd.Brand, mAd.Model);
            AnalyticsKey = mModel.AnalyticsKey;

            AddView (Resource.Layout.AdsContentDetail);

            mPriceTop = FindViewById<MyTextView>(Resource.Id.TextViewPriceTop);
            mCallButton = FindViewById<Button>(Resource.Id.ButtonCall);
            mMessageButton = FindViewById<Button>(Resource.Id.ButtonMessage);
            mCall2Button = FindViewById<Button>(Resource.Id.ButtonCall2);
            mMessage2Button = FindViewById<Button>(Resource.Id.ButtonMessage2);
            mGalleryPager = FindViewById<ViewPager>(Resource.Id.GalleryViewPager);
            mFavoriteButton = FindViewById<Button>(Resource.Id.ButtonFavorite);
            mShareButton = FindViewById<Button>(Resource.Id.ButtonShare);
            mEditButton = FindViewById<Button>(Resource.Id.ButtonEdit);
            mDeleteButton = FindViewById<Button>(Resource.Id.ButtonDelete);
            mPriceView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutPrice);
            mRegistrationView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutRegistration);
            mModelYearView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutModelYear);
            mProductionYearView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutProductionYear);
            mNewPriceView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutNewPrice);
            mYearView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutYear);
            mBrandView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutBrand);
            mModelView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutModel);
            mKindView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutKind);
            mVarientView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutVariant);
            mColorView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutColor);
            mDistanceView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutDistance);
            mCCMView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutCCM);
            mTopSpeedView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutTopSpeed);
            mAccellerationView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutAcceleration);
            mHorsePowerView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutHorsePower);
            mFuelEfficiencyView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutFuelEfficiency);
            mServiceBookView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutServiceBook);
            mViewsView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutViews);
            mLastViewView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutLastView);
            mDescriptionSectionView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutDescriptionTextView);
            mContactSectionView = FindViewById<LinearLayout>(Resource.Id.LinearLayoutContactInfo);

            //Hvis det ikke er en forhandler
            if (!mIsDealer)
            {
                mRegistrationView.Visibility = ViewStates.Gone;
                mModelYearView.Visibility = ViewStates.Gone;
                mProductionYearView.Visibility = ViewStates.Gone;
                mYearView.Visibility = ViewStates.Visible;
            }
            else
            {
                mRegistrationView.Visibility = ViewStates.Visible;
                mModelYearView.Visibility = ViewStates.Visible;
                mProductionYearView.Visibility = ViewStates.Visible;
                mYearView.Visibility = ViewStates.Gone;
            }

            var adRequest = new PublisherAdRequest.Builder().Build();
            var adListener = new CustomAdListener();
            var adsPreloader = FindViewById<RelativeLayout>(Resource.Id.PreloaderBottom);
            var preloadLargeView = adsPreloader.FindViewById<ImageView>(Resource.Id.ImageViewPreload);
            mAdView = adsPreloader.FindViewById<PublisherAdView>(Resource.Id.AdView);
            adListener.AdLoaded += () =>
            {
                preloadLargeView.Visibility = ViewStates.Gone;
                mAdView.Visibility = ViewStates.Visible;
            };
            mAdView.AdListener = adListener;
            // The top banner is 320x320 and the lower one is 320x50. Each keeps its preload image
            // until its own listener reports AdLoaded.
            mAdView.SetAdSizes(new AdSize(320, 320));

            var adaptor = new GenericFragmentPagerAdaptor(SupportFragmentManager);
            LoadImages(adaptor);

            mGalleryPager.Adapter = adaptor;
            mTabLayout = FindViewById<TabLayout>(Resource.Id.TabLayout);
            // Some layouts have no TabLayout, so the page indicator is only linked when it exists.
            if (mTabLayout != null)
            {
                mTabLayout.SetupWithViewPager(mGalleryPager);
            }

            var bottomAdListener = new CustomAdListener();
            var bottomAdsPreloader = FindViewById<RelativeLayout>(Resource.Id.PreloaderBottom2);
            var preloadView = bottomAdsPreloader.FindViewById<ImageView>(Resource.Id.ImageViewPreload);
            var adView = bottomAdsPreloader.FindViewById<PublisherAdView>(Resource.Id.AdView);
            bottomAdListener.AdLoaded += () =>
            {
                preloadView.Visibility = ViewStates.Gone;
                adView.Visibility = ViewStates.Visible;    
            };
            adView.AdListener = bottomAdListener;
            adView.SetAdSizes(new AdSize(320, 50));

            // Owner mode replaces the price line with the expiry status, hides call and message
            // buttons, and hides both ad containers and the contact section.
            if (mMine)
            {
                //till mig selv
                mPriceTop.SetBackgroundResource(Resource.Color.yellowBorder);

                try
                {
                    var runs = DateTime.Parse(mAd.RunsOut);
                    // An expiry date more than five years ahead counts as "never expires". Shorter
                    // dates show a renewal or expiry label, depending on the subscription.
                    if (runs > DateTime.Now.AddYears(5))
                    {
                        mPriceTop.Text = mModel.NeverExpires;
                    }
                    else if (mAd.IsSubscribed)
                    {
                        // The arguments are swapped on purpose so the label comes first, as in
                        // "label dd.MM.yyyy".
                        mPriceTop.Text = string.Format("{1} {0}", runs.ToString("dd.MM.yyyy"), mModel.ReSubs);
                    }
                    else
                    {
                        mPriceTop.Text = string.Format("{1} {0}", runs.ToString("dd.MM.yyyy"), mModel.Expires);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    mPriceTop.Text = mAd.RunsOut;
                }

                mCallButton.Visibility = ViewStates.Gone;
                mCall2Button.Visibility = ViewStates.Gone;
                mMessageButton.Visibility = ViewStates.Gone;
                mMessage2Button.Visibility = ViewStates.Gone;

                // No ads load in owner mode, so both preload containers are hidden rather than
                // left showing placeholders.
                FindViewById<RelativeLayout>(Resource.Id.PreloaderBottom).Visibility = ViewStates.Gone;
                mContactSectionView.Visibility = ViewStates.Gone;
                mEditButton.Text = mModel.Edit;
                mDeleteButton.Text = mModel.Delete;

                //hide preload-bottom
                FindViewById<RelativeLayout>(Resource.Id.PreloaderBottom2).Visibility = ViewStates.Gone;
            }
            else
            {
                //hvis ikke reklamen allerede vises, skal den loaded hvis den ikke allerede har været
                if (!mAdView.IsShown)
                {
                    // An ad is requested only if its view is not already on screen. The same
                    // request object is used for both banners.
                    mAdView.LoadAd(adRequest);
                }
                if (!adView.IsShown)
                {
                    adView.LoadAd(adRequest);
                }

                // Listings with duty status Has get the "(u. afgift)" suffix after the price. All
                // others show the bare price.
                mPriceTop.Text = mAd.Duty == Ad.CarDuty.Has ? string.Format("{0} {1}", mAd.GetPrice(), "(u. afgift)") : string.Format("{0}", mAd.GetPrice());

                mEditButton.Visibility = ViewStates.Gone;
                mDeleteButton.Visibility = ViewStates.Gone;
            }
            
            //sæt button tekst
            mFavoriteButton.Text = mModel.Farovite;
            mShareButton.Text = mModel.Share;
            mCallButton.Text = mModel.Call;
            mMessageButton.Text = mModel.Message;
            mCall2Button.Text = mModel.Call;
            mMessage2Button.Text = mModel.Message;

            //Felter
            if (!string.IsNullOrEmpty (mAd.GetPrice ())) {
                mPriceView.FindViewById<MyTextView> (Resource.Id.TextViewTitle).Text = mModel.Price;
                mPriceView.FindViewById<MyTextView> (Resource.Id.TextViewKey).Text = mAd.GetPrice ();
            } else {
                mPriceView.Visibility = ViewStates.Gone;
            }

            if (mAd.PriceNew > 0)
            {
                mNewPriceView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.NewPrice;
                // N0 adds group separators and no decimals, then ",-" is appended: 125000 becomes
                // "125,000,-" (the separator depends on the device culture). Zero or negative
                // hides the row.
                mNewPriceView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = string.Format("{0},-", mAd.PriceNew.ToString("N0"));
            }
            else
            {
                mNewPriceView.Visibility = ViewStates.Gone;
            }

            if (mIsDealer)
            {
                mRegistrationView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.RegistrationDate;
                mRegistrationView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = mModel.GetRegistrationFormat(mAd.RegistrationYear, mAd.RegistrationMonth);

                mProductionYearView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.ProductionYear;
                // A year of 0 or less shows "-" instead of a number. This applies to production
                // year, model year and year.
                mProductionYearView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = mAd.ProductionYear > 0 ? mAd.ProductionYear.ToString() : "-";

                mModelYearView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.ModelYear;
                mModelYearView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = mAd.ModelYear > 0 ? mAd.ModelYear.ToString() : "-";
            }
            else
            {
                mYearView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.Year;
                mYearView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = mAd.Year > 0 ? mAd.Year.ToString() : "-";
            }

            if (!string.IsNullOrEmpty(mAd.Brand))
            {
                mBrandView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.Brand;
                // Text fields from the server may contain HTML entities, so they are decoded
                // before display. Empty values hide their row.
                mBrandView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = DecodeHtml(mAd.Brand);
            }
            else
            {
                mBrandView.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(mAd.Model))
            {
                mModelView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.Model;
                mModelView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = DecodeHtml(mAd.Model);
            }
            else
            {
                mModelView.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(mAd.Kind))
            {
                mKindView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.Kind;
                mKindView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = DecodeHtml(mAd.Kind);
            }
            else
            {
                mKindView.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(mAd.Variant))
            {
                mVarientView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.Variant;
                mVarientView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = DecodeHtml(mAd.Variant);
            }
            else
            {
                mVarientView.Visibility = ViewStates.Gone;
            }

            // Color is a numeric id, and 0 means no color. The value is left blank here and filled
            // in by GetColor once the color list has been fetched in OnResume.
            if (mAd.Color > 0)
            {
                mColorView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.Color;
                mColorView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = "";
            }
            else
            {
                mColorView.Visibility = ViewStates.Gone;
            }

            mDistanceView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.Distance;
            // Distance is always shown, even when 0, formatted with group separators, for example
            // "12,500 km".
            mDistanceView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = string.Format("{0} km", mAd.Distance.ToString("N0"));

            if (mAd.CCM > 0)
            {
                mCCMView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.CCM;
                mCCMView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = string.Format("{0} ccm", mAd.CCM);
            }
            else
            {
                mCCMView.Visibility = ViewStates.Gone;
            }

            if (mAd.TopSpeed > 0)
            {
                mTopSpeedView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.TopSpeed;
                mTopSpeedView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = string.Format("{0} km/t", mAd.TopSpeed);
            }
            else
            {
                mTopSpeedView.Visibility = ViewStates.Gone;
            }

            if (mAd.Acceleration > 0)
            {
                mAccellerationView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.Accelleration;
                // Acceleration is shown with two decimals, so 3.5 becomes "3.50s".
                mAccellerationView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = string.Format("{0}s", mAd.Acceleration.ToString("N2"));
            }
            else
            {
                mAccellerationView.Visibility = ViewStates.Gone;
            }

            if (mAd.HorsePower > 0)
            {
                mHorsePowerView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.HorsePower;
                mHorsePowerView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = string.Format("{0} hk", mAd.HorsePower);
            }
            else
            {
                mHorsePowerView.Visibility = ViewStates.Gone;
            }

            if (mAd.DistancePerLiter > 0)
            {
                mFuelEfficiencyView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.FuelEfficiency;
                mFuelEfficiencyView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = string.Format("{0} km/l", mAd.DistancePerLiter);
            }
            else
            {
                mFuelEfficiencyView.Visibility = ViewStates.Gone;
            }


            if (!string.IsNullOrEmpty(mAd.ServiceRecord))
            {
                mServiceBookView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.ServiceBook;
                mServiceBookView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = mAd.ServiceRecord;
            }
            else
            {
                mServiceBookView.Visibility = ViewStates.Gone;
            }

            mViewsView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.ViewsLabel;
            // One is added so the count includes the current visit: a stored 41 shows as "42".
            mViewsView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = string.Format("{0} {1}", mAd.Views + 1, mModel.Views);

            mLastViewView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.LastView;
            mLastViewView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = mAd.LastView;

            // For dealer listings with more than 1000 views, the view counter is hidden. This
            // comes after the text is set, so it only overrides visibility.
            if (mAd.Seller != null && mAd.Seller.Dealer && mAd.Views > 1000)
            {
                mViewsView.Visibility = ViewStates.Gone;
            }

            //Hide Mobile button if no valid phone number
            if (mAd.Seller == null || string.IsNullOrEmpty(mAd.Seller.PhoneNumber))
            {
                mCallButton.Visibility = ViewStates.Gone;
                mCall2Button.Visibility = ViewStates.Gone;
            }

            //description
            mDescriptionSectionView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.Accessories;
            FindViewById<MyTextView>(Resource.Id.TextViewDescription).Text = string.Format("{0}", DecodeHtml(mAd.FullDescription));

            //Seller
            mContactSectionView.FindViewById<MyTextView>(Resource.Id.TextViewTitle).Text = mModel.ContactInfo;
            string address = string.Empty;
            string sellerSecondName = string.Empty;
            string sellername = string.Empty;
            if (mAd.Seller != null)
            {
                address = WebUtility.HtmlDecode(mAd.Seller.GetAddress());
            }
            // Only dealers fill the second name line, and it takes the seller's LastName. The line
            // is hidden below when it is empty.
            if (mAd.Seller != null && mAd.Seller.Dealer)
            {
                sellerSecondName = mAd.Seller.LastName;
            }
            if (mAd.Seller != null)
            {
                sellername = WebUtility.HtmlDecode(mAd.Seller.GetSellerName());
            }

            FindViewById<MyTextView>(Resource.Id.TextViewName).Text = sellername;
            FindViewById<MyTextView>(Resource.Id.TextViewName2).Text = sellerSecondName;
            FindViewById<MyTextView>(Resource.Id.TextViewPhones).Text = address;
            if (string.IsNullOrEmpty(sellerSecondName))
            {
                FindViewById<MyTextView>(Resource.Id.TextViewName2).Visibility = ViewStates.Gone;
            }

            mRouteButton = FindViewById<Button>(Resource.Id.RouteButton);
            mDealerAdsButton = FindViewById<Button> (Resource.Id.DealerAdsButton);
            // The route button needs stored seller coordinates, and dealer-ads needs an approved
            // dealer. Otherwise each button is hidden and keeps no label.
            if (mAd.Seller == null || !mAd.Seller.Coordinate.HasCoordinates) {
                mRouteButton.Visibility = ViewStates.Gone;
            } else {
                mRouteButton.Text = mModel.Route;
            }

            if (mAd.Seller == null || !mAd.Seller.IsApprovedDealer) {
                mDealerAdsButton.Visibility = ViewStates.Gone;
            } else {
                mDealerAdsButton.Text = mModel.DealerAds;
            }

            // The close icon sits inside the lower ad container and dismisses only that banner.
            mCloseButton = FindViewById<RelativeLayout>(Resource.Id.PreloaderBottom2).FindViewById<ImageView>(Resource.Id.ImageViewClose);
            mCloseButton.Click += OnCloseClicked;

            // "AddTime" holds the moment the lower banner was last closed. The banner stays hidden
            // until a full day has passed: closed 23 hours ago gives Days 0 (hidden), closed 25
            // hours ago gives Days 1 (shown).
            var time = PreferenceManager.GetDefaultSharedPreferences(Application.Context).GetString("AddTime" , "");
            if (!string.IsNullOrEmpty (time)) {
                var pre = DateTime.Parse (time);
                if ((DateTime.Now - pre).Days < 1) {
                    FindViewById<RelativeLayout> (Resource.Id.PreloaderBottom2).Visibility = ViewStates.Gone;
                }
            }

            mCallButton.Click += OnCallClicked;
            mMessageButton.Click += OnMessageClicked;
            mCall2Button.Click += OnCallClicked;
            mMessage2Button.Click += OnMessageClicked;
            mFavoriteButton.Click += OnFavoriteClicked;
            mShareButton.Click += OnShareClicked;
            mRouteButton.Click += OnRouteClicked;
            mDealerAdsButton.Click += OnDealerAdsClicked;
            mEditButton.Click += OnEditClicked;
            mDeleteButton.Click += OnDeleteClicked;
        }

        /// <summary>
        /// This writes the "AddTime" timestamp that OnCreate reads to suppress the lower banner for
        /// a day. Commit writes it synchronously.
        /// </summary>
        private void OnCloseClicked(object sender, EventArgs e)
        {
            FindViewById<RelativeLayout>(Resource.Id.PreloaderBottom2).Visibility = ViewStates.Gone;
            var time = DateTime.Now.ToString ();
            var editor = PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit();
            editor.PutString("AddTime", time);
            editor.Commit();
        }

        private void OnDeleteClicked(object sender, EventArgs e)
        {
            var alert = new Android.Support.V7.App.AlertDialog.Builder(this);
            // The handler is async so the dialog callback can await deletion. The builder is
            // disposed only after TryDeactivate finishes.
            alert.SetPositiveButton(mModel.Yes, async (a, b) =>
            {
                await TryDeactivate();
                alert.Dispose();
            });
            alert.SetNeutralButton(mModel.Cancel, (a, b) =>
            {
                alert.Dispose();
            });
            alert.SetTitle(mModel.Delete);
            alert.SetMessage(mModel.DeleteSure);
            SetDialogColor (alert.Show ());
        }

        private async Task TryDeactivate()
        {
            // Repeated taps are ignored while a delete or dealer search is already running.
            if (mWorking)
            {
                return;
            }

            mWorking = true;
            ShowSpinner(mModel.Deleting, mModel.WaitPlease);

            try
            {
                var response = await Lib.Helper.Current.DeleteAd(mAd.Id);
                // The spinner stops before the result is checked. On success the screen closes,
                // and the finally block still clears mWorking. On failure the screen stays open.
                StopSpinner();
                if (response.Success)
                {
                    Finish();
                    return;
                }
            }
            catch (Exception e)
            {
                StopSpinner();
                Console.WriteLine(e);
            }
            finally
            {
                mWorking = false;
            }
        }

        private void OnEditClicked(object sender, EventArgs e)
        {
            // The edit screen receives the whole listing as JSON under "myAd".
            var intent = new Intent(this, typeof(Create));
            intent.PutExtra("myAd", JsonConvert.SerializeObject(mAd));
            StartActivity(intent);
        }

        protected async override void OnResume()
        {
            base.OnResume();
            // Favorite state and color are refreshed on every resume, so changes made on other
            // screens show up when returning.
            ToggleFavorite();
            await GetColor();
            await AdWatched();
        }

        /// <summary>
        /// Reports the listing as opened at most once an hour per listing. The key is per ad id,
        /// for example "adwatched 42". When no time is stored, or the stored one cannot be parsed,
        /// it reports and stores the current time.
        /// </summary>
        private async Task AdWatched() {
            try {
                var key = string.Format ("adwatched {0}", mAd.Id);
                var prefs = PreferenceManager.GetDefaultSharedPreferences (this);
                var timeString = prefs.GetString (key, null);
                var editor = prefs.Edit ();
                if (!string.IsNullOrEmpty (timeString)) {
                    DateTime time = new DateTime (1, 1, 1);
                    if (DateTime.TryParse(timeString, out time)) {
                        // The open is reported only when more than an hour has passed since the
                        // stored time. The new time is saved only after AdOpened returns without
                        // throwing.
                        if (DateTime.Now > time.AddHours (1)) {
                            await Lib.Helper.Current.AdOpened (mAd.Id);
                            editor.PutString (key, DateTime.Now.ToString ("o"));
                            editor.Apply ();
                        }
                    } else {
                        await Lib.Helper.Current.AdOpened (mAd.Id);
                        editor.PutString (key, DateTime.Now.ToString ("o"));
                        editor.Apply ();
                    }
                } else {
                    await Lib.Helper.Current.AdOpened (mAd.Id);
                    editor.PutString (key, DateTime.Now.ToString ("o"));
                    editor.Apply ();
                }
            } catch (Exception e) {
                Console.WriteLine (e);
            }
        }

        private void OnShareClicked(object sender, EventArgs e)
        {
            var brand = string.Format("{0}", DecodeHtml(mAd.Brand));
            var model = string.Format("{0} {1}", DecodeHtml(mAd.Model), DecodeHtml(mAd.Variant));
            var description = DecodeHtml(mAd.FullDescription);
            // A listing with no images shares an empty image URL.
            var imageurl = mAd.Images.Count > 0 ? mAd.Images[0].Large : string.Empty;

            var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
            builder.SetTitle(mModel.ShareAd);
            // The item index maps to the array order: 0 is email, 1 is SMS, 2 is copy link.
            // Reordering the array means reordering these branches too.
            builder.SetItems(new string[] { mModel.Email, mModel.SMS, mModel.Copy }, (s, evt) =>
            {
                int which = evt.Which;
                if (which == 0)
                {
                    ShareOnEmail(brand, model, description, imageurl);
                }
                else if (which == 1)
                {
                    ShareOnSMS(brand, model, description, imageurl);
                }
                else if (which == 2)
                {
                    CopyLink();
                }

                // The dialog is assigned before Show, so it already exists when an item is picked.
                mAlertDialog.Dismiss();
                mAlertDialog.Dispose();
            });
            mAlertDialog = builder.Create();
            mAlertDialog.Show();
            SetDialogColor(mAlertDialog);

            // Share events are tracked only for visitors, and any tracking failure is swallowed so
            // sharing still works.
            if (!mMine)
            {
                try
                {
                    GoogleAnalyticsManager.Current.HandleActionEvent(mModel.AnalyticsCategory, mModel.AnalyticsActionShare, mAd.Seller.Id.ToString(), mAd.Id);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        private async void OnFavoriteClicked(object sender, EventArgs e)
        {
            // Favorites need a logged-in user. Otherwise a prompt is shown and nothing is sent.
            if (!IsUserLoggedIn())
            {
                ShowNotLoggedOn();
                return;
            }

            ShowSpinner();

            try
            {
                // The action follows the stored state: a favorite is removed, anything else is
                // added. The icon is updated only after the call returns.
                if (Lib.Helper.Current.IsFavorite(mAd))
                {
                    await Lib.Helper.Current.RemoveFavorite(mAd.Id);
                    ToggleFavorite(false);
                }
                else
                {
                    await Lib.Helper.Current.AddFavorite(mAd);
                    ToggleFavorite(true);
                }
                GoogleAnalyticsManager.Current.HandleActionEvent(mModel.AnalyticsCategory, mModel.AnalyticsActionFavorite, mAd.Seller.Id.ToString(), mAd.Id);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                StopSpinner();
            }
        }

        /// <summary>
        /// Only the left compound drawable is set, which replaces any icon on the other sides.
        /// </summary>
        private void ToggleFavorite(bool isfavorite)
        {
            if (isfavorite)
            {
                mFavoriteButton.SetCompoundDrawablesWithIntrinsicBounds(Resources.GetDrawable(Resource.Drawable.iconFavorite), null, null, null);
            }
            else
            {
                mFavoriteButton.SetCompoundDrawablesWithIntrinsicBounds(Resources.GetDrawable(Resource.Drawable.iconFavoriteOff), null, null, null);
            }
        }

        private void ToggleFavorite()
        {
            var isFavorite = Lib.Helper.Current.IsFavorite(mAd);
            ToggleFavorite(isFavorite);
        }

        private async void OnDealerAdsClicked (object sender, EventArgs e)
        {
            if (mWorking) {
                return;
            }

            mWorking = true;
            ShowSpinner ();
            // The search is filtered by this seller's id. Its results, and the search itself, go
            // to the result list as JSON so that screen can page or refine it.
            GoogleAnalyticsManager.Current.HandleActionEvent (mModel.AnalyticsCategory, mModel.AnalyticsActionDealerAds, mAd.Seller.Id.ToString (), mAd.Id);
            try {
                var search = new Lib.Entity.Search();
                search.DealerId = mAd.Seller.Id;
                var response = await Lib.Helper.Current.Search (search);
                StopSpinner ();
                if (response.Success) {
                    var data = JsonConvert.SerializeObject (response.Data);
                    var searchData = JsonConvert.SerializeObject (search);
                    var intent = new Intent (this, typeof(ResultList));
                    intent.PutExtra ("adlist", data);
                    intent.PutExtra ("search", searchData);
                    StartActivity (intent);
                } else {
                    if (!string.IsNullOrEmpty (response.Message)) {
                        ShowResponse (response);
                    }
                }
            } catch (Exception exception) {
                Console.WriteLine (exception);
                StopSpinner ();
                ShowAlert (mModel.ErrorTitle, exception.Message);
            } finally {
                mWorking = false;
            }
        }

        private void ShareOnFacebook(string brand, string model, string description, string imageUrl)
        {
            var uri = Android.Net.Uri.Parse (imageUrl);
            var builder = new ShareLinkContent.Builder ();
            builder.SetContentUrl (uri);
            builder.SetContentTitle(brand + " " + model);
            builder.SetContentDescription(description);
            builder.SetImageUrl(uri);
            var shareContent = builder.Build ();

            // If the Facebook share dialog cannot show link content, nothing happens.
            if (ShareDialog.CanShow (Java.Lang.Class.FromType (typeof(ShareLinkContent))))
            {
                ShareDialog.Show(this, shareContent);
            }
        }

        private void ShareOnEmail(string brand, string model, string description, string imageUrl)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraSubject, brand + " " + model);
            // The body is the share text, then the title, description and image URL, each on its
            // own line.
            intent.PutExtra(Intent.ExtraText, string.Format("{4} {0}{1}{0}{2}{0}{3}", System.Environment.NewLine, brand + " " + model, description, imageUrl, mModel.ShareText));
            // The message/rfc822 type limits the chooser to email apps.
            intent.SetType("message/rfc822");
            StartActivity(intent);
        }

        /// <summary>
        /// Puts the link that the e-mail and SMS shares send, the ad's first image, on the clipboard.
        /// </summary>
        private void CopyLink()
        {
            var clipboard = (ClipboardManager)GetSystemService(ClipboardService);
            clipboard.PrimaryClip = ClipData.NewPlainText(mModel.Copy, mAd.Images.Count > 0 ? mAd.Images[0].Large : string.Empty);
            Toast.MakeText(this, mModel.Copy, ToastLength.Short).Show();
        }

        private void ShareOnSMS(string brand, string model, string description, string imageUrl)
        {
            // "smsto:" with no number opens the SMS app and lets the user pick the recipient.
            var uri = Android.Net.Uri.Parse("smsto:");
            var intent = new Intent(Intent.ActionSendto, uri);
            intent.PutExtra("sms_body", string.Format("{4} {0}{1}{0}{2}{0}{3}", System.Environment.NewLine, brand + " " + model, description, imageUrl, mModel.ShareText));
            StartActivity(intent);
        }

        private void OnRouteClicked(object sender, EventArgs e)
        {
            GoogleAnalyticsManager.Current.HandleActionEvent(mModel.AnalyticsCategory, mModel.AnalyticsActionRoute, mAd.Seller.Id.ToString(), mAd.Id);
            // The maps URL takes the destination as "latitude,longitude" in daddr. This button is
            // only visible when the seller has coordinates.
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(string.Format("http://maps.google.com/maps?daddr={0},{1}", mAd.Seller.Latitude, mAd.Seller.Longitude)));
            StartActivity(intent);
        }

        private async Task GetColor()
        {
            // A color id of 0 means no color, so no lookup is made.
            if (mAd.Color == 0)
            {
                return;
            }

            try
            {
                var response = await Lib.Helper.Current.GetColors(true);

                if (response.Success)
                {
                    // The color list is matched by id, and the decoded name fills the row left
                    // blank in OnCreate.
                    var color = response.Data.FirstOrDefault(a => a.Id == mAd.Color);
                    mColorView.FindViewById<MyTextView>(Resource.Id.TextViewKey).Text = DecodeHtml(color.Name);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private void OnMessageClicked(object sender, EventArgs e)
        {
            GoogleAnalyticsManager.Current.HandleActionEvent(mModel.AnalyticsCategory, mModel.AnalyticsActionMessage, mAd.Seller == null ? "0" : mAd.Seller.Id.ToString(), mAd.Id);
            var data = JsonConvert.SerializeObject(mAd);
            var intent = new Intent (this, typeof(SendMessage));
            intent.PutExtra("data", data);
            StartActivity(intent);
        }

        private void OnCallClicked(object sender, EventArgs e)
        {
            GoogleAnalyticsManager.Current.HandleActionEvent(mModel.AnalyticsCategory, mModel.AnalyticsActionCall, mAd.Seller.Id.ToString(), mAd.Id);
            MakePhoneCall(mAd.Seller.PhoneNumber);
        }

        /// <summary>
        /// Each page shows one listing image and opens the gallery at its own index. A listing with
        /// no images gets a single placeholder page with a spinner and no click action.
        /// </summary>
        private void LoadImages(GenericFragmentPagerAdaptor adaptor)
        {
            if (mAd.Images.Count == 0)
            {
                adaptor.AddFragmentView(new Func<LayoutInflater, ViewGroup, Bundle, View>((i, v, b) =>
                {
                    var view = i.Inflate(Resource.Layout.adsContentOverviewImage, v, false);
                    (view.FindViewById<WebImageView>(Resource.Id.ImageView)).SpecificBrokenImageFile = Resource.Drawable.defaultAlertImage;
                    (view.FindViewById<WebImageView>(Resource.Id.ImageView)).ShowSpinner(Resource.Drawable.Spinner);

                    return view;
                }), 0, null);
                return;
            }

            // The index passed with each page matches its position in mAd.Images, so PhotoClicked
            // opens the gallery on the same photo.
            var imageIndex = 0;
            foreach (var item in mAd.Images)
            {
                adaptor.AddFragmentView(new Func<LayoutInflater, ViewGroup, Bundle, View>((i, v, b) =>
                {
                    var view = i.Inflate(Resource.Layout.adsContentOverviewImage, v, false);
                    (view.FindViewById<WebImageView>(Resource.Id.ImageView)).SpecificBrokenImageFile = Resource.Drawable.defaultAlertImage;
                    (view.FindViewById<WebImageView>(Resource.Id.ImageView)).LoadAsync(item.Large, true);

                    return view;
                }), imageIndex++, new Action<int>(PhotoClicked));
            }
        }

        private void PhotoClicked(int index)
        {
            var data = JsonConvert.SerializeObject(mAd);
            var intent = new Intent(this, typeof(Gallery));
            intent.PutExtra("data", data);
            intent.PutExtra("title", string.Format("{0} {1}", mAd.Brand, mAd.Model));
            // The gallery receives the whole listing plus the index of the photo to start on.
            intent.PutExtra("index", index);
            StartActivity(intent);
        }

        private void OnPhotoClicked(object sender, EventArgs e)
        {
            var data = JsonConvert.SerializeObject(mAd);
            var intent = new Intent(this, typeof(Gallery));
            intent.PutExtra("data", data);
            intent.PutExtra("title", string.Format("{0} {1}", mAd.Brand, mAd.Model));
            StartActivity(intent);
        }
    }
}
