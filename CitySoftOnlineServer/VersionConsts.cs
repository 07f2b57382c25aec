  /// <summary>
  /// Holds the server's version string and the minimum mobile and server versions as Version
  /// objects.
  /// </summary>
  internal static class VersionConsts
  {
    internal const string VersionString = "1.4.39.1076";
    internal static readonly System.Version MinimumMobileVersion = new System.Version(1, 4, 36, 1052);
    internal static readonly System.Version MinimumServerVersion = new System.Version(1, 4, 36, 1052);
  }
