/*
 * Supplies the Danish title, analytics key and empty-list text for the favourites screen.
 */
namespace Lib.ViewModels.Menu
{
    public class Favorite : BaseModel
    {
        public Favorite() : base() { }

        public readonly string Title = "Favoritter";
        public readonly string AnalyticsKey = "Favoritter";
        public readonly string EmptyList = "Ingen favoritter";
    }
}
