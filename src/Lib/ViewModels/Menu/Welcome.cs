/*
 * Holds the title, analytics key and the two button labels for the screen that offers logging in
 * or creating a user.
 */
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;
using Lib.ViewModels;

namespace Lib.ViewModels.Menu
{
	/// <summary>
	/// Viewmodel for the Welcome view
	/// </summary>
	public class Welcome : BaseModel
	{
        public readonly string Title = "Log ind";
        public readonly string AnalyticsKey = "Log ind/opret";

		public readonly string LogIn = "Log ind";
		public readonly string SignUp = "Opret bruger";

    }
}
