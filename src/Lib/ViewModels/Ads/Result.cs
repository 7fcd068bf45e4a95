/*
 * Provides the sort options and the status texts for the search results screen.
 */
using System.Collections.Generic;
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Ads
{
	/// <summary>
	/// Viewmodel for the Result view
	/// </summary>
	public class Result : BaseModel
	{
        /// <summary>
        /// Returns a new list of twelve sort labels on every call, in ascending and descending
        /// pairs for brand/model, creation date, price, year, kilometers and engine size. Because a
        /// fresh list is built each time, a caller can change it without affecting later calls.
        /// </summary>
        public List<string> GetSortTypes()
        {
            var list = new List<string>();
            list.Add("Mærker/Model - Stigende");
            list.Add("Mærker/Model - Faldende");
            list.Add("Oprettelsesdato - Ældste");
            list.Add("Oprettelsesdato - Nyeste");
            list.Add("Pris - Billigste");
            list.Add("Pris - Dyreste");
            list.Add("Årgang - Ældste");
            list.Add("Årgang - Nyeste");
            list.Add("Kilometer - Færrest");
            list.Add("Kilometer - Flest");
            list.Add("Motorstørrelse - Mindst");
            list.Add("Motorstørrelse - Størst");
            return list;
        }

        public readonly string Title = "Søgeresultater";
        public readonly string AnalyticsKey = "Søgeresultater";
        public readonly string ChooseSort = "Vælg sortering";
        public readonly string Searching = "Søger";

    }
}
