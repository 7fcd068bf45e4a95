/*
 * Lists the user's own ads with paging and sorting, and offers a button to create an ad when the
 * list is empty. mMyAds is the request sent to GetMyAds: its Index selects the page, and Sort and
 * Descending set the order. A fresh load, from OnResume or a sort choice, resets Index to 0 and
 * replaces the list. The adapter's LoadMore event advances Index and appends, but only while Total
 * exceeds the number of ads loaded. mWorking blocks overlapping requests, and tapping an ad opens
 * Detail with its JSON and a "mine" flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Lib.Entity;
using CYNOVIA.Activities.AdsContent;
using CYNOVIA.Adapters;
using Lib.ViewModels.Menu;
using MC.Views;
using Newtonsoft.Json;


namespace CYNOVIA.Activities.Menu
{
    [Activity(Label = "pritatia")]
    public class MyAds : Base
    {
        /// <summary>
        /// View model that supplies the title, strings and sort labels.
        /// </summary>
        private Lib.ViewModels.Menu.MyAds mModel;

        /// <summary>
        /// Request parameters kept across loads, so further pages use the sort chosen last.
        /// </summary>
        private Lib.Entity.MyAds mMyAds;
        /// <summary>
        /// The ads loaded so far plus the server's total, which drives paging.
        /// </summary>
        private AdList mAdList;

        private ListView mListView;

        private SearchResultAdapter mAdapter;

        private TextView mTextView;
        private MyButton mSellButton;

        /// <summary>
        /// True while a request is running; LoadAds returns at once if it is set.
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

            // The layout is added before the FindViewById calls below, which need those views to
            // exist.
            AddView(Resource.Layout.myads);

            mModel = new Lib.ViewModels.Menu.MyAds();

            mMyAds = new Lib.Entity.MyAds();
            mAdList = new AdList();

            Title = mModel.Title;
            AnalyticsKey = mModel.AnalyticsKey;

            mListView = FindViewById<ListView>(Resource.Id.myads_list);

            mAdapter = new SearchResultAdapter(this, false, false);
            // The adapter raises this event to ask for the next page.
            mAdapter.LoadMore += LoadMore;

            mListView.Adapter = mAdapter;
            mListView.ItemClick += OnListClicked;

            mTextView = FindViewById<TextView>(Resource.Id.myads_empty);
            mTextView.Text = mModel.EmptyList;

            mTextView.Visibility = ViewStates.Gone;

            mSellButton = FindViewById<MyButton>(Resource.Id.myads_sell_button);
            mSellButton.Text = mModel.EmptyListButton;

            // Hidden until a load ends with an empty list.
            mSellButton.Visibility = ViewStates.Gone;
            mSellButton.Click += OnSellClicked;
        }

        private void OnSellClicked(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(Create));
            StartActivity(intent);
        }

        protected override async void OnResume()
        {
            base.OnResume();

            await LoadAds();
        }

        /// <summary>
        /// With Total 45 and 20 ads loaded, a further page is requested; once Ads.Count reaches 45,
        /// nothing is requested.
        /// </summary>
        private async void LoadMore()
        {
            if(mAdList == null)
            {
                await LoadAds();
            }
            else
            {
                if (mAdList.Total > mAdList.Ads.Count)
                {
                    await LoadAds(true);
                }
            }
        }

        /// <summary>
        /// addmore false resets to page 0, shows a spinner and replaces the list; addmore true
        /// requests the next page without a spinner and appends.
        /// </summary>
        private async Task LoadAds(bool addmore = false)
        {
            if (mWorking)
            {
                return;
            }

            mWorking = true;

            if (!addmore)
            {
                ShowSpinner(mModel.WaitPlease, mModel.GettingAds);
            }
            var loaded = false;
            try
            {
                if (addmore)
                {
                    // For example, Index 2 becomes 3 here; if that page fails, finally puts it
                    // back to 2.
                    mMyAds.Index += 1;
                }
                else
                {
                    mMyAds.Index = 0;
                }

                Response<AdList> res = await Lib.Helper.Current.GetMyAds(mMyAds);

                StopSpinner();

                if (res.Success)
                {
                    // With no data, a first page empties the list but Total keeps its earlier value; a
                    // further page adds nothing.
                    if (res.Data == null || res.Data.Ads == null)
                    {
                        if (!addmore)
                            mAdList.Ads = new List<Ad>();
                    }
                    else
                    {
                        if (addmore)
                        {
                            // Appended pages leave Total at the value from the first page.
                            mAdList.Ads.AddRange(res.Data.Ads);
                        }
                        else
                        {
                            mAdList.Ads = res.Data.Ads;
                            // Total is updated only by a fresh load.
                            mAdList.Total = res.Data.Total;
                        }
                    }

                    mAdapter.SetTotal(mAdList.Total);
                    mAdapter.SetList(mAdList.Ads);
                    mAdapter.NotifyDataSetChanged();
                    // Set only for a successful response, so an unsuccessful one also rolls back
                    // the page index.
                    loaded = true;
                }
            }
            catch (ServiceException e)
            {
                StopSpinner();

                HandleServiceException(e);
            }
            catch(Exception e)
            {
                StopSpinner();

                Console.WriteLine(e.ToString());
                ShowAlert(mModel.ErrorTitle, e.Message);
            }
            finally
            {
                // A page that did not load is asked for again by the next load-more.
                if (addmore && !loaded) mMyAds.Index -= 1;
                mWorking = false;
            }

            // An empty list shows both the message and the sell button.
            if (mAdList == null || mAdList.Ads == null || mAdList.Ads.Count == 0)
            {
                mTextView.Visibility = ViewStates.Visible;
                mSellButton.Visibility = ViewStates.Visible;
            }
            else
            {
                mTextView.Visibility = ViewStates.Gone;
                mSellButton.Visibility = ViewStates.Gone;
            }
        }

        private void OnListClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The adapter maps the row position to an index into Ads, and that index is used in
            // place of the raw position.
            int index = mAdapter.GetIndex(e.Position);

            string json = JsonConvert.SerializeObject(mAdList.Ads[index]);

            var intent = new Intent(this, typeof(Detail));
            intent.PutExtra("data", json);
            // Marks the ad as the user's own for Detail.
            intent.PutExtra("mine", true);
            StartActivity(intent);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Adds one untitled item with the sort icon, shown in the action bar if there is room.
            menu.Add("").SetIcon(Resource.Drawable.sort).SetShowAsAction(ShowAsAction.IfRoom);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Any item other than home opens the sort dialog and reports the event as handled.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The home/up item goes to the base class; every other item opens the sort dialog.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                return base.OnOptionsItemSelected(item);
            }
            else
            {
                OnSortClicked();
                return true;
            }
        }

        private void OnSortClicked()
        {
            // The switch below maps positions 0 to 11 of this list in pairs, ascending then
            // descending, for brand, date, price, year, km and ccm.
            List<string> data = mModel.GetSortTypes();

            var builder = new Android.Support.V7.App.AlertDialog.Builder(this);
            builder.SetTitle(mModel.ChooseSort);

            var adapter = new ArrayAdapter<string>(
                this,
                Android.Resource.Layout.SimpleListItemSingleChoice,
                data
            );

            // Item 0 is preselected whatever sort is in effect.
            builder.SetSingleChoiceItems(adapter, 0, new EventHandler<DialogClickEventArgs>(async (s, evt) =>
            {
                // A position outside 0 to 11 leaves the previous sort unchanged but still reloads.
                switch (evt.Which)
                {
                    case 0:
                        mMyAds.Sort = "brand";
                        mMyAds.Descending = "asc";
                        break;
                    case 1:
                        mMyAds.Sort = "brand";
                        mMyAds.Descending = "desc";
                        break;
                    case 2:
                        mMyAds.Sort = "date";
                        mMyAds.Descending = "asc";
                        break;
                    case 3:
                        mMyAds.Sort = "date";
                        mMyAds.Descending = "desc";
                        break;
                    case 4:
                        mMyAds.Sort = "price";
                        mMyAds.Descending = "asc";
                        break;
                    case 5:
                        mMyAds.Sort = "price";
                        mMyAds.Descending = "desc";
                        break;
                    case 6:
                        mMyAds.Sort = "year";
                        mMyAds.Descending = "asc";
                        break;
                    case 7:
                        mMyAds.Sort = "year";
                        mMyAds.Descending = "desc";
                        break;
                    case 8:
                        mMyAds.Sort = "km";
                        mMyAds.Descending = "asc";
                        break;
                    case 9:
                        mMyAds.Sort = "km";
                        mMyAds.Descending = "desc";
                        break;
                    case 10:
                        mMyAds.Sort = "ccm";
                        mMyAds.Descending = "asc";
                        break;
                    case 11:
                        mMyAds.Sort = "ccm";
                        mMyAds.Descending = "desc";
                        break;

                }

                // The dialog is closed and disposed before the reload; a new one is built each
                // time the menu item is used.
                mAlertDialog.Dismiss();
                mAlertDialog.Dispose();

                // A fresh load resets Index to 0, so the list restarts from the first page under
                // the new sort.
                await LoadAds();
            }));

            mAlertDialog = builder.Create();
            mAlertDialog.Show();
            SetDialogColor(mAlertDialog);
        }
    }
}
