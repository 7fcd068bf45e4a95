using System;
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;

namespace CYNOVIA.Adapters
{
    /// <summary>
    /// Pager pages made from view factories, each in a GenericViewPagerFragment. Pages can be
    /// replaced after CleanUp and NotifyDataSetChanged.
    /// </summary>
    public class GenericFragmentPagerAdaptor : FragmentPagerAdapter
    {
        readonly List<GenericViewPagerFragment> mFragments = new List<GenericViewPagerFragment>();

        public GenericFragmentPagerAdaptor(FragmentManager manager) : base(manager)
        {
        }

        public override int Count { get { return mFragments.Count; } }

        public override Fragment GetItem(int position)
        {
            return mFragments[position];
        }

        /// <summary>
        /// Every page is recreated on NotifyDataSetChanged, as the list may have been replaced.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object item)
        {
            return PositionNone;
        }

        /// <summary>
        /// Restored fragments would have no factory and show a blank page, so no state is kept.
        /// </summary>
        public override IParcelable SaveState()
        {
            return null;
        }

        public void AddFragmentView(Func<LayoutInflater, ViewGroup, Bundle, View> view, int imageIndex = 0, Action<int> onClick = null)
        {
            var fragment = new GenericViewPagerFragment(view) { ImageIndex = imageIndex };
            if (onClick != null)
                fragment.OnClickEvent += onClick;
            mFragments.Add(fragment);
        }

        public void CleanUp()
        {
            mFragments.Clear();
        }
    }
}
