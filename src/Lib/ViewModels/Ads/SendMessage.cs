/*
 * Holds the Danish texts for the form that sends a message about an ad: field labels, input hints,
 * a copy-to-self option, the send button, and one error title with a message for each missing
 * field.
 */
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Ads
{
	/// <summary>
	/// Viewmodel for the SendMessage view
	/// </summary>
	public class SendMessage : BaseModel
	{
        public readonly string Title = "Send besked";
        public readonly string AnalyticsKey = "Send besked";

        public readonly string Name = "Navn: ";
        public readonly string Phone = "Telefonnummer: ";
        public readonly string Email = "E-mail: ";
        //hints
        public readonly string NameHint = "Dit navn";
        public readonly string PhoneHint = "Dit telefonnummer";
        public readonly string EmailHint = "Din e-mail";
        public readonly string MessageHint = "Besked";
        public readonly string CopyHint = "Send en kopi til mig";
        public readonly string Proceed = "Send";

        //Error messages
        public readonly string InvalidTitle = "Kan ikke sende besked";
        /// <summary>
        /// InvalidTitle above is a single heading, while these four messages each name one missing
        /// field: name, phone, e-mail or message.
        /// </summary>
        public readonly string InvalidName = "Du mangler at indtaste dit navn";
        public readonly string InvalidPhone = "Du mangler at indtaste dit telefonnummer";
        public readonly string InvalidEmail = "Du mangler at indtaste din e-mail";
        public readonly string InvalidMessage = "Du mangler at indtaste din besked";
    }

}
