/*
 * Entry screen offering login and sign-up, where each button starts its own activity. The view
 * model supplies the title, the analytics key and both button labels.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using CYNOVIA.Activities.Login;

namespace CYNOVIA.Activities.Menu
{
    [Activity(Label = "pritatia")]
    public class Welcome : Base
    {
        private Button mLogin;
        private Button mSignUp;

        private Lib.ViewModels.Menu.Welcome mModel;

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

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            AddView(Resource.Layout.welcome);

            mModel = new Lib.ViewModels.Menu.Welcome();
            Title = mModel.Title;
            AnalyticsKey = mModel.AnalyticsKey;

            mLogin = FindViewById<Button>(Resource.Id.welcome_login);
            mSignUp = FindViewById<Button>(Resource.Id.welcome_signup);

            // Labels come from the view model, not from the layout.
            mLogin.Text = mModel.LogIn;
            mSignUp.Text = mModel.SignUp;

            mLogin.Click += OnLoginClicked;
            mSignUp.Click += OnSignUpClicked;
        }

        private void OnSignUpClicked(object sender, System.EventArgs e)
        {
            // Opens the sign-up activity on top of this screen.
            Intent intent = new Intent(this, typeof(SignUp));
            StartActivity(intent);
        }

        private void OnLoginClicked(object sender, System.EventArgs e)
        {
            // Login names both a namespace and the class inside it, so the class is written as
            // Login.Login.
            Intent intent = new Intent(this, typeof(Login.Login));
            StartActivity(intent);
        }
    }
}
