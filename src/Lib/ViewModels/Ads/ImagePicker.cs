/*
 * Provides the Danish texts for choosing ad images: the screen title, analytics key, close and
 * save labels, and the question offering a new photo or one from the album. A second group labels
 * the photo picker controller's own title and buttons.
 */
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Ads
{
	/// <summary>
	/// Viewmodel for the ImagePicker view
	/// </summary>
	public class ImagePicker : BaseModel
	{
        public readonly string Title = "Vælg billeder";
        public readonly string AnalyticsKey = "Vælg billeder";

        public readonly string Close = "Luk";
        public readonly string Save = "Gem";
        public readonly string New = "Tag nyt";
        public readonly string FromAlbum = "Vælg fra album";
        public readonly string Question = "Vil du tage et nyt billede eller vælge et fra dit fotoalbum?";

        //photopicker controller
        public readonly string Picker = "Billeder";
        public readonly string Cancel = "Annuller";
        public readonly string Done = "Færdig";

    }
}
