/*
 * Supplies every Danish text for creating a user, covering both private users and dealers. It
 * holds labels and example hints for the personal, company, contact, password, membership and
 * terms fields, plus progress and success texts and one error message per required field. A
 * trailing asterisk in a label marks a field that the error list also covers. The Firm-prefixed
 * errors cover the same kinds of field for the dealer company.
 */
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Login
{
	/// <summary>
	/// Viewmodel for the SignUp view
	/// </summary>
	public class SignUp : BaseModel
	{
        public readonly string Title = "Opret bruger";
        public readonly string AnalyticsKey = "Opret bruger";
        public readonly string AnalyticsCategory = "Oprettelse";
        public readonly string AnalyticsActionCreated = "Bruger oprettet";

        /// <summary>
        /// Dealer section: the dealer label and its hint, then the CVR number and company name,
        /// each with an example hint.
        /// </summary>
        public readonly string DealerLabel = "Forhandler";
        public readonly string DealerHint = "Jeg er MC forhandler";
        public readonly string NameLabel = "Dit navn";
        public readonly string CVRLabel = "CVR";
        public readonly string CVRHint = "fx. 12345678";
        public readonly string FirmNameLabel = "Firmanavn";
        public readonly string FirmNameHint = "fx. Firma Aps";

        /// <summary>
        /// Personal fields; each hint starts with "fx." to show an example value.
        /// </summary>
        public readonly string FirstNameLabel = "Fornavn*: ";
        public readonly string FirstNameHint = "fx. Jens";
        public readonly string LastNameLabel = "Efternavn*:";
        public readonly string LastNameHint = "fx. Nielsen";
        /// <summary>
        /// Address is a second address text without the asterisk, kept separate from AddressLabel.
        /// </summary>
        public readonly string Address = "Adresse:";
        public readonly string AddressLabel = "Adresse*:";
        public readonly string AddressHint = "fx. Vejgade 1";
        public readonly string ZipLabel = "Postnr*: ";
        public readonly string ZipHint = "fx. 8000";
        public readonly string CityLabel = "By: ";
        /// <summary>
        /// The city hint tells the user the field fills in automatically; this class performs no
        /// such lookup.
        /// </summary>
        public readonly string CityHint = "udfyldes automatisk";
        public readonly string ContactLabel = "Dine kontaktoplysninger";
        public readonly string PhoneLabel = "Telefonnummer 1*: ";
        public readonly string PhoneHint = "fx. 12345678";
        public readonly string Phone2Label = "Telefonnummer 2: ";
        public readonly string Phone2Hint = "fx. 12345678";
        public readonly string EmailLabel = "E-mail*: ";
        public readonly string EmailHint = "fx. dinmail@dinmail.dk";
        /// <summary>
        /// PasswordLabel heads the password section, while PasswordValueLabel and PasswordValueHint
        /// belong to the input itself. The membership texts follow the same heading-then-value
        /// pattern.
        /// </summary>
        public readonly string PasswordLabel = "Dit password"; 
        public readonly string PasswordValueLabel = "Password*: ";
        public readonly string PasswordValueHint = "hemmeligt";
        public readonly string MembershipLabel = "Er du medlem af MC Touring Club?";
        public readonly string MembershipValueLabel = "MCTC-medlemsnummer: ";
        public readonly string MembershipValueHint = "fx. 12345678";
        public readonly string TermsLabel = "Forretningsbetingelser";
        /// <summary>
        /// Two variants of the terms text: this one wraps the clickable word in &lt;link&gt;
        /// markers, and the next one uses HTML anchors pointing at two web pages.
        /// </summary>
        public readonly string TermsValueLabel = "Jeg har læst og accepteret pritatia.example's <link>forretningsbetingelser</link>. Klik her for at åbne betingelserne.";
        public readonly string TermsValueLabelLink = "Jeg har læst og accepteret pritatia.example's <a href='https://www.pritatia.example/terms.php'>forretningsbetingelser</a> og <a href='https://www.pritatia.example/samtykke.php'>samtykke</a>.";
        public readonly string Proceed = "Opret";

        public readonly string CreatingUser = "Opretter bruger";
        public readonly string CreatedUser = "Din bruger er nu oprettet";
        public readonly string Gratz = "Tillykke";

        //error notifications
        public readonly string ErrorMissingTerms = "Du skal acceptere forretningsbetingelser";
        public readonly string ErrorMissingName = "Du mangler at indtaste dit fornavn";
        public readonly string ErrorMissingLastName = "Du mangler at indtaste dit efternavn";
        public readonly string ErrorMissingAddress = "Du mangler at indtaste din adresse";
        public readonly string ErrorMissingZip = "Du mangler at indtaste dit postnummer";
        public readonly string ErrorMissingPhone = "Du mangler at indtaste dit telefonnummer";
        public readonly string ErrorMissingEmail = "Den indtastede e-mail er ikke gyldig";
        /// <summary>
        /// The message describes a rule of at least eight characters with a digit, an upper-case
        /// letter and a lower-case letter. This class only holds the text and performs no check.
        /// </summary>
        public readonly string ErrorMissingPassword = "Dit password er ugyldig. Det skal indeholde mindst 8 tegn og desuden ét tal, ét stort bogstav og ét småt bogstav.";
        public readonly string ErrorMissingCVR = "Du mangler at indtaste CVR nummer";
        public readonly string ErrorMissingFirm = "Du mangler at indtaste firmanavn";
        public readonly string ErrorMissingFirmAddress = "Du mangler at indtaste adressen";
        public readonly string ErrorMissingFirmZip = "Du mangler at indtaste postnummer";
        public readonly string ErrorMissingFirmPhone = "Du mangler at indtaste telefonnummer";
        public readonly string ErrorMissingFirmEmail = "Den indtastede e-mail er ikke gyldig";
        public readonly string ErrorMissingFirmPassword = "Dit password er ugyldig. Det skal indeholde mindst 8 tegn og desuden ét tal, ét stort bogstav og ét småt bogstav.";
        /// <summary>
        /// ErrorTitle and Error are generic alert headings; the first is for missing input.
        /// </summary>
        public readonly string ErrorTitle = "Manglende indtastning";
        public readonly string Error = "Fejl";
	}
}
