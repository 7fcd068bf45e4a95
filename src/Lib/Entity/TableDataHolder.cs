/*
 * Plain holder for one row of a table: an id, text, an ad count, a description and a Marked flag.
 * It has no JSON attributes.
 */
namespace Lib.Entity
{
    public class TableDataHolder
    {
        public int Id { get; set; }

        public string Text { get; set; }

        public int NumberOfAds { get; set; }

        public string Description { get; set; }

        public bool Marked { get; set; }
    }
}
