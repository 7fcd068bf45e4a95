// Stand-in for the ePay payment SDK: a billing service, not rebuilt. Its payment window shows and reports no payment.
using System.Collections.Generic;
using System.Linq;
using Android.Webkit;

namespace EU.Epay.Library
{
	public interface IPaymentResultListener
	{
		void Debug(string message);
		void ErrorOccurred(int code, string message, string details);
		void PaymentAccepted(IDictionary<string, string> data);
		void PaymentLoadingAcceptPage();
		void PaymentWindowCancelled();
		void PaymentWindowLoaded();
		void PaymentWindowLoading();
	}

	public class EpayWebView : Java.Lang.Object
	{
		readonly IPaymentResultListener mListener;
		readonly WebView mView;

		public EpayWebView(IPaymentResultListener listener, WebView view, Java.Lang.Boolean debug)
		{
			mListener = listener;
			mView = view;
		}

		public WebView LoadPaymentWindow(IDictionary<string, string> data)
		{
			mListener.PaymentWindowLoading();
			mView.LoadUrl("epay:paymentwindow");
			mListener.PaymentWindowLoaded();
			return mView;
		}
	}
}

namespace EU.Epay.Library
{
	/// <summary>
	/// Stand-in of ePay's payment window script (paymentwindow.js), which a page of the app loads: it opens the
	/// window with the page's amount. A billing service, not rebuilt: paying answers unpaid and sends the page to its
	/// cancel URL, as a declined payment does. Only a test's own call sets AnswerPaid; then paying calls the payment
	/// callback, on the server that the setting CYNOVIA_SERVER names, and sends the page to its accept URL.
	/// </summary>
	public class PaymentWindowScript : Android.Host.IPageScript
	{
		public static bool AnswerPaid { get; set; }

		public string Url { get { return "https://ssl.ditonlinebetalingssystem.dk/integration/ewindow/paymentwindow.js"; } }

		public void Run(WebView view, string page)
		{
			var options = System.Text.RegularExpressions.Regex.Matches(page, @"'(\w+)' : '([^']*)'").Cast<System.Text.RegularExpressions.Match>()
				.ToDictionary(m => m.Groups[1].Value, m => System.Net.WebUtility.UrlDecode(m.Groups[2].Value));
			var amount = decimal.Parse(options["amount"], System.Globalization.CultureInfo.InvariantCulture) / 100;
			new Android.App.AlertDialog.Builder(view.Context)
				.SetTitle("ePay")
				.SetMessage(string.Format("Betal {0} kr.", amount))
				.SetPositiveButton("Betal", (sender, e) => Pay(view, options))
				.SetNegativeButton("Annuller", (sender, e) => view.LoadUrl(options["cancelurl"]))
				.SetCancelable(false)
				.Show();
		}

		static void Pay(WebView view, Dictionary<string, string> options)
		{
			if (!AnswerPaid)
			{
				view.LoadUrl(options["cancelurl"]);
				return;
			}
			var server = System.Environment.GetEnvironmentVariable("CYNOVIA_SERVER");
			if (server != null)
			{
				var callback = new System.Uri(options["callbackurl"]);
				using (var client = new System.Net.WebClient())
					client.DownloadString(server.TrimEnd('/') + callback.PathAndQuery);
			}
			view.LoadUrl(options["accepturl"]);
		}
	}
}
