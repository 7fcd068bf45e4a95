/*
 * Holds one slide-menu entry as a fixed value: the constructor sets its kind, title, icon and
 * selection once, and the private setters keep them unchanged afterward.
 */
namespace CYNOVIA.Models
{
    /// <summary>
    /// One entry of the slide menu. Selected marks the entry of the current screen.
    /// </summary>
    public class SlideMenuModel
    {
        public enum SlideMenuType
        {
            Search,
            Create,
            Favorites,
            MyAds,
            Terms,
            Agreement,
            About,
            SendIdea,
            SendComplain,
            Logout,
            LogIn
        }

        public SlideMenuModel(SlideMenuType type, string title, int icon, bool selected)
        {
            Type = type;
            Title = title;
            Icon = icon;
            Selected = selected;
        }

        public SlideMenuType Type { get; private set; }

        public string Title { get; private set; }

        public int Icon { get; private set; }

        /// <summary>
        /// Selected cannot change after construction, so marking a different entry as current means
        /// building new models.
        /// </summary>
        public bool Selected { get; private set; }
    }
}
