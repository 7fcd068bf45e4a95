/*
 * Holds the fixed Danish texts for the screen shown after an ad is created: a title, an analytics
 * key, two navigation labels and a paragraph whose embedded \n\n pairs split it into three blocks.
 */
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Ads
{
	/// <summary>
	/// Viewmodel for the Completed view
	/// </summary>
	public class Completed : BaseModel
	{
        public readonly string Title = "Annonce oprettet";
        public readonly string AnalyticsKey = "Annonce oprettet";

        public readonly string MyAds = "Mine annoncer";
        public readonly string CreateAd = "Ny annonce";
        public readonly string Paragraph = "Din annonce er nu oprettet.\n\nHvis du ønsker at stoppe annonceringen, så du kan slette annoncen under \"Mine annoncer\".\n\nDu kan ændre annoncen under \"Mine annoncer\" i menu'en.";

    }
}
