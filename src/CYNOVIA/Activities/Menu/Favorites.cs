/*
 * Shows the user's favorite ads in a list that is fetched again whenever the activity resumes.
 * OnCreate builds the list, adapter and empty-state label, and GetAds fills the shared AdList and
 * passes it into the adapter. The mWorking flag makes a call that arrives while a request is
 * running return at once. After each fetch that runs, the empty-state label is shown only when no
 * ads are held, and tapping a row opens Detail with that ad as JSON.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lib.Entity;
using CYNOVIA.Activities.AdsContent;
using CYNOVIA.Adapters;
using Lib.ViewModels.Menu;
using Newtonsoft.Json;


namespace CYNOVIA.Activities.Menu
{
    [Activity(Label = "pritatia")]
    public class Favorites : Base
    {
        /// <summary>
        /// View model that supplies the title, the analytics key and the user-visible strings.
        /// </summary>
        private Favorite mModel;

        /// <summary>
        /// Holds the ads and their total; the click handler indexes into its Ads by list position.
        /// </summary>
        private AdList mAdList;

        private SearchResultAdapter mAdapter;

        private TextView mTextView;
        private ListView mListView;

        /// <summary>
        /// True while a request is running, so a second GetAds call in that time does nothing.
        /// </summary>
        private bool mWorking;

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

            mModel = new Favorite();
            mAdList = new AdList();

            Title = mModel.Title;
            AnalyticsKey = mModel.AnalyticsKey;

            AddView(Resource.Layout.favorites);

            mAdapter = new SearchResultAdapter(this, false, true);
            FindViewById<RelativeLayout>(Resource.Id.favorites_filter).Visibility = ViewStates.Gone;

            mListView = FindViewById<ListView>(Resource.Id.favorites_list);
            mListView.ItemClick += OnListItemClicked;

            mListView.Adapter = mAdapter;

            mTextView = FindViewById<TextView>(Resource.Id.favorites_empty);
            mTextView.Text = mModel.EmptyList;

            // Hidden here; GetAds decides its visibility once the fetch ends.
            mTextView.Visibility = ViewStates.Gone;
        }

        protected override async void OnResume()
        {
            base.OnResume();

            // Runs on every resume, not only after creation, so the list is reloaded each time the
            // screen comes back.
            await GetAds();
        }

        private void OnListItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            mAdapter.GetIndex(e.Position);

            // The ad at the tapped row is serialized and passed to Detail under the "data" extra.
            string json = JsonConvert.SerializeObject(mAdList.Ads[e.Position]);

            var intent = new Intent(this, typeof(Detail));
            intent.PutExtra("data", json);
            StartActivity(intent);
        }

        private async Task GetAds()
        {
            if (mWorking)
            {
                return;
            }

            mWorking = true;

            ShowSpinner(mModel.WaitPlease, mModel.GettingFavorites);

            try
            {
                Response<FavoriteList> res = await Lib.Helper.Current.GetFavorites();
                // The spinner is stopped separately on success and in each catch, not in finally.
                StopSpinner();

                if (res.Success)
                {
                    // A successful response with no data counts as zero favorites.
                    if (res.Data == null)
                    {
                        mAdList.Total = 0;
                        mAdList.Ads.Clear();
                    }
                    else
                    {
                        // The list is replaced, not appended, and Total is simply its count.
                        mAdList.Total = res.Data.Favorites.Count;
                        mAdList.Ads = res.Data.Favorites;
                    }

                    mAdapter.SetList(mAdList.Ads);
                    mAdapter.SetTotal(mAdList.Total);
                    mAdapter.NotifyDataSetChanged();
                }
            }
            catch (ServiceException e)
            {
                StopSpinner();

                HandleServiceException(e);
            }
            catch (Exception e)
            {
                StopSpinner();

                Console.WriteLine(e);
                ShowAlert(mModel.ErrorTitle, e.Message);
            }
            finally
            {
                // Cleared in finally so that a failed request does not block later loads.
                mWorking = false;
            }

            // Runs after both success and failure; on failure, the ads kept from the last load
            // decide whether the label shows.
            if (mAdList == null || mAdList.Ads == null || mAdList.Ads.Count == 0)
            {
                mTextView.Visibility = ViewStates.Visible;
            }
            else
            {
                mTextView.Visibility = ViewStates.Gone;
            }
        }
    }
}
