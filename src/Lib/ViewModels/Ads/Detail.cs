/*
 * Supplies the Danish texts for the ad detail screen, analytics category and action names, and two
 * small helpers: one formats a registration year and month, and one reads the current user. All
 * text fields are readonly and set by initializers, so every instance holds the same strings.
 * GetRegistrationFormat falls back to the NA field when no year is known.
 */
using System;
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Ads
{
	/// <summary>
	/// Viewmodel for the Detail view
	/// </summary>
	public class Detail : BaseModel
	{
        /// <summary>
        /// Builds the registration text from year and month, treating zero or negative values as
        /// unknown. Example: (2015, 3) gives "2015/3" with no zero padding, (2015, 0) gives "2015",
        /// and (0, 3) gives NA, because a month without a year is dropped.
        /// </summary>
        public string GetRegistrationFormat(int RegYear, int RegMonth)
        {
            if (RegYear > 0 && RegMonth > 0)
            {
                return string.Format("{0}/{1}", RegYear, RegMonth);
            }
            else if (RegYear > 0)
            {
                return RegYear.ToString();
            }
            return NA;
        }

        /// <summary>
        /// Reads Helper.Current.CurrentUser on every access without caching, so the result follows
        /// whatever that object holds at the moment of the read.
        /// </summary>
        public User GetUser
        {
            get
            {
                return Helper.Current.CurrentUser;
            }
        }

        //analytics
        public readonly string AnalyticsKey = "AnnonceVisning";
        /// <summary>
        /// Analytics category, plus one action name each for open, call, favorite, share, message,
        /// route and dealer ads.
        /// </summary>
        public readonly string AnalyticsCategory = "Annoncevisning";
        public readonly string AnalyticsActionOpen = "Visning";
        public readonly string AnalyticsActionCall = "Opkald";
        public readonly string AnalyticsActionFavorite = "Favorit";
        public readonly string AnalyticsActionShare = "Del";
        public readonly string AnalyticsActionMessage = "Besked";
        public readonly string AnalyticsActionRoute = "Rutevejledning";
        public readonly string AnalyticsActionDealerAds = "Forhandler annoncer";

        public readonly string NeverExpires = "Udløber aldrig";
        public readonly string ReSubs = "Fornyer:";
        public readonly string Expires = "Udløber:";
        public readonly string Edit = "Rediger";
        public readonly string Delete = "Slet annonce";
        public readonly string Farovite = "Favorit";
        public readonly string UpdatingFarovite = "Opdatere dine favoritter";
        public readonly string Share = "Del";
        public readonly string ShareAd = "Del annonce";
        public readonly string Call = "Ring";
        public readonly string Message = "Besked";
        public readonly string Facebook = "Facebook";
        public readonly string Copy = "Kopier link";
        public readonly string Email = "Email";
        public readonly string SMS = "SMS";
        /// <summary>
        /// ShareText ends in a space, so anything appended after it stays separated.
        /// </summary>
        public readonly string ShareText = "Jeg fandt denne hos PRITATIA ";
        public readonly string Price = "Pris: ";
        public readonly string NewPrice = "Nypris: ";
        public readonly string Year = "Årgang: ";
        public readonly string ProductionYear = "Prod. år: ";
        public readonly string Brand = "Mærke: ";
        public readonly string Model = "Model: ";
        public readonly string ModelYear = "Modelår: ";
        public readonly string Kind = "Type: ";
        public readonly string Variant = "Variant: ";
        public readonly string Color = "Farve: ";
        public readonly string Distance = "Kilometer: ";
        public readonly string CCM = "Motorstørrelse: ";
        public readonly string TopSpeed = "Topfart: ";
        public readonly string Accelleration = "0-100 km/t: ";
        public readonly string HorsePower = "Hestekræfter: ";
        public readonly string FuelEfficiency = "Benzinøkonomi: ";
        public readonly string RegistrationDate = "1. Indreg.: ";
        public readonly string ServiceBook = "Er servicebogen udfyldt: ";

        //annonce
        public readonly string Accessories = "Udstyr og beskrivelse";
        public readonly string ContactInfo = "Kontaktoplysninger";
        public readonly string ViewsLabel = "Antal visninger:";
        public readonly string Views = "visninger";
        public readonly string LastView = "Senest vist: ";
        public readonly string Route = "Få rutevejledning";
        public readonly string DealerAds = "Vis forhandlerens annoncer";

        //deletion of ad
        public readonly string DeleteSure = "Er du sikker på at du ønsker at slette annoncen?";
        public readonly string Deleting = "Sletter";
        public readonly string AdWasDeleted = "Annoncen er nu slettet";
        public readonly string GettingDealerAds = "Henter tilbud";

        /// <summary>
        /// Placeholder returned when no registration year exists. Field initializers run before any
        /// method can be called, so GetRegistrationFormat can use it even though it is declared
        /// last.
        /// </summary>
        public readonly string NA = "-";
	}
}
