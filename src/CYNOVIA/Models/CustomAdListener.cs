using System;
using Android.Gms.Ads;

namespace MC.Models
{
    /// <summary>
    /// Passes the ad view's "loaded" callback on as the AdLoaded event, so a screen can swap its
    /// placeholder for the ad.
    /// </summary>
    public class CustomAdListener : AdListener
    {
        public event Action AdLoaded;

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            AdLoaded?.Invoke();
        }
    }
}
