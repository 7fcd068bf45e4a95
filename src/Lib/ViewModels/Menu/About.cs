/*
 * Supplies the Danish text for the about screen: a title, an analytics key and one description
 * paragraph for each platform.
 */
namespace Lib.ViewModels.Menu
{
    public class About : BaseModel
    {
        public About() : base() { }

        public readonly string Title = "Om PRITATIA";
        /// <summary>
        /// The analytics key repeats the title text, but the two are separate fields, so changing
        /// one leaves the other as it was.
        /// </summary>
        public readonly string AnalyticsKey = "Om PRITATIA";
        /// <summary>
        /// The Android and iOS paragraphs differ only in the device name. Doubled \n gives a blank
        /// line between paragraphs, and the menu entries named in the text are in escaped quotes.
        /// </summary>
        public readonly string ParagraphAndroid = "Med marketplace.example's nye app til Android har du Danmarks største handelsplads for motorcykler lige ved hånden.\n\n" +
            "Det er let at finde motorcykler og du behøver aldrig gå glip af en god handel - uanset om du vil købe eller sælge.\n\n" +
            "I denne app har du mulighed for at oprette en annonce og sætte din motorcykel til salg - oprettelsesprocessen er meget enkelt og let. \n\n" +
            "Vi arbejder hele tiden på at gøre tingene bedre og vil gerne høre din mening. Brug \"Send en ide\" i menuen og fortæl os, hvad du synes godt om og hvad du savner. Benyt \"Rapporter en fejl\", hvis du oplever fejl i app'en.";
        public readonly string ParagraphIOS = "Med marketplace.example's nye app til iPhone har du Danmarks største handelsplads for motorcykler lige ved hånden.\n\n" +
            "Det er let at finde motorcykler og du behøver aldrig gå glip af en god handel - uanset om du vil købe eller sælge.\n\n" +
            "I denne app har du mulighed for at oprette en annonce og sætte din motorcykel til salg - oprettelsesprocessen er meget enkelt og let. \n\n" +
            "Vi arbejder hele tiden på at gøre tingene bedre og vil gerne høre din mening. Brug \"Send en ide\" i menuen og fortæl os, hvad du synes godt om og hvad du savner. Benyt \"Rapporter en fejl\", hvis du oplever fejl i app'en.";
    }
}
