/*
 * Holds the Danish text for the ad creation and editing screen. This covers section headings,
 * field labels, input hints, button captions, validation alerts, registration lookup messages and
 * image upload progress text, all as readonly fields on top of the shared BaseModel captions.
 */
using System;

namespace Lib.ViewModels.Menu
{
    public class Create : BaseModel
    {
        public Create() : base() { }

        public readonly string Title = "Sælg din MC";
        public readonly string AnalyticsKey = "Sælg din MC";
        public readonly string SelectPicture = "Klik og vælg billeder";
        public readonly string About = "Motorcyklens data";
        public readonly string Description = "Øvrig information";
        public readonly string Registration = "Yderligere oplysninger";

        public readonly string RegistrationId = "Reg. nr.";
        public readonly string Additional = "Yderligere information";
        /// <summary>
        /// A trailing asterisk marks the labels of required fields: brand, model, type, sale price,
        /// year and kilometres. The labels end in a colon and usually a space, so the entered value
        /// can follow directly.
        /// </summary>
        public readonly string Brand = "Mærke* :";
        public readonly string Model = "Model*: ";
        public readonly string Kind = "Type*: ";
        public readonly string Color = "Farve: ";
        public readonly string Price = "Salgspris (kr.)*: ";
        public readonly string PriceFromNew = "Nypris (kr.): ";
        public readonly string Year = "Årgang*: ";
        public readonly string CCM = "Motorstørrelse: ";
        public readonly string HorsePower = "Hestekræfter: ";
        public readonly string Distance = "Kilometer*: ";
        public readonly string Equipment = "Udstyr & tilbehør: ";
        public readonly string Varient = "Variant: ";
        public readonly string Acceleration = "0-100 km/t (sek.): ";
        public readonly string Topspeed = "Topfart (km/t): ";
        public readonly string FuelEfficiency = "Km/l: ";
        public readonly string LastService = "Sidste service ved km: ";
        public readonly string RoadTax = "Vægtafgift: ";
        public readonly string FirstRegistration = "Første indregistrering: ";
        public readonly string ServiceBook = "Er servicebogen udfyldt: ";
        public readonly string DanishRegistrationFee = "Uden dansk registreringsafgift: ";
        public readonly string LastInspection = "Sidste syn: ";

        /// <summary>
        /// Hints show sample input in Danish number style, with a dot as thousands separator and a
        /// comma as decimal separator, for example 25.000 and 6,3. Date hints use day.month.year
        /// order.
        /// </summary>
        public readonly string PriceFromNewHint = "fx 25.000";
        public readonly string PriceHint = "fx 10.000";
        public readonly string YearHint = "fx 2008";
        public readonly string CCMHint = "fx 275";
        public readonly string HorsePowerHint = "fx 275";
        public readonly string DistanceHint = "fx 45.000";
        public readonly string DescriptionHint = "Skriv din beskrivelse her";
        public readonly string VariantHint = "fx Sport";
        public readonly string AccelerationHint = "fx 6,3";
        public readonly string TopspeedHint = "fx 230";
        public readonly string FuelEfficiencyHint = "fx 22,3";
        public readonly string LastServiceHint = "fx 200";
        public readonly string RoadTaxHint = "1995";
        public readonly string FirstRegistrationHint = "fx 20.03.2012";
        public readonly string LastInspectionHint = "fx 20.03.2012";
        public readonly string RegistrationIdHint = "Skriv reg. nr.";

        /// <summary>
        /// Default is the placeholder shown before a choice is made, and DefaultEquipment is the
        /// starting count text when no equipment is chosen.
        /// </summary>
        public readonly string Default = "Vælg";
        public readonly string DefaultEquipment = "0 valgt";
        public readonly string Proceed = "Videre";
        public readonly string Save = "Gem ændringer";

        /// <summary>
        /// Each of the following alerts names one field that has to be filled in or the one thing
        /// that is missing, and AlertInvalidFormTitle is the heading text that goes with them.
        /// </summary>
        public readonly string AlertInvalidFormTitle = "Kan ikke oprette annonce";
        public readonly string AlertImagesMissing = "Du skal oploade mindst et billede";
        public readonly string AlertYearMissing = "Du skal udfylde årgang";
        public readonly string AlertBrandMissing = "Du skal udfylde mærke";
        public readonly string AlertModelMissing = "Du skal udfylde model";
        public readonly string AlertKindMissing = "Du skal udfylde type";
        public readonly string AlertColorMissing = "Du skal udfylde farve";
        public readonly string AlertPriceMissing = "Du skal udfylde salgspris";
        public readonly string AlertDistanceMissing = "Du skal udfylde kilometer";
        public readonly string AlertFirstRegistrationMissing = "Du skal udfylde første indregistrering";
        public readonly string AlertLastInspectionMissing = "Du skal udfylde sidste syn ";
        public readonly string RetrievingRegistrationData = "Henter oplysninger";
        /// <summary>
        /// The embedded \n splits this message onto two lines.
        /// </summary>
        public readonly string RetrievingRegistrationDataMessage = "Dette kan tage op til 20 sekunder. \nVent venligst...";
        /// <summary>
        /// Format string with two placeholders. For example, string.Format(UploadQueText, 2, 5)
        /// gives "Gemmer billede 2/5".
        /// </summary>
        public readonly string UploadQueText = "Gemmer billede {0}/{1}";
        public readonly string UploadWarning = "Luk ikke siden før alle billeder er uploadet!";

        public readonly string RetrievingRegistrationDataError = "Kunne ikke finde oplysninger om køretøjet på det indtastede registreringsnummer";


    }
}
