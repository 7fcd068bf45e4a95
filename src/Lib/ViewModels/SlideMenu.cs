/*
 * Supplies the Danish captions for the side menu entries and inherits the shared dialog text from
 * BaseModel.
 */
namespace Lib.ViewModels
{
    /// <summary>
    /// SlideMenu.
    /// </summary>
    public class SlideMenu : BaseModel
    {
        public SlideMenu() : base() { }

        /// <summary>
        /// Newest holds the caption for the ads list entry, which is a different text from what the
        /// field name says.
        /// </summary>
        public readonly string Newest = "Annoncer";
        public readonly string Search = "Søg";
        public readonly string Favorites = "Favoritter";
        public readonly string MyAds = "Mine annoncer";
        public readonly string CreateAd = "Sælg din MC";
        public readonly string Terms = "Betingelser";
        public readonly string Agreement = "Samtykke";
        public readonly string About = "Om app'en";
        public readonly string SendIdea = "Send en idé";
        public readonly string SendComplain = "Rapporter en fejl";
        /// <summary>
        /// Separate log-out and log-in captions are both kept; nothing here chooses between them.
        /// </summary>
        public readonly string Logout = "Log ud";
        public readonly string LogIn = "Log ind";
    }
}
