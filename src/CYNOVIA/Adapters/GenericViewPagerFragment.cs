/*
 * Fragment for one pager page whose view comes from an optional factory delegate. Tapping the page
 * view raises OnClickEvent with ImageIndex, which is set from outside so subscribers can tell
 * pages apart.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;

namespace CYNOVIA.Adapters
{
    public class GenericViewPagerFragment : Fragment
    {
        public int ImageIndex { get; set; }
        Func<LayoutInflater, ViewGroup, Bundle, View> mViewFactory;

        public event Action<int> OnClickEvent;

        /// <summary>
        /// Android recreates fragments through this constructor, so a recreated page has no factory
        /// and shows the base view.
        /// </summary>
        public GenericViewPagerFragment()
        {

        }

        public GenericViewPagerFragment(Func<LayoutInflater, ViewGroup, Bundle, View> view)
        {
            mViewFactory = view;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            if (view != null)
                view.Click += View_Click;

            if (mViewFactory == null)
                return view;

            try
            {
                var pageView = mViewFactory(inflater, container, savedInstanceState);
                pageView.Click += View_Click;

                return pageView;
            }
            catch (Exception es)
            {
                System.Console.WriteLine(es);
                return view;
            }

        }

        private void View_Click(object sender, EventArgs e)
        {
            if (OnClickEvent != null)        // test if there is an subscriber
                OnClickEvent(ImageIndex);    // raise event
        }
    }
}
