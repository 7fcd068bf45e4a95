/*
 * Builds an ad search filter from labeled rows, picker dialogs, selection screens, a free-text box
 * and accessory checkboxes, and stores every choice on one shared Lib.Entity.Search object,
 * mSearch. Each filter change ends by awaiting SearchAds, which sends mSearch to
 * Lib.Helper.Current.Search, keeps the returned AdList in mAdList and shows its total on the
 * search button. The region, color, kind, model and brand rows fetch their options, serialize them
 * to JSON and start SimpleSelect for a result. OnActivityResult then maps the returned pick back
 * onto mSearch by request code. The search button hands mAdList and mSearch as JSON to ResultList,
 * running a search first when no ads are held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Lib.ViewModels.Menu;
using Lib.Entity;
using Newtonsoft.Json;
using MC.Views;
using System.Timers;
using Android.Support.V4.View;
using Android.Gms.Ads;

namespace CYNOVIA.Activities.Menu
{
    [Activity(Label = "123mc")]
    public class Search : Base
    {
        /// <summary>
        /// Supplies the screen title, labels, hints, button texts and the string lists shown in the
        /// pickers and choice dialogs.
        /// </summary>
        Lib.ViewModels.Menu.Search mModel;

        /// <summary>
        /// These request codes go both to StartActivityForResult and as the "selectionType" extra
        /// for SimpleSelect. OnActivityResult switches on them, so each value must stay distinct.
        /// </summary>
        private const int region = 1;
        private const int color = 2;
        private const int kind = 3;
        private const int model = 4;
        private const int brand = 5;

        /// <summary>
        /// Holds the latest search result. A successful SearchAds replaces it (or appends to it),
        /// and a failed one sets it to null. OnSearchClicked checks it before navigating.
        /// </summary>
        AdList mAdList;
        /// <summary>
        /// Shared filter state. Every handler writes its own fields here, and SearchAds always
        /// sends the whole object, so earlier choices stay in effect until changed.
        /// </summary>
        Lib.Entity.Search mSearch;
        /// <summary>
        /// Set while SearchAds runs. Other calls poll it every 50 ms and start only once it clears,
        /// so two searches never overlap.
        /// </summary>
        bool mWorking;

        MyTextView mBrandLabel;
        MyTextView mModelLabel;
        MyTextView mKindLabel;
        MyTextView mPriceLabel;
        MyTextView mYearLabel;
        MyTextView mDistanceLabel;
        MyTextView mCCMLabel;
        MyTextView mHorsePowerLabel;
        MyTextView mDealerTypeLabel;
        MyTextView mTextLabel;
        MyTextView mFeeLabel;
        MyTextView mPeriodLabel;
        MyTextView mColorLabel;
        MyTextView mRegionLabel;

        MyTextView mBrandValue;
        MyTextView mModelValue;
        MyTextView mKindValue;
        MyTextView mPriceValue;
        MyTextView mYearValue;
        MyTextView mDistanceValue;
        MyTextView mCCMValue;
        MyTextView mHorsePowerValue;
        MyTextView mDealerTypeValue;
        MyTextView mFeeValue;
        MyTextView mPeriodValue;
        MyTextView mColorValue;
        MyTextView mRegionValue;
        MyEditText mTextValue;

        LinearLayout mBrandView;
        LinearLayout mModelView;
        LinearLayout mKindView;
        LinearLayout mPriceView;
        LinearLayout mYearView;
        LinearLayout mDistanceView;
        LinearLayout mCCMView;
        LinearLayout mHorsePowerView;
        LinearLayout mDealerTypeView;
        LinearLayout mFeeView;
        LinearLayout mPeriodView;
        LinearLayout mColorView;
        LinearLayout mRegionView;
        LinearLayout mAccessoryView;
        LinearLayout mExtendedParametersView;

        /// <summary>
        /// Stores the picker indexes of the last confirmed range, with RowOne as the start and
        /// RowTwo as the end. A reopened dialog restores them only when both are set, so an
        /// unconfirmed dialog leaves the defaults.
        /// </summary>
        PickedInterval mPricePickedInterval;
        PickedInterval mYearPickedInterval;
        PickedInterval mKilometerPickedInterval;
        PickedInterval mMotorPickedInterval;
        PickedInterval mHorsePowerPickedInterval;

        /// <summary>
        /// Row index of the last pick in each single-choice dialog, used as the preselected row.
        /// While null, row 0 is preselected.
        /// </summary>
        int? mDealerTypePicked;
        int? mFeePicked;
        int? mPeriodPicked;

        MyButton mSearchButton;
        Button mExtendedButton;
        ProgressBar mSpinner;

        /// <summary>
        /// Display strings for the dialogs. The OK handlers parse numbers back out of the chosen
        /// strings, so their text format decides what ends up in mSearch.
        /// </summary>
        List<String> mFeeList;
        List<String> mPeriodList;
        List<String> mPriceFrom;
        List<String> mPriceTo;
        List<String> mYearFrom;
        List<String> mYearTo;
        List<String> mDistanceFrom;
        List<String> mDistanceTo;
        List<String> mCCMFrom;
        List<String> mCCMTo;
        List<String> mHorsePowerFrom;
        List<String> mHorsePowerTo;
        List<String> mDealerTypes;
        List<Accessory> mAccessories;

        /// <summary>
        /// One-shot debounce timer for the free-text box. It is created on the first keystroke and
        /// reused afterwards.
        /// </summary>
        Timer mTimer;

        protected override bool ShowBack
        {
            get
            {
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

        /// <summary>
        /// The view model must exist before the lists and labels are read from it. AddView must
        /// inflate the layout before any FindViewById call, or every lookup below returns null.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            mSearch = new Lib.Entity.Search();
            mModel = new Lib.ViewModels.Menu.Search();
            Title = mModel.Title;
            AnalyticsKey = mModel.AnalyticsKey;

            mPricePickedInterval = new PickedInterval();
            mYearPickedInterval = new PickedInterval();
            mKilometerPickedInterval = new PickedInterval();
            mMotorPickedInterval = new PickedInterval();
            mHorsePowerPickedInterval = new PickedInterval();

            mPriceFrom = mModel.PriceFromList;
            mPriceTo = mModel.PriceToList;
            mYearFrom = mModel.YearFromList;
            mYearTo = mModel.YearToList;
            mDistanceFrom = mModel.DistanceFromList;
            mDistanceTo = mModel.DistanceToList;
            mCCMFrom = mModel.CCMFromList;
            mCCMTo = mModel.CCMToList;
            mHorsePowerFrom = mModel.HorsePowerFromList;
            mHorsePowerTo = mModel.HorsePowerToList;
            mDealerTypes = mModel.DealerTypes;

            mPeriodList = mModel.PeriodList;
            mFeeList = mModel.FeeList;

            AddView(Resource.Layout.search);

            #region bind
            mBrandLabel = FindViewById<MyTextView>(Resource.Id.brandlabel);
            mBrandValue = FindViewById<MyTextView>(Resource.Id.brandvalue);
            mBrandView = FindViewById<LinearLayout>(Resource.Id.brandview);

            mModelLabel = FindViewById<MyTextView>(Resource.Id.modellabel);
            mModelValue = FindViewById<MyTextView>(Resource.Id.modelvalue);
            mModelView = FindViewById<LinearLayout>(Resource.Id.modelview);
            // The model row starts inert. OnActivityResult enables it only after a concrete brand
            // is picked, and OnModelClicked checks this flag as well as the brand.
            mModelView.Clickable = false;

            mKindLabel = FindViewById<MyTextView>(Resource.Id.kindlabel);
            mKindValue = FindViewById<MyTextView>(Resource.Id.kindvalue);
            mKindView = FindViewById<LinearLayout>(Resource.Id.kindview);

            mPriceLabel = FindViewById<MyTextView>(Resource.Id.pricelabel);
            mPriceValue = FindViewById<MyTextView>(Resource.Id.pricevalue);
            mPriceView = FindViewById<LinearLayout>(Resource.Id.priceview);

            mYearLabel = FindViewById<MyTextView>(Resource.Id.yearlabel);
            mYearValue = FindViewById<MyTextView>(Resource.Id.yearvalue);
            mYearView = FindViewById<LinearLayout>(Resource.Id.yearview);

            mDistanceLabel = FindViewById<MyTextView>(Resource.Id.distancelabel);
            mDistanceValue = FindViewById<MyTextView>(Resource.Id.distancevalue);
            mDistanceView = FindViewById<LinearLayout>(Resource.Id.distanceview);

            mCCMLabel = FindViewById<MyTextView>(Resource.Id.ccmlabel);
            mCCMValue = FindViewById<MyTextView>(Resource.Id.ccmvalue);
            mCCMView = FindViewById<LinearLayout>(Resource.Id.ccmview);

            mHorsePowerLabel = FindViewById<MyTextView>(Resource.Id.horsepowerlabel);
            mHorsePowerValue = FindViewById<MyTextView>(Resource.Id.horsepowervalue);
            mHorsePowerView = FindViewById<LinearLayout>(Resource.Id.horsepowerview);

            mDealerTypeLabel = FindViewById<MyTextView>(Resource.Id.dealertypelabel);
            mDealerTypeValue = FindViewById<MyTextView>(Resource.Id.dealertypevalue);
            mDealerTypeView = FindViewById<LinearLayout>(Resource.Id.dealertypeview);

            mTextLabel = FindViewById<MyTextView>(Resource.Id.tV_text);
            mTextValue = FindViewById<MyEditText>(Resource.Id.freetextvalue);

            mFeeLabel = FindViewById<MyTextView>(Resource.Id.feelabel);
            mFeeValue = FindViewById<MyTextView>(Resource.Id.feevalue);
            mFeeView = FindViewById<LinearLayout>(Resource.Id.feeview);

            mPeriodLabel = FindViewById<MyTextView>(Resource.Id.periodlabel);
            mPeriodValue = FindViewById<MyTextView>(Resource.Id.periodvalue);
            mPeriodView = FindViewById<LinearLayout>(Resource.Id.periodview);

            mColorLabel = FindViewById<MyTextView>(Resource.Id.colorlabel);
            mColorValue = FindViewById<MyTextView>(Resource.Id.colorvalue);
            mColorView = FindViewById<LinearLayout>(Resource.Id.colorview);

            mRegionLabel = FindViewById<MyTextView>(Resource.Id.regionlabel);
            mRegionValue = FindViewById<MyTextView>(Resource.Id.regionvalue);
            mRegionView = FindViewById<LinearLayout>(Resource.Id.regionview);

            mAccessoryView = FindViewById<LinearLayout>(Resource.Id.accessoryview);
            #endregion

            #region assign labels
            mBrandLabel.Text = mModel.Brand;
            mBrandValue.Hint = mModel.DefaultHint;

            mModelLabel.Text = mModel.Model;
            mModelValue.Hint = mModel.DefaultHint;

            mKindLabel.Text = mModel.Kind;
            mKindValue.Hint = mModel.DefaultHint;

            mPriceLabel.Text = mModel.Price;
            mPriceValue.Hint = mModel.DefaultHint;

            mYearLabel.Text = mModel.Year;
            mYearValue.Hint = mModel.DefaultHint;

            mDistanceLabel.Text = mModel.Distance;
            mDistanceValue.Hint = mModel.DefaultHint;


            mCCMLabel.Text = mModel.CCM;
            mCCMValue.Hint = mModel.DefaultHint;

            mHorsePowerLabel.Text = mModel.HorsePower;
            mHorsePowerValue.Hint = mModel.DefaultHint;

            mDealerTypeLabel.Text = mModel.DealerType;
            mDealerTypeValue.Hint = mModel.DefaultHint;

            mTextLabel.Text = mModel.Text;
            mTextValue.Hint = mModel.TextHint;

            mFeeLabel.Text = mModel.Fee;
            mFeeValue.Hint = mModel.FeeHint;

            mPeriodLabel.Text = mModel.Period;
            mPeriodValue.Hint = mModel.PeriodHint;

            mColorLabel.Text = mModel.Color;
            mColorValue.Hint = mModel.ColorHint;

            mRegionLabel.Text = mModel.Region;
            mRegionValue.Hint = mModel.RegionHint;

            mSearchButton = FindViewById<MyButton>(Resource.Id.btn_proceed);
            mExtendedButton = FindViewById<Button>(Resource.Id.btn_extended);
            mExtendedParametersView = FindViewById<LinearLayout>(Resource.Id.extended_parameters_view);
            // The extended section starts hidden and is shown or hidden by OnExtendedClicked.
            mExtendedParametersView.Visibility = ViewStates.Gone;

            mSpinner = FindViewById<ProgressBar>(Resource.Id.progress_spinner);
            mSpinner.Visibility = ViewStates.Invisible;
            // Tints the spinner drawable white by multiplying its colors.
            mSpinner.IndeterminateDrawable.SetColorFilter(Android.Graphics.Color.White, PorterDuff.Mode.Multiply);

            mSearchButton.Text = mModel.Proceed;
            mExtendedButton.Text = mModel.Extended;
            #endregion

            #region click
            // Each handler is removed before it is added, so running this block again cannot
            // attach it twice. Removing a handler that is not attached has no effect.
            mBrandView.Click -= OnBrandClicked;
            mModelView.Click -= OnModelClicked;
            mKindView.Click -= OnKindClicked;
            mPriceView.Click -= OnPriceClicked;
            mYearView.Click -= OnYearClicked;
            mDistanceView.Click -= OnDistanceClicked;
            mCCMView.Click -= OnCCMClicked;
            mHorsePowerView.Click -= OnHorsePowerClicked;
            mDealerTypeView.Click -= OnDealerTypeClicked;
            mFeeView.Click -= OnFeeClicked;
            mPeriodView.Click -= OnPeriodClicked;
            mColorView.Click -= OnColorClicked;
            mRegionView.Click -= OnRegionClicked;
            mSearchButton.Click -= OnSearchClicked;
            mExtendedButton.Click -= OnExtendedClicked;
            mTextValue.TextChanged -= OnTextChanged;

            mBrandView.Click += OnBrandClicked;
            mModelView.Click += OnModelClicked;
            mKindView.Click += OnKindClicked;
            mPriceView.Click += OnPriceClicked;
            mYearView.Click += OnYearClicked;
            mDistanceView.Click += OnDistanceClicked;
            mCCMView.Click += OnCCMClicked;
            mHorsePowerView.Click += OnHorsePowerClicked;
            mDealerTypeView.Click += OnDealerTypeClicked;
            mFeeView.Click += OnFeeClicked;
            mPeriodView.Click += OnPeriodClicked;
            mColorView.Click += OnColorClicked;
            mRegionView.Click += OnRegionClicked;
            mSearchButton.Click += OnSearchClicked;
            mExtendedButton.Click += OnExtendedClicked;
            mTextValue.TextChanged += OnTextChanged;
            #endregion
        }

        /// <summary>
        /// Copies the text into the filter at once, then restarts a 2000 ms one-shot timer, so a
        /// search runs only after two quiet seconds. For example, keystrokes at 0 s, 1.5 s and 3 s
        /// fire a single search at about 5 s.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            mSearch.FreeText = mTextValue.Text;

            // Stopping an already created timer before Start resets its countdown instead of
            // adding a second pending fire.
            if (mTimer != null)
            {
                mTimer.Stop();
            }
            else
            {
                mTimer = new Timer();
                mTimer.Interval = 2000;
                // AutoReset false makes each Start produce exactly one Elapsed event.
                mTimer.AutoReset = false;
                mTimer.Elapsed += TimerElapsed;
            }
            mTimer.Start();
        }

        /// <summary>
        /// System.Timers raises Elapsed on a thread-pool thread. Reading the edit text and touching
        /// views in SearchAds therefore has to go through RunOnUiThread.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            System.Console.WriteLine("ELAPSED");

            RunOnUiThread(async () =>
            {
                // Leave 2 sec after for another type letter
                // then search
                mSearch.FreeText = mTextValue.Text;
                await SearchAds();
            });
        }

        /// <summary>
        /// Refreshes the result count each time the screen comes back to the foreground.
        /// Accessories are loaded only while the list is still missing or empty.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            await SearchAds();

            if (mAccessories == null || mAccessories.Count == 0)
                await LoadAccessories();
        }

        /// <summary>
        /// Toggles the extended parameters between Gone and Visible and swaps the button's
        /// right-hand arrow to match.
        /// </summary>
        void OnExtendedClicked(object sender, EventArgs e)
        {
            if (mExtendedParametersView.Visibility == ViewStates.Gone)
            {
                mExtendedParametersView.Visibility = ViewStates.Visible;
                mExtendedButton.SetCompoundDrawablesWithIntrinsicBounds(null, null, Resources.GetDrawable(Resource.Mipmap.up), null);
            }
            else
            {
                mExtendedParametersView.Visibility = ViewStates.Gone;
                mExtendedButton.SetCompoundDrawablesWithIntrinsicBounds(null, null, Resources.GetDrawable(Resource.Mipmap.down), null);
            }
        }

        /// <summary>
        /// Blocks repeated taps while a search or navigation from an earlier tap is still being
        /// awaited.
        /// </summary>
        bool mIsSearching = false;
        async void OnSearchClicked(object sender, EventArgs e)
        {
            if (mIsSearching) return;

            mIsSearching = true;
            // When an earlier search already found ads, the cached list is passed on at once
            // without a new query.
            if (mAdList != null && mAdList.Total > 0)
            {
                // Both objects travel as JSON strings in intent extras, which the ResultList
                // activity reads under "adlist" and "search".
                String data = JsonConvert.SerializeObject(mAdList);
                var searchdata = JsonConvert.SerializeObject(mSearch);

                Intent intent = new Intent(this, typeof(CYNOVIA.Activities.AdsContent.ResultList));
                intent.PutExtra("adlist", data);
                intent.PutExtra("search", searchdata);

                System.GC.Collect(); // App crashes sometimes because of memory problems
                StartActivity(intent);
            }
            else
            {
                // Default Load!
                // Search the ads
                ShowSpinner();
                // No usable cached result, so a search runs now with the spinner shown. The
                // outcome then decides between an alert and navigation.
                await SearchAds();
                StopSpinner();

                // A failed search leaves mAdList null, so both the failure case and zero hits
                // reach the alert.
                if (mAdList == null || mAdList.Total == 0)
                {
                    // No ads
                    ShowAlert(mModel.SearchError, mModel.SearchErrorMessage);
                }
                else
                {
                    String data = JsonConvert.SerializeObject(mAdList);
                    var searchdata = JsonConvert.SerializeObject(mSearch);
                    
                    Intent intent = new Intent(this, typeof(CYNOVIA.Activities.AdsContent.ResultList));
                    intent.PutExtra("adlist", data);
                    intent.PutExtra("search", searchdata);

                    System.GC.Collect();
                    StartActivity(intent);
                }
            }
            // The guard is cleared only after either branch finishes, so taps during the awaited
            // search are ignored.
            mIsSearching = false;
        }

        /// <summary>
        /// Dialog rows map to mSearch.CreationDate. Rows 0 to 3 are stored as their own index, row
        /// 4 becomes 7, row 5 becomes 14 and row 6 becomes 30. For example, picking row 5 stores
        /// 14, while mPeriodPicked keeps 5 so the dialog reopens on row 5.
        /// </summary>
        void OnPeriodClicked(object sender, EventArgs e)
        {
            var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
            builder.SetTitle(mModel.ChoosePeriod);

            var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItemSingleChoice, mPeriodList);

            builder.SetSingleChoiceItems(adapter, mPeriodPicked.HasValue ? (int)mPeriodPicked : 0, async (s, evt) =>
            {
                var which = evt.Which;

                var text = mPeriodList[which];

                // The raw row index is saved before `which` is remapped below; otherwise
                // preselection would point at the wrong row.
                mPeriodPicked = which;

                if (which == 4) which = 7;
                else if (which == 5) which = 14;
                else if (which == 6) which = 30;

                mSearch.CreationDate = which;

                mPeriodValue.Text = text;

                // The callback closes the dialog through the mAlertDialog field. That field is
                // assigned right after Create and before Show, so it is set by the time a row can
                // be chosen.
                mAlertDialog.Dismiss();
                this.mAlertDialog.Dispose();
                await SearchAds();
            });

            mAlertDialog = builder.Create();
            mAlertDialog.Show();
            SetDialogColor(mAlertDialog);
        }

        /// <summary>
        /// The fee row index becomes a string filter: row 0 gives an empty string, row 1 gives "0"
        /// and row 2 gives "1". Any other row also leaves the filter as an empty string.
        /// </summary>
        void OnFeeClicked(object sender, EventArgs e)
        {
            var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
            builder.SetTitle(mModel.ChooseFee);

            var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItemSingleChoice, mFeeList);

            builder.SetSingleChoiceItems(adapter, mFeePicked.HasValue ? (int)mFeePicked : 0, async (s, evt) =>
            {
                var which = evt.Which;
                var text = mFeeList[which];

                mFeePicked = which;

                string fee = string.Empty;

                if (which == 0) fee = "";
                else if (which == 1) fee = "0";
                else if (which == 2) fee = "1";

                mSearch.Fee = fee;

                mFeeValue.Text = text;

                mAlertDialog.Dismiss();
                mAlertDialog.Dispose();
                await SearchAds();
            });

            mAlertDialog = builder.Create();
            mAlertDialog.Show();
            SetDialogColor(mAlertDialog);
        }

        /// <summary>
        /// Dealer type is mapped by displayed text, not by index. Only the literals "Alle",
        /// "Private" and "Forhandlere" change mSearch.Dealer. Any other text updates the label but
        /// keeps the previous dealer value.
        /// </summary>
        void OnDealerTypeClicked(object sender, EventArgs e)
        {
            var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
            builder.SetTitle(mModel.ChooseDealer);

            var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItemSingleChoice, mDealerTypes);

            builder.SetSingleChoiceItems(adapter, mDealerTypePicked.HasValue ? (int) mDealerTypePicked : 0, async (s, evt) =>
            {
                var which = evt.Which;
                var text = mDealerTypes[which];

                mDealerTypePicked = which;

                if(text == "Alle")
                {
                    mSearch.Dealer = "";
                }
                else if(text == "Private")
                {
                    mSearch.Dealer = "0";
                }
                else if(text == "Forhandlere")
                {
                    mSearch.Dealer = "1";
                }

                mDealerTypeValue.Text = text;

                mAlertDialog.Dismiss();
                mAlertDialog.Dispose();
                await SearchAds();
            });

            mAlertDialog = builder.Create();
            mAlertDialog.Show();
            SetDialogColor(mAlertDialog);
        }

        /// <summary>
        /// A two-picker range dialog. The start picker indexes mHorsePowerFrom and the end picker
        /// indexes mHorsePowerTo. The end picker starts at its last index unless a saved interval
        /// restores both pickers.
        /// </summary>
        void OnHorsePowerClicked(object sender, EventArgs e)
        {
            var dialog = new Dialog(this);

            dialog.SetContentView(Resource.Layout.choose_region_dialog);
            dialog.SetTitle(mModel.ChooseHorsePower);

            var picker1 = dialog.FindViewById<NumberPicker>(Resource.Id.np);
            var picker2 = dialog.FindViewById<NumberPicker>(Resource.Id.np2);
            var cancelbutton = dialog.FindViewById<Button>(Resource.Id.btn_cancel);
            var okbutton = dialog.FindViewById<Button>(Resource.Id.btn_ok);

            // Blocking descendant focus keeps the pickers' inner edit fields from taking focus or
            // opening the keyboard.
            picker1.DescendantFocusability = DescendantFocusability.BlockDescendants;
            picker1.MinValue = 0;
            picker1.MaxValue = mHorsePowerFrom.Count - 1;
            picker1.WrapSelectorWheel = false;

            picker1.SetDisplayedValues(mHorsePowerFrom.ToArray());
            // Moving the start past the end drags the end index up to match, so start index never
            // exceeds end index.
            picker1.ValueChanged += (s, evt) =>
            {
                var val = evt.NewVal;
                var val2 = picker2.Value;

                if (val > val2)
                {
                    picker2.Value = val;
                }
            };

            picker2.DescendantFocusability = DescendantFocusability.BlockDescendants;
            picker2.MinValue = 0;
            picker2.MaxValue = mHorsePowerTo.Count - 1;
            picker2.Value = mHorsePowerTo.Count - 1;
            picker2.WrapSelectorWheel = false;

            picker2.SetDisplayedValues(mHorsePowerTo.ToArray());
            // Moving the end below the start snaps the end back to the start index.
            picker2.ValueChanged += (s, evt) =>
            {
                var val = evt.NewVal;
                var val2 = picker1.Value;

                if (val2 > val)
                {
                    picker2.Value = val2;
                }
            };

            if (mHorsePowerPickedInterval.RowOne != null && mHorsePowerPickedInterval.RowTwo != null)
            {
                picker1.Value = (int)mHorsePowerPickedInterval.RowOne;
                picker2.Value = (int)mHorsePowerPickedInterval.RowTwo;
            }

            cancelbutton.Text = mModel.Cancel;
            cancelbutton.Click += (s, evt) =>
            {
                dialog.Dismiss();
                dialog.Dispose();
            };

            okbutton.Text = mModel.Ok;
            // Saves the chosen indexes, then parses the first space-separated word of each entry.
            // If the end entry's first word is ">", the range is open-ended: HPEnd becomes 9999
            // and the label reads ">250 HK". For example, entries "100 HK" and "150 HK" give
            // HPStart 100 and HPEnd 150. int.Parse throws if a first word is not numeric.
            okbutton.Click += async (s, evt) =>
            {
                var val1 = mHorsePowerFrom[picker1.Value];
                var val2 = mHorsePowerTo[picker2.Value];

                mHorsePowerPickedInterval.RowOne = picker1.Value;
                mHorsePowerPickedInterval.RowTwo = picker2.Value;

                var value1 = val1.Split(' ')[0];
                var value2 = val2.Split(' ')[0];

                if (value2 == ">")
                {
                    int val = 0;

                    val = int.Parse(value1);

                    mSearch.HPStart = val;
                    mSearch.HPEnd = 9999;

                    mHorsePowerValue.Text = String.Format("{0} - >250 HK", val.ToString("N0"));
                }
                else
                {
                    int start = 0;
                    int end = 0;

                    start = int.Parse(value1);
                    end = int.Parse(value2);

                    mSearch.HPStart = start;
                    mSearch.HPEnd = end;

                    mHorsePowerValue.Text = String.Format("{0} - {1}  HK", start, end);
                }

                dialog.Dismiss();
                dialog.Dispose();

                await SearchAds();
            };

            dialog.Show();
            SetDialogColor(dialog);
        }

        /// <summary>
        /// Same two-picker range dialog, for mCCMFrom and mCCMTo, with the choice saved in
        /// mMotorPickedInterval.
        /// </summary>
        void OnCCMClicked(object sender, EventArgs e)
        {
            var dialog = new Dialog(this);

            dialog.SetContentView(Resource.Layout.choose_region_dialog);
            dialog.SetTitle(mModel.ChooseCCM);

            var picker1 = dialog.FindViewById<NumberPicker>(Resource.Id.np);
            var picker2 = dialog.FindViewById<NumberPicker>(Resource.Id.np2);
            var cancelbutton = dialog.FindViewById<Button>(Resource.Id.btn_cancel);
            var okbutton = dialog.FindViewById<Button>(Resource.Id.btn_ok);

            picker1.DescendantFocusability = DescendantFocusability.BlockDescendants;
            picker1.MinValue = 0;
            picker1.MaxValue = mCCMFrom.Count - 1;
            picker1.WrapSelectorWheel = false;

            picker1.SetDisplayedValues(mCCMFrom.ToArray());
            picker1.ValueChanged += (s, evt) =>
            {
                var val = evt.NewVal;
                var val2 = picker2.Value;

                if (val > val2)
                {
                    picker2.Value = val;
                }
            };

            picker2.DescendantFocusability = DescendantFocusability.BlockDescendants;
            picker2.MinValue = 0;
            picker2.MaxValue = mCCMTo.Count - 1;
            picker2.Value = mCCMTo.Count - 1;
            picker2.WrapSelectorWheel = false;

            picker2.SetDisplayedValues(mCCMTo.ToArray());
            picker2.ValueChanged += (s, evt) =>
            {
                var val = evt.NewVal;
                var val2 = picker1.Value;

                if (val2 > val)
                {
                    picker2.Value = val2;
                }
            };

            if (mMotorPickedInterval.RowOne != null && mMotorPickedInterval.RowTwo != null)
            {
                picker1.Value = (int)mMotorPickedInterval.RowOne;
                picker2.Value = (int)mMotorPickedInterval.RowTwo;
            }

            cancelbutton.Text = mModel.Cancel;
            cancelbutton.Click += (s, evt) =>
            {
                dialog.Dismiss();
                dialog.Dispose();
            };

            okbutton.Text = mModel.Ok;
            // Here val2 holds the start entry and val1 the end entry. Both are stripped of " CCM",
            // dots, ">" and spaces before parsing. A stripped end value of "9999" marks the open
            // top, storing CCMEnd 9999. For example, an entry "1.000 CCM" becomes 1000.
            okbutton.Click += async (s, evt) =>
            {
                var val2 = mCCMFrom[picker1.Value];
                var val1 = mCCMTo[picker2.Value];

                mMotorPickedInterval.RowOne = picker1.Value;
                mMotorPickedInterval.RowTwo = picker2.Value;

                var value1 = val2.Replace(" CCM", "").Replace(".", "").Replace(">", "").Replace(" ", "");
                var value2 = val1.Replace(" CCM", "").Replace(".", "").Replace(">", "").Replace(" ", "");

                if (value2 == "9999")
                {
                    int val = 0;

                    val = int.Parse(value1);

                    mSearch.CCMStart = val;
                    mSearch.CCMEnd = 9999;

                    mCCMValue.Text = String.Format("{0} - >9.999", val.ToString("N0"));
                }
                else
                {
                    int start = 0;
                    int end = 0;

                    start = int.Parse(value1);
                    end = int.Parse(value2);

                    mSearch.CCMStart = start;
                    mSearch.CCMEnd = end;

                    mCCMValue.Text = String.Format("{0} - {1} CCM", start, end);
                }

                dialog.Dismiss();
                dialog.Dispose();

                await SearchAds();
            };

            dialog.Show();
            SetDialogColor(dialog);
        }

        /// <summary>
        /// Same range dialog for mDistanceFrom and mDistanceTo, with the choice saved in
        /// mKilometerPickedInterval.
        /// </summary>
        void OnDistanceClicked(object sender, EventArgs e)
        {
            var dialog = new Dialog(this);

            dialog.SetContentView(Resource.Layout.choose_region_dialog);
            dialog.SetTitle(mModel.ChooseDistance);

            var picker1 = dialog.FindViewById<NumberPicker>(Resource.Id.np);
            var picker2 = dialog.FindViewById<NumberPicker>(Resource.Id.np2);
            var cancelbutton = dialog.FindViewById<Button>(Resource.Id.btn_cancel);
            var okbutton = dialog.FindViewById<Button>(Resource.Id.btn_ok);

            picker1.DescendantFocusability = DescendantFocusability.BlockDescendants;
            picker1.MinValue = 0;
            picker1.MaxValue = mDistanceFrom.Count - 1;
            picker1.WrapSelectorWheel = false;

            picker1.SetDisplayedValues(mDistanceFrom.ToArray());
            picker1.ValueChanged += (s, evt) =>
            {
                var val = evt.NewVal;
                var val2 = picker2.Value;

                if (val > val2)
                {
                    picker2.Value = val;
                }
            };

            picker2.DescendantFocusability = DescendantFocusability.BlockDescendants;
            picker2.MinValue = 0;
            picker2.MaxValue = mDistanceTo.Count - 1;
            picker2.Value = mDistanceTo.Count - 1;
            picker2.WrapSelectorWheel = false;

            picker2.SetDisplayedValues(mDistanceTo.ToArray());
            picker2.ValueChanged += (s, evt) =>
            {
                var val = evt.NewVal;
                var val2 = picker1.Value;

                if (val2 > val)
                {
                    picker2.Value = val2;
                }
            };

            if (mKilometerPickedInterval.RowOne != null && mKilometerPickedInterval.RowTwo != null)
            {
                picker1.Value = (int)mKilometerPickedInterval.RowOne;
                picker2.Value = (int)mKilometerPickedInterval.RowTwo;
            }

            cancelbutton.Text = mModel.Cancel;
            cancelbutton.Click += (s, evt) =>
            {
                dialog.Dismiss();
                dialog.Dispose();
            };

            okbutton.Text = mModel.Ok;
            // Both entries are stripped of " km", dots, ">" and spaces. A stripped end value of
            // "99999" stores DistanceEnd as 999999 and labels the open top ">99.999". For example,
            // "25.000 km" parses to 25000 and is shown again as N0.
            okbutton.Click += async (s, evt) =>
            {
                var val2 = mDistanceFrom[picker1.Value];
                var val1 = mDistanceTo[picker2.Value];

                mKilometerPickedInterval.RowOne = picker1.Value;
                mKilometerPickedInterval.RowTwo = picker2.Value;

                var value1 = val2.Replace(" km", "").Replace(".", "").Replace(">", "").Replace(" ", "");
                var value2 = val1.Replace(" km", "").Replace(".", "").Replace(">", "").Replace(" ", "");

                if (value2 == "99999")
                {
                    int val = 0;

                    val = int.Parse(value1);

                    mSearch.DistanceStart = val;
                    mSearch.DistanceEnd = 999999;

                    mDistanceValue.Text = String.Format("{0} - >99.999", val.ToString("N0"));
                }
                else
                {
                    int start = 0;
                    int end = 0;

                    start = int.Parse(value1);
                    end = int.Parse(value2);

                    mSearch.DistanceStart = start;
                    mSearch.DistanceEnd = end;

                    mDistanceValue.Text = String.Format("{0} - {1} km", start.ToString("N0"), end.ToString("N0"));
                }

                dialog.Dismiss();
                dialog.Dispose();

                await SearchAds();
            };

            dialog.Show();
            SetDialogColor(dialog);
        }

        /// <summary>
        /// The year dialog runs the other way round. The start picker opens at its last index, and
        /// the handlers keep the end picker's index at or below the start's. Its From and To lists
        /// are therefore expected to be ordered so that a lower end index still means a later or
        /// equal year.
        /// </summary>
        void OnYearClicked(object sender, EventArgs e)
        {
            var dialog = new Dialog(this);

            dialog.SetContentView(Resource.Layout.choose_region_dialog);
            dialog.SetTitle(mModel.ChooseYear);

            var picker1 = dialog.FindViewById<NumberPicker>(Resource.Id.np);
            var picker2 = dialog.FindViewById<NumberPicker>(Resource.Id.np2);
            var cancelbutton = dialog.FindViewById<Button>(Resource.Id.btn_cancel);
            var okbutton = dialog.FindViewById<Button>(Resource.Id.btn_ok);

            picker1.DescendantFocusability = DescendantFocusability.BlockDescendants;
            picker1.MinValue = 0;
            picker1.MaxValue = mYearFrom.Count - 1;
            picker1.WrapSelectorWheel = false;

            picker1.SetDisplayedValues(mYearFrom.ToArray());
            picker1.Value = mYearFrom.Count - 1;
            picker1.ValueChanged += (s, evt) =>
            {
                var val = evt.NewVal;

                if (picker2.Value > val)
                {
                    picker2.Value = val;
                }
            };

            picker2.DescendantFocusability = DescendantFocusability.BlockDescendants;
            picker2.MinValue = 0;
            picker2.MaxValue = mYearTo.Count - 1;
            picker2.WrapSelectorWheel = false;

            picker2.SetDisplayedValues(mYearTo.ToArray());
            picker2.ValueChanged += (s, evt) =>
            {
                var val = evt.NewVal;
                var val2 = picker1.Value;

                if (val > val2)
                {
                    picker2.Value = val2;
                }
            };

            if (mYearPickedInterval.RowOne != null && mYearPickedInterval.RowTwo != null)
            {
                picker1.Value = (int)mYearPickedInterval.RowOne;
                picker2.Value = (int)mYearPickedInterval.RowTwo;
            }

            cancelbutton.Text = mModel.Cancel;
            cancelbutton.Click += (s, evt) =>
            {
                dialog.Dismiss();
                dialog.Dispose();
            };

            okbutton.Text = mModel.Ok;
            // A "<" is stripped from the start entry. If it then reads "1980", the lower bound is
            // widened to 1900. For example, picking "<1980" and "2005" stores YearStart 1900 and
            // YearEnd 2005, shown as "<1980 - 2005".
            okbutton.Click += async (s, evt) =>
            {
                var val1 = mYearFrom[picker1.Value];
                var val2 = mYearTo[picker2.Value];

                mYearPickedInterval.RowOne = picker1.Value;
                mYearPickedInterval.RowTwo = picker2.Value;

                var value1 = val1.Replace("<", string.Empty);
                var value2 = val2;

                if (value1 == "1980")
                {
                    int end = 0;

                    end = int.Parse(value2);

                    mSearch.YearStart = 1900;
                    mSearch.YearEnd = end;

                    mYearValue.Text = string.Format("<1980 - {0}", end);
                }
                else
                {
                    int start = 0;
                    int end = 0;

                    start = int.Parse(value1);
                    end = int.Parse(value2);

                    mSearch.YearStart = start;
                    mSearch.YearEnd = end;

                    mYearValue.Text = string.Format("{0} - {1}", start, end);
                }

                dialog.Dismiss();
                dialog.Dispose();

                await SearchAds();
            };

            dialog.Show();
            SetDialogColor(dialog);
        }

        /// <summary>
        /// Same range dialog for prices. The start picker shows mPriceFrom, the end picker shows
        /// mPriceTo, and the choice is saved in mPricePickedInterval.
        /// </summary>
        void OnPriceClicked(object sender, EventArgs e)
        {
            var dialog = new Dialog(this);

            dialog.SetContentView(Resource.Layout.choose_region_dialog);
            dialog.SetTitle(mModel.ChoosePrice);

            var picker1 = dialog.FindViewById<NumberPicker>(Resource.Id.np);
            var picker2 = dialog.FindViewById<NumberPicker>(Resource.Id.np2);
            var cancelbutton = dialog.FindViewById<Button>(Resource.Id.btn_cancel);
            var okbutton = dialog.FindViewById<Button>(Resource.Id.btn_ok);

            picker1.DescendantFocusability = DescendantFocusability.BlockDescendants;
            picker1.MinValue = 0;
            picker1.MaxValue = mPriceFrom.Count - 1;
            picker1.WrapSelectorWheel = false;

            picker1.SetDisplayedValues(mPriceFrom.ToArray());
            picker1.ValueChanged += (s, evt) =>
            {
                var val = evt.NewVal;
                var val2 = picker2.Value;

                if (val > val2)
                {
                    picker2.Value = val;
                }
            };

            picker2.DescendantFocusability = DescendantFocusability.BlockDescendants;
            picker2.MinValue = 0;
            picker2.MaxValue = mPriceFrom.Count - 1;
            picker2.Value = mPriceFrom.Count - 1;
            picker2.WrapSelectorWheel = false;

            picker2.SetDisplayedValues(mPriceTo.ToArray());

            picker2.ValueChanged += (s, evt) =>
            {
                var val = evt.NewVal;
                var val2 = picker1.Value;

                if (val2 > val)
                {
                    picker2.Value = val2;
                }
            };

            if (mPricePickedInterval.RowOne != null && mPricePickedInterval.RowTwo != null)
            {
                picker1.Value = (int)mPricePickedInterval.RowOne;
                picker2.Value = (int) mPricePickedInterval.RowTwo;
            }

            cancelbutton.Text = mModel.Cancel;
            cancelbutton.Click += (s, evt) =>
            {
                dialog.Dismiss();
                dialog.Dispose();
            };

            okbutton.Text = mModel.Ok;
            // Strips " kr" and dots before parsing. If the end entry contains ">" anywhere,
            // PriceEnd becomes 9999999 and the label keeps the end entry's own text. For example,
            // "50.000 kr" becomes 50000 and is shown again with N0 grouping.
            okbutton.Click += async (s, evt) =>
            {
                var val2 = mPriceFrom[picker1.Value];
                var val1 = mPriceTo[picker2.Value];

                mPricePickedInterval.RowOne = picker1.Value;
                mPricePickedInterval.RowTwo = picker2.Value;

                var value1 = val2.Replace(" kr", "").Replace(".", "");
                var value2 = val1.Replace(" kr", "").Replace(".", "");

                if(value2.Contains(">"))
                {
                    int val = 0;

                    val = int.Parse(value1);

                    mSearch.PriceStart = val;
                    mSearch.PriceEnd = 9999999;

                    mPriceValue.Text = String.Format("{0} - {1} kr", val.ToString("N0"), val1.Replace(" kr", ""));
                }
                else
                {
                    int start = 0;
                    int end = 0;

                    start = int.Parse(value1);
                    end = int.Parse(value2);

                    mSearch.PriceStart = start;
                    mSearch.PriceEnd = end;

                    mPriceValue.Text = String.Format("{0} - {1} kr", start.ToString("N0"), end.ToString("N0"));
                }

                dialog.Dismiss();
                dialog.Dispose();

                await SearchAds();
            };

            dialog.Show();
            SetDialogColor(dialog);
        }

        /// <summary>
        /// Fetches regions, puts an "Alle" row with an empty Description first, then one row per
        /// region. Each row's Description carries the region key, which OnActivityResult stores in
        /// mSearch.Area. The current area goes along as "picked" so SimpleSelect can mark it.
        /// </summary>
        async void OnRegionClicked(object sender, EventArgs e)
        {
            ShowSpinner();


            try
            {
                var regions = await Lib.Helper.Current.GetRegions(true);

                // The spinner is stopped before the Success check, so it also hides when the call
                // reports failure. In that case no screen opens.
                StopSpinner();

                if (regions.Success)
                {
                    List<TableDataHolder> sectionOne = new List<TableDataHolder>();

                    sectionOne.Add(new TableDataHolder { Text = "Alle", Description = string.Empty});

                    foreach (var region in regions.Data)
                    {
                        sectionOne.Add(new TableDataHolder { Text = WebUtility.HtmlDecode(region.Name), Description = WebUtility.HtmlDecode(region.Key) });
                    }

                    string sectionOneString = JsonConvert.SerializeObject(sectionOne);

                    Intent intent = new Intent(this, typeof(CYNOVIA.Activities.AdsContent.SimpleSelect));

                    intent.PutExtra("sectionOne", sectionOneString);
                    intent.PutExtra("selectionType", Search.region);
                    intent.PutExtra("picked", mSearch.Area);

                    StartActivityForResult(intent, Search.region);
                }

                return;
            }
            catch (Exception ex)
            {
                StopSpinner();
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Like the region flow, but each color row carries the color Id, which OnActivityResult
        /// copies into mSearch.Color. The current color is passed under "pickedColor" rather than
        /// "picked".
        /// </summary>
        async void OnColorClicked(object sender, EventArgs e)
        {
            ShowSpinner();

            try
            {
                var colors = await Lib.Helper.Current.GetColors(true);

                StopSpinner();

                if (colors.Success)
                {
                    List<TableDataHolder> sectionOne = new List<TableDataHolder>();

                    sectionOne.Add(new TableDataHolder { Text = "Alle", Description = "Alle" });

                    foreach (var color in colors.Data)
                    {
                        sectionOne.Add(new TableDataHolder { Id = color.Id, Text = WebUtility.HtmlDecode(color.Name), Description = WebUtility.HtmlDecode(color.Name) });
                    }

                    string sectionOneString = JsonConvert.SerializeObject(sectionOne);

                    Intent intent = new Intent(this, typeof(CYNOVIA.Activities.AdsContent.SimpleSelect));

                    intent.PutExtra("sectionOne", sectionOneString);
                    intent.PutExtra("selectionType", Search.color);
                    intent.PutExtra("pickedColor", mSearch.Color);

                    StartActivityForResult(intent, Search.color);
                }

                return;
            }
            catch (Exception ex)
            {
                StopSpinner();
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Kind rows show the kind's Description as Text and carry its Name as Description.
        /// OnActivityResult stores that Description field as mSearch.Kind, or null when "Alle" is
        /// chosen.
        /// </summary>
        async void OnKindClicked(object sender, EventArgs e)
        {
            ShowSpinner();

            try
            {
                var kinds = await Lib.Helper.Current.GetKinds(true);

                StopSpinner();

                if (kinds.Success)
                {
                    List<TableDataHolder> sectionOne = new List<TableDataHolder>();

                    sectionOne.Add(new TableDataHolder { Text = "Alle", Description = "Alle" });

                    foreach (var kind in kinds.Data)
                    {
                        sectionOne.Add(new TableDataHolder { Text = WebUtility.HtmlDecode(kind.Description), Description = WebUtility.HtmlDecode(kind.Name) });
                    }

                    string sectionOneString = JsonConvert.SerializeObject(sectionOne);

                    Intent intent = new Intent(this, typeof(CYNOVIA.Activities.AdsContent.SimpleSelect));
                    intent.PutExtra("sectionOne", sectionOneString);
                    intent.PutExtra("selectionType", Search.kind);
                    intent.PutExtra("picked", mSearch.Kind);

                    StartActivityForResult(intent, Search.kind);
                }

                return;
            }
            catch (Exception ex)
            {
                StopSpinner();
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Runs only once a concrete brand is picked and the row has been made clickable. Popular
        /// models fill section one; the rest, headed by an "Alle" row carrying the summed ad count
        /// of the non-popular models, fill section two. Without popular models, everything goes
        /// into section one. For example, popular A(5) with B(2) and C(3) gives [A] and [Alle 5, B,
        /// C].
        /// </summary>
        async void OnModelClicked(object sender, EventArgs e)
        {
            if (!mModelView.Clickable || string.IsNullOrEmpty(mSearch.Brand))
                return;

            try
            {
                ShowSpinner();
                var response = await Lib.Helper.Current.GetModels(true, mSearch.Brand, true);
                StopSpinner();

                if (response.Success)
                {
                    List<TableDataHolder> sectionOne = new List<TableDataHolder>();
                    List<TableDataHolder> sectionTwo = new List<TableDataHolder>();

                    var resultsOne = response.Data.Where(a => a.Popular == true);
                    var resultsTwo = response.Data.Where(a => a.Popular == false);
                    int numberofads = resultsTwo.Sum(a => a.NumberOfAds);

                    foreach (var model in resultsOne)
                    {
                        sectionOne.Add(new TableDataHolder { Text = WebUtility.HtmlDecode(model.Name), NumberOfAds = model.NumberOfAds });
                    }

                    if (sectionOne.Count == 0)
                    {
                        sectionOne.Add(new TableDataHolder { Text = "Alle", NumberOfAds = numberofads });

                        foreach (var model in resultsTwo)
                        {
                            sectionOne.Add(new TableDataHolder { Text = WebUtility.HtmlDecode(model.Name), NumberOfAds = model.NumberOfAds });
                        }
                    }
                    else
                    {
                        sectionTwo.Add(new TableDataHolder { Text = "Alle", NumberOfAds = numberofads });

                        foreach (var model in resultsTwo)
                        {
                            sectionTwo.Add(new TableDataHolder { Text = WebUtility.HtmlDecode(model.Name), NumberOfAds = model.NumberOfAds });
                        }
                    }

                    // An empty section is sent as an empty string instead of an empty JSON array.
                    string sectionOneString = sectionOne.Count > 0 ? JsonConvert.SerializeObject(sectionOne) : "";
                    string sectionTwoString = sectionTwo.Count > 0 ? JsonConvert.SerializeObject(sectionTwo) : "";

                    Intent intent = new Intent(this, typeof(CYNOVIA.Activities.AdsContent.SimpleSelect));
                    intent.PutExtra("sectionOne", sectionOneString);
                    intent.PutExtra("sectionTwo", sectionTwoString);
                    intent.PutExtra("selectionType", Search.model);
                    intent.PutExtra("picked", mSearch.Model);

                    StartActivityForResult(intent, Search.model);
                }
            }
            catch (Exception ex)
            {
                StopSpinner();
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Like the model list, but when popular brands exist, section one also starts with an
        /// "Alle" row. "Alle" then heads both sections, and both use the summed ad count of only
        /// the non-popular brands. For example, popular X(8) with Y(1) and Z(4) gives [Alle 5, X]
        /// and [Alle 5, Y, Z].
        /// </summary>
        async void OnBrandClicked(object sender, EventArgs e)
        {
            ShowSpinner();

            try
            {
                var response = await Lib.Helper.Current.GetBrands(true, true);
                StopSpinner();

                if (response.Success)
                {
                    List<TableDataHolder> sectionOne = new List<TableDataHolder>();
                    List<TableDataHolder> sectionTwo = new List<TableDataHolder>();

                    var resultsOne = response.Data.Where(a => a.Popular == true);
                    var resultsTwo = response.Data.Where(a => a.Popular == false);
                    int numberofads = resultsTwo.Sum(a => a.NumberOfAds);

                    if(resultsOne.Any())
                    {
                        sectionOne.Add(new TableDataHolder { Text = "Alle", NumberOfAds = numberofads });

                        foreach (var brand in resultsOne)
                        {
                            sectionOne.Add(new TableDataHolder { Text = WebUtility.HtmlDecode(brand.Name), NumberOfAds = brand.NumberOfAds });
                        }

                    }

                    if (sectionOne.Count == 0)
                    {
                        sectionOne.Add(new TableDataHolder { Text = "Alle", NumberOfAds = numberofads });

                        foreach (var brand in resultsTwo)
                        {
                            sectionOne.Add(new TableDataHolder { Text = WebUtility.HtmlDecode(brand.Name), NumberOfAds = brand.NumberOfAds });
                        }
                    }
                    else
                    {
                        sectionTwo.Add(new TableDataHolder { Text = "Alle", NumberOfAds = numberofads });

                        foreach (var brand in resultsTwo)
                        {
                            sectionTwo.Add(new TableDataHolder { Text = WebUtility.HtmlDecode(brand.Name), NumberOfAds = brand.NumberOfAds });
                        }
                    }

                    string sectionOneString = sectionOne.Count > 0 ? JsonConvert.SerializeObject(sectionOne) : "";
                    string sectionTwoString = sectionTwo.Count > 0 ? JsonConvert.SerializeObject(sectionTwo) : "";

                    Intent intent = new Intent(this, typeof(CYNOVIA.Activities.AdsContent.SimpleSelect));
                    intent.PutExtra("sectionOne", sectionOneString);
                    intent.PutExtra("sectionTwo", sectionTwoString);
                    intent.PutExtra("selectionType", Search.brand);
                    intent.PutExtra("picked", mSearch.Brand);

                    StartActivityForResult(intent, Search.brand);
                }
            }
            catch (Exception ex)
            {
                StopSpinner();
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// With addmore, the page index moves forward and the new ads are appended to mAdList;
        /// otherwise the index resets to 0 and mAdList is replaced. Every call in this file passes
        /// no argument, so each filter change restarts from the first page. A failed response or
        /// any exception clears mAdList and puts the failure text on the button.
        /// </summary>
        async System.Threading.Tasks.Task SearchAds(bool addmore = false)
        {
            // A search still running is waited for, so this one runs with the newest filters.
            while (mWorking) await System.Threading.Tasks.Task.Delay(50);

            mWorking = true;
            mSpinner.Visibility = ViewStates.Visible;

            try
            {
                if (addmore)
                {
                    mSearch.Index++;
                }
                else
                {
                    mSearch.Index = 0;
                }

                var response = await Lib.Helper.Current.Search(mSearch);

                if (response.Success)
                {
                    if (addmore)
                    {
                        // Appending relies on mAdList still holding an earlier successful result.
                        mAdList.Ads.AddRange(response.Data.Ads);
                    }
                    else
                    {
                        mAdList = response.Data;
                    }

                    mSpinner.Visibility = ViewStates.Invisible;
                    // The button shows the total reported by the service. For example, a Total of
                    // 42 gives "Søg (42)".
                    mSearchButton.Text = string.Format("Søg ({0})", response.Data.Total);
                }
                else
                {
                    mSearchButton.Text = "Søg (kunne ikke søge)";
                    mAdList = null;
                }
            }
            catch (ServiceException e)
            {
                // Service errors go to the base handler first, then get the same failure state as
                // any other exception.
                HandleServiceException(e);
                mSearchButton.Text = "Søg (kunne ikke søge)";
                mAdList = null;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                mSearchButton.Text = "Søg (kunne ikke søge)";
                mAdList = null;
            }
            finally
            {
                // The finally block always releases the search flag and hides the spinner. A
                // failure therefore cannot leave later SearchAds calls waiting forever.
                mWorking = false;
                mSpinner.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Reacts only to Result.Ok. Each case deserializes the "selected" extra returned by
        /// SimpleSelect into a TableDataHolder and writes it into mSearch and the matching label.
        /// Any OK result, including an unknown request code, then triggers a fresh search.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                switch (requestCode)
                {
                    case Search.region:
                    {
                        var selected = JsonConvert.DeserializeObject<TableDataHolder>(data.GetStringExtra("selected"));

                        // The region key travels in Description, so that is stored as the filter
                        // while Text is only displayed.
                        mSearch.Area = selected.Description;

                        mRegionValue.Text = selected.Text;

                        break;
                    }

                    case Search.color:
                    {
                        var selected = JsonConvert.DeserializeObject<TableDataHolder>(data.GetStringExtra("selected"));

                        mSearch.Color = selected.Id;

                        mColorValue.Text = selected.Text;

                        break;
                    }

                    case Search.kind:
                    {
                        var selected = JsonConvert.DeserializeObject<TableDataHolder>(data.GetStringExtra("selected"));

                        // Choosing "Alle" clears the kind filter to null; otherwise the name
                        // carried in Description becomes the filter and the label.
                        mSearch.Kind = selected.Text == "Alle" ? null : selected.Description;

                        mKindValue.Text = selected.Description;

                        break;
                    }

                    case Search.model:
                    {
                        var selected = JsonConvert.DeserializeObject<TableDataHolder>(data.GetStringExtra("selected"));

                        // Choosing "Alle" clears the model filter, but the label still shows
                        // "Alle".
                        mSearch.Model = selected.Text == "Alle" ? null : selected.Text;

                        mModelValue.Text = selected.Text;

                        break;
                    }

                    case Search.brand:
                    {
                        var selected = JsonConvert.DeserializeObject<TableDataHolder>(data.GetStringExtra("selected"));

                        // "Alle" maps to null. Any brand different from the current one clears the
                        // model, because a model only applies within its brand. Picking the same
                        // brand again keeps the model.
                        var text = selected.Text == "Alle" ? null : selected.Text;

                        if (text != mSearch.Brand)
                        {
                            mSearch.Model = string.Empty;
                            mModelValue.Text = string.Empty;
                        }

                        mSearch.Brand = text;

                        mBrandValue.Text = text;

                        // The model row is enabled only for a concrete brand, which OnModelClicked
                        // needs before it will fetch models.
                        if (string.IsNullOrEmpty(text) || text == "Alle")
                            mModelView.Clickable = false;
                        else
                            mModelView.Clickable = true;

                        break;
                    }
                }

                await SearchAds();
            }
        }

        /// <summary>
        /// mWorkingOnAccessories blocks overlapping loads. mAccessorySwitches holds the inflated
        /// rows and is non-null once they are built. mSelectedAccessories holds the checked
        /// accessory ids.
        /// </summary>
        bool mWorkingOnAccessories;
        List<View> mAccessorySwitches;
        List<int> mSelectedAccessories;

        /// <summary>
        /// Returns at once when rows already exist or a load is running. On success it stores the
        /// list and builds the rows. After a failure, mAccessorySwitches stays null, so the next
        /// OnResume tries again.
        /// </summary>
        async System.Threading.Tasks.Task LoadAccessories()
        {
            if (mAccessorySwitches != null) return;

            if (mWorkingOnAccessories) return;

            mWorkingOnAccessories = true;

            try
            {
                var response = await Lib.Helper.Current.GetAccessories(true);

                if (response.Success)
                {
                    mAccessories = response.Data;
                    SetAccessories();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            finally
            {
                mWorkingOnAccessories = false;
            }
        }

        /// <summary>
        /// Inflates one checkbox row per accessory and tags it with the accessory Id. Each row is
        /// added to the container and to mAccessorySwitches. An empty list still creates the empty
        /// mAccessorySwitches, which stops later loads.
        /// </summary>
        void SetAccessories()
        {
            var inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            mAccessorySwitches = new List<View>();

            foreach (var accessory in mAccessories)
            {
                var view = inflater.Inflate(Resource.Layout.checkbox_accessory, null, false);
                view.Tag = accessory.Id;

                var text = view.FindViewById<MyTextView>(Resource.Id.tV_text);
                text.Text = WebUtility.HtmlDecode(accessory.Name);

                view.Click += OnAccessoryViewClicked;

                mAccessoryView.AddView(view);
                mAccessorySwitches.Add(view);
            }
        }

        /// <summary>
        /// Flips the row's checkbox, then updates the selection: an id that is present and now
        /// unchecked is removed (every copy of it); otherwise the id is added. The selection is
        /// copied into mSearch.Accessories as an array before searching.
        /// </summary>
        async void OnAccessoryViewClicked(object sender, EventArgs e)
        {
            if (mSelectedAccessories == null)
                mSelectedAccessories = new List<int>();

            var view = (View)sender;
            // The tag set in SetAccessories is read back as an int, so it must stay the accessory
            // Id.
            var id = (int)view.Tag;

            var checkBox = view.FindViewById<CheckBox>(Resource.Id.checkBox1);
            checkBox.Checked = !checkBox.Checked;


            if (mSelectedAccessories.Contains(id) && !checkBox.Checked)
                mSelectedAccessories = mSelectedAccessories.Where(a => a != id).ToList();
            else
                mSelectedAccessories.Add(id);

            mSearch.Accessories = mSelectedAccessories.ToArray();

            await SearchAds();
        }

        /// <summary>
        /// Adds one untitled magnifying-glass item that always shows in the action bar.
        /// </summary>
        public override bool OnCreateOptionsMenu(global::Android.Views.IMenu menu)
        {
            var item = menu.Add("");
            item.SetIcon(Resource.Drawable.magnifying_glass_light);
            MenuItemCompat.SetShowAsAction(item, (int)ShowAsAction.Always);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Home goes to the base handling. Any other item, such as the magnifying glass, starts
        /// this activity again in a cleared new task, which discards the back stack and starts with
        /// a new empty mSearch.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                return base.OnOptionsItemSelected(item);
            }
            else
            {
                Intent intent = new Intent(this, typeof(Search));
                intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                this.StartActivity(intent);

                return true;
            }
        }
    }
}
