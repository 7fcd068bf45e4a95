// Stand-in for the ePay payment SDK: a billing service, not rebuilt. Its payment window shows and reports no payment.
using System.Collections.Generic;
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
