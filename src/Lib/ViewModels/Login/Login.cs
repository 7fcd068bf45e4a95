/*
 * Holds the Danish texts for the login screen: the title, an analytics key plus a category and a
 * logged-in action, and labels and hints for e-mail and password. It also holds a remember-login
 * option, a forgotten-password label and the progress text shown while logging in.
 */
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Login
{
	/// <summary>
	/// Viewmodel for the Login view
	/// </summary>
	public class Login : BaseModel
	{
        public readonly string Title = "Log ind";
        public readonly string AnalyticsKey = "Log ind";

        public readonly string AnalyticsCategory = "Log ind";
        public readonly string AnalyticsActionLoggedIn = "Bruger logget ind";

        public readonly string Name = "E-mail: ";
        public readonly string Password = "Password: ";

        public readonly string NameHint = "din e-mail";
        public readonly string PasswordHint = "dit password";

        public readonly string RememberPassword = "Husk login";
        public readonly string ForgotPassword = "Glemt password";
        public readonly string Proceed = "Log ind";
		public readonly string LoggingIn = "Logger ind";
    }
}
