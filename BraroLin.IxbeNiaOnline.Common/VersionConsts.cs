using System;

internal static class VersionConsts
{
    // !!! Значение типа System.Version не может быть константным, поэтому используется string !!!
    internal const string VersionString = "1.4.39.1076";
    /// <summary>
    /// Both minimums are 1.4.36.1052, lower than the current 1.4.39.1076.
    /// </summary>
    internal static readonly Version MinimumMobileVersion = new Version(1, 4, 36, 1052);
    internal static readonly Version MinimumServerVersion = new Version(1, 4, 36, 1052);
}
