/*
 * Shows a menu screen whose title, analytics key and paragraph text all come from an About view
 * model built in OnCreate.
 */
using Android.App;

namespace CYNOVIA.Activities.Menu
{
  [Activity(Label = "pritatia")]
  public class About : Base
  {
    private Lib.ViewModels.Menu.About mModel;

    protected override bool ShowBack => false;
    protected override bool ShowMenu => true;

    protected override void OnCreate(Android.OS.Bundle bundle)
    {
      base.OnCreate(bundle);

      AddView(Resource.Layout.About);
      mModel = new Lib.ViewModels.Menu.About();
      Title = mModel.Title;
      AnalyticsKey = mModel.AnalyticsKey;
      
      // This lookup runs after AddView so that the paragraph view is already in the layout.
      FindViewById<Views.MyTextView>(Resource.Id.paragraph).Text = mModel.ParagraphAndroid;
    }
  }
}
