/*
 * Shows a contact form for sending a message about one ad, passed in as JSON under the data extra.
 * OnCreate fills the labels, hints and button text from the view model and ticks the send-copy box
 * by default. OnResume fills name, phone and email from the user returned by the helper.
 * OnProceedClicked checks the four fields, builds a Message tied to the ad's id and sends it. The
 * screen closes only when the server reports success.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Lib.Entity;
using Lib.ViewModels.Ads;
using MC.Views;
using Newtonsoft.Json;
using System;

namespace CYNOVIA.Activities.AdsContent
{
    [Activity(Label = "pritatia")]
    public class SendMessage : Base
    {
        private Ad mAd;
        private MyEditText mNameValue;
        private MyEditText mPhoneValue;
        private MyEditText mEmailValue;
        private MyEditText mMessageValue;
        private Button mProceedButton;
        private CheckBox mCheckBox;
        private Lib.ViewModels.Ads.SendMessage mModel;
        private bool mWorking = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            string data = Intent.GetStringExtra("data");

            if (string.IsNullOrEmpty(data))
            {
                Finish();
            }
            else
            {
                mAd = JsonConvert.DeserializeObject<Ad>(data);
            }

            mModel = new Lib.ViewModels.Ads.SendMessage();

            Title = mModel.Title;
            AnalyticsKey = mModel.AnalyticsKey;

            AddView(Resource.Layout.SendMessageLayout);

            FindViewById<MyTextView>(Resource.Id.name_label).Text = mModel.Name;
            FindViewById<MyTextView>(Resource.Id.phone_label).Text = mModel.Phone;
            FindViewById<MyTextView>(Resource.Id.email_label).Text = mModel.Email;
            FindViewById<MyTextView>(Resource.Id.copy_hint_check).Text = mModel.CopyHint;

            mNameValue = FindViewById<MyEditText>(Resource.Id.name_value);
            mPhoneValue = FindViewById<MyEditText>(Resource.Id.phone_value);
            mEmailValue = FindViewById<MyEditText>(Resource.Id.email_value);
            mMessageValue = FindViewById<MyEditText>(Resource.Id.message_value);

            mProceedButton = FindViewById<Button>(Resource.Id.proceed_button);
            mCheckBox = FindViewById<CheckBox>(Resource.Id.copy_hint);        

            mCheckBox.Checked = true;
            mNameValue.Hint = mModel.NameHint;
            mPhoneValue.Hint = mModel.PhoneHint;
            mEmailValue.Hint = mModel.EmailHint;
            mMessageValue.Hint = mModel.MessageHint;
            mProceedButton.Text = mModel.Proceed;

            mProceedButton.Click += OnProceedClicked;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, so when a user is present the name, phone and email fields are
            // refilled from it, replacing anything typed. The name is first and last name joined
            // by a space.
            User user = Lib.Helper.Current.GetUser();

            if(user != null)
            {
                mNameValue.Text = user.FirstName + " " + user.LastName;
                mPhoneValue.Text = user.PhoneNumber;
                mEmailValue.Text = user.Email;
            }
        }

        private async void OnProceedClicked(object sender, EventArgs e)
        {
            // Fields are checked in the order name, phone, email, message, and only the first
            // empty one is reported. Whitespace-only text passes.
            if(string.IsNullOrEmpty(mNameValue.Text))
            {
                ShowAlert(mModel.InvalidTitle, mModel.InvalidName);
                return;
            }
            else
            if (string.IsNullOrEmpty(mPhoneValue.Text))
            {
                ShowAlert(mModel.InvalidTitle, mModel.InvalidPhone);
                return;
            }
            else
            if (string.IsNullOrEmpty(mEmailValue.Text))
            {
                ShowAlert(mModel.InvalidTitle, mModel.InvalidEmail);
                return;
            }
            else
            if (string.IsNullOrEmpty(mMessageValue.Text))
            {
                ShowAlert(mModel.InvalidTitle, mModel.InvalidMessage);
                return;
            }

            // Validation runs before this guard, but a second tap while a send is in progress
            // sends nothing.
            if (mWorking) return;

            ShowSpinner();
            mWorking = true;

            try
            {
                Message message = new Message();

                message.Name = mNameValue.Text;
                message.Phone = mPhoneValue.Text;
                message.Email = mEmailValue.Text;
                // The copy request is sent as 1 when the box is checked and 0 otherwise.
                message.SendCopy = mCheckBox.Checked ? 1 : 0;
                message.Comment = mMessageValue.Text;
                message.AdId = mAd.Id;

                Response response = await Lib.Helper.Current.SendMessage(message);

                StopSpinner();

                // On an unsuccessful response the form stays open with its input and no alert is
                // shown. An exception instead shows its message.
                if (response.Success) this.Finish();
            }
            catch(Exception exc)
            {
                Console.WriteLine(exc);
                StopSpinner();
                ShowAlert(mModel.InvalidTitle, exc.Message);
            }
            finally
            {
                // Cleared on every path, so the button works again after a failure.
                mWorking = false;
            }
        }
    }
}
