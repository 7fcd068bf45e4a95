/*
 * Two screens built on Base that send account requests through Lib.Helper.Current. Login needs
 * non-empty email and password; on success it loads favorites and restarts on a fresh Search task,
 * otherwise it shows the returned message or the error. ForgotPassword sends a reset request for
 * an address that matches the email pattern and reports the outcome in an alert. Each screen keeps
 * an mWorking flag, so taps made while a request is pending are ignored.
 */
using System;
using System.Threading.Tasks;

using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Runtime;

namespace CYNOVIA.Activities.Login
{
	[Activity(Label = "Motomarked")]
	public class Login : Base
	{
		#region Fields

		CYNOVIA.Views.MyEditText mEmailValue;
		CYNOVIA.Views.MyEditText mPasswordValue;
		CheckBox mCheckBox;
		/// <summary>
		/// Holds this screen's labels, analytics names and error title. It hides Base's mModel,
		/// which still supplies the default spinner text used by ShowSpinner().
		/// </summary>
		Lib.ViewModels.Login.Login mModel;
		Button mLoginButton ;
		Button mForgotPasswordButton ;
		bool mWorking;

		#endregion

		#region Events

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			AddView (Resource.Layout.Login);
			mModel = new Lib.ViewModels.Login.Login ();
			Title = mModel.Title;
			AnalyticsKey = mModel.AnalyticsKey;

			FindViewById<CYNOVIA.Views.MyTextView> (Resource.Id.name).Text = mModel.Name;
			mEmailValue = FindViewById<CYNOVIA.Views.MyEditText> (Resource.Id.nameView);
			mEmailValue.Hint = mModel.NameHint;

			FindViewById<CYNOVIA.Views.MyTextView> (Resource.Id.password).Text = mModel.Password;
			mPasswordValue = FindViewById<CYNOVIA.Views.MyEditText> (Resource.Id.passwordView);
			mPasswordValue.Hint = mModel.PasswordHint;

			mCheckBox = FindViewById<CheckBox> (Resource.Id.checkBox1);
			mCheckBox.Checked = true;
			FindViewById<CYNOVIA.Views.MyTextView> (Resource.Id.remember).Text = mModel.RememberPassword;

			mLoginButton = FindViewById<Button>(Resource.Id.login);
			mLoginButton.Text = mModel.Proceed;
			mLoginButton.Click += OnLogInClicked;

			mForgotPasswordButton = FindViewById<Button>(Resource.Id.forgot);
			mForgotPasswordButton.Text = mModel.ForgotPassword;
			mForgotPasswordButton.Click += OnForgotPasswordClicked;
		}

		void OnForgotPasswordClicked (object sender, EventArgs e)
		{
			var intent = new Intent (this, typeof(ForgotPassword));
			StartActivity (intent);
		}

		private async void OnLogInClicked(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty (mEmailValue.Text) && !string.IsNullOrEmpty (mPasswordValue.Text)) {
				await TryLogin (mEmailValue.Text, mPasswordValue.Text);
			}
		}

		/// <summary>
		/// mWorking is checked and set on the UI thread before the first await, so a second tap
		/// during the request returns at once. On success, favorites are fetched before Search is
		/// started with ClearTask and NewTask, which removes Login and the earlier screens from the
		/// back stack. A failed response with an empty message shows nothing.
		/// </summary>
		private async Task TryLogin (string username, string password)
		{
			if (mWorking)
				return;

			ShowSpinner ();
			mWorking = true;

			try
			{
				var response = await Lib.Helper.Current.Login(
					new Lib.Entity.Login() {
						Username = username, 
						Password = password
					}
				);

				if (response.Success)
				{
					Utils.GoogleAnalyticsManager.Current.HandleActionEvent(mModel.AnalyticsCategory, mModel.AnalyticsActionLoggedIn, "");
					await Lib.Helper.Current.GetFavorites ();
					var intent = new Intent(this, typeof(Menu.Search));
					intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
					StartActivity(intent);
				}
				else if(!string.IsNullOrEmpty (response.Message))
				{
					ShowResponse(response);
				}
			}
			catch (Lib.Entity.ServiceException e)
			{
				HandleServiceException(e);
			}
			catch(Exception e)
			{
				// Other errors are logged and shown; the finally block still resets the flag and
				// closes the spinner.
				Console.WriteLine(e.Message);
				ShowAlert(mModel.ErrorTitle, e.Message);
			}
			finally
			{
				mWorking = false;
				StopSpinner();
			}
		}

		#endregion
	}	



	[Activity(Label = "Motomarked")]
	public class ForgotPassword : Base
	{
		#region Fields

		CYNOVIA.Views.MyEditText mEmailValue;
		CYNOVIA.Views.MyButton mProceed;
		Lib.ViewModels.Login.ForgotPassword mModel;
		bool mWorking;

		#endregion

		#region Events

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			AddView(Resource.Layout.ForgotPassword);
			mModel = new Lib.ViewModels.Login.ForgotPassword ();
			Title = mModel.Title;
			AnalyticsKey = mModel.AnalyticsKey;
		
			FindViewById<TextView> (Resource.Id.textView2).Text = mModel.Paragraph;
			FindViewById<TextView> (Resource.Id.name).Text = mModel.Name;

			mEmailValue = FindViewById<CYNOVIA.Views.MyEditText> (Resource.Id.nameView);
			mEmailValue.Hint = mModel.NameHint;
			mProceed = FindViewById<CYNOVIA.Views.MyButton> (Resource.Id.Button);
			mProceed.Text = mModel.Proceed;
			mProceed.Click += OnProceedClicked;
		}

		/// <summary>
		/// A request is sent only for a non-empty address that matches the email pattern; otherwise
		/// the tap does nothing.
		/// </summary>
		private async void OnProceedClicked(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty (mEmailValue.Text) && IsValidEmail (mEmailValue.Text)) {
				await TryForgotPassword (mEmailValue.Text);
			}
		}

		/// <summary>
		/// Unlike Login, each branch stops the spinner before its alert is shown, and finally only
		/// clears mWorking.
		/// </summary>
		private async Task TryForgotPassword (string username)
		{
			if (mWorking)
				return;

			ShowSpinner (mModel.WaitPlease, mModel.AlertResetTitle);
			mWorking = true;

			try
			{
				await Lib.Helper.Current.ForgotPassword(new Lib.Entity.ForgotPassword { Email = mEmailValue.Text });
				StopSpinner ();
				ShowSuccess ();
			}
			catch(Lib.Entity.ServiceException e)
			{
				StopSpinner ();
				HandleServiceException(e);
			}
			catch (Exception e)
			{
				StopSpinner ();
				Console.WriteLine (e);
				ShowAlert (mModel.Error, e.Message);
			}
			finally
			{
				mWorking = false;
			}
		}

		private void ShowSuccess ()
		{
			ShowAlert (mModel.AlertSuccessTitle, mModel.AlertSuccessMessage);
		}

		#endregion
	}
}
