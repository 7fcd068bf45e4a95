/*
 * Lets the user tick several entries of a list passed in as JSON and returns the ticked ones to
 * the caller. Tapping a row flips its Marked flag and redraws the list. The menu action serializes
 * every marked entry into the selected extra, sets an Ok result and closes the screen.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using CYNOVIA.Adapters;
using Lib.Entity;
using Newtonsoft.Json;
using System.Collections.Generic;
using Lib.ViewModels.Ads;
using System.Linq;
using Android.Views;
using Android.Content;

namespace CYNOVIA.Activities.AdsContent
{
    [Activity(Label = "pritatia")]
    public class MultiSelect : Base
    {
        private MultiSelectAdapter mAdapter;
        private ListView mListView;
        private List<TableDataHolder> mSectionOne;
        private SelectFromTable mModel;
        private SelectFromTable.TableType mTableType;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            string sectionOne = Intent.GetStringExtra("sectionOne");
            // The int extra is cast straight to the model's table type, which here only chooses
            // the title. A missing extra gives 0.
            int selectionType = Intent.GetIntExtra("selectionType", 0);

            mTableType = (SelectFromTable.TableType)selectionType;

            mModel = new Lib.ViewModels.Ads.SelectFromTable();

            Title = mModel.GetTitle(mTableType);

            AddView(Resource.Layout.MultiSelectLayout);

            // Without a sectionOne extra the list stays null and the adapter is given null.
            if(!string.IsNullOrEmpty(sectionOne)) 
                this.mSectionOne = JsonConvert.DeserializeObject<List<TableDataHolder>>(sectionOne);

            mListView = FindViewById<ListView>(Resource.Id.list);

            mAdapter = new MultiSelectAdapter(this);
            mAdapter.SetList(this.mSectionOne);
            mListView.Adapter = mAdapter;
            mListView.ItemClick += OnListClick;
        }

        private void OnListClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Row positions index mSectionOne directly because the adapter was given this same
            // list.
            TableDataHolder data = mSectionOne[e.Position];
            data.Marked = !data.Marked;
            mAdapter.SetList(mSectionOne);
            mAdapter.NotifyDataSetChanged();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            menu.Add("Gem").SetShowAsActionFlags(ShowAsAction.IfRoom);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Every menu item other than the up button saves and closes.
            if (item.ItemId == Android.Resource.Id.Home) return base.OnOptionsItemSelected(item);

            // Only marked entries are returned, in their original order. An empty JSON array is
            // sent when none are marked.
            List<TableDataHolder> list = mSectionOne.Where(a => a.Marked).ToList();

            Intent data = new Intent();
            data.PutExtra("selected", JsonConvert.SerializeObject(list));
            SetResult(Android.App.Result.Ok, data);
            Finish();

            return true;
        }
    }
}
