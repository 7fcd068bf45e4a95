/*
 * Supplies the option lists and Danish texts for the search screen. It covers a simple mode (brand
 * and model) and an extended mode with price, year, kilometers, engine size, horsepower, dealer
 * type, fee, period, color and region. Each list is a property whose getter builds a new
 * List<string> on every read, so callers can change what they get without affecting later reads.
 * Range filters come in pairs: a From list that starts at zero or at the current year, and a To
 * list whose steps differ at the low end. Except for years, each To list ends with an open-ended
 * entry.
 */
using System;
using System.Collections.Generic;
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;
using Lib.ViewModels;

namespace Lib.ViewModels.Menu
{
    /// <summary>
    /// Viewmodel for the Search view
    /// </summary>
    public class Search : BaseModel
	{
        /// <summary>
        /// Thirty-three price steps starting at 0 kr.: 5.000 apart up to 50.000, 10.000 apart up to
        /// 200.000, 25.000 apart up to 300.000, then 350.000, 400.000 and 500.000. Entries are
        /// display strings with a dot as the thousands separator, not numbers.
        /// </summary>
        public List<string> PriceFromList
        {
            get
            {
                var list = new List<string>();
                list.Add("0 kr.");
                list.Add("5.000 kr.");
                list.Add("10.000 kr.");
                list.Add("15.000 kr.");
                list.Add("20.000 kr.");
                list.Add("25.000 kr.");
                list.Add("30.000 kr.");
                list.Add("35.000 kr");
                list.Add("40.000 kr.");
                list.Add("45.000 kr.");
                list.Add("50.000 kr.");
                list.Add("60.000 kr.");
                list.Add("70.000 kr.");
                list.Add("80.000 kr.");
                list.Add("90.000 kr.");
                list.Add("100.000 kr.");
                list.Add("110.000 kr.");
                list.Add("120.000 kr.");
                list.Add("130.000 kr.");
                list.Add("140.000 kr.");
                list.Add("150.000 kr.");
                list.Add("160.000 kr.");
                list.Add("170.000 kr.");
                list.Add("180.000 kr.");
                list.Add("190.000 kr.");
                list.Add("200.000 kr.");
                list.Add("225.000 kr.");
                list.Add("250.000 kr.");
                list.Add("275.000 kr.");
                list.Add("300.000 kr.");
                list.Add("350.000 kr.");
                list.Add("400.000 kr.");
                list.Add("500.000 kr.");
                return list;
            }
        }

        /// <summary>
        /// Uses the same steps as PriceFromList without the 0 kr. entry, followed by the open-ended
        /// "&gt;999.999", which has no currency suffix. That also makes thirty-three entries.
        /// </summary>
        public List<string> PriceToList
        {
            get
            {

                var list = new List<string>();
                list.Add("5.000 kr.");
                list.Add("10.000 kr.");
                list.Add("15.000 kr.");
                list.Add("20.000 kr.");
                list.Add("25.000 kr.");
                list.Add("30.000 kr.");
                list.Add("35.000 kr");
                list.Add("40.000 kr.");
                list.Add("45.000 kr.");
                list.Add("50.000 kr.");
                list.Add("60.000 kr.");
                list.Add("70.000 kr.");
                list.Add("80.000 kr.");
                list.Add("90.000 kr.");
                list.Add("100.000 kr.");
                list.Add("110.000 kr.");
                list.Add("120.000 kr.");
                list.Add("130.000 kr.");
                list.Add("140.000 kr.");
                list.Add("150.000 kr.");
                list.Add("160.000 kr.");
                list.Add("170.000 kr.");
                list.Add("180.000 kr.");
                list.Add("190.000 kr.");
                list.Add("200.000 kr.");
                list.Add("225.000 kr.");
                list.Add("250.000 kr.");
                list.Add("275.000 kr.");
                list.Add("300.000 kr.");
                list.Add("350.000 kr.");
                list.Add("400.000 kr.");
                list.Add("500.000 kr.");
                list.Add(">999.999");
                return list;
            }
        }

        /// <summary>
        /// Lists model years newest first. It is recomputed from DateTime.Today on each read, so
        /// the list shifts when the local date enters a new year.
        /// </summary>
        public List<string> YearFromList
        {
            get
            {
                var list = new List<string>();
                var now = DateTime.Today;
                // The loop steps i from 0 down to -100, which is 101 iterations. With current year
                // Y it yields Y, Y-1 and so on, but the check keeps only years above 1980. The
                // last numeric entry is therefore 1981, and 1980 itself never appears as a number.
                for (int i = 0; i > -101; i--) //fra nu -100år
                {
                    var year = now.AddYears(i).Year;
                    if (year > 1980)
                    {
                        list.Add(year.ToString());
                    }
                }
                // A single "<1980" entry always ends the list, added after the loop whatever the
                // current year.
                list.Add("<1980");
                return list;
            }
        }

