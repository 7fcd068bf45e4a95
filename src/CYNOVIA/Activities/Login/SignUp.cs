/*
 * Collects sign-up details for either a private user or a dealer, validates them, and submits a
 * new User to the service through Helper.Current. OnCreate fills labels and hints from the view
 * model and wires the handlers; the dealer checkbox swaps the first two inputs to company number
 * and firm name. Typing a four-digit postcode looks up the town. The mWorking flag is shared by
 * that lookup and account creation, so a lookup waits for a running one and creation cannot start
 * mid-lookup.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.PM;
using Android.Widget;
using Android.Views;
using Android.Text;
using Android.Text.Method;
using Lib;
using Lib.ViewModels;
using Lib.Entity;
using System;
using Lib.ViewModels.Login;
using Android.Text.Style;
using Android.Graphics;
using System.Net;
using MC.Views;
using CYNOVIA.Utils;
using System.Text.RegularExpressions;

namespace CYNOVIA.Activities.Login
{
	[Activity(Label = "123mc")]
	public class SignUp : Base
	{
		CheckBox mDealerBox;
		CheckBox mAcceptBox;
		MyEditText mFirstNameValue, mLastNameValue, mAddressValue, mZipValue, mCityValue, mPhoneValue, mPhoneTwoValue, mEmailValue, mPasswordValue;
		MyTextView mTerms;
		Button mProceedButton;

		global::Lib.ViewModels.Login.SignUp mModel;

		Regex mReg;
		/// <summary>
		/// Requires at least one digit, one lowercase and one uppercase letter within a run of 8 or
		/// more characters. The pattern is not anchored, so IsMatch also accepts longer input that
		/// contains such a run. Example: Abcdefg1 passes, while abcdefg1 fails for lack of an
		/// uppercase letter.
		/// </summary>
		const string passwordValidationRegex = @"((?=.*\d)(?=.*[a-z])(?=.*[A-Z]).{8,30})";

		/// <summary>
		/// True while a postcode lookup or account creation is in flight.
		/// </summary>
		bool mWorking;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			AddView(Resource.Layout.activity_auth_signup);

			mModel = new global::Lib.ViewModels.Login.SignUp();

			Title = mModel.Title;
			AnalyticsKey = mModel.AnalyticsKey;

			LinearLayout accountDealer = FindViewById<LinearLayout>(Resource.Id.accountTypeDealer);
			MyTextView accountDealerValue = accountDealer.FindViewById<MyTextView>(Resource.Id.menu_field_name);
			accountDealerValue.Text = mModel.DealerLabel;

			LinearLayout accountDealerHint =  FindViewById<LinearLayout>(Resource.Id.dealerRow);
			MyTextView accountDealerHintValue = accountDealerHint.FindViewById<MyTextView>(Resource.Id.menu_field_value);
			accountDealerHintValue.Text = mModel.DealerHint;
			mDealerBox = accountDealerHint.FindViewById<CheckBox>(Resource.Id.checkBox1);
			mDealerBox.CheckedChange += OnDealerBoxChanged;


			LinearLayout accountName = FindViewById<LinearLayout>(Resource.Id.accountName);
			MyTextView accountNameValue = accountName.FindViewById<MyTextView>(Resource.Id.menu_field_name);
			accountNameValue.Text = mModel.NameLabel;

			MyTextView accountNameFirstname = FindViewById<MyTextView>(Resource.Id.firstName);
			accountNameFirstname.Text = mModel.FirstNameLabel;

			mFirstNameValue = FindViewById<MyEditText>(Resource.Id.firstNameValue);
			mFirstNameValue.Hint = mModel.FirstNameHint;

			MyTextView accountNameLastname = FindViewById<MyTextView>(Resource.Id.lastName);
			accountNameLastname.Text = mModel.LastNameLabel;

			mLastNameValue = FindViewById<MyEditText>(Resource.Id.LastNameValue);
			mLastNameValue.Hint = mModel.LastNameHint;


			LinearLayout accountAdress = FindViewById<LinearLayout>(Resource.Id.accountAdressZipcodeSuburb);
			MyTextView accountAdressValue = accountAdress.FindViewById<MyTextView>(Resource.Id.menu_field_name);
			accountAdressValue.Text = mModel.Address;

			MyTextView accountAdressAddress = FindViewById<MyTextView>(Resource.Id.addressLabel);
			accountAdressAddress.Text = mModel.AddressLabel;

			mAddressValue = FindViewById<MyEditText>(Resource.Id.addressValue);
			mAddressValue.Hint = mModel.AddressHint;

			MyTextView accountAdressZipLabel = FindViewById<MyTextView>(Resource.Id.zipLabel);
			accountAdressZipLabel.Text = mModel.ZipLabel;

			mZipValue = FindViewById<MyEditText>(Resource.Id.zipValue);
			mZipValue.Hint = mModel.ZipHint;

			// Fires on every edit; OnZipChanged decides whether a lookup is due.
			mZipValue.TextChanged += OnZipChanged;

			MyTextView accountAdressSuburbLabel = FindViewById<MyTextView>(Resource.Id.suburbLabel);
			accountAdressSuburbLabel.Text = mModel.CityLabel;

			mCityValue = FindViewById<MyEditText>(Resource.Id.suburbValue);
			mCityValue.Hint = mModel.CityHint;


			LinearLayout contact = FindViewById<LinearLayout>(Resource.Id.contact);
			MyTextView contactValue = contact.FindViewById<MyTextView>(Resource.Id.menu_field_name);
			contactValue.Text = mModel.ContactLabel;

			MyTextView contactPhoneOne = FindViewById<MyTextView>(Resource.Id.phoneLabel);
			contactPhoneOne.Text = mModel.PhoneLabel;

			mPhoneValue = FindViewById<MyEditText>(Resource.Id.phoneValue);
			mPhoneValue.Hint = mModel.PhoneHint;


			MyTextView contactPhoneTwo = FindViewById<MyTextView>(Resource.Id.phone2Label);
			contactPhoneTwo.Text = mModel.Phone2Label;

			mPhoneTwoValue = FindViewById<MyEditText>(Resource.Id.phone2Value);
			mPhoneTwoValue.Hint = mModel.Phone2Hint;


			MyTextView contactEmail = FindViewById<MyTextView>(Resource.Id.email);
			contactEmail.Text = mModel.EmailLabel;

			mEmailValue = FindViewById<MyEditText>(Resource.Id.emailValue);
			mEmailValue.Hint = mModel.EmailHint;


			LinearLayout accountPassword = FindViewById<LinearLayout>(Resource.Id.yourPassword);
			MyTextView accountPasswordValue = accountPassword.FindViewById<MyTextView>(Resource.Id.menu_field_name);
			accountPasswordValue.Text = mModel.PasswordLabel;

			MyTextView yourPassValue = FindViewById<MyTextView>(Resource.Id.pass);
			yourPassValue.Text = mModel.PasswordValueLabel;

			mPasswordValue = FindViewById<MyEditText>(Resource.Id.passValue);
			mPasswordValue.Hint = mModel.PasswordValueHint;

			LinearLayout membershipType = FindViewById<LinearLayout>(Resource.Id.membershipType);
			MyTextView membershipTypeValue = membershipType.FindViewById<MyTextView>(Resource.Id.menu_field_name);
			membershipTypeValue.Text = mModel.MembershipLabel;

			LinearLayout terms = FindViewById<LinearLayout>(Resource.Id.termsOfService);
			MyTextView termsValue = terms.FindViewById<MyTextView>(Resource.Id.menu_field_name);
			termsValue.Text = mModel.TermsLabel;

			mTerms = FindViewById<MyTextView>(Resource.Id.termsClickableLink);

#pragma warning disable 618
			if ((int)Android.OS.Build.VERSION.SdkInt <= 24)
			{
				mTerms.TextFormatted = Html.FromHtml(mModel.TermsValueLabelLink);
			}
			else
			{
				mTerms.TextFormatted = Html.FromHtml(mModel.TermsValueLabelLink, FromHtmlOptions.ModeCompact);
			}
#pragma warning restore 618

			// LinkMovementMethod makes the links inside the HTML text tappable.
			mTerms.MovementMethod = LinkMovementMethod.Instance;
			mTerms.Click += OnTermsClicked;

			mAcceptBox = FindViewById<CheckBox>(Resource.Id.checkboxAccept);
			// Terms start unaccepted, and Validated rejects submission until this box is checked.
			mAcceptBox.Checked = false;

			mProceedButton = FindViewById<Button>(Resource.Id.proceedButton);
			mProceedButton.Text = mModel.Proceed;
			mProceedButton.Click += TryCreate;

		}

		void OnTermsClicked(object sender, EventArgs e)
		{
			
		}

		async void OnZipChanged(object sender, global::Android.Text.TextChangedEventArgs e)
		{
			// Only a four-character postcode triggers a lookup. Any other length clears the town,
			// so a stale name never stays next to a partial postcode.
			if (mZipValue.Text.Length == 4)
			{
				await CheckZip(mZipValue.Text);
			}
			else {
				mCityValue.Text = string.Empty;
			}
		}

		/// <summary>
		/// The first and last name inputs are reused: when dealer is checked they hold the company
		/// number and firm name, and the membership row is hidden. Entered text is kept; only
		/// labels and hints change.
		/// </summary>
		void OnDealerBoxChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			var value = mDealerBox.Checked;

			MyTextView tvFirstName = FindViewById<MyTextView>(Resource.Id.firstName);
			tvFirstName.Text = value ? mModel.CVRLabel : mModel.FirstNameLabel;

			mFirstNameValue.Hint = value ? mModel.CVRHint : mModel.FirstNameHint;

			MyTextView tvLastName = FindViewById<MyTextView>(Resource.Id.lastName);

			tvLastName.Text = value ? mModel.FirmNameLabel : mModel.LastNameLabel;
			mLastNameValue.Hint = value ? mModel.FirmNameHint : mModel.LastNameHint;

			FindViewById<MyTextView>(Resource.Id.yourMembershipLabel).Visibility = value ? ViewStates.Gone : ViewStates.Visible;
			FindViewById<LinearLayout>(Resource.Id.membershipType).Visibility = value ? ViewStates.Gone : ViewStates.Visible;

		}

		/// <summary>
		/// Checks run in a fixed order and stop at the first failure, so only one alert shows. The
		/// dealer and private paths test the same fields with different messages, and neither
		/// checks the second phone number or the town.
		/// </summary>
		bool Validated()
		{
			if (!mAcceptBox.Checked)
			{
				ShowInvalidError(mModel.ErrorMissingTerms);
				return false;
			}
			if (!mDealerBox.Checked)
			{
				if (string.IsNullOrEmpty(mFirstNameValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingName);
					return false;
				}
				if (string.IsNullOrEmpty(mLastNameValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingLastName);
					return false;
				}
				if (string.IsNullOrEmpty(mAddressValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingAddress);
					return false;
				}
				if (string.IsNullOrEmpty(mZipValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingZip);
					return false;
				}
				if (string.IsNullOrEmpty(mPhoneValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingPhone);
					return false;
				}
				if (!IsValidEmail(mEmailValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingEmail);
					return false;
				}
				if (!IsValidPassword(mPasswordValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingPassword);
					return false;
				}
			}
			else {
				if (string.IsNullOrEmpty(mFirstNameValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingCVR);
					return false;
				}
				if (string.IsNullOrEmpty(mLastNameValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingFirm);
					return false;
				}
				if(string.IsNullOrEmpty(mAddressValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingFirmAddress);
					return false;
				}
				if(string.IsNullOrEmpty(mZipValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingFirmZip);
					return false;
				}
				if (string.IsNullOrEmpty(mPhoneValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingFirmPhone);
					return false;
				}
				if (!IsValidEmail(mEmailValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingFirmEmail);
					return false;
				}
				if (!IsValidPassword(mPasswordValue.Text))
				{
					ShowInvalidError(mModel.ErrorMissingFirmPassword);
					return false;
				}

			}


			return true;
		}

		public bool IsValidPassword(string password)
		{
			return VerifyPassword(password);
		}

		/// <summary>
		/// The regex is built on first use and cached in mReg for later calls.
		/// </summary>
		private bool VerifyPassword(string password)
		{
			if (mReg == null)
			{
				mReg = new Regex(passwordValidationRegex);
			}

			return mReg.IsMatch(password);
		}

		/// <summary>
		/// A keystroke that arrives while a lookup is running waits for it, so the final postcode
		/// is always looked up last.
		/// </summary>
		async System.Threading.Tasks.Task CheckZip(string zipText)
		{
			// Polls every 50 ms until any running lookup or account creation clears mWorking.
			while (mWorking)
			{
				await System.Threading.Tasks.Task.Delay(50);
			}
			mWorking = true;

			int zip = 0;
			// A postcode that does not parse as an integer skips the lookup but still clears
			// mWorking. Parsing drops leading zeros, so 0800 is sent as 800.
			if (int.TryParse(zipText, out zip))
			{
				try
				{
					var response = await Helper.Current.GetCityName(new City { Zip = zip });
					// The service's town name is HTML-decoded before display. A failed response
					// empties the town field and shows a fixed Danish message as its hint, so the
					// message is never sent as the user's city.
					mCityValue.Text = response.Success ? WebUtility.HtmlDecode(response.Data.Name) : string.Empty;
					mCityValue.Hint = response.Success ? mModel.CityHint : "ikke gyldigt postnummer";
				}
				catch (System.Exception e)
				{
					// Any exception empties the town and is written to the console. mWorking is
					// still reset below because the catch does not rethrow.
					mCityValue.Text = string.Empty;
					System.Console.WriteLine(e);
				}
			}
			mWorking = false;
		}

		void ShowInvalidError(string message)
		{
			ShowAlert(mModel.ErrorTitle, message);

		}

		async void TryCreate(object sender, EventArgs e)
		{
			// Ignores taps while a lookup or a previous submission is running, which also stops
			// double submission.
			if (mWorking)
			{
				return;
			}
			if (!Validated())
			{
				return;
			}

			User newUser = new User();
			newUser.Dealer = mDealerBox.Checked;
			newUser.Address = mAddressValue.Text;
			newUser.Zip = mZipValue.Text;
			newUser.City = mCityValue.Text;
			newUser.PhoneNumber = mPhoneValue.Text;
			newUser.PhoneNumberSecond = mPhoneTwoValue.Text;
			newUser.Email = mEmailValue.Text;
			newUser.Password = mPasswordValue.Text;

			// For dealers the company number goes to CVR and the firm name is stored in FirstName,
			// leaving LastName unset.
			if (mDealerBox.Checked)
			{
				newUser.CVR = mFirstNameValue.Text;
				newUser.FirstName = mLastNameValue.Text;
			}
			else {
				newUser.FirstName = mFirstNameValue.Text;
				newUser.LastName = mLastNameValue.Text;
			}


			ShowSpinner(mModel.WaitPlease, mModel.CreatingUser);

			// Set only after validation passes, and cleared in finally whatever the outcome.
			mWorking = true;
			try
			{
				var response = await Helper.Current.CreateUser(newUser);

				// Every path stops the spinner before showing an alert or navigating.
				StopSpinner();

				if (response.Success)
				{
					SignedUp();
					return;
				}
				else {
					// A failed response without a message shows no alert.
					if (!string.IsNullOrEmpty(response.Message))
					{
						ShowAlert(mModel.ErrorTitle, response.Message);
					}
				}

			}
			catch (ServiceException ex)
			{
				// Service errors are handled by HandleServiceException rather than a local alert.
				StopSpinner();
				HandleServiceException(ex);
			}
			catch (Exception ex)
			{
				// Unexpected errors are logged and shown.
				System.Console.WriteLine(ex.ToString());
				StopSpinner();
				ShowAlert(mModel.Error, ex.Message);
			}
			finally
			{
				mWorking = false;
			}

		}

		void SignedUp()
		{
			// Records the account-created analytics event before navigating.
			GoogleAnalyticsManager.Current.HandleActionEvent(mModel.AnalyticsCategory, mModel.AnalyticsActionCreated);

			Intent newIntent = new Intent(this, typeof(Menu.Search));
			// ClearTask with NewTask replaces the whole back stack with the search screen, so Back
			// cannot return to the sign-up form.
			newIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
			StartActivity(newIntent);

		}
	}
}
