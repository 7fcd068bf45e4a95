/*
 * Shows a menu screen that loads a remote terms page into a web view with JavaScript enabled,
 * taking its title and analytics key from a Terms view model.
 */
using Android.App;
using Android.Webkit;


namespace CYNOVIA.Activities.Menu
{
  [Activity(Label = "pritatia")]
  public class Terms : Base
  {
    private Lib.ViewModels.Menu.Terms mModel;
    private WebView mWebView;

    protected override bool ShowBack => false;
    protected override bool ShowMenu => true;

    protected override void OnCreate(Android.OS.Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);

      mModel = new Lib.ViewModels.Menu.Terms();
      Title = mModel.Title;
      AnalyticsKey = mModel.AnalyticsKey;

      AddView(Resource.Layout.EmptyHtml);
      // The web view sits under the ImageView id of the EmptyHtml layout, so AddView must run
      // first or FindViewById returns null.
      mWebView = FindViewById<WebView>(Resource.Id.ImageView);
      mWebView.Settings.JavaScriptEnabled = true;
      mWebView.LoadUrl("https://www.pritatia.example/terms.php");
    }
  }
}
