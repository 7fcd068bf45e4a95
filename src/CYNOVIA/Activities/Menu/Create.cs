/*
 * Runs the screen for creating or editing a vehicle ad, with all edits collected in the shared mAd
 * object. An existing ad arrives as JSON in the "myAd" intent extra. Otherwise OnResume asks the
 * server to create a new one, and ReloadAdData then copies its values into the form. Row clicks
 * open selection activities for a result, keyed by the request-code constants, and
 * OnActivityResult writes each choice into mAd and its label. OnProceedClicked parses the text
 * fields into mAd, sends it with UpdateAd and moves to the next screen. Picked photos go through
 * StartLoadImages, which syncs mPhotos with the server and starts an upload chain that sends one
 * photo at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Lib.Entity;
using Lib.ViewModels.Menu;
using CYNOVIA.Adapters;
using MC.Helpers;
using CYNOVIA.Utils;
using MC.Views;
using Newtonsoft.Json;
using ActionBar = Android.Support.V7.App.ActionBar;
using ActionBarDrawerToggle = Android.Support.V7.App.ActionBarDrawerToggle;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace CYNOVIA.Activities.Menu
{
    /// <summary>
    /// The ad being edited lives in mAd, which stays null until the intent extra supplies it or
    /// LoadAd creates it. Every picker handler, the registration lookup and the proceed handler
    /// read or change that one instance.
    /// </summary>
    [Activity(Label = "123mc")]
    public class Create : Base
    {

        /// <summary>
        /// Holds one fragment page per photo, or a single page prompting the user to pick photos
        /// when there are none.
        /// </summary>
        ViewPager mGalleryPager;
        /// <summary>
        /// mWorking stops a second UpdateAd while one is running. mMine is set only when the ad
        /// came from the "myAd" extra. mLoaded is set at the end of ReloadAdData and stops the
        /// gallery being filled twice and OnResume reloading again.
        /// </summary>
        bool mWorking, mMine, mLoaded;

        /// <summary>
        /// Each row has a simple_header label and a simple_text value view, and tapping the row
        /// opens a picker that fills simple_text.
        /// </summary>
        LinearLayout mDanishRegistrationFeeView,
            mYearView,
            mBrandView,
            mModelView,
            mKindView,
            mColorView,
            mEquipmentView,
            mFirstRegistrationView,
            mLastServiceView,
            mServiceBookView;

        /// <summary>
        /// Read and parsed only in OnProceedClicked. They are written by ReloadAdData, and the
        /// numeric fields also by CheckForBaseInfo.
        /// </summary>
        MyEditText mRegistrationIdValue,
            mVariantValue,
            mNewPriceValue,
            mPriceValue,
            mCCMValue,
            mHorsePowerValue,
            mDistanceValue,
            mAccellerationValue,
            mTopSpeedValue,
            mFuelEfficiencyValue,
            mServiceAtValue,
            mDescriptionValue;

        /// <summary>
        /// Mirrors mAd.Duty: checked is 1, unchecked is 0.
        /// </summary>
        CheckBox mDanishRegistrationFeeBox;
        /// <summary>
        /// The gallery's ordered photo list. BeginImageUpload treats an entry with Id below zero as
        /// not yet uploaded, and a successful upload replaces the entry's Id and FilePath with the
        /// server's values.
        /// </summary>
        List<ImagePick> mPhotos;
        /// <summary>
        /// Created lazily in BeginImageUpload. Each upload adds both the local path and the
        /// returned Large URL, so a photo counts as done under either path.
        /// </summary>
        List<string> mUploadedImages;
        ImageButton mRegistrationIdButton;
        Ad mAd;
        MyButton mProceed;
        /// <summary>
        /// Only Brand is used here: it enables the model row and is passed to GetModels.
        /// </summary>
        Lib.Entity.Search mSearch;
        /// <summary>
        /// Supplies every label, hint, button text and alert text shown on this screen.
        /// </summary>
        Lib.ViewModels.Menu.Create mModel;
        GenericFragmentPagerAdaptor mGalleryAdapter;
        /// <summary>
        /// True while the upload chain runs, so StartLoadImages does not start a second chain next
        /// to it.
        /// </summary>
        bool mUploadingImages = false;
        /// <summary>
        /// Set in OnCreate for the user's own ad when it is inactive or expired. After a successful
        /// save it sends the user to payment instead of back to MyAds.
        /// </summary>
        bool mShouldGoToBuy = false;

        /// <summary>
        /// Request codes for StartActivityForResult, also sent as the "selectionType" extra.
        /// OnActivityResult switches on them, so each value must stay distinct.
        /// </summary>
        const int region = 1,
            color = 2,
            kind = 3,
            model = 4,
            brand = 5,
            year = 6,
            accessory = 7,
            image = 10;
        /// <summary>
        /// Backing values for the two date pickers. They stay null until ReloadAdData or a pick
        /// sets them, and a click first sets a null one to the current time.
        /// </summary>
        DateTime? mFirstRegistration, mLastServiceAt;

        /// <summary>
        /// Upload progress panel, shown and hidden by BeginImageUpload.
        /// </summary>
        RelativeLayout mUploadView;
        TextView mUploadCount, mUploadWarning;

        #region Overrides

        protected override bool ShowBack
        {
            get { return false; }
        }

        protected override bool ShowMenu
        {
            get { return true; }
        }

        #endregion

        #region LifeCycle

        /// <summary>
        /// Only binds views, sets labels and hints from mModel, hooks up the handlers and picks the
        /// proceed button text. No server call is made here, because the ad is loaded or created in
        /// OnResume.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mPhotos = new List<ImagePick>();
            AddView(Resource.Layout.UserAdsNew);
            mSearch = new Lib.Entity.Search();
            mModel = new Lib.ViewModels.Menu.Create();

            Title = mModel.Title;
            AnalyticsKey = mModel.AnalyticsKey;

            // The presence of this extra switches the screen into edit mode for an existing ad.
            var myAdJson = Intent.GetStringExtra("myAd");

            if (!String.IsNullOrEmpty(myAdJson))
            {
                mAd = JsonConvert.DeserializeObject<Ad>(myAdJson);
                mMine = true;
            }

            // Pages are added later, by LoadImages on the first reload or by StartLoadImages after
            // a photo pick.
            mGalleryPager = FindViewById<ViewPager>(Resource.Id.activity_advertising_gallery_gallery);
            mGalleryAdapter = new GenericFragmentPagerAdaptor(this.SupportFragmentManager);
            mGalleryPager.Adapter = mGalleryAdapter;

            // The three sections reuse one header layout, so each header is found inside its own
            // section container.
            var aboutView = FindViewById<LinearLayout>(Resource.Id.sectionOne);
            aboutView.FindViewById<MyTextView>(Resource.Id.simple_header).Text = mModel.About;

            var additionalView = FindViewById<LinearLayout>(Resource.Id.sectionTwo);
            additionalView.FindViewById<MyTextView>(Resource.Id.simple_header).Text = mModel.Additional;

            var descriptionView = FindViewById<LinearLayout>(Resource.Id.sectionThree);
            descriptionView.FindViewById<MyTextView>(Resource.Id.simple_header).Text = mModel.Description;

            // Unlike the rows below, the registration label, field and lookup button are looked up
            // on the whole activity rather than inside a container.
            FindViewById<MyTextView>(Resource.Id.registration_id_text).Text = mModel.RegistrationId;
            mRegistrationIdValue = FindViewById<MyEditText>(Resource.Id.simple_edit);
            mRegistrationIdValue.Hint = mModel.RegistrationIdHint;
            mRegistrationIdButton = FindViewById<ImageButton>(Resource.Id.simple_edit_button);
            mRegistrationIdButton.Click += OnRegistrationIdClicked;

            // The rows share one layout, so simple_header and simple_text are looked up inside
            // each row. The hint shows in simple_text until a value is written there.
            mYearView = FindViewById<LinearLayout>(Resource.Id.simple);
            mYearView.FindViewById<MyTextView>(Resource.Id.simple_header).Text = mModel.Year;
            mYearView.FindViewById<MyTextView>(Resource.Id.simple_text).Hint = mModel.Default;
            mYearView.Click += OnYearClicked;

            mBrandView = FindViewById<LinearLayout>(Resource.Id.brandView);
            mBrandView.FindViewById<MyTextView>(Resource.Id.simple_header).Text = mModel.Brand;
            mBrandView.FindViewById<MyTextView>(Resource.Id.simple_text).Hint = mModel.Default;
            mBrandView.Click += OnBrandClicked;

            mModelView = FindViewById<LinearLayout>(Resource.Id.modelView);
            mModelView.FindViewById<MyTextView>(Resource.Id.simple_header).Text = mModel.Model;
            mModelView.FindViewById<MyTextView>(Resource.Id.simple_text).Hint = mModel.Default;
            mModelView.Click += OnModelClicked;

            mKindView = FindViewById<LinearLayout>(Resource.Id.kindView);
            mKindView.FindViewById<MyTextView>(Resource.Id.simple_header).Text = mModel.Kind;
            mKindView.FindViewById<MyTextView>(Resource.Id.simple_text).Hint = mModel.Default;
            mKindView.Click += OnKindClicked;

            mColorView = FindViewById<LinearLayout>(Resource.Id.colorView);
            mColorView.FindViewById<MyTextView>(Resource.Id.simple_header).Text = mModel.Color;
            mColorView.FindViewById<MyTextView>(Resource.Id.simple_text).Hint = mModel.Default;
            mColorView.Click += OnColorClicked;

            mEquipmentView = FindViewById<LinearLayout>(Resource.Id.equipmentView);
            mEquipmentView.FindViewById<MyTextView>(Resource.Id.simple_header).Text = mModel.Equipment;
            mEquipmentView.FindViewById<MyTextView>(Resource.Id.simple_text).Hint = mModel.DefaultEquipment;
            mEquipmentView.Click += OnEquipmentClicked;

            FindViewById<MyTextView>(Resource.Id.simple_edit_text).Text = mModel.Varient;
            mVariantValue = FindViewById<MyEditText>(Resource.Id.simple_edit_edittext);
            mVariantValue.Hint = mModel.VariantHint;

            FindViewById<MyTextView>(Resource.Id.textview_price_orig).Text = mModel.PriceFromNew;
            mNewPriceValue = FindViewById<MyEditText>(Resource.Id.textview_price_orig_value);
            mNewPriceValue.Hint = mModel.PriceFromNewHint;

            FindViewById<MyTextView>(Resource.Id.textview_price).Text = mModel.Price;
            mPriceValue = FindViewById<MyEditText>(Resource.Id.textview_price_value);
            mPriceValue.Hint = mModel.PriceHint;

            FindViewById<MyTextView>(Resource.Id.textview_cubiccm).Text = mModel.CCM;
            mCCMValue = FindViewById<MyEditText>(Resource.Id.textview_cubiccm_value);
            mCCMValue.Hint = mModel.CCMHint;

            FindViewById<MyTextView>(Resource.Id.textview_hestekraft).Text = mModel.HorsePower;
            mHorsePowerValue = FindViewById<MyEditText>(Resource.Id.textview_hestekraft_value);
            mHorsePowerValue.Hint = mModel.HorsePowerHint;

            FindViewById<MyTextView>(Resource.Id.textview_km).Text = mModel.Distance;
            mDistanceValue = FindViewById<MyEditText>(Resource.Id.textview_km_value);
            mDistanceValue.Hint = mModel.DistanceHint;

            mServiceBookView = FindViewById<LinearLayout>(Resource.Id.serviceBookView);
            mServiceBookView.FindViewById<MyTextView>(Resource.Id.simple_header).Text = mModel.ServiceBook;
            mServiceBookView.FindViewById<MyTextView>(Resource.Id.simple_text).Hint = mModel.Default;
            mServiceBookView.Click += OnServiceBookClicked;

            mDanishRegistrationFeeView = FindViewById<LinearLayout>(Resource.Id.danish_registration_fee);
            mDanishRegistrationFeeView.FindViewById<MyTextView>(Resource.Id.check_simple_text).Text = mModel.DanishRegistrationFee;
            // The checkbox is looked up inside the fee row, because its id is shared with the row
            // layout.
            mDanishRegistrationFeeBox = FindViewById<LinearLayout>(Resource.Id.danish_registration_fee).FindViewById<CheckBox>(Resource.Id.check_simple_checkbox);

            mFirstRegistrationView = FindViewById<LinearLayout>(Resource.Id.firstRegistrationView);
            mFirstRegistrationView.FindViewById<MyTextView>(Resource.Id.simple_header).Text = mModel.FirstRegistration;
            mFirstRegistrationView.FindViewById<MyTextView>(Resource.Id.simple_text).Hint = mModel.FirstRegistrationHint;
            mFirstRegistrationView.Click += OnFirstRegistrationClicked;

            mLastServiceView = FindViewById<LinearLayout>(Resource.Id.lastServiceView);
            mLastServiceView.FindViewById<MyTextView>(Resource.Id.simple_header).Text = mModel.LastInspection;
            mLastServiceView.FindViewById<MyTextView>(Resource.Id.simple_text).Hint = mModel.LastInspectionHint;
            mLastServiceView.Click += OnLastServiceClicked;

            FindViewById<MyTextView>(Resource.Id.textview_acceleration).Text = mModel.Acceleration;
            mAccellerationValue = FindViewById<MyEditText>(Resource.Id.textview_acceleration_value);
            mAccellerationValue.Hint = mModel.AccelerationHint;

            FindViewById<MyTextView>(Resource.Id.textview_topspeed).Text = mModel.Topspeed;
            mTopSpeedValue = FindViewById<MyEditText>(Resource.Id.textview_topspeed_value);
            mTopSpeedValue.Hint = mModel.TopspeedHint;

            FindViewById<MyTextView>(Resource.Id.textview_fuelefficiency).Text = mModel.FuelEfficiency;
            mFuelEfficiencyValue = FindViewById<MyEditText>(Resource.Id.textview_fuelefficiency_value);
            mFuelEfficiencyValue.Hint = mModel.FuelEfficiencyHint;

            FindViewById<MyTextView>(Resource.Id.service_at_text).Text = mModel.LastService;
            mServiceAtValue = FindViewById<MyEditText>(Resource.Id.service_at_edittext);
            mServiceAtValue.Hint = mModel.LastServiceHint;

            mDescriptionValue = FindViewById<MyEditText>(Resource.Id.additional_edittext);
            mDescriptionValue.Hint = mModel.DescriptionHint;

            mProceed = FindViewById<MyButton>(Resource.Id.proceed_button);

            // The button shows Proceed unless the block below picks Save.
            var text = mModel.Proceed;

            // The user's Dealer flag is checked here and again after saving in OnProceedClicked.
            var user = Lib.Helper.Current.GetUser();

            // mAd can only be non-null at this point when it came from the intent extra, because
            // LoadAd runs later in OnResume.
            if (mAd != null && !user.Dealer)
            {
                if (mMine)
                {
                    DateTime? expiration = null;

                    // If RunsOut cannot be parsed, expiration stays null and the expiry branch
                    // below is skipped. For example, the "0000-00-00 00:00:00" value has month 0,
                    // so DateTime.Parse throws and the exception is caught.
                    try
                    {
                        expiration = DateTime.Parse(mAd.RunsOut);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }

                    // There are three outcomes. An inactive ad with the zero RunsOut string, or a
                    // subscribed ad whose expiry has passed, keeps Proceed and is routed to
                    // payment after saving. Any other own ad shows Save and returns to MyAds after
                    // saving.
                    if (!mAd.Active && mAd.RunsOut == "0000-00-00 00:00:00")
                    {
                        text = mModel.Proceed;
                        mShouldGoToBuy = true;
                    }
                    else if (expiration.HasValue && expiration.Value < DateTime.Now && mAd.IsSubscribed)
                    {
                        text = mModel.Proceed;
                        mShouldGoToBuy = true;
                    }
                    else
                    {
                        text = mModel.Save;
                    }
                }
            }

            // The section with id sectionCheckbox is hidden when editing the user's own ad.
            if (mMine)
            {
                FindViewById<LinearLayout>(Resource.Id.sectionCheckbox).Visibility = ViewStates.Gone;
            }

            mProceed.Text = text;
            mProceed.Click += OnProceedClicked;
            // Tapping anywhere in the fee row flips the checkbox, not just tapping the box itself.
            mDanishRegistrationFeeView.Click += OnRegistrationFeeClicked;

            // BeginImageUpload shows this panel while photos upload and hides it when the queue is
            // empty.
            mUploadView = FindViewById<RelativeLayout>(Resource.Id.sectionUpload);
            mUploadCount = FindViewById<TextView>(Resource.Id.sectionUploadCount);
            mUploadWarning = FindViewById<TextView>(Resource.Id.sectionUploadWarning);
            mUploadWarning.Text = mModel.UploadWarning;
        }

        /// <summary>
        /// Only flips the box. The value reaches mAd.Duty in OnProceedClicked.
        /// </summary>
        void OnRegistrationFeeClicked(object sender, EventArgs e)
        {
            mDanishRegistrationFeeBox.Checked = !mDanishRegistrationFeeBox.Checked;
        }

        /// <summary>
        /// Set while a registration lookup is running, so repeated taps on the lookup button are
        /// ignored.
        /// </summary>
        bool mLoadingRegData;

        /// <summary>
        /// Looks up vehicle data for the typed registration number and copies only the fields that
        /// have a value: positive numbers, non-empty strings and complete dates. A lookup therefore
        /// adds to mAd and never clears a value already there. success means at least one field was
        /// copied, which triggers ReloadAdData. If nothing was copied, the request failed or an
        /// exception was thrown, an error alert is shown.
        /// </summary>
        async void OnRegistrationIdClicked(object sender, EventArgs e)
        {
            var inputManager = (InputMethodManager) GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(Window.CurrentFocus?.WindowToken, HideSoftInputFlags.None);
            if (mLoadingRegData)
                return;
            var success = false;
            try
            {
                // Spaces are removed before the length check, so "AB 12" becomes "AB12" (4
                // characters) and goes on. "A 1" becomes "A1" and returns from inside the try with
                // no spinner and no alert.
                var regNo = mRegistrationIdValue.Text.Replace(" ", "");
                if (regNo.Length < 3)
                {
                    mLoadingRegData = false;
                    return;
                }
                mLoadingRegData = true;
                ShowSpinner(mModel.RetrievingRegistrationData, mModel.RetrievingRegistrationDataMessage);
                var response = await Lib.Helper.Current.GetDataFromRegisterId(mAd.Id, regNo);
                if (response.Success)
                {
                    var data = response.Data;
                    if (data.Year > 0)
                    {
                        success = true;
                        mAd.Year = data.Year;
                    }
                    if (!string.IsNullOrEmpty(data.Brand))
                    {
                        success = true;
                        mAd.Brand = data.Brand;
                    }
                    if (!string.IsNullOrEmpty(data.Model))
                    {
                        success = true;
                        mAd.Model = data.Model;
                    }
                    if (!string.IsNullOrEmpty(data.VIN))
                    {
                        success = true;
                        mAd.VIN = data.VIN;
                    }
                    // A date is copied only when all three parts are positive, so a partial date
                    // never overwrites a stored one.
                    if (data.CertifiedYear > 0 && data.CertifiedMonth > 0 && data.CertifiedDay > 0)
                    {
                        success = true;
                        mAd.CertifiedYear = data.CertifiedYear;
                        mAd.CertifiedMonth = data.CertifiedMonth;
                        mAd.CertifiedDay = data.CertifiedDay;
                    }
                    if (data.RegistrationYear > 0 && data.RegistrationMonth > 0 && data.RegistrationDay > 0)
                    {
                        success = true;
                        mAd.RegistrationYear = data.RegistrationYear;
                        mAd.RegistrationMonth = data.RegistrationMonth;
                        mAd.RegistrationDay = data.RegistrationDay;
                    }
                    if (!string.IsNullOrEmpty(data.Kind))
                    {
                        success = true;
                        mAd.Kind = data.Kind;
                    }
                    if (data.CCM > 0)
                    {
                        success = true;
                        mAd.CCM = data.CCM;
                    }
                    if (data.DistancePerLiter > 0)
                    {
                        success = true;
                        mAd.DistancePerLiter = data.DistancePerLiter;
                    }
                    if (data.HorsePower > 0)
                    {
                        success = true;
                        mAd.HorsePower = data.HorsePower;
                    }
                    if (data.TopSpeed > 0)
                    {
                        success = true;
                        mAd.TopSpeed = data.TopSpeed;
                    }
                    if (data.Acceleration > 0)
                    {
                        success = true;
                        mAd.Acceleration = data.Acceleration;
                    }
                    if (data.PriceNew > 0)
                    {
                        success = true;
                        mAd.PriceNew = data.PriceNew;
                    }
                    // ReloadAdData writes only fields that have a value. Once mLoaded is true it
                    // leaves the gallery alone.
                    if (success)
                    {
                        await ReloadAdData();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            // Reached after both success and failure, but not after the early return for a short
            // registration number.
            StopSpinner();
            if (!success)
            {
                ShowAlert(mModel.ErrorTitle, mModel.RetrievingRegistrationDataError);
            }
            mLoadingRegData = false;
        }

        /// <summary>
        /// Checks the required choices in order (year, brand, model, kind) and stops at the first
        /// missing one with its own alert. It then parses the text fields into mAd, saves with
        /// UpdateAd and moves to the next screen. All form values are written into mAd before the
        /// mWorking check.
        /// </summary>
        async void OnProceedClicked(object sender, EventArgs e)
        {
            if (mAd == null || mAd.Year == 0)
            {
                ShowAlert(mModel.AlertInvalidFormTitle, mModel.AlertYearMissing);
                return;
            }

            if (String.IsNullOrEmpty(mAd.Brand))
            {
                ShowAlert(mModel.AlertInvalidFormTitle, mModel.AlertBrandMissing);
                return;
            }

            if (String.IsNullOrEmpty(mAd.Model))
            {
                ShowAlert(mModel.AlertInvalidFormTitle, mModel.AlertModelMissing);
                return;
            }

            if (String.IsNullOrEmpty(mAd.Kind))
            {
                ShowAlert(mModel.AlertInvalidFormTitle, mModel.AlertKindMissing);
                return;
            }

            double distance = 0, newPrice = 0, price = 0, kmPerLiter = 0, topSpeed = 0, acceleration = 0;
            int ccm = 0, hp = 0, serviceKilometers = 0;

            // Price must be parsed when editing an own ad or when the ad has no price yet. With no
            // style given, double.TryParse uses Float and AllowThousands with the current culture,
            // so text written by ReloadAdData with "N0" parses back. For example, "45.000" under a
            // culture that groups with '.' becomes 45000.
            if(mMine || mAd.Price == 0)
            {
                if (double.TryParse(mPriceValue.Text, out price))
                {
                    mAd.Price = price;
                }
                else
                {
                    ShowAlert(mModel.AlertInvalidFormTitle, mModel.AlertPriceMissing);
                    return;
                }
            }

            // Distance follows the same rule as price: required for an own ad or while still 0,
            // and it aborts the save when it does not parse.
            if(mMine || mAd.Distance == 0)
            {
                if (double.TryParse(mDistanceValue.Text, out distance))
                {
                    mAd.Distance = distance;
                }
                else
                {
                    ShowAlert(mModel.AlertInvalidFormTitle, mModel.AlertDistanceMissing);
                    return;
                }
            }

            // Optional fields below only overwrite mAd when parsing succeeds. An empty or
            // unparsable field keeps the value the ad already had.
            if (double.TryParse(mNewPriceValue.Text, out newPrice))
            {
                mAd.PriceNew = newPrice;
            }

            // The field may show a thousands separator ("1.254"), as reload and the lookup write it.
            if (int.TryParse(mCCMValue.Text, NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out ccm))
            {
                mAd.CCM = ccm;
            }

            // Parsed with the default integer style. On failure HorsePower keeps its current
            // value.
            if (int.TryParse(mHorsePowerValue.Text, out hp))
            {
                mAd.HorsePower = hp;
            }

            // '.' is changed to ',' and the text is parsed as da-DK, where ',' is the decimal
            // mark. So "3.5" and "3,5" both give 3.5.
            if (!string.IsNullOrEmpty(mAccellerationValue.Text))
            {
                var accelerationText = mAccellerationValue.Text;
                if (accelerationText.Contains('.'))
                {
                    accelerationText = accelerationText.Replace('.', ',');
                }
                if (double.TryParse(accelerationText,
                    System.Globalization.NumberStyles.Any, new System.Globalization.CultureInfo("da-DK", false),
                    out acceleration))
                {
                    mAd.Acceleration = acceleration;
                }
            }

            // Parsed with the current culture, like price. On failure TopSpeed keeps its current
            // value.
            if (double.TryParse(mTopSpeedValue.Text, out topSpeed))
            {
                mAd.TopSpeed = topSpeed;
            }

            // Same handling as acceleration: "4.5" and "4,5" both give 4.5 km per liter.
            if (!string.IsNullOrEmpty(mFuelEfficiencyValue.Text))
            {
                var fuelEfficiencyText = mFuelEfficiencyValue.Text;
                if (fuelEfficiencyText.Contains('.'))
                {
                    fuelEfficiencyText = fuelEfficiencyText.Replace('.', ',');
                }
                if (double.TryParse(fuelEfficiencyText,
                    System.Globalization.NumberStyles.Any, new System.Globalization.CultureInfo("da-DK", false),
                    out kmPerLiter))
                {
                    mAd.DistancePerLiter = kmPerLiter;
                }
            }

            // Parsed with the default integer style. An empty field leaves ServiceRecordKilometers
            // unchanged.
            if (int.TryParse(mServiceAtValue.Text, out serviceKilometers))
            {
                mAd.ServiceRecordKilometers = serviceKilometers;
            }

            // Variant and description are copied only when non-empty, so clearing a field does not
            // clear the stored text.
            if (!string.IsNullOrEmpty(mVariantValue.Text))
                mAd.Variant = mVariantValue.Text;

            if (!string.IsNullOrEmpty(mDescriptionValue.Text))
                mAd.Description = mDescriptionValue.Text;

            // Unlike the optional fields, Duty is always overwritten from the checkbox.
            mAd.Duty = mDanishRegistrationFeeBox.Checked ? 1 : 0;

            // This check comes after mAd has been updated, so a repeated tap still refreshes mAd
            // from the form but sends no second request.
            if (mWorking)
                return;

            mWorking = true;
            ShowSpinner();

            try
            {
                var user = Lib.Helper.Current.GetUser();

                // The whole mAd is sent. If the response is not a success, the spinner is stopped
                // and nothing else happens.
                var response = await Lib.Helper.Current.UpdateAd(mAd);
                StopSpinner();
                if (response.Success)
                {
                    // Routing after a successful save: an own ad marked for purchase goes to
                    // payment with the ad as JSON, an own ad goes to MyAds, a dealer goes to
                    // Completed, and any other user goes to payment.
                    if (mMine && mShouldGoToBuy)
                    {
                        var buyIntent = new Intent(this, typeof(AdsContent.Configuration.PaymentSelection));

                        buyIntent.PutExtra("mAd", JsonConvert.SerializeObject(mAd));

                        StartActivity(buyIntent);
                    }
                    else if (mMine)
                    {
                        var myAdsIntent = new Intent(this, typeof(MyAds));
                        // ClearTask with NewTask clears the task's back stack, so MyAds becomes
                        // the only activity in the task.
                        myAdsIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                        StartActivity(myAdsIntent);
                    }
                    else if (user.Dealer)
                    {
                        var completeIntent = new Intent(this, typeof(AdsContent.Configuration.Completed));

                        StartActivity(completeIntent);
                    }
                    else
                    {
                        var buyIntent = new Intent(this, typeof(AdsContent.Configuration.PaymentSelection));

                        buyIntent.PutExtra("mAd", JsonConvert.SerializeObject(mAd));

                        StartActivity(buyIntent);
                    }
                }
            }
            catch (ServiceException se)
            {
                StopSpinner();
                HandleServiceException(se);
            }
            catch (Exception ex)
            {
                StopSpinner();
                Console.WriteLine(ex);
            }
            finally
            {
                mWorking = false;
            }
        }

        /// <summary>
        /// Runs after every return from a picker too. mAd being non-null and mLoaded being true
        /// keep those returns from creating or reloading the ad again.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            if (mAd == null)
                await LoadAd();
            else if (mMine && !mLoaded)
            {
                await ReloadAdData();
            }
        }

        /// <summary>
        /// Asks the server for a new ad and fills the form from it. If the response is not a
        /// success, mAd stays null and the next OnResume tries again. If an exception is thrown, an
        /// empty local Ad is used so the handlers do not meet null, but ReloadAdData is not called
        /// and mLoaded stays false.
        /// </summary>
        async Task LoadAd()
        {
            ShowSpinner();
            try
            {
                var response = await Lib.Helper.Current.CreateAd();
                StopSpinner();
                if (response.Success)
                {
                    mAd = response.Data;
                    await ReloadAdData();
                }
            }
            catch (Exception e)
            {
                mAd = new Ad();
                Console.WriteLine(e.ToString());
                StopSpinner();
            }
        }

        /// <summary>
        /// Copies every field of mAd that has a value into the form. Numbers use "N0" or "N2" in
        /// the current culture and dates use "dd.MM.yyyy". LoadColor runs last to replace the
        /// colour id with its name. An exception stops the remaining fields but is only logged, and
        /// mLoaded is still set.
        /// </summary>
        private async Task ReloadAdData()
        {
            // Images are loaded once; a later reload, such as the registration lookup's, keeps the
            // gallery and mPhotos as they are.
            if (!mLoaded)
            {
                LoadImages(mGalleryAdapter);
                mGalleryAdapter.NotifyDataSetChanged();
            }

            try
            {
                if (mAd.Year > 0)
                {
                    mYearView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = mAd.Year.ToString();
                }

                if (!string.IsNullOrEmpty(mAd.Brand))
                {
                    // Setting the brand also fills mSearch.Brand and enables the model row, which
                    // OnModelClicked needs.
                    mSearch.Brand = mAd.Brand;
                    mBrandView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = mAd.Brand;
                    mModelView.Clickable = true;
                }

                if (mAd.Duty == 0)
                {
                    mDanishRegistrationFeeBox.Checked = false;
                }
                else
                {
                    mDanishRegistrationFeeBox.Checked = true;
                }

                if (!string.IsNullOrEmpty(mAd.Model))
                {
                    mModelView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = mAd.Model;
                }

                if (!String.IsNullOrEmpty(mAd.Kind))
                {
                    mKindView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = mAd.Kind;
                }

                // The numeric colour id is shown first, and LoadColor then replaces it with the
                // colour's name.
                if (mAd.Color > 0)
                {
                    mColorView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = mAd.Color.ToString();
                }

                if (mAd.Accessories != null && mAd.Accessories.Count > 0)
                {
                    // One accessory shows its stored value, which is an id. Two or more show the
                    // count, so three accessories give "3 valgt".
                    mEquipmentView.FindViewById<MyTextView>(Resource.Id.simple_text).Text =
                        (mAd.Accessories.Count < 2) ? String.Join(",", mAd.Accessories.Select(kv => kv)) :
                            $"{mAd.Accessories.Count} valgt";
                }

                // "N0" adds group separators in the current culture. OnProceedClicked's double
                // parsing accepts them, so the values survive a save unchanged.
                if (mAd.PriceNew > 0)
                {
                    mNewPriceValue.Text = mAd.PriceNew.ToString("N0");
                }

                if (mAd.Price > 0)
                {
                    mPriceValue.Text = mAd.Price.ToString("N0");
                }

                if (mAd.CCM > 0)
                {
                    mCCMValue.Text = mAd.CCM.ToString("N0");
                }

                if (mAd.HorsePower > 0)
                {
                    mHorsePowerValue.Text = mAd.HorsePower.ToString("N0");
                }

                if (mAd.Distance > 0)
                {
                    mDistanceValue.Text = mAd.Distance.ToString("N0");
                }

                if (mAd.Acceleration > 0)
                {
                    mAccellerationValue.Text = mAd.Acceleration.ToString("N2");
                }

                if (mAd.TopSpeed > 0)
                {
                    mTopSpeedValue.Text = mAd.TopSpeed.ToString("N0");
                }

                if (mAd.DistancePerLiter > 0)
                {
                    mFuelEfficiencyValue.Text = mAd.DistancePerLiter.ToString("N2");
                }

                if (!String.IsNullOrEmpty(mAd.Description))
                {
                    mDescriptionValue.Text = mAd.Description;
                }

                if (!String.IsNullOrEmpty(mAd.Variant))
                {
                    mVariantValue.Text = mAd.Variant;
                }

                // Shown only when all three parts are positive. A value that is not a valid date,
                // such as month 13, makes the DateTime constructor throw, and the outer catch then
                // skips every field below.
                if (mAd.RegistrationYear > 0 && mAd.RegistrationMonth > 0 && mAd.RegistrationDay > 0)
                {
                    var date = new DateTime(mAd.RegistrationYear, mAd.RegistrationMonth, mAd.RegistrationDay);
                    mFirstRegistration = date;
                    mFirstRegistrationView.FindViewById<MyTextView>(Resource.Id.simple_text).Text =
                        date.ToString("dd.MM.yyyy");
                }

                if (mAd.CertifiedYear > 0 && mAd.CertifiedMonth > 0 && mAd.CertifiedDay > 0)
                {
                    var date = new DateTime(mAd.CertifiedYear, mAd.CertifiedMonth, mAd.CertifiedDay);
                    mLastServiceAt = date;
                    mLastServiceView.FindViewById<MyTextView>(Resource.Id.simple_text).Text =
                        date.ToString("dd.MM.yyyy");
                }

                if (mAd.ServiceRecordKilometers > 0)
                {
                    mServiceAtValue.Text = $"{mAd.ServiceRecordKilometers}";
                }

                // An empty ServiceRecord shows "Vælg", the same text as option 0 in
                // OnServiceBookClicked.
                if (String.IsNullOrEmpty(mAd.ServiceRecord))
                {
                    mServiceBookView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = "Vælg";
                }
                else
                {
                    mServiceBookView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = mAd.ServiceRecord;
                }

                await LoadColor();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            mLoaded = true;
        }

        /// <summary>
        /// Fetches the colour list, finds the entry whose Id equals mAd.Color and shows its decoded
        /// name. If no entry matches, the row keeps the numeric id.
        /// </summary>
        private async Task LoadColor()
        {
            if (mAd.Color > 0)
            {
                try
                {
                    var response = await Lib.Helper.Current.GetColors(false);
                    if (response.Success)
                    {
                        var color = response.Data.FirstOrDefault(a => a.Id == mAd.Color);

                        if (color != null)
                        {
                            mColorView.FindViewById<MyTextView>(Resource.Id.simple_text).Text =
                                DecodeHtml(color.Name);
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Sends the current mPhotos as JSON under "listOfImages". The picker's answer comes back
        /// to the image case in OnActivityResult.
        /// </summary>
        void OnGalleryClicked(object sender, EventArgs e)
        {
            var images = JsonConvert.SerializeObject(mPhotos);

            var pictureIntent = new Intent(this, typeof(AdsContent.Configuration.ImagePicker));
            pictureIntent.PutExtra("listOfImages", images);

            StartActivityForResult(pictureIntent, image);
        }

        /// <summary>
        /// Opens the date picker at the stored date, or at the current time when none is stored,
        /// with null passed for both bounds. The current time is stored in mLastServiceAt before
        /// the dialog shows, even if nothing is picked.
        /// </summary>
        void OnLastServiceClicked(object sender, EventArgs e)
        {
            DateTime? min = null;
            DateTime? max = null;

            if (mLastServiceAt == null)
                mLastServiceAt = DateTime.Now;

            DatePickerDialogFragment fragment = new DatePickerDialogFragment(this, mLastServiceAt.Value, min, max);

            // Writes the pick into the Certified fields, the same fields the registration lookup
            // fills and ReloadAdData shows in this row.
            fragment.Selected += date =>
            {
                mAd.CertifiedYear = date.Year;
                mAd.CertifiedMonth = date.Month;
                mAd.CertifiedDay = date.Day;

                mLastServiceAt = date;
                mLastServiceView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = date.ToString("dd.MM.yyyy");
            };

            fragment.Show(SupportFragmentManager, null);
        }

        /// <summary>
        /// Same pattern as OnLastServiceClicked, but for the first-registration date.
        /// </summary>
        void OnFirstRegistrationClicked(object sender, EventArgs e)
        {
            DateTime? min = null;
            DateTime? max = null;

            if (mFirstRegistration == null)
                mFirstRegistration = DateTime.Now;

            DatePickerDialogFragment fragment = new DatePickerDialogFragment(this, mFirstRegistration.Value, min, max);

            fragment.Selected += date =>
            {
                // These Registration fields are also what the lookup fills and what ReloadAdData
                // shows in this row.
                mAd.RegistrationYear = date.Year;
                mAd.RegistrationMonth = date.Month;
                mAd.RegistrationDay = date.Day;

                mFirstRegistration = date;
                mFirstRegistrationView.FindViewById<MyTextView>(Resource.Id.simple_text).Text =
                    date.ToString("dd.MM.yyyy");
            };

            fragment.Show(SupportFragmentManager, null);
        }

        #endregion

        #region UI Listeners      

        /// <summary>
        /// Builds the first gallery and mPhotos from the ad's server images. It runs only once,
        /// because ReloadAdData calls it only while mLoaded is false. With no images it adds one
        /// prompt page and leaves mPhotos empty.
        /// </summary>
        void LoadImages(GenericFragmentPagerAdaptor adaptor)
        {
            if (mAd == null || mAd.Images == null || mAd.Images.Count == 0)
            {
                adaptor.AddFragmentView((i, v, b) =>
                {
                    var view = i.Inflate(Resource.Layout.AdvertisingGalleryNoImageFrame, v, false);
                    view.FindViewById<MyTextView>(Resource.Id.simple_header).Text = "Klik og vælg billeder";
                    view.Click += OnGalleryClicked;
                    return view;
                });
                return;
            }

            // Each foreach iteration has its own image variable, so every page lambda loads its
            // own image's Large URL.
            foreach (var image in mAd.Images)
            {
                adaptor.AddFragmentView((i, v, b) =>
                {
                    var view = i.Inflate(Resource.Layout.AdvertisingGalleryImageFrame, v, false);
                    view.FindViewById<WebImageView>(Resource.Id.activity_advertising_gallery_image).LoadAsync(image.Large, true);
                    view.Click += OnGalleryClicked;
                    return view;
                });

                // Photos from the server keep their server Id, so BeginImageUpload, which only
                // takes Ids below zero, will not upload them again.
                mPhotos.Add(new ImagePick(false)
                {
                    FilePath = image.Large,
                    Id = image.Id
                });
            }
        }

        /// <summary>
        /// Offers four fixed service-book options and always starts with the first one selected.
        /// Picking option 0 stores an empty ServiceRecord, and the others store their text.
        /// </summary>
        void OnServiceBookClicked(object sender, EventArgs e)
        {
            AlertDialog.Builder dialog = new AlertDialog.Builder(this);
            dialog.SetTitle(mModel.ServiceBook);


            ArrayAdapter adapter = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleListItemSingleChoice, new string[] { "Vælg", "Ja", "Nej", "Delvist" });
            dialog.SetSingleChoiceItems(adapter, 0, (s, evt) =>
            {
                switch (evt.Which)
                {
                    case 0:
                        mServiceBookView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = "Vælg";
                        mAd.ServiceRecord = "";
                        break;
                    case 1:
                        mServiceBookView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = "Ja";
                        mAd.ServiceRecord = "Ja";
                        break;
                    case 2:
                        mServiceBookView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = "Nej";
                        mAd.ServiceRecord = "Nej";
                        break;
                    case 3:
                        mServiceBookView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = "Delvist";
                        mAd.ServiceRecord = "Delvist";
                        break;
                }
                // mAlertDialog is assigned below, after the callback is registered. The callback
                // only runs after Show, so the field is already set when it is used.
                mAlertDialog.Dismiss();
                mAlertDialog.Dispose();
            });

            // The dialog is kept in mAlertDialog so the item callback can dismiss and dispose it.
            mAlertDialog = dialog.Create();
            mAlertDialog.Show();
            SetDialogColor(mAlertDialog);
        }

        /// <summary>
        /// Marks each accessory that is already in mAd.Accessories and opens the multi-select
        /// screen. The returned list replaces mAd.Accessories in OnActivityResult.
        /// </summary>
        async void OnEquipmentClicked(object sender, EventArgs e)
        {
            try
            {
                var response = await Lib.Helper.Current.GetAccessories(true);
                if (response.Success)
                {
                    var rows = new List<TableDataHolder>();

                    foreach (var accessory in response.Data)
                    {
                        var selected = mAd.Accessories != null && mAd.Accessories.Contains(accessory.Id);
                        rows.Add(new TableDataHolder
                        {
                            Id = accessory.Id,
                            Text = WebUtility.HtmlDecode(accessory.Name),
                            Description = WebUtility.HtmlDecode(accessory.Name),
                            Marked = selected
                        });
                    }

                    var message = JsonConvert.SerializeObject(rows);

                    var intent = new Intent(this, typeof(AdsContent.MultiSelect));
                    intent.PutExtra("sectionOne", message);
                    intent.PutExtra("selectionType", accessory);
                    StartActivityForResult(intent, accessory);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        #endregion

        #region UI Listeners

        /// <summary>
        /// Colour rows carry their Id, so the result can store the id in mAd.Color while showing
        /// the name.
        /// </summary>
        async void OnColorClicked(object sender, EventArgs e)
        {
            ShowSpinner();
            try
            {
                var response = await Lib.Helper.Current.GetColors(true);
                StopSpinner();
                if (response.Success)
                {
                    var rows = new List<TableDataHolder>();

                    foreach (var color in response.Data)
                    {
                        rows.Add(new TableDataHolder
                        {
                            Id = color.Id,
                            Text = WebUtility.HtmlDecode(color.Name),
                            Description = WebUtility.HtmlDecode(color.Name)
                        });
                    }

                    var message = JsonConvert.SerializeObject(rows);

                    var intent = new Intent(this, typeof(AdsContent.SimpleSelect));
                    intent.PutExtra("sectionOne", message);
                    intent.PutExtra("selectionType", color);
                    StartActivityForResult(intent, color);
                }
            }
            catch (Exception ex)
            {
                StopSpinner();
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Text holds the description and Description holds the name. The result handler stores
        /// Description, so mAd.Kind ends up holding the kind's Name.
        /// </summary>
        async void OnKindClicked(object sender, EventArgs e)
        {
            ShowSpinner();
            try
            {
                var response = await Lib.Helper.Current.GetKinds(true);
                StopSpinner();

                if (response.Success)
                {
                    var rows = new List<TableDataHolder>();

                    foreach (var kind in response.Data)
                    {
                        rows.Add(new TableDataHolder
                        {
                            Text = WebUtility.HtmlDecode(kind.Description),
                            Description = WebUtility.HtmlDecode(kind.Name)
                        });
                    }

                    var message = JsonConvert.SerializeObject(rows);

                    var intent = new Intent(this, typeof(AdsContent.SimpleSelect));
                    intent.PutExtra("sectionOne", message);
                    intent.PutExtra("selectionType", kind);
                    StartActivityForResult(intent, kind);
                }
            }
            catch (Exception ex)
            {
                StopSpinner();
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Needs a chosen brand: the row is made clickable only once a brand is set, and
        /// mSearch.Brand is passed to GetModels.
        /// </summary>
        async void OnModelClicked(object sender, EventArgs e)
        {
            if (!mModelView.Clickable) return;
            if (String.IsNullOrEmpty(mSearch.Brand)) return;

            ShowSpinner();
            try
            {
                var response = await Lib.Helper.Current.GetModels(false, mSearch.Brand);

                StopSpinner();

                if (response.Success)
                {
                    var rows = new List<TableDataHolder>();

                    foreach (var model in response.Data)
                    {
                        rows.Add(new TableDataHolder
                        {
                            Text = WebUtility.HtmlDecode(model.Name),
                            NumberOfAds = model.NumberOfAds
                        });
                    }

                    // An empty list is sent as an empty string, not "[]".
                    var message = rows.Count > 0 ? JsonConvert.SerializeObject(rows) : "";

                    var intent = new Intent(this, typeof(AdsContent.SimpleSelect));
                    intent.PutExtra("sectionOne", message);
                    intent.PutExtra("selectionType", model);
                    StartActivityForResult(intent, model);
                }
            }
            catch (Exception ex)
            {
                StopSpinner();
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Brand rows carry only a name and a count. The result handler stores the row Text as the
        /// brand.
        /// </summary>
        async void OnBrandClicked(object sender, EventArgs e)
        {
            ShowSpinner();
            try
            {
                var response = await Lib.Helper.Current.GetBrands(false);

                StopSpinner();

                if (response.Success)
                {
                    var rows = new List<TableDataHolder>();

                    foreach (var brand in response.Data)
                    {
                        rows.Add(new TableDataHolder
                        {
                            Text = WebUtility.HtmlDecode(brand.Name),
                            NumberOfAds = brand.NumberOfAds
                        });
                    }

                    var message = rows.Count > 0 ? JsonConvert.SerializeObject(rows) : "";

                    var intent = new Intent(this, typeof(AdsContent.SimpleSelect));
                    intent.PutExtra("sectionOne", message);
                    intent.PutExtra("selectionType", brand);
                    StartActivityForResult(intent, brand);
                }
            }
            catch (Exception ex)
            {
                StopSpinner();
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Builds the year list locally, from next year down to 100 years ago. i runs from 1 to
        /// -100, giving 102 rows with Text and Description both set to the year.
        /// </summary>
        void OnYearClicked(object sender, EventArgs e)
        {
            var startDate = DateTime.Today;
            var rows = new List<TableDataHolder>();

            for (var i = 1; i > -101; i--)
            {
                var listYear = startDate.AddYears(i).Year;
                rows.Add(new TableDataHolder
                {
                    Text = listYear.ToString(),
                    Description = listYear.ToString()
                });
            }

            var message = JsonConvert.SerializeObject(rows);

            var intent = new Intent(this, typeof(AdsContent.SimpleSelect));
            intent.PutExtra("sectionOne", message);
            intent.PutExtra("selectionType", year);
            StartActivityForResult(intent, year);
        }

        /// <summary>
        /// Handles only Result.Ok. Each case reads the JSON under "selected", updates mAd and the
        /// matching label. A change of brand, model or year then triggers CheckForBaseInfo.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                switch (requestCode)
                {
                    case year:
                        var selectedYearRow =
                            JsonConvert.DeserializeObject<TableDataHolder>(data.GetStringExtra("selected"));
                        int selectedYear = 0;
                        // The year is read from Description, which OnYearClicked set to the same
                        // string as Text.
                        if (int.TryParse(selectedYearRow.Description, out selectedYear))
                        {
                            mAd.Year = selectedYear;
                            mYearView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = selectedYear.ToString();
                        }
                        break;
                    case brand:
                        var selectedBrand =
                            JsonConvert.DeserializeObject<TableDataHolder>(data.GetStringExtra("selected"));

                        // "Alle" is stored as null. A brand different from the current one clears
                        // the chosen model in both mAd and the label, while picking the same brand
                        // keeps it.
                        var newBrand = selectedBrand.Text == "Alle" ? null : selectedBrand.Text;

                        if (newBrand != mSearch.Brand)
                        {
                            mAd.Model = String.Empty;
                            mModelView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = string.Empty;
                        }

                        mAd.Brand = newBrand;
                        mSearch.Brand = newBrand;

                        mBrandView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = newBrand;

                        // The model row stays clickable only while a brand is set.
                        if (string.IsNullOrEmpty(newBrand) || newBrand == "Alle")
                        {
                            mModelView.Clickable = false;
                        }
                        else
                        {
                            mModelView.Clickable = true;
                        }

                        break;
                    case model:
                        var selectedModel =
                            JsonConvert.DeserializeObject<TableDataHolder>(data.GetStringExtra("selected"));

                        // "Alle" is stored as null, but the label still shows "Alle".
                        mAd.Model = selectedModel.Text == "Alle" ? null : selectedModel.Text;

                        mModelView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = selectedModel.Text;
                        break;
                    case kind:
                        var selectedKind =
                            JsonConvert.DeserializeObject<TableDataHolder>(data.GetStringExtra("selected"));

                        mAd.Kind = selectedKind.Description;

                        mKindView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = selectedKind.Description;
                        break;
                    case color:
                        var selectedColor =
                            JsonConvert.DeserializeObject<TableDataHolder>(data.GetStringExtra("selected"));

                        mAd.Color = selectedColor.Id;

                        mColorView.FindViewById<MyTextView>(Resource.Id.simple_text).Text = selectedColor.Text;
                        break;
                    case accessory:

                        var selectedAccessory = JsonConvert.DeserializeObject<List<TableDataHolder>>(data.GetStringExtra("selected"));

                        // Stores only the ids. With no selection String.Join gives an empty label,
                        // one selection shows its name, and two or more show the count.
                        mAd.Accessories = selectedAccessory.Select(a => a.Id).ToList();

                        mEquipmentView.FindViewById<MyTextView>(Resource.Id.simple_text).Text =
                            (selectedAccessory.Count < 2) ? String.Join(",", selectedAccessory.Select(kv => kv.Text)) :
                            $"{selectedAccessory.Count} valgt";

                        break;
                    case image:

                        var images =
                            JsonConvert.DeserializeObject<List<ImagePick>>(data.GetStringExtra("selected"));
                        await StartLoadImages(images);
                        break;
                }

                if (requestCode == brand || requestCode == model || requestCode == year)
                {
                    CheckForBaseInfo();
                }
            }
        }

        /// <summary>
        /// Runs when at least one of brand, model or year is set, and sends all three to
        /// GetBaseMCInfo. Only Kind goes straight into mAd. The other values only replace
        /// text-field contents, which reach mAd when OnProceedClicked parses them. Any positive
        /// value returned overwrites what the user typed.
        /// </summary>
        private async void CheckForBaseInfo()
        {
            if (!string.IsNullOrEmpty(mAd.Brand) || !string.IsNullOrEmpty(mAd.Model) || mAd.Year > 0)
            {
                var referer = new BasicInfoReferer();

                referer.Brand = mAd.Brand;
                referer.Model = mAd.Model;
                referer.Year = mAd.Year;

                try
                {
                    var response = await Lib.Helper.Current.GetBaseMCInfo(referer);
                    if (response.Success)
                    {
                        if (response.Data.Acceleration > 0)
                        {
                            mAccellerationValue.Text = response.Data.Acceleration.ToString("N2");
                        }
                        if (response.Data.CCM > 0)
                        {
                            mCCMValue.Text = response.Data.CCM.ToString("N0");
                        }
                        if (response.Data.DistancePerLiter > 0)
                        {
                            mFuelEfficiencyValue.Text = response.Data.DistancePerLiter.ToString("N2");
                        }
                        if (response.Data.HorsePower > 0)
                        {
                            mHorsePowerValue.Text = response.Data.HorsePower.ToString("N0");
                        }
                        if (!string.IsNullOrEmpty(response.Data.Kind))
                        {
                            mAd.Kind = response.Data.Kind;
                            mKindView.FindViewById<MyTextView>(Resource.Id.simple_text).Text =
                                response.Data.Kind;
                        }
                        if (response.Data.PriceNew > 0)
                        {
                            mNewPriceValue.Text = response.Data.PriceNew.ToString("N0");
                        }
                        if (response.Data.TopSpeed > 0)
                        {
                            mTopSpeedValue.Text = response.Data.TopSpeed.ToString("N0");
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Syncs the gallery with the picker's result in three steps. First it adds new picks to
        /// mPhotos. Next it removes photos the picker no longer lists. Then it rebuilds mPhotos in
        /// picker order, rebuilds the pages, sends the server order and starts uploading the new
        /// photos.
        /// </summary>
        async Task StartLoadImages(List<ImagePick> list)
        {
            int index = 0;
            foreach (var image in list)
            {
                if (String.IsNullOrEmpty(image.FilePath)) continue;

                // Index is numbered only over picks that have a path, so picks [a, empty, b] give
                // a Index 0 and b Index 1.
                image.Index = index++;

                if (mAd.Images == null)
                {
                    mAd.Images = new List<Image>();
                }

                // A pick whose Id is already in mAd.Images is already on the server and is
                // skipped.
                if (mAd.Images.Any(a => a.Id == image.Id))
                {
                    System.Console.WriteLine($"Image from picker with id: {image.Id} already exist in mAd.Images");
                    continue;
                }

                // A pick with the same path as an existing mPhotos entry is skipped, so the same
                // file is not queued twice.
                if (mPhotos.Any(a => a.FilePath == image.FilePath))
                {
                    System.Console.WriteLine($"Image from picker with id: {image.Id} already exist in mPhotos(already in upload thread)");
                    continue;
                }

                System.Console.WriteLine($"Image from picker with id: {image.Id} should be uploaded");

                var newImage = new ImagePick(false);
                newImage.FilePath = image.FilePath;
                newImage.Id = image.Id;

                mPhotos.Add(newImage);
            }

            // Removal is keyed by Id. A new pick copied into mPhotos carries the pick's Id and so
            // matches its list entry.
            List<int> shouldRemove = new List<int>();
            foreach (var image in mPhotos)
            {
                if (list.Any(a => a.Id == image.Id))
                {
                    System.Console.WriteLine($"Image with id: {image.Id} should not be removed");
                    continue;
                }
                shouldRemove.Add(image.Id);
                System.Console.WriteLine($"Image with id: {image.Id} is no longer in Picker and should be removed");
            }
            // RemoveImages is not awaited. It filters mAd.Images before its first await, so that
            // list is already updated when this call returns, while the server deletes continue in
            // the background.
            RemoveImages(shouldRemove);

          

            List<ImagePick> reorder = new List<ImagePick>();
            List<int> reorderIds = new List<int>();
            //redo mPhotos array
            foreach (var image in list)
            {
                // Picks with a positive Id are matched by Id and sent to the server in this order.
                // The rest are matched by FilePath. mPhotos entries not found in the list drop
                // out.
                if (image.Id > 0)
                {
                    reorderIds.Add(image.Id);
                    var found = mPhotos.FirstOrDefault(a => a.Id == image.Id);
                    if (found != null)
                    {
                        reorder.Add(found);
                    }
                }
                else if (!String.IsNullOrEmpty(image.FilePath))
                {
                    var found = mPhotos.FirstOrDefault(a => a.FilePath == image.FilePath);
                    if (found != null)
                    {
                        reorder.Add(found);
                    }
                }
            }

            // The pages are rebuilt from the new mPhotos: one prompt page when it is empty,
            // otherwise one page per photo.
            mGalleryAdapter.CleanUp();
            mPhotos = reorder;

            if (mPhotos.Count == 0)
            {
                mGalleryAdapter.AddFragmentView((i, v, b) =>
                {
                    var view = i.Inflate(Resource.Layout.AdvertisingGalleryNoImageFrame, v, false);
                    view.FindViewById<MyTextView>(Resource.Id.simple_header).Text = "Klik og vælg billeder";
                    view.Click += OnGalleryClicked;
                    return view;
                });
            }

            foreach (var photo in mPhotos)
            {
                mGalleryAdapter.AddFragmentView((i, v, b) =>
                {
                    var view = i.Inflate(Resource.Layout.AdvertisingGalleryImageFrame, v, false);
                    // FilePath is either a local file or, after upload, the server's Large URL.
                    view.FindViewById<WebImageView>(Resource.Id.activity_advertising_gallery_image).LoadAsync(photo.FilePath, true);
                    view.Click += OnGalleryClicked;
                    return view;
                });
            }

            mGalleryAdapter.NotifyDataSetChanged();

            //Send Ids in the order the should be to the server
            ReorderList(reorderIds);

            // An upload chain that is still running takes the new photos from mPhotos itself.
            if (!mUploadingImages)
                await BeginImageUpload();
        }

        /// <summary>
        /// Sends the ad id and the ordered image ids to SortImages, skipping the call for an empty
        /// list. It runs unawaited, and errors are only logged.
        /// </summary>
        async void ReorderList(List<int> list)
        {
            if (list.Count == 0) return;

            try
            {
                var model = new SortAdImages();

                model.AdId = mAd.Id;
                model.ImageIds = list;

                await Lib.Helper.Current.SortImages(model);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Drops the ids from mAd.Images first and then deletes them on the server one at a time. A
        /// failed delete is logged and the next one is still tried.
        /// </summary>
        async void RemoveImages(List<int> list)
        {
            if (list.Count == 0) return;

            var newImages = new List<Image>();
            foreach (var image in mAd.Images)
            {
                if (!list.Contains(image.Id))
                {
                    newImages.Add(image);
                }
            }

            mAd.Images = newImages;

            foreach (var imageId in list)
            {
                try
                {
                    await Lib.Helper.Current.DeleteImages(imageId, mAd.Id);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Uploads the next pending photo, meaning the first whose path is not in mUploadedImages
        /// and whose Id is below zero. TryUploadImage calls back here after each success, so the
        /// chain runs until none is left, then hides the panel and clears mUploadingImages.
        /// </summary>
        async Task BeginImageUpload()
        {
            mUploadView.Visibility = ViewStates.Visible;
            mUploadingImages = true;

            if (mUploadedImages == null)
                mUploadedImages = new List<string>();

            // This is the number already uploaded plus one. With 5 photos and 2 done, 5 - 3 + 1 =
            // 3, so UploadQueText gets 3 and 5.
            int imagesUploaded = mPhotos.Count - mPhotos.Where(x => !this.mUploadedImages.Contains(x.FilePath)).ToList().Count + 1;
            mUploadCount.Text = String.Format(mModel.UploadQueText, imagesUploaded, mPhotos.Count);
            var image = mPhotos.FirstOrDefault(f => !this.mUploadedImages.Contains(f.FilePath) && f.Id < 0);

            if (image != null)
            {
                await TryUploadImage(image.FilePath);
            }
            else
            {
                mUploadView.Visibility = ViewStates.Gone;
                mUploadingImages = false;
            }
        }


        /// <summary>
        /// Reads the file's bytes, uploads them for mAd.Id and, on success, updates the mPhotos
        /// entry and continues the chain.
        /// </summary>
        async Task<bool> TryUploadImage(string filepath)
        {
            try
            {
                var imageBytes = File.ReadAllBytes(filepath);
                var response = await Lib.Helper.Current.UploadImage(mAd.Id, imageBytes);
                if (response.Success)
                {
                    try
                    {
                        // Id is set first because both lookups search by the old local path. If
                        // FilePath were replaced first, the second lookup would find nothing.
                        mPhotos.FirstOrDefault(a => a.FilePath == filepath).Id = response.Data.Id;
                        mPhotos.FirstOrDefault(a => a.FilePath == filepath).FilePath = response.Data.Large;
                        System.Console.WriteLine("Worked");
                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine(e);
                    }

                    // Adding the server image to mAd.Images makes later picker passes skip it by
                    // Id. Recording both paths keeps BeginImageUpload from queueing it again.
                    mAd.Images.Add(response.Data);
                    mUploadedImages.Add(filepath);
                    mUploadedImages.Add(response.Data.Large);
                    // Each success awaits the next upload, so the whole queue finishes before this
                    // call returns.
                    await BeginImageUpload();
                    return true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            // A failed upload ends the chain, so the next pick starts a new one. This returns true on
            // failure as well, so callers cannot tell from the result whether the upload worked.
            mUploadingImages = false;
            return true;
        }

        #endregion

    }
}
