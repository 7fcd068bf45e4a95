using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;
using Lib.ViewModels;

namespace Lib.ViewModels.Menu
{
	/// <summary>
	/// Viewmodel for the Terms view
	/// </summary>
	public class Terms : BaseModel
	{
        /// <summary>
        /// This is the title and analytics key for the terms screen.
        /// </summary>
        public readonly string Title = "Betingelser";
        public readonly string AnalyticsKey = "Betingelser";
    }
}
