/*
 * Shows a page of ad search results with paging on demand, re-sorting and a closable banner
 * advert. OnCreate requires both the first result page and the search that produced it as JSON
 * extras, feeds the ads to the adapter, and wires the adapter's LoadMore event to fetch further
 * pages. SearchAds is the single path to the server: it either appends the next page or, after a
 * sort change, replaces the list from page 0. The mWorking flag lets only one request run at a
 * time. Closing the banner stores the current time in shared preferences, which keeps it hidden
 * when this screen opens again within a day.
 */
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.DoubleClick;
using Android.OS;
using Android.Preferences;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Lib;
using Lib.Entity;
using Lib.ViewModels.Ads;
using CYNOVIA.Adapters;
using MC.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CYNOVIA.Activities.AdsContent
{
    [Activity(Label = "pritatia")]
    public class ResultList : Base
    {

        private AdList mAdList = null;
        private Search mSearch;
        private Lib.ViewModels.Ads.Result mModel;
        private SearchResultAdapter mAdapter;
        private ListView mListView;
        private ImageView mCloseButton;
        /// <summary>
        /// True while a search request is in flight. SearchAds returns at once while it is set, and
        /// a sort change waits for it to clear.
        /// </summary>
        private bool mWorking = false;
        /// <summary>
        /// True once the banner has been hidden by the close button, now or within the last day. It
        /// stops OnResume from showing the banner again.
        /// </summary>
        private bool mAddClosed;
        /// <summary>
        /// Position of the chosen entry in the sort dialog, used to pre-check it when the dialog
        /// opens again.
        /// </summary>
        private int mSortSelected = 0;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            string adlist = Intent.GetStringExtra("adlist");
            string search = Intent.GetStringExtra("search");

            // Both extras are required. Without them the activity closes and returns before any
            // view is set up.
            if (string.IsNullOrEmpty(adlist) || string.IsNullOrEmpty(search))
            {
                Finish();
                return;
            }

            mAdList = JsonConvert.DeserializeObject<AdList>(adlist);
            mSearch = JsonConvert.DeserializeObject<Search>(search);
            mModel = new Lib.ViewModels.Ads.Result();

            Title = mModel.Title;
            AnalyticsKey = mModel.AnalyticsKey;

            AddView(Resource.Layout.ListResultLayout);

            mListView = FindViewById<ListView>(Resource.Id.list);
            mListView.ItemClick += OnListItemClicked;
            mAdapter = new SearchResultAdapter(this, true, true);
            // The first page and the overall hit count from the incoming list seed the adapter.
            // Later pages arrive through its LoadMore event.
            mAdapter.SetList(mAdList.Ads);
            mAdapter.SetTotal(mAdList.Total);
            mAdapter.LoadMore += LoadMore;
            mListView.Adapter = mAdapter;

            PublisherAdRequest adRequest = new PublisherAdRequest.Builder().Build();
            CustomAdListener adListener = new CustomAdListener();
            RelativeLayout addWrapper = FindViewById<RelativeLayout>(Resource.Id.add_wrapper);
            PublisherAdView adView = addWrapper.FindViewById<PublisherAdView>(Resource.Id.adView);
            ImageView preloadView = addWrapper.FindViewById<ImageView>(Resource.Id.preload);

            // Until the ad arrives, a preload image fills the banner area. The ad view is swapped
            // in only after a successful load.
            adListener.AdLoaded += () =>
            {
                preloadView.Visibility = ViewStates.Gone;
                adView.Visibility = ViewStates.Visible;
            };

            AdSize[] sizes = new AdSize[] { new AdSize(320, 50) };

            adView.SetAdSizes(sizes);

            // Requests an ad only while the ad view is not yet shown, with a single 320 by 50 size
            // allowed.
            if (!adView.IsShown)
            {
                adView.AdListener = adListener;
                adView.LoadAd(adRequest);
            }

            mCloseButton = FindViewById<RelativeLayout>(Resource.Id.add_wrapper).FindViewById<ImageView>(Resource.Id.add_close_button);
            mCloseButton.Click += OnCloseClicked;

            string addTime = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context).GetString("AddTime", "");

            // The stored close time hides the banner for under a full day. Closed 23 hours ago
            // gives Days 0 and stays hidden, while 25 hours ago gives Days 1 and the banner shows.
            // An unparsable value is ignored and the banner stays visible.
            if (!string.IsNullOrEmpty(addTime))
            {
                try
                {
                    DateTime time = DateTime.Parse(addTime);
                    if ((DateTime.Now - time).Days < 1)
                    {
                        mAddClosed = true;
                        FindViewById<RelativeLayout>(Resource.Id.add_wrapper).Visibility = ViewStates.Gone;
                    }
                }
                catch (Exception)
                {

                }
            }

            FindViewById<TextView>(Resource.Id.show_more).Visibility = ViewStates.Gone;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // If no ad has loaded yet the ad view is still Gone, and the wrapper is made visible
            // again unless the banner was closed within the last day.
            if (!mAddClosed && FindViewById<RelativeLayout>(Resource.Id.add_wrapper).FindViewById<PublisherAdView>(Resource.Id.adView).Visibility == ViewStates.Gone)
            {
                FindViewById<RelativeLayout>(Resource.Id.add_wrapper).Visibility = ViewStates.Visible;
            }                
        }

        /// <summary>
        /// Hides the banner and records the current local time as text under AddTime, which
        /// OnCreate reads back the next time the screen opens.
        /// </summary>
        private void OnCloseClicked(object sender, EventArgs e)
        {
            FindViewById<RelativeLayout>(Resource.Id.add_wrapper).Visibility = ViewStates.Gone;
            mAddClosed = true;
            string addTime = System.DateTime.Now.ToString();
            ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context).Edit();
            editor.PutString("AddTime", addTime);
            editor.Commit();
        }

        private void OnListItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // The clicked row position goes through the adapter's GetIndex to find the
                // matching entry in mAdList.Ads. That ad is passed to Detail as JSON, and any
                // failure is only logged.
                int index = mAdapter.GetIndex(e.Position);
                string data = JsonConvert.SerializeObject(mAdList.Ads[index]);
                Intent intent = new Intent(this, typeof(Detail));
                intent.PutExtra("data", data);
                GC.Collect();
                StartActivity(intent);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// Raised by the adapter. With no list it runs a fresh search; otherwise it fetches the
        /// next page only while fewer ads are held than the total, so with a total of 45 and 40
        /// loaded one more page is requested.
        /// </summary>
        private async void LoadMore()
        {
            if (mAdList == null) await SearchAds(false);
            else if (mAdList.Total > mAdList.Ads.Count) await SearchAds(true);
        }

        private async Task SearchAds(bool addmore = false)
        {
            // Returns at once if a request is already running, so repeated LoadMore events while
            // scrolling cause one fetch.
            if (mWorking) return;

            mWorking = true;

            // Only a fresh search shows the spinner; appending a page does not.
            if (!addmore)
            {
                ShowSpinner();
            }

            var loaded = false;
            try
            {
                // mSearch.Index is the page number sent to the server: an append asks for the next
                // page, and a fresh search starts at 0.
                if (addmore)
                {
                    mSearch.Index++;
                }
                else
                {
                    mSearch.Index = 0;
                }

                // The whole mSearch is sent, including its page index and the current sort field
                // and direction.
                Response<AdList> response = await Helper.Current.Search(mSearch);

                StopSpinner();

                if (response.Success)
                {
                    // Appended pages are added after the existing rows, while a fresh search
                    // replaces the list and total with the response. An unsuccessful response
                    // leaves the list unchanged.
                    if (addmore)
                    {
                        mAdList.Ads.AddRange(response.Data.Ads);
                    }
                    else
                    {
                        mAdList = response.Data;
                    }

                    mAdapter.SetList(mAdList.Ads);
                    mAdapter.SetTotal(mAdList.Total);
                    mAdapter.NotifyDataSetChanged();
                    loaded = true;
                }
            }
            catch (ServiceException)
            {
                // A service error only stops the spinner, while any other exception is also
                // written to the console. In both cases loaded stays false.
                StopSpinner();
            }
            catch (Exception exc)
            {
                StopSpinner();
                Console.WriteLine(exc.ToString());
            }
            finally
            {
                // Reset in finally so a failed request does not block every later load, and a page
                // that did not load is asked for again by the next one.
                if (addmore && !loaded) mSearch.Index--;
                mWorking = false;
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Adds one icon-only action with an empty title, which opens the sort dialog.
            menu.Add("").SetIcon(Resource.Drawable.sort).SetShowAsActionFlags(ShowAsAction.IfRoom);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up button is left to the base class, and any other item opens the sort dialog.
            if (item.ItemId == Android.Resource.Id.Home) return base.OnOptionsItemSelected(item);

            OnSortClicked();
            return true;
        }

        private void OnSortClicked()
        {
            // Each sort type from the model is one row, and its position decides the sort field
            // below, so the model's list order must match the switch.
            var list = mModel.GetSortTypes();

            var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
            builder.SetTitle(mModel.ChooseSort);

            var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItemSingleChoice, list);

            builder.SetSingleChoiceItems(adapter, this.mSortSelected, async (s, evt) =>
            {
                mSortSelected = evt.Which;

                // Even positions sort ascending and odd ones descending, in pairs over brand,
                // date, price, year, km and ccm; position 5, for example, is price descending. Any
                // other position keeps the current sort but still reloads.
                switch (evt.Which)
                {
                    case 0:
                        {
                            mSearch.Sort = "brand";
                            mSearch.Descending = "asc";
                            break;
                        }
                    case 1:
                        {
                            mSearch.Sort = "brand";
                            mSearch.Descending = "desc";
                            break;
                        }
                    case 2:
                        {
                            mSearch.Sort = "date";
                            mSearch.Descending = "asc";
                            break;
                        }
                    case 3:
                        {
                            mSearch.Sort = "date";
                            mSearch.Descending = "desc";
                            break;
                        }
                    case 4:
                        {
                            mSearch.Sort = "price";
                            mSearch.Descending = "asc";
                            break;
                        }
                    case 5:
                        {
                            mSearch.Sort = "price";
                            mSearch.Descending = "desc";
                            break;
                        }
                    case 6:
                        {
                            mSearch.Sort = "year";
                            mSearch.Descending = "asc";
                            break;
                        }
                    case 7:
                        {
                            mSearch.Sort = "year";
                            mSearch.Descending = "desc";
                            break;
                        }
                    case 8:
                        {
                            mSearch.Sort = "km";
                            mSearch.Descending = "asc";
                            break;
                        }
                    case 9:
                        {
                            mSearch.Sort = "km";
                            mSearch.Descending = "desc";
                            break;
                        }
                    case 10:
                        {
                            mSearch.Sort = "ccm";
                            mSearch.Descending = "asc";
                            break;
                        }
                    case 11:
                        {
                            mSearch.Sort = "ccm";
                            mSearch.Descending = "desc";
                            break;
                        }
                }

                mAlertDialog.Dismiss();

                // A new sort reloads from page 0 and replaces the list rather than appending, once
                // a page still loading has come in.
                while (mWorking) await Task.Delay(50);
                await SearchAds(false);

            });

            mAlertDialog = builder.Create();
            mAlertDialog.Show();
            SetDialogColor(mAlertDialog);
        }
    }
}
