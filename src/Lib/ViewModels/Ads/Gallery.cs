/*
 * Holds the title, analytics key and a navigation label for the single-image screen. Its empty
 * constructor adds nothing beyond the field initializers.
 */
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Ads
{
	/// <summary>
	/// Viewmodel for the Gallery view
	/// </summary>
	public class Gallery : BaseModel
	{
        public readonly string Title = "Dit billede";
        public readonly string AnalyticsKey = "Dit billede";
        public readonly string MyAds = "Mine annoncer";

        public Gallery()
        {
            
        }
    }
}
