/*
 * Shows a list of TableDataHolder rows, each with a label and a check box that reflects the item's
 * Marked flag. GetView inflates the row layout only when there is no view to recycle. It keeps the
 * row's child views in a ViewHolder tag, so recycled rows are rebound without lookups. SetList
 * swaps in the list the rows read from.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lib.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CYNOVIA.Adapters
{
    public class MultiSelectAdapter : BaseAdapter<TableDataHolder>
    {
        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored with SetTag under the row layout's id
        /// and survive view recycling.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public CYNOVIA.Views.MyTextView Text;
            public CYNOVIA.Views.MyEditText Number;
            public CheckBox Box;
        }
        readonly Context mContext;
        readonly LayoutInflater mInflater;
        List<TableDataHolder> mItems;

        public override int Count { get { return mItems.Count();  } }

        public override TableDataHolder this[int index] { get { return mItems.ElementAt(index);  } }

        public MultiSelectAdapter(Context context)
        {
            mItems = new List<TableDataHolder>();

            mContext = context;
            mInflater = (LayoutInflater)mContext.GetSystemService(Context.LayoutInflaterService);
            
        }

        /// <summary>
        /// Runtime constructor for wrapping an existing Java instance; it leaves the context,
        /// inflater and list unset.
        /// </summary>
        public MultiSelectAdapter(IntPtr reference, JniHandleOwnership ownership) : base(reference, ownership)
        {
        }

        /// <summary>
        /// Keeps the caller's list by reference; the list view redraws only after the adapter is
        /// notified.
        /// </summary>
        public void SetList(List<TableDataHolder> list)
        {
            mItems = list;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder holder;

            if (convertView == null)
            {
                convertView = mInflater.Inflate(Resource.Layout.fragment_search_list_item, parent, false);
                holder = new ViewHolder
                {
                    Text = convertView.FindViewById<Views.MyTextView>(Resource.Id.label),
                    Number = convertView.FindViewById<Views.MyEditText>(Resource.Id.input),
                    Box = convertView.FindViewById<CheckBox>(Resource.Id.choice),
                };

                // The tag key is the layout id, and the else branch below reads the holder back
                // with that same key.
                convertView.SetTag(Resource.Layout.fragment_search_list_item, holder);
            }
            else
                holder = (ViewHolder)convertView.GetTag(Resource.Layout.fragment_search_list_item);

            // Only the label text and the check state are bound on each call.
            var item = mItems.ElementAt(position);
            holder.Text.Text = item.Text;
            holder.Box.Checked = item.Marked;

            return convertView;
        }
        
    }
}
