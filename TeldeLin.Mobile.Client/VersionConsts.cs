/// <summary>
/// Holds a version string as an internal compile-time constant.
/// </summary>
internal static class VersionConsts
{
    internal const string VersionString = "1.4.39.1076";
}
