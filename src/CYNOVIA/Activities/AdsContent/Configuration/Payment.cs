/*
 * Two activities that show a payment window in a WebView for an ad's payment type, both reading
 * the payment type and the ad as JSON strings from the launching intent's "paymentType" and "mAd"
 * extras. Each builds a flat key/value dictionary of payment parameters ending in an MD5 "hash"
 * entry. Payment writes those parameters into an inline HTML page and watches the WebView's
 * navigation for the accept or cancel URL. NewPayment hands the same kind of dictionary to an
 * EpayWebView and receives the outcome through the IPaymentResultListener callbacks. Acceptance in
 * either activity starts Completed as the root of a fresh task.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Newtonsoft.Json;
using System.Net;
using Android.Views;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace CYNOVIA.Activities.AdsContent.Configuration
{

    [Activity(Label = "pritatia")]
    public class Payment : Base
    {
        /// <summary>
        /// Set in OnCreate before LoadHtml runs; GetData reads mPayment and mAd, so both must be
        /// deserialized first.
        /// </summary>
        WebView mWebView;
        Lib.Entity.PaymentType mPayment;
        Lib.Entity.Ad mAd;
        Lib.ViewModels.Ads.Payment mModel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            AddView(Resource.Layout.WebView);
            mModel = new Lib.ViewModels.Ads.Payment();
            Title = mModel.Title;
            AnalyticsKey = mModel.AnalyticsKey;

            // Hook the client's events before it is attached so that a redirect to the accept or
            // cancel URL is never missed.
            var awesomeWebClient = new AwesomeWebClient(this);
            awesomeWebClient.PaymentAccepted += WebPaymentAccepted;
            awesomeWebClient.PaymentDeclined += WebPaymentDeclined;
            this.mWebView = FindViewById<WebView>(Resource.Id.webView);
            mWebView.Settings.JavaScriptEnabled = true;
            mWebView.SetWebViewClient(awesomeWebClient);

            string paymentTypeStringJson = this.Intent.GetStringExtra("paymentType");
            string mAdStringJson = this.Intent.GetStringExtra("mAd");
            // A missing extra or invalid JSON leaves these null or throws, and GetData then fails
            // when it reads Price or Id.
            mPayment = JsonConvert.DeserializeObject<Lib.Entity.PaymentType>(paymentTypeStringJson);
            mAd = JsonConvert.DeserializeObject<Lib.Entity.Ad>(mAdStringJson);

          
            LoadHtml();
        }

        private void WebPaymentAccepted()
        {
            Intent intent = new Intent(this, typeof(Completed));
            // ClearTask with NewTask makes Completed the only activity in the task, so Back cannot
            // return to the payment page.
            intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
        }

        private void WebPaymentDeclined()
        {
            Finish();
        }

        private void LoadHtml()
        {

            // Used as a string.Format template: the doubled braces come out as the literal braces
            // of the PaymentWindow options object, and {0} receives the joined parameter list.
            const string htmlString = @"<!DOCTYPE html>
                                            <html>
                                            <head>
                                                <meta charset=""utf-8"" />
                                                <meta name=""viewport"" content=""width=device-width"" />
                                                <title>Betaling</title>
                                            </head>
                                            <body>
                                                <script charset=""UTF-8"" src=""https://ssl.ditonlinebetalingssystem.dk/integration/ewindow/paymentwindow.js"" type=""text/javascript""></script>
                                                <div id=""payment-div""></div>
                                                <script type=""text/javascript"">
                                                paymentwindow = new PaymentWindow({{
                                                    {0}
                                                }});
                                                paymentwindow.append('payment-div');
                                                paymentwindow.open();
                                                </script>
                                            </body>
                                            </html>";
            

            List<string> list = new List<string>();
            foreach (var value in GetData())
            {
                // Each entry becomes a single-quoted JavaScript property, for example amount with
                // value 5000 gives 'amount' : '5000'; with commas between entries they fill the
                // object literal.
                list.Add("'" + value.Key + "' : '" + value.Value + "'");
            }
            string values = string.Join(",", list);
            string write = string.Format(htmlString, values);

            // The whole page is passed inline with LoadData, so the only external resource is the
            // script the page itself references.
            mWebView.LoadData(write, "text/html", "UTF-8");
            mWebView.ScrollBarStyle = ScrollbarStyles.InsideOverlay;
        }

        private Dictionary<string, string> GetData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("merchantnumber", "YOUR_MERCHANT_NUMBER");
            data.Add("currency", "208");
            data.Add("Addfee", "1");
            data.Add("Language", "1");
            data.Add("subscription", "1");
            data.Add("instantcapture", "1");
            data.Add("instantcallback", "1");
            // The price is sent in hundredths, so a Price of 50 is sent as 5000.
            data.Add("amount", (mPayment.Price * 100).ToString());
            data.Add("mobile", "2");
            data.Add("windowstate", "3");
            data.Add("accepturl", "http://epay-accepted.dk");
            data.Add("cancelurl", "http://epay-cancel.dk");
            data.Add("callbackurl", string.Format("http://www.classifieds.example/functions/accepted_abonnement.php?id={0}&type=a&url=accepted&productid={1}&refsite=AppAndroid", mAd.Id, mPayment.Id));

            // The hash input is every value in the dictionary's enumeration order followed by a
            // fixed key string, taken before "hash" is added and before the URLs below are
            // encoded, so it covers the raw URLs.
            string preMadStr = string.Join("", data.Values) + "SecretMD5Key";
            data.Add("hash", MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(preMadStr)).ToHexString());

            // Assigning through the indexer replaces the values of existing keys without adding
            // entries, so the page receives the encoded URLs.
            data["accepturl"] = WebUtility.UrlEncode("http://epay-accepted.dk");
            data["cancelurl"] = WebUtility.UrlEncode("http://epay-cancel.dk");
            data["callbackurl"] = WebUtility.UrlEncode(data["callbackurl"]);

            return data;
        }

        /// <summary>
        /// Turns WebView navigation into payment events and shows a modal spinner while each page
        /// loads.
        /// </summary>
        private class AwesomeWebClient : WebViewClient
        {
            Activity mParent;
            readonly ProgressDialog mSpinner;
            Lib.ViewModels.Ads.Payment mModel;

            /// <summary>
            /// Both events start with an empty handler, so raising them never throws on a null
            /// delegate even if nothing is subscribed.
            /// </summary>
            public event System.Action PaymentAccepted = () => { };
            public event System.Action PaymentDeclined = () => { };

            public AwesomeWebClient(Activity parent)
            {
                mParent = parent;
                mModel = new Lib.ViewModels.Ads.Payment();
                mSpinner = new ProgressDialog(mParent);
                // Not cancelable, so the user cannot dismiss the spinner while a page is loading.
                mSpinner.SetCancelable(false);
                mSpinner.SetTitle(mModel.WaitPlease);
                mSpinner.SetProgressStyle(ProgressDialogStyle.Spinner);
            }

            public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
                // Guards against a second Show when a redirect starts a new page before the
                // previous one has finished.
                if (!mSpinner.IsShowing)
                {
                    mSpinner.Show();
                }

                // Outcomes are recognised only by URL prefix, so any URL that starts with these
                // strings also raises the event; matching is case-sensitive through the default
                // StartsWith.
                if (url.StartsWith("http://epay-accepted"))
                {
                    PaymentAccepted();
                }
                else if (url.StartsWith("http://epay-cancel"))
                {
                    PaymentDeclined();
                }
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // Dismissed on every finished page, including the one the spinner was shown for.
                mSpinner.Dismiss();
            }
        }


    }

    [Activity(Label = "pritatia")]
    public class NewPayment : Base, EU.Epay.Library.IPaymentResultListener
    {
        WebView mView;
        Lib.Entity.PaymentType mPayment;
        Lib.Entity.Ad mAd;
        Lib.ViewModels.Ads.Payment mModel;
        /// <summary>
        /// Replaced in OnCreate with the GetData result before it is passed to LoadPaymentWindow.
        /// </summary>
        Dictionary<string, string> mData = new Dictionary<string, string>();
        

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            AddView(Resource.Layout.WebView);
            mModel = new Lib.ViewModels.Ads.Payment();
            Title = mModel.Title;
            AnalyticsKey = mModel.AnalyticsKey;

            this.mView = FindViewById<WebView>(Resource.Id.webView);
            // The activity is passed as the first argument together with the layout's WebView.
            var view = new EU.Epay.Library.EpayWebView(this, this.mView, Java.Lang.Boolean.False);

            string paymentTypeStringJson = this.Intent.GetStringExtra("paymentType");
            string mAdStringJson = this.Intent.GetStringExtra("mAd");
            mPayment = JsonConvert.DeserializeObject<Lib.Entity.PaymentType>(paymentTypeStringJson);
            mAd = JsonConvert.DeserializeObject<Lib.Entity.Ad>(mAdStringJson);

            mData = GetData();
            // The WebView returned by LoadPaymentWindow replaces the one found in the layout.
            mView = view.LoadPaymentWindow(mData);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The spinner is shown on every resume and stopped by PaymentWindowLoaded,
            // PaymentWindowCancelled or ErrorOccurred.
            ShowSpinner();
        }

        public Dictionary<string, string> GetData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("merchantnumber", "YOUR_MERCHANT_NUMBER");
            data.Add("currency", "208");
            data.Add("addfee", "1");
            data.Add("language", "1");
            data.Add("subscription", "1");
            data.Add("instantcapture", "1");
            data.Add("instantcallback", "1");
            data.Add("amount", (mPayment.Price * 100).ToString());
            string callBackUrl = string.Format("http://www.classifieds.example/functions/accepted_abonnement.php?id={0}&type=a&url=accepted&productid={1}&refsite=appandroid", mAd.Id, mPayment.Id);
            data.Add("mobile", "2");
            data.Add("windowstate", "3");
            // The accept URL carries the same ad and product query as the callback URL, and the
            // hash below is computed over this longer value.
            string acceptUrl = string.Format("http://epay-accepted.dk/?id={0}&type=a&url=accepted&productid={1}&refsite=appandroid", mAd.Id, mPayment.Id);
            data.Add("accepturl", acceptUrl);
            data.Add("cancelurl", "http://epay-cancel.dk");
            data.Add("callbackurl", callBackUrl);

            // Same hashing as Payment.GetData, over the values exactly as they stand at this
            // point, including the unencoded accept, cancel and callback URLs.
            string preMadStr = string.Join("", data.Values) + "SecretMD5Key";
            data.Add("hash", MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(preMadStr)).ToHexString());

            // After hashing, the accept and cancel entries are replaced with encoded bare URLs,
            // and the callback URL is encoded in place.
            data["accepturl"] = WebUtility.UrlEncode("http://epay-accepted.dk");
            data["cancelurl"] = WebUtility.UrlEncode("http://epay-cancel.dk");
            data["callbackurl"] = WebUtility.UrlEncode(data["callbackurl"]);

            return data;
        }

        public void Debug(string p0)
        {
            System.Console.WriteLine(p0);
        }

        public void ErrorOccurred(int p0, string p1, string p2)
        {
            // Only the spinner is stopped; the error code and texts are not used and the activity
            // stays open.
            StopSpinner();
        }

        public void PaymentAccepted(IDictionary<string, string> p0)
        {
            Intent intent = new Intent(this, typeof(Completed));
            // Same task reset as in Payment, so Completed becomes the only activity in the task.
            intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
        }

        public void PaymentLoadingAcceptPage()
        {
            System.Console.WriteLine("PaymentLoadingAcceptPage");
        }

        public void PaymentWindowCancelled()
        {
            StopSpinner();
            System.Console.WriteLine("PaymentWindowCancelled");
        }

        public void PaymentWindowLoaded()
        {
            StopSpinner();
        }

        public void PaymentWindowLoading()
        {
            System.Console.WriteLine("PaymentWindowLoading");
        }
    }
}
