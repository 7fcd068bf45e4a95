/*
 * Shows a selectable list built from up to two JSON-encoded sections passed in the launching
 * intent, then hands the tapped entry back to the caller as JSON. OnCreate decodes the sections
 * and the previous pick, sets up the adapter and wires the click handler; OnResume scrolls to the
 * previous pick. Scrolling and click handling both treat the two sections as one flat list, with
 * section two's rows following section one's.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using CYNOVIA.Adapters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Lib.Entity;
using Lib.ViewModels.Ads;
using Android.Content;

namespace CYNOVIA.Activities.AdsContent
{
    [Activity(Label = "123mc")]
    public class SimpleSelect : Base
    {
        SimpleSelectAdapter mAdapter;
        ListView mListView;

        List<TableDataHolder> mSectionOne;
        List<TableDataHolder> mSectionTwo;


        SelectFromTable mModel;
        SelectFromTable.TableType mTableType;

        /// <summary>
        /// The previous pick, matched by text; when null or empty, mPickedColor (-1 meaning none)
        /// is used instead and matched against item Id.
        /// </summary>
        string mPicked;
        int mPickedColor;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            // Both sections start as empty lists, so a missing extra leaves them empty rather than
            // null, which the later Count and FindIndex calls depend on.
            mSectionOne = new List<TableDataHolder>();
            mSectionTwo = new List<TableDataHolder>();


            var sectionOne = Intent.GetStringExtra("sectionOne");
            var sectionTwo = Intent.GetStringExtra("sectionTwo");
            var selectionType = Intent.GetIntExtra("selectionType", 0);
            mPicked = Intent.GetStringExtra("picked");
            mPickedColor = Intent.GetIntExtra("pickedColor", -1);

            mTableType = (SelectFromTable.TableType)selectionType;

            mModel = new SelectFromTable();
            Title = mModel.GetTitle(mTableType);

            AddView(Resource.Layout.activity_simple_select);

            if (!string.IsNullOrEmpty(sectionOne))
            {
                mSectionOne = JsonConvert.DeserializeObject<List<TableDataHolder>>(sectionOne);
            }

            if (!string.IsNullOrEmpty(sectionTwo))
            {
                mSectionTwo = JsonConvert.DeserializeObject<List<TableDataHolder>>(sectionTwo);
            }

            mListView = FindViewById<ListView>(Resource.Id.listView);

            // Region and Kind lists are built without per-row ad counts; every other table type
            // shows them.
            var showNumberOfAds = mTableType != SelectFromTable.TableType.Region && mTableType != SelectFromTable.TableType.Kind;

            mAdapter = new SimpleSelectAdapter(this, showNumberOfAds);

            // mSectionTwo is non-null unless the sectionTwo JSON decodes to null, so the
            // two-section adapter is the usual path and SetList runs only in that case.
            if (mSectionTwo != null)
            {
                mAdapter.SetPopAndAll(mSectionOne, mSectionTwo);
            }
            else {

                mAdapter.SetList(mSectionOne);
            }

            if (mPicked != null && mPicked != "" )
            {
                mAdapter.SetPicked(mPicked);
            }
            else if (mPickedColor != -1)
            {
                mAdapter.SetPicked(mPickedColor.ToString());
            }

            mListView.Adapter = mAdapter;

            mListView.FastScrollEnabled = true;
            mListView.ItemClick += OnListClick;

          

        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, so the list returns to the picked row each time the activity
            // comes back to the foreground.
            ScrollToItem();

        }

        protected override void OnPause()
        {
            base.OnPause();
           
        }

        private void ScrollToItem()
        {
            // Stays 0, the top of the list, when nothing was picked.
            int place = 0;

            if (mPicked != null && mPicked != "")
            {
				place = mSectionOne.FindIndex(x => x.Text == mPicked || x.Description == mPicked);

                // Section two rows sit after section one in the list, so the index is offset: with
                // 5 rows in section one, a match at index 2 of section two gives position 7.
                if (place == -1 && mSectionTwo != null)
                {
					place = mSectionTwo.FindIndex(x => x.Text == mPicked);
					place += mSectionOne.Count;
	
				}

			}
			else if (mPickedColor != -1) {
                place = mSectionOne.FindIndex(x => x.Id == mPickedColor);
            }

			mListView.SetSelection(place);
        }



        void OnListClick(object sender, AdapterView.ItemClickEventArgs e)
        {

            string picked = string.Empty;

            // Maps the flat list position back to its section: with 3 rows in section one,
            // position 4 selects mSectionTwo[1].
            if (e.Position < mSectionOne.Count)
            {
                picked = JsonConvert.SerializeObject(mSectionOne[e.Position]);
            }
            else {
                picked = JsonConvert.SerializeObject(mSectionTwo[e.Position - mSectionOne.Count]);
            }

            var returnIntent = new Intent(this, typeof(Menu.Search));
            returnIntent.PutExtra("selected", picked);

            // The caller receives the chosen item as JSON under the selected extra.
            SetResult(Android.App.Result.Ok, returnIntent);

            Finish();
        }
    }
}
