/*
 * Base for the screen text classes. Holds shared Danish captions for buttons, waiting messages and
 * error dialogs as readonly per-instance fields, which every subclass inherits.
 */
namespace Lib.ViewModels
{
    /// <summary>
    /// BaseModel.
    /// </summary>
    public class BaseModel
    {
        public readonly string Cancel = "Annullér";
        public readonly string Ok = "OK";
        public readonly string Yes = "Ja";
        public readonly string No = "Nej";
        public readonly string WaitPlease = "Vent venligst...";
        public readonly string GettingAds = "Henter annoncer";
        public readonly string GettingFavorites = "Henter favoritter";
        public readonly string Working = "Arbejder";
        public readonly string ErrorTitle = "Fejl";
    }
}
