// Stand-in for the Heyzap ads SDK (Heyzap: HeyzapAds, HZInterstitialAd, HZIncentivizedAd, HZBannerAd, HZOfferWallAd and
// their show options): every ad is available, and showing one logs one line ("[Ad] incentivized shown mystery") and
// plays it through, its listener hearing the states on the frames after: "show", then for a rewarded video
// "incentivized_result_complete", then "hide"; a banner reports "loaded". An offer wall counts as one offer completed
// each time it is shown, worth OfferReward units of currency, kept for the run until RequestDeltaOfCurrency collects
// them (a request with nothing new answers a delta of 0; offline, the request fails).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
    public class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisher_id, int options) { Console.WriteLine("[Ad] started"); }
        public static void ShowMediationTestSuite() { Console.WriteLine("[Ad] mediation test suite shown"); }

        // Tells a display listener each state in turn, one frame after another, starting on the next frame.
        internal static void Play(Action<string, string> listener, string tag, params string[] states)
        {
            for (int i = 0; i < states.Length; i++)
            {
                string state = states[i];
                Engine.Later(i + 1, () => listener?.Invoke(state, tag));
            }
        }

    }

    public class HZShowOptions
    {
        string tag = "default";
        public string Tag { get { return tag; } set { tag = value ?? "default"; } }
    }

    public class HZIncentivizedShowOptions : HZShowOptions { }
    public class HZOfferWallShowOptions : HZShowOptions { public bool ShouldCloseAfterFirstClick { get; set; } }

    public class HZBannerShowOptions : HZShowOptions
    {
        public const string POSITION_TOP = "top";
        public const string POSITION_BOTTOM = "bottom";
        public string Position { get; set; } = POSITION_BOTTOM;
    }

    public class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener l) { listener = l; }
        public static void Fetch() { }
        public static bool IsAvailable() { return true; }

        public static void Show()
        {
            Console.WriteLine("[Ad] interstitial shown");
            HeyzapAds.Play((s, t) => listener?.Invoke(s, t), "default", "show", "hide");
        }
    }

    public class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener l) { listener = l; }
        public static void Fetch() { }
        public static bool IsAvailable() { return true; }

        public static void ShowWithOptions(HZIncentivizedShowOptions options)
        {
            string tag = (options ?? new HZIncentivizedShowOptions()).Tag;
            Console.WriteLine("[Ad] incentivized shown " + tag);
            HeyzapAds.Play((s, t) => listener?.Invoke(s, t), tag, "show", "incentivized_result_complete", "hide");
        }
    }

    public class HZBannerAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static AdDisplayListener listener;
        static bool showing;

        static HZBannerAd() { Engine.OnReset += () => showing = false; }

        public static void SetDisplayListener(AdDisplayListener l) { listener = l; }

        // A banner already on screen stays as it is.
        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            if (showing) return;
            showing = true;
            options = options ?? new HZBannerShowOptions();
            Console.WriteLine("[Ad] banner shown " + options.Position);
            HeyzapAds.Play((s, t) => listener?.Invoke(s, t), options.Tag, "loaded");
        }

        public static void Hide()
        {
            if (!showing) return;
            showing = false;
            Console.WriteLine("[Ad] banner hidden");
        }
    }

    public class VirtualCurrencyResponse
    {
        public string CurrencyName { get; set; }
        public string CurrencyID { get; set; }
        public float DeltaOfCurrency { get; set; }
        public string LatestTransactionID { get; set; }
    }

    public class HZOfferWallAd
    {
        public delegate void VirtualCurrencyResponseListener(VirtualCurrencyResponse response);
        public delegate void VirtualCurrencyErrorListener(string errorMessage);

        // What one offer completed from a shown wall earns.
        public const float OfferReward = 1f;

        static VirtualCurrencyResponseListener responseListener;
        static VirtualCurrencyErrorListener errorListener;
        static float earned;
        static int transactions;

        static HZOfferWallAd() { Engine.OnReset += () => earned = 0; }

        public static void SetVirtualCurrencyResponseListener(VirtualCurrencyResponseListener l) { responseListener = l; }
        public static void SetVirtualCurrencyErrorListener(VirtualCurrencyErrorListener l) { errorListener = l; }
        public static void Fetch() { }
        public static bool IsAvailable() { return true; }

        public static void ShowWithOptions(HZOfferWallShowOptions options)
        {
            Console.WriteLine("[Ad] offer wall shown");
            earned += OfferReward;
        }

        // Hands over, on the next frame, all the currency earned since the last request; offline the request fails and
        // the currency waits for the next one.
        public static void RequestDeltaOfCurrency(string currencyId)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Engine.Later(1, () => errorListener?.Invoke("no internet connection"));
                return;
            }
            float delta = earned;
            earned = 0;
            if (delta > 0) transactions++;
            string transaction = transactions > 0 ? "T" + transactions : "";
            Engine.Later(1, () => responseListener?.Invoke(new VirtualCurrencyResponse
                { CurrencyID = currencyId, CurrencyName = currencyId, DeltaOfCurrency = delta, LatestTransactionID = transaction }));
        }
    }
}
