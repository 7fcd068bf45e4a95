/*
 * Holds the Danish texts for choosing an ad's lifetime and visibility before moving on. It
 * includes the label and explanation for automatic renewal, which tells the user that the card is
 * charged again at each renewal.
 */
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Ads
{
	/// <summary>
	/// Viewmodel for the PaymentSelection view
	/// </summary>
	public class PaymentSelection : BaseModel
	{
        public readonly string Title = "Synlighed og levetid";
		public readonly string Paragraph = "Vælg levetid og grad af synlighed, herefter klik videre.";
        public readonly string AutomaticSubscription = "Automatisk fornyelse af annonce";
        public readonly string SubscriptionDetail = "Fornyelse sker automatisk ved udløbet af den periode, der fremgår ovenfor og betaling vil på ny blive trukket fra dit kort hver gang fornyelse sker.";
        public readonly string Proceed = "Videre";
    }
}
