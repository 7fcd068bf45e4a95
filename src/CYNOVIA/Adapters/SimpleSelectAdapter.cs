using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using CYNOVIA.Views;
using Lib.Entity;
using Android.Graphics;
using Color = Android.Graphics.Color;

/// <summary> Namespace for the mc. adapters. </summary>
namespace CYNOVIA.Adapters
{
	/// <summary> A simple select adapter. </summary>
	public class SimpleSelectAdapter : BaseAdapter<TableDataHolder>, ISectionIndexer
    {
        /// <summary> Context for the m. </summary>
		readonly Context mContext;
        /// <summary> The inflater. </summary>
		readonly LayoutInflater mInflater;
        /// <summary> true to show, false to hide the number of. </summary>
		readonly bool mShowNumberOfAds;

        /// <summary> The items. </summary>
		List<TableDataHolder> mItems;
        /// <summary> The picked. </summary>
        string mPicked;
        /// <summary> The sections. </summary>
        List<string> mSections;

        /// <summary> Gets the number of. </summary>
        ///
        /// <value> The count. </value>
		public override int Count => mItems.Count();

        /// <summary> Gets the TableDataHolder at the given index. </summary>
        ///
        /// <param name="index"> Zero-based index of the. </param>
        ///
        /// <value> The TableDataHolder. </value>
		public override TableDataHolder this[int index] => mItems.ElementAt(index);

        /// <summary> Initializes a new instance of the CYNOVIA.Adapters.SimpleSelectAdapter class. </summary>
        ///
        /// <param name="context">          The context. </param>
        /// <param name="showNumberOfAds">  true to show number of ads. </param>
        public SimpleSelectAdapter(Context context, bool showNumberOfAds)
        {
            // Lists start empty so Count and the section lookups work before any data is set.
            mShowNumberOfAds = showNumberOfAds;
            mItems = new List<TableDataHolder>();
            mSections = new List<string>();

            mContext = context;
            mInflater = (LayoutInflater)mContext.GetSystemService(Context.LayoutInflaterService);
        }

        /// <summary> Initializes a new instance from a JNI handle. </summary>
        ///
        /// <param name="reference">    The JNI reference. </param>
        /// <param name="ownership">    The handle ownership. </param>
        public SimpleSelectAdapter(IntPtr reference, JniHandleOwnership ownership)
            : base(reference, ownership)
        { }

        /// <summary> Gets position for section. </summary>
        ///
        /// <param name="sectionIndex"> . </param>
        ///
        /// <returns> The position for section. </returns>
        public int GetPositionForSection(int sectionIndex)
        {
            // The position of a section is the number of items whose first letter belongs to an
            // earlier section. Example: sections "", "A", "B" with two A items gives 2 for section
            // "B". This counts matches anywhere in the list, so it assumes the items are grouped
            // by first letter in section order.
            int position = 0;
            for (int i = 0; i < sectionIndex; i++)
            {
                // Substring(0, 1) throws for an item with empty text.
                int count = mItems.Count(a => a.Text.Substring(0, 1) == mSections[i]);
                position += count;
            }
            return position;
        }

        /// <summary> Gets section for position. </summary>
        ///
        /// <param name="position"> . </param>
        ///
        /// <returns> The section for position. </returns>
        public int GetSectionForPosition(int position)
        {
            // A position whose first letter is in no section falls back to section 0.
            int section = 0;
            for (int i = 0; i < mSections.Count; i++)
            {
                if (mSections[i] == mItems[position].Text.Substring(0, 1))
                {
                    section = i;
                    break;
                }
            }
            return section;
        }

        /// <summary> Gets the sections. </summary>
        ///
        /// <returns> An array of java. lang. object. </returns>
        public Java.Lang.Object[] GetSections()
        {
            Java.Lang.Object[] result = new Java.Lang.Object[mSections.Count];
            for (int i = 0; i < mSections.Count; i++)
            {
                result[i] = mSections[i];
            }
            return result;
        }

        /// <summary> Sets a picked. </summary>
        ///
        /// <param name="picked"> The picked. </param>
        public void SetPicked(string picked)
        {
            mPicked = picked;
		}

