/*
 * Binds a list of slide menu models to rows of a slide menu list view. SetList or a constructor
 * supplies the list, and GetView builds each row from it. Each row is inflated once, and its child
 * views are cached in a holder stored on the row's tag so recycled rows skip the lookups. A row's
 * background follows the item's Selected flag, its icon follows its Type, and Create rows get
 * their own strip background and title color.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using CYNOVIA.Models;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;

namespace CYNOVIA.Adapters
{
	public class SlideMenuAdapter : BaseAdapter<SlideMenuModel>
	{
		readonly Context mContext;
		readonly LayoutInflater mInflater;
		/// <summary>
		/// Held by reference, never copied, so changes a caller makes to this list are what the
		/// adapter shows.
		/// </summary>
		List<SlideMenuModel> mItems;

		public override int Count => mItems.Count();

		public override SlideMenuModel this[int index] => mItems[index];

		/// <summary>
		/// Starts with an empty list, so Count is 0 until SetList is called.
		/// </summary>
		public SlideMenuAdapter(Context context)
			: this(context, new List<SlideMenuModel>())
		{ }

		/// <summary>
		/// Lets the Android runtime wrap an existing Java object; this path sets none of the
		/// fields.
		/// </summary>
		public SlideMenuAdapter(IntPtr reference, JniHandleOwnership ownership)
			: base(reference, ownership)
		{ }

		/// <summary>
		/// The list is stored as given; unlike SetList, a null here is not replaced by an empty
		/// list.
		/// </summary>
		public SlideMenuAdapter(Context context, List<SlideMenuModel> items)
		{
			mContext = context;
			mItems = items;
			mInflater = (LayoutInflater)mContext.GetSystemService(Context.LayoutInflaterService);
		}

		public void SetList(List<SlideMenuModel> items)
		{
			// A null argument becomes an empty list, so Count and GetView never see null.
			// NotifyDataSetChanged then tells the list view to redraw its rows.
			mItems = items != null ? items : new List<SlideMenuModel>();
			NotifyDataSetChanged();
		}

		/// <summary>
		/// The id is just the position, so the same item can get a different id after SetList
		/// reorders the list.
		/// </summary>
		public override long GetItemId(int position) => position;

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			ViewHolder holder;

			// A null convertView means there is no row to recycle, so a new row is inflated and
			// its holder is built.
			if (convertView == null)
			{
				convertView = mInflater.Inflate(Resource.Layout.slide_menu_item, parent, false);
				holder = new ViewHolder();
                holder.YellowBackground = convertView.FindViewById<LinearLayout>(Resource.Id.YellowBackground);
                holder.Wrapper = convertView.FindViewById<LinearLayout>(Resource.Id.slideMenuCell);
				holder.Title = convertView.FindViewById<TextView>(Resource.Id.title);
				holder.Icon = convertView.FindViewById<ImageView>(Resource.Id.icon);

				// The tag is keyed by the layout resource id, and the GetTag call below must use
				// the same key to get the holder back.
				convertView.SetTag(Resource.Layout.slide_menu_item, holder);
			}
			else
			{
				holder = (ViewHolder)convertView.GetTag(Resource.Layout.slide_menu_item);
			}

			SlideMenuModel item = mItems[position];

			// Recycled rows keep their old background and icon, so every path below sets both
			// again.
			if (item.Selected)
			{
				holder.Wrapper.SetBackgroundResource(Resource.Drawable.SlideMenuCellSelected);
                holder.Title.SetTextColor(mContext.Resources.GetColor(Resource.Color.blue_main));

				// A Type with no case here leaves the icon the recycled row already had.
				switch (item.Type)
				{
					case SlideMenuModel.SlideMenuType.Search:
						holder.Icon.SetImageResource(Resource.Drawable.search_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.Create:
                        holder.Icon.SetImageResource(Resource.Drawable.create_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.Favorites:
                        holder.Icon.SetImageResource(Resource.Drawable.my_favorites_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.MyAds:
                        holder.Icon.SetImageResource(Resource.Drawable.my_ads_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.Terms:
						holder.Icon.SetImageResource(Resource.Drawable.terms);
						break;
					case SlideMenuModel.SlideMenuType.Agreement:
						holder.Icon.SetImageResource(Resource.Drawable.terms);
						break;
					case SlideMenuModel.SlideMenuType.About:
						holder.Icon.SetImageResource(Resource.Drawable.about_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.SendIdea:
						holder.Icon.SetImageResource(Resource.Drawable.send_idea_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.SendComplain:
						holder.Icon.SetImageResource(Resource.Drawable.send_complain_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.Logout:
                        holder.Icon.SetImageResource(Resource.Drawable.logout_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.LogIn:
                        holder.Icon.SetImageResource(Resource.Drawable.login_icon_selected);
						break;
				}
			}
			else
			{
				holder.Wrapper.SetBackgroundResource(Resource.Drawable.SlideMenuCell);
				holder.Title.SetTextColor(mContext.Resources.GetColor(Resource.Color.blue_main));

				switch (item.Type)
				{
					case SlideMenuModel.SlideMenuType.Search:
                        holder.Icon.SetImageResource(Resource.Drawable.search_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.Create:
                        holder.Icon.SetImageResource(Resource.Drawable.create_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.Favorites:
                        holder.Icon.SetImageResource(Resource.Drawable.my_favorites_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.MyAds:
                        holder.Icon.SetImageResource(Resource.Drawable.my_ads_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.Terms:
						holder.Icon.SetImageResource(Resource.Drawable.terms);
						break;
					case SlideMenuModel.SlideMenuType.Agreement:
						holder.Icon.SetImageResource(Resource.Drawable.terms);
						break;
					case SlideMenuModel.SlideMenuType.About:
						holder.Icon.SetImageResource(Resource.Drawable.about_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.SendIdea:
						holder.Icon.SetImageResource(Resource.Drawable.send_idea_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.SendComplain:
						holder.Icon.SetImageResource(Resource.Drawable.send_complain_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.Logout:
                        holder.Icon.SetImageResource(Resource.Drawable.logout_icon_selected);
						break;
					case SlideMenuModel.SlideMenuType.LogIn:
                        holder.Icon.SetImageResource(Resource.Drawable.login_icon_selected);
						break;
				}
			}

            // This runs after the Selected branches, so a Create row's white_flash title color
            // replaces the blue_main set above. The else branch resets the strip background so a
            // recycled Create row does not keep the green one.
            if (item.Type == SlideMenuModel.SlideMenuType.Create)
			{
                holder.YellowBackground.SetBackgroundResource(Resource.Drawable.green_top_list_background);
				holder.Title.SetTextColor(mContext.Resources.GetColor(Resource.Color.white_flash));
			}
            else
			{
                holder.YellowBackground.SetBackgroundResource(Resource.Drawable.white_stripe_item_list);
			}

			holder.Title.Text = item.Title;

			return convertView;
		}

		/// <summary>
		/// Derives from Java.Lang.Object because View.SetTag stores only Java objects.
		/// </summary>
		class ViewHolder : Java.Lang.Object
		{
			public LinearLayout YellowBackground;
			public LinearLayout Wrapper;
			public TextView Title;
			public ImageView Icon;
		}
	}
}
