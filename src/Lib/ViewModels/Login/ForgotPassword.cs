/*
 * Provides the Danish texts for requesting a forgotten password by e-mail. These are the title,
 * analytics key, instructions, the e-mail label and hint, the send button, and the titles and text
 * for progress, error and success alerts.
 */
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Login
{
	/// <summary>
	/// Viewmodel for the ForgotPassword view
	/// </summary>
	public class ForgotPassword : BaseModel
	{
        public readonly string Title = "Glemt password";
        public readonly string AnalyticsKey = "Glemt password";

        public readonly string Paragraph = "Indtast din e-mail. Så sender vi dit password til din email.";

        public readonly string Name = "E-mail: ";

        public readonly string NameHint = "e-mail";
		public readonly string Proceed = "Send password";

		//errors
        public readonly string Error = "Fejl";
		public readonly string AlertResetTitle = "Sender password";
		public readonly string AlertSuccessTitle = "Glemt password";
		public readonly string AlertSuccessMessage = "Vi har nu sendt en email til dig med dit password.";

	}
}
