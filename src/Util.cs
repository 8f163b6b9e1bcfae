/*
 * Provides formatting and time helpers. CreditFormat scales a number to K or M units and chooses
 * whole or two-decimal output. The time helpers shift UTC by a fixed offset or convert it to
 * device-local time, and the ad checks report whether a config of each network type is present.
 */
using System;

using Engine;

internal static class Util {
    public enum DecimalFormat {
        NoDecimals,
        OptionalDecimals,
        NoDecimalsOverMillion,
        ShowDecimals,
    };
    /// <summary>
    /// Millions take precedence over thousands, and both thresholds are strict. With
    /// roundToMillions, 2,500,000 becomes 2.5 and then "2.50M" under OptionalDecimals, while
    /// exactly 1000 stays "1,000". NoDecimalsOverMillion tests the already scaled value, and
    /// ShowDecimals keeps the default of two decimals.
    /// </summary>
    public static string CreditFormat (this double value, bool roundToThousands, bool roundToMillions, DecimalFormat decimals) {
        string units = string.Empty;

        if (roundToMillions && value > 1000000)
        {
            units = "M";
            value = value / 1000000;
        }
        else if (roundToThousands && value > 1000)
        {
            units = "K";
            value = value / 1000;
        }
        bool showDecimals = true;
        switch (decimals)
        {
            case DecimalFormat.NoDecimals:
                showDecimals = false;
                break;
            case DecimalFormat.NoDecimalsOverMillion:
                if (value > 1000000)
                {
                    showDecimals = false;
                }
                break;
            case DecimalFormat.OptionalDecimals:
            {
                if (value % 1 == 0)
                {
                    showDecimals = false;
                }
                break;
            }
        }

        if (!showDecimals)
        {
            return string.Format("{0:#,###0}{1}", value, units);
        }
        else
        {
            return string.Format("{0:#,###0.00}{1}", value, units);
        }
    }

    public static DateTime? ToPST(DateTime? utc)
    {
        if (utc != null)
        {
            return ToPST((DateTime)utc);
        }
        return null;
    }

    /// <summary>
    /// A fixed seven-hour subtraction with no daylight-saving rule; the nullable overload passes
    /// null through.
    /// </summary>
    public static DateTime ToPST(DateTime utc)
    {
        return utc - TimeSpan.FromHours(7);
    }

    public static DateTime PSTNow()
    {
        return DateTime.UtcNow - TimeSpan.FromHours(7);
    }

    public static DateTime Now()
    {
        return DateTime.Now;
    }

    /// <summary>
    /// SpecifyKind marks the value as UTC, so ToLocalTime converts it even when its Kind was
    /// Unspecified.
    /// </summary>
    public static DateTime ConvertToLocal(DateTime utc)
    {
        return DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
    }

    public static BundleConfig.PromoPlatform GetPromoPlatform () {
        return BundleConfig.PromoPlatform.IOS;
    }

    #region Ad SDK Methods
    // Allows us to simplify the logic on the server for determining which ad networks show up on client
    public static bool HasPlayhaven ()
    {
        return (PlatformConstants.GetConfig<PlayhavenConfig>() != null);
    }

    public static bool HasApplovin ()
    {
        return (PlatformConstants.GetConfig<ApplovinConfig>() != null);
    }

    public static bool HasChartboost ()
    {
        return (PlatformConstants.GetConfig<ChartboostConfig>() != null);
    }

    public static bool HasAmazonAds () {
        return (PlatformConstants.GetConfig<AmazonAdsConfig>() != null);
    }
    #endregion
}
