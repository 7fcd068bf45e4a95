// Stand-in for the Gemius audience SDK: an analytics service, not rebuilt. Its plug-in is a service that starts and
// measures nothing.
namespace Com.Gemius.Sdk
{
	public class MobilePlugin : Android.App.Service
	{
		public const string Identifier = "identifier";
		public const string Serverprefix = "serverprefix";
		public const string SharedPrefsName = "gemius";
	}
}
