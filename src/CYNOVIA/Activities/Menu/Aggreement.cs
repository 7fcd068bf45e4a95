/*
 * Shows a menu screen that loads a remote page into a web view with JavaScript enabled, using a
 * Terms view model only for its analytics key.
 */
using Android.App;
using Android.Webkit;


namespace CYNOVIA.Activities.Menu
{
  [Activity(Label = "pritatia")]
  public class Aggreement : Base
  {
    private Lib.ViewModels.Menu.Terms mModel;
    private WebView mWebView;

    protected override bool ShowBack => false;
    protected override bool ShowMenu => true;

    protected override void OnCreate(Android.OS.Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);

      mModel = new Lib.ViewModels.Menu.Terms();
      // The title is a fixed string set here, not taken from the view model.
      Title = "Samtykke";
      AnalyticsKey = mModel.AnalyticsKey;

      AddView(Resource.Layout.EmptyHtml);
      mWebView = FindViewById<WebView>(Resource.Id.ImageView);
      mWebView.Settings.JavaScriptEnabled = true;
      mWebView.LoadUrl("https://www.pritatia.example/samtykke.php");
    }
  }
}