        /// <summary> Sets pop and all. </summary>
        ///
        /// <param name="pop">  The pop. </param>
        /// <param name="all">  All. </param>
        public void SetPopAndAll(List<TableDataHolder> pop, List<TableDataHolder> all)
        {
            mItems = new List<TableDataHolder>(pop);
            mItems.AddRange(all);
            mSections.Clear();

            // The empty first section stands for the leading popular block, so section indexes for
            // the letters of all start at 1.
            mSections.Add("");

            // Sections come only from all, not from pop, and are appended in order of first
            // appearance.
            foreach (TableDataHolder t in all)
            {
                string section = t.Text.Substring(0, 1);
                if (!mSections.Contains(section))
                {
                    mSections.Add(section);
                }
            }
        }

        /// <summary> Sets a list. </summary>
        ///
        /// <param name="list"> The list. </param>
        public void SetList(List<TableDataHolder> list)
        {
            // The list is kept by reference, and the sections are made again from it.
            mItems = list;
            mSections.Clear();

            foreach (TableDataHolder t in mItems)
            {
                string section = t.Text.Substring(0, 1);
                if (!mSections.Contains(section))
                {
                    mSections.Add(section);
                }
            }
        }

        /// <summary> Gets the item identifier. </summary>
        ///
        /// <param name="position"> The position. </param>
        ///
        /// <returns> The item identifier. </returns>
        public override long GetItemId(int position) => position;

        /// <summary> Gets a view. </summary>
        ///
        /// <param name="position">     The position. </param>
        /// <param name="convertView">  The convert view. </param>
        /// <param name="parent">       The parent. </param>
        ///
        /// <returns> The view. </returns>
        public override View GetView(int position, View convertView, ViewGroup parent)
		{
			ViewHolder holder;

			if (convertView == null)
			{
				convertView = mInflater.Inflate(Resource.Layout.simple_select_custom_item, parent, false);
				holder = new ViewHolder
				{
					Text = convertView.FindViewById<MyTextView>(Resource.Id.text),
                    Number = convertView.FindViewById<MyEditText>(Resource.Id.number),
				};

				convertView.SetTag(Resource.Layout.simple_select_custom_item, holder);
			}
			else
			{
				holder = (ViewHolder)convertView.GetTag(Resource.Layout.simple_select_custom_item);
			}

            TableDataHolder item = mItems.ElementAt(position);

            holder.Text.Text = item.Text;
            // The count shows only when the adapter was built to show counts and the count is
            // above zero; otherwise the field is blanked so a recycled row does not keep an old
            // number.
            holder.Number.Text = mShowNumberOfAds ? item.NumberOfAds > 0 ? string.Format("{0}", item.NumberOfAds) : string.Empty : string.Empty;

            // An item counts as picked if the picked value equals its text, its description or its
            // id as text.
            if (mPicked != null && (item.Text == mPicked ||
                                    item.Description == mPicked ||
                                    item.Id.ToString() == mPicked))
            {
                convertView.SetBackgroundColor(Color.ParseColor("#007aa8"));
                holder.Text.SetTextColor(Color.ParseColor("#ffffff"));
                holder.Number.SetTextColor(Color.ParseColor("#ffffff"));
            }
            else if (item.Text == "Alle")
            {
                convertView.SetBackgroundColor(Color.ParseColor("#007aa8"));
                holder.Text.SetTextColor(Color.ParseColor("#ffffff"));
                holder.Number.SetTextColor(Color.ParseColor("#ffffff"));
            }
            else
            {
                // Unpicked rows reset colours because recycled rows may carry a previous
                // highlight.
                convertView.SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                holder.Text.SetTextColor(Color.ParseColor("#212121"));
                holder.Number.SetTextColor(Color.ParseColor("#6d6d6d"));
            }
            // This repeats the highlight for "Alle" when a non-empty, non-"0" value is picked; the
            // earlier branch already sets the same colours.
            if (mPicked != null && mPicked != "0" && mPicked != "" && item.Text == "Alle")
            {
                convertView.SetBackgroundColor(Color.ParseColor("#007aa8"));
                holder.Text.SetTextColor(Color.ParseColor("#ffffff"));
                holder.Number.SetTextColor(Color.ParseColor("#ffffff"));
            }

            return convertView;
		}

        /// <summary> A view holder. </summary>
		class ViewHolder : Java.Lang.Object
        {
            /// <summary> The text. </summary>
            public MyTextView Text;
            /// <summary> The number. </summary>
			public MyEditText Number;
		}
	}
}
