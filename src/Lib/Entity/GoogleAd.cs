/*
 * Describes the slot index and size of one banner placement. It carries no JSON attributes, so it
 * is not bound to any payload keys.
 */
using System;

namespace Lib.Entity
{
    public class GoogleAd
    {
        public string AdMobId { get; set; }

        public int Index { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public GoogleAd()
        {

        }

        public GoogleAd(int index, float width, float height)
        {
            // This constructor starts AdMobId as an empty string, while the parameterless one
            // leaves it null.
            this.AdMobId = "";
            this.Index = index;
            this.Width = width;
            this.Height = height;
        }
    }
}
