/*
 * Shared settings for the client: the app name, timeouts, list and date formats, the default date
 * range, switch labels and printer address checks. Each is a static readonly field that is set
 * once when the class is first used.
 */
using System;
using BraroLin.TeldeLin.Mobile.Client.Forms.Common;

namespace BraroLin.TeldeLin.Mobile.Client
{
    internal static class Consts
    {
        internal static readonly string AppName = "TeldeLin";

        internal static readonly string ConfigFileExtension = ".config";
        internal static readonly TimeSpan WebServiceTimeout = TimeSpan.FromSeconds(60);
        internal static readonly TimeSpan WatchTimeout = TimeSpan.FromSeconds(25);
        internal static readonly TimeSpan WebServiceCheckInterval = TimeSpan.FromSeconds(60);

        internal static readonly int LineLimit = 50;
        /// <summary>
        /// Backslashes make the dots and the space literal, so a value renders like 05.03.2024
        /// 14:30.
        /// </summary>
        internal static readonly string DateShortTimeFormat = @"dd\.MM\.yyyy\ HH:mm";

        internal static readonly DateRange.RangeType DefaultDateRangeType = DateRange.RangeType.Month;

        internal static readonly string WithoutDocumentName = "БезДокумента";

        internal static readonly string SwitchOnText = "Вкл.";
        internal static readonly string SwitchOffText = "Выкл.";

        /// <summary>
        /// Matches a dotted IPv4 address of four parts, each from 0 to 255, and nothing else on the
        /// line.
        /// </summary>
        internal static readonly string IpAddressRegex = @"^((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$";
        internal static readonly TimeSpan PrinterReplyTimeout = TimeSpan.FromSeconds(2);
    }
}
