/*
 * Holds the title, analytics key and an error title and message for the payment screen; the
 * message is shown when communication with the payment provider fails.
 */
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Ads
{
	/// <summary>
	/// Viewmodel for the Payment view
	/// </summary>
	public class Payment : BaseModel
	{
        public readonly string Title = "Betaling";
        public readonly string AnalyticsKey = "Betaling";
        public readonly string ErrorLoading = "Fejl";
        public readonly string ErrorLoadingMessage = "En fejl opstod under kommunikationen med ePay";
    }
}
