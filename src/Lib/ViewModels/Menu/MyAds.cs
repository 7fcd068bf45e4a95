/*
 * Supplies the Danish text for the user's own ads screen, including the sort prompt and the sort
 * captions.
 */
using System;
using System.Collections.Generic;

namespace Lib.ViewModels.Menu
{
    public class MyAds : BaseModel
    {
        public MyAds() : base() { }

        public readonly string Title = "Mine annoncer";
        public readonly string AnalyticsKey = "Mine annoncer";
        public readonly string EmptyList = "Ingen annoncer";
        public readonly string EmptyListButton = "Sælg din MC";
        public readonly string ChooseSort="Vælg sortering";

        /// <summary>
        /// Builds a new list on every call, with twelve captions in a fixed order: six fields, each
        /// listed in one direction and then the other. Index 0 and 1 are brand/model and index 10
        /// and 11 are engine size, so code that maps a picked index must keep this order.
        /// </summary>
        public List<String> GetSortTypes()
        {
            var types = new List<String>();
            types.Add("Mærker/Model - Stigende");
            types.Add("Mærker/Model - Faldende");
            types.Add("Oprettelsesdato - Ældste");
            types.Add("Oprettelsesdato - Nyeste");
            types.Add("Pris - Billigste");
            types.Add("Pris - Dyreste");
            types.Add("Årgang - Ældste");
            types.Add("Årgang - Nyeste");
            types.Add("Kilometer - Færrest");
            types.Add("Kilometer - Flest");
            types.Add("Motorstørrelse - Mindst");
            types.Add("Motorstørrelse - Størst");

            return types;
        }
    }
}
