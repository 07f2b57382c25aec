/*
 * Holds this build's version string and the lowest accepted mobile and server versions, each
 * parsed once into a Version object.
 */
using System;

// ReSharper disable CheckNamespace
internal static class VersionConsts
// ReSharper restore CheckNamespace
{
    internal const String VersionString = "1.4.39.1076";
    internal static readonly Version MinimumMobileVersion = new Version("1.4.36.1052");
    internal static readonly Version MinimumServerVersion = new Version("1.4.36.1052");
}
