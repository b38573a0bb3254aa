// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): the three types that
// src/GoogleMobileAds/Common names, bare, since nothing calls a member of them.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