        /// <summary>
        /// Like YearFromList but without the "&lt;1980" tail, so an upper bound can only be a year
        /// above 1980.
        /// </summary>
        public List<string> YearToList
        {
            get
            {
                var list = new List<string>();
                var now = DateTime.Today;
                // Starting at i = 1 puts next year first. For current year Y the list runs Y+1, Y,
                // ... 1981, one entry longer than the numeric part of YearFromList.
                for (int i = 1; i > -101; i--) //fra nu -100år
                {
                    var year = now.AddYears(i).Year;
                    if (year > 1980) {
                        list.Add(year.ToString());
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Kilometer lower bounds as plain strings with a dot thousands separator, from 0 to 75.000
        /// in uneven steps.
        /// </summary>
        public List<string> DistanceFromList
        {
            get
            {
                var list = new List<string>();
                list.Add("0");
                list.Add("5.000");
                list.Add("10.000");
                list.Add("15.000");
                list.Add("20.000");
                list.Add("30.000");
                list.Add("40.000");
                list.Add("50.000");
                list.Add("75.000");
                return list;
            }
        }

        /// <summary>
        /// Upper bounds drop the 0 and end with the open-ended "&gt; 99.999".
        /// </summary>
        public List<string> DistanceToList
        {
            get
            {
                var list = new List<string>();
                list.Add("5.000");
                list.Add("10.000");
                list.Add("15.000");
                list.Add("20.000");
                list.Add("30.000");
                list.Add("40.000");
                list.Add("50.000");
                list.Add("75.000");
                list.Add("> 99.999");
                return list;
            }
        }

        /// <summary>
        /// Engine-size lower bounds: 0, 50 and 125, then 250 to 900 in steps of 50, then 1000 to
        /// 2000 in steps of 100, for 28 entries in all.
        /// </summary>
        public List<string> CCMFromList
        {
            get
            {
                var list = new List<string>();
                list.Add("0");
                list.Add("50");
                list.Add("125");
                list.Add("250");
                list.Add("300");
                list.Add("350");
                list.Add("400");
                list.Add("450");
                list.Add("500");
                list.Add("550");
                list.Add("600");
                list.Add("650");
                list.Add("700");
                list.Add("750");
                list.Add("800");
                list.Add("850");
                list.Add("900");
                list.Add("1000");
                list.Add("1100");
                list.Add("1200");
                list.Add("1300");
                list.Add("1400");
                list.Add("1500");
                list.Add("1600");
                list.Add("1700");
                list.Add("1800");
                list.Add("1900");
                list.Add("2000");
                return list;
            }
        }

        /// <summary>
        /// Uses the same steps without 0, plus a closing "&gt; 9999" entry, again 28 entries.
        /// </summary>
        public List<string> CCMToList
        {
            get
            {
                var list = new List<string>();
                list.Add("50");
                list.Add("125");
                list.Add("250");
                list.Add("300");
                list.Add("350");
                list.Add("400");
                list.Add("450");
                list.Add("500");
                list.Add("550");
                list.Add("600");
                list.Add("650");
                list.Add("700");
                list.Add("750");
                list.Add("800");
                list.Add("850");
                list.Add("900");
                list.Add("1000");
                list.Add("1100");
                list.Add("1200");
                list.Add("1300");
                list.Add("1400");
                list.Add("1500");
                list.Add("1600");
                list.Add("1700");
                list.Add("1800");
                list.Add("1900");
                list.Add("2000");
                list.Add("> 9999");
                return list;
            }
        }

        /// <summary>
        /// Horsepower lower bounds, each shown with its kilowatt figure in brackets, for example
        /// "100 HK (74 KW)". Steps are 10 apart up to 100 HK, then 25 apart up to 200 HK.
        /// </summary>
        public List<string> HorsePowerFromList
        {
            get
            {
                var list = new List<string>();
                list.Add("0 HK (0 KW)");
                list.Add("10 HK (7 KW)");
                list.Add("20 HK (15 KW)");
                list.Add("30 HK (22 KW)");
                list.Add("40 HK (29 KW)");
                list.Add("50 HK (37 KW)");
                list.Add("60 HK (44 KW)");
                list.Add("70 HK (51 KW)");
                list.Add("80 HK (59 KW)");
                list.Add("90 HK (66 KW)");
                list.Add("100 HK (74 KW)");
                list.Add("125 HK (92 KW)");
                list.Add("150 HK (110 KW)");
                list.Add("175 HK (129 KW)");
                list.Add("200 HK (147 KW)");
                return list;
            }
        }

        /// <summary>
        /// Upper bounds use their own steps (15, 35 and 48 HK at the low end) instead of mirroring
        /// HorsePowerFromList. A From entry and a To entry at the same position therefore need not
        /// match in value.
        /// </summary>
        public List<string> HorsePowerToList
        {
            get
            {
                var list = new List<string>();
                list.Add("15 HK (11 KW)");
                list.Add("35 HK (26 KW)");
                list.Add("48 HK (35 KW)");
                list.Add("60 HK (44 KW)");
                list.Add("70 HK (51 KW)");
                list.Add("80 HK (59 KW)");
                list.Add("90 HK (66 KW)");
                list.Add("100 HK (74 KW)");
                list.Add("125 HK (92 KW)");
                list.Add("150 HK (110 KW)");
                list.Add("175 HK (129 KW)");
                list.Add("200 HK (147 KW)");
                list.Add("250 HK (184 KW)");
                list.Add("> 250");
                return list;
            }
        }

        /// <summary>
        /// Three dealer-type choices: all, private sellers or dealers.
        /// </summary>
        public List<string> DealerTypes
        {
            get
            {
                var list = new List<string>();
                list.Add("Alle");
                list.Add("Private");
                list.Add("Forhandlere");
                return list;
            }
        }

        /// <summary>
        /// Holds the same three entries, in the same order, as FeeList in the SearchFilters
        /// viewmodel; a change to one is not reflected in the other.
        /// </summary>
        public List<string> FeeList
        {
            get
            {
                var list = new List<string>();
                list.Add("Med/uden afgift");
                list.Add("Med afgift");
                list.Add("Uden afgift");
                return list;
            }
        }

        /// <summary>
        /// Matches PeriodList in SearchFilters entry for entry in the same way.
        /// </summary>
        public List<string> PeriodList
        {
            get
            {
                var list = new List<string>();
                list.Add("Alle dage");
                list.Add("Seneste 24 timer");
                list.Add("Seneste 2 dage");
                list.Add("Seneste 3 dage");
                list.Add("Seneste 7 dage");
                list.Add("Seneste 14 dage");
                list.Add("Seneste 30 dage");
                return list;
            }
        }

        /// <summary>
        /// Screen title, analytics key, and the category and action for a search event.
        /// </summary>
        public readonly string Title = "PRITATIA";
        public readonly string AnalyticsKey = "Søg";
        public readonly string AnalyticsCategory = "Søg";
        public readonly string AnalyticsActionSearch = "Søgning";

		//Common
		public readonly string DefaultHint = "Alle";

		//Simple + Extended
		public readonly string Brand = "Mærke:";
		public readonly string Model = "Model:";

		//Extended

		public readonly string Kind = "Type:";
		public readonly string Price = "Pris:";
		public readonly string Year = "Årgang:";
		public readonly string Distance = "Kilometer:";
		public readonly string CCM = "Motorstørrelse:";
		public readonly string HorsePower = "Hestekræfter:";
		public readonly string DealerType = "Forhandlertype:";
		public readonly string Text = "Søgeord:";
		public readonly string Proceed = "Søg";
		public readonly string Variant = "Variant: ";
		public readonly string Fee = "Afgift:";
		public readonly string Period = "Periode:";
		public readonly string Color = "Farve";
		public readonly string Region = "Søg lokalt";
		//extended hints
		public readonly string TextHint = "Fritekst";
		public readonly string FeeHint = "Med/uden afgift";
		public readonly string PeriodHint = "Alle dage";
        public readonly string ColorHint = "Alle farver";
        public readonly string RegionHint = "Hele danmark";
        /// <summary>
        /// Choose-prefixed texts, one for each list above: period, fee, dealer type, horsepower,
        /// engine size, kilometers, year and price.
        /// </summary>
        public readonly string ChoosePeriod = "Vælg periode";
        public readonly string ChooseFee = "Vælg med/uden afgift";
        public readonly string ChooseDealer = "Vælg forhandlertype";
        public readonly string ChooseHorsePower = "Vælg hestekræfter";
        public readonly string ChooseCCM = "Vælg motorstørrelse";
        public readonly string ChooseDistance = "Vælg kilometer";
        public readonly string ChooseYear = "Vælg årgang";
        public readonly string ChoosePrice = "Vælg pris";

        //Control
        public readonly string Extended = "Udvidet søgning";
		/// <summary>
		/// Pairs with Extended above as the labels for switching between the two search modes.
		/// </summary>
		public readonly string Simple = "Simpel søgning";

        /// <summary>
        /// Title and message for a search that finds no ads.
        /// </summary>
        public readonly string SearchError = "0 resultater";
        public readonly string SearchErrorMessage = "Kunne ikke finde annoncer der matcher dine søgekriterier";

        /// <summary>
        /// Title and message shown when the connection is offline.
        /// </summary>
        public readonly string NoInternetTitle = "Ingen internet!";
        public readonly string NoInternetMessage = "Internetforbindelsen synes at være offline";
    }
}
