/// <summary>
/// Lists the Google Analytics hit kinds; values run from zero in the order declared.
/// </summary>
public enum GoogleAnalyticsHitType { PAGEVIEW, APPVIEW, EVENT, TRANSACTION, ITEM, SOCIAL, EXCEPTION, TIMING, SCREENVIEW }
