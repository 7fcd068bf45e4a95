/*
 * Offers the title and two option lists for the extended search filter screen. Both lists carry
 * the same entries as FeeList and PeriodList in the Search viewmodel.
 */
using System.Collections.Generic;
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Ads
{
	/// <summary>
	/// Viewmodel for the SearchFilters view
	/// </summary>
	public class SearchFilters : BaseModel
	{
		public readonly string Title = "Udvidet søgning";

        /// <summary>
        /// Each get builds a new three-item list; the first item covers both with and without fee.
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
        /// Seven period choices: all days, then windows running from the last 24 hours up to the
        /// last 30 days. The list is rebuilt on every read.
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
    }
}
