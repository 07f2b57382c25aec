/// <summary>
/// Holds the assembly's version string as one compile-time constant.
/// </summary>
internal class VersionConsts
{
	internal const string VersionString = "2.6.5.264";
}
