/*
 * Holds a fixed version string and two minimum Version values, mobile and server, both set to the
 * same number.
 */
using System;
using System.Runtime.CompilerServices;

internal static class VersionConsts
{
    internal const string VersionString = "1.4.39.1076";
    internal static readonly Version MinimumMobileVersion = new Version(1, 4, 36, 1052);
    internal static readonly Version MinimumServerVersion = new Version(1, 4, 36, 1052);
}
