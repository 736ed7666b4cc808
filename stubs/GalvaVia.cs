// Stand-in for the GalvaVia analytics SDK: Reporting.Monetization logs one line per report; Utils.Phone is imported
// and nothing in it is called. Its enums (AdType, ...) ship with the game's scripts (src/GalvaVia).
using System;

namespace GalvaVia.Reporting
{
    public static class Monetization
    {
        public static void ReportAd(Enum adType) { Console.WriteLine("[GalvaVia] ad " + adType); }

        public static void ReportTransaction(string productId, float price, string currency, string receipt)
        {
            Console.WriteLine("[GalvaVia] transaction " + productId + " " + price + " " + currency);
        }
    }
}

namespace GalvaVia.Utils.Phone { internal static class Namespace { } }
