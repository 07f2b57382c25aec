/*
 * Carries one storage's root path, its total size and free space in bytes, and whether it is the
 * terminal's internal flash folder.
 */
namespace BraroLin.Terminal.Hardware
{
    /// <summary>
    /// Сведения о флэш-накопителе
    /// </summary>
    public struct FlashInfo
    {
        public string Path { get; internal set; }

        public long Size { get; internal set; }

        public long FreeSpace { get; internal set; }

        public bool IsInternalFlash { get; internal set; }
    }
}
