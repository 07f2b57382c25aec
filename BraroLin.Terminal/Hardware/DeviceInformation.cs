/*
 * Locates the terminal's internal flash folder and lists flash storages with their size and free
 * space. InternalFlashDir chooses the folder from the current barcode reader's manufacturer and
 * model and caches the answer in two static fields. GetAllFlashDirs uses that folder to mark the
 * internal storage, creating the folder if needed. It then scans the root folders and measures
 * each one through the native GetDiskFreeSpaceEx.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using BraroLin.Barcode;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Terminal.Hardware
{
    /// <summary>
    /// Сведения о накопителях устройства
    /// </summary>
    public class DeviceInformation
    {
        /// <summary>
        /// Set once InternalFlashDir has computed a result, including null, so the manufacturer
        /// switch runs at most once except in the virtual scanner case.
        /// </summary>
        private static bool _flashDirSet;
        private static string _flashDir;

        #region DllImportAttribute

        /// <summary>
        /// Fills three byte counts for the volume that holds the directory and returns false on
        /// failure; the caller then skips that folder.
        /// </summary>
        [DllImport("coredll", EntryPoint = "GetDiskFreeSpaceEx")]
        private static extern bool GetDiskFreeSpaceEx([In] string lpDirectoryName,
            [In, Out] ref long lpFreeBytesAvailableToCaller,
            [In, Out] ref long lpTotalNumberOfBytes,
            [In, Out] ref long lpTotalNumberOfFreeBytes);

        #endregion

        /// <summary>
        /// Папка встроенной флэш-памяти терминала
        /// </summary>
        public static string InternalFlashDir
        {
            get
            {
                // If BarcodeReader.CurrentReader cannot be read yet, the resulting exception is
                // caught below and null is cached for good, so later reads also return null.
                if (!_flashDirSet)
                {
                    try
                    {
                        switch (BarcodeReader.CurrentReader.Manufacturer)
                        {
                            case TerminalManufacturer.CipherLab:
                                if (BarcodeReader.CurrentReader.Model == TerminalModel.CipherLab9700CE)
                                    _flashDir = "\\USER_DATA";
                                else
                                    _flashDir = "\\DiskOnChip";
                                break;
                            case TerminalManufacturer.Unitech:
                                _flashDir = "\\Flash Storage";
                                break;
                            case TerminalManufacturer.Velrara:
                                if (BarcodeReader.CurrentReader.Model == TerminalModel.VelraraPegaso
                                    || BarcodeReader.CurrentReader.Model == TerminalModel.VelraraSkorpioX3
                                    || BarcodeReader.CurrentReader.Model == TerminalModel.VelraraFalconX3
                                    || BarcodeReader.CurrentReader.Model == TerminalModel.VelraraSkorpioX4)
                                    _flashDir = "\\FlashDisk";
                                else
                                    _flashDir = "\\BACKUP";
                                break;
                            case TerminalManufacturer.Metrologic:
                                _flashDir = null;
                                break;
                            case TerminalManufacturer.Symbol:
                                _flashDir = "\\Storage Card";
                                // The storage card folder is preferred here, and \Application is
                                // the fallback when that folder does not exist.
                                if (!Directory.Exists(_flashDir))
                                    _flashDir = "\\Application";
                                break;
                            case TerminalManufacturer.Honeywell:
                                switch (BarcodeReader.CurrentReader.Model)
                                {
                                    case TerminalModel.HoneywellDolphin6100:
                                    case TerminalModel.HoneywellDolphin6000:
                                    case TerminalModel.HoneywellScanPal5100:
                                        _flashDir = "\\Honeywell";
                                        break;
                                    case TerminalModel.HoneywellMX7Tecton:
                                    case TerminalModel.HoneywellMX7TectonWM:
                                        _flashDir = "\\System";
                                        break;
                                    case TerminalModel.HoneywellIntermecCK3X:
                                    case TerminalModel.HoneywellIntermecCK3R:
                                        _flashDir = "\\Flash File Store";
                                        break;
                                    default:
                                        _flashDir = "\\IPSM";
                                        break;
                                }
                                break;
                            case TerminalManufacturer.Bluebird:
                                _flashDir = "\\PocketStore";
                                break;
                            case TerminalManufacturer.Casio:
                                _flashDir = "\\FlashDisk";
                                break;
                            case TerminalManufacturer.PointMobile:
                                DirectoryInfo fileStore = new DirectoryInfo("\\File Store");
                                // On the PM260, \File Store is used only when it exists and
                                // carries the Temporary attribute; every other case, including
                                // other PointMobile models, uses \FlashDisk.
                                if (BarcodeReader.CurrentReader.Model == TerminalModel.PointMobilePM260
                                    && fileStore.Exists
                                    && (fileStore.Attributes & FileAttributes.Temporary) == FileAttributes.Temporary)
                                    _flashDir = "\\File Store";
                                else
                                    _flashDir = "\\FlashDisk";
                                break;
                            case TerminalManufacturer.M3Mobile:
                                _flashDir = "\\Flash Disk";
                                break;
                            case TerminalManufacturer.VirtualScanner:
                                // Returns before _flashDirSet is set, so the virtual scanner is
                                // asked again on every read and its answer is never cached here.
                                return Barcode.Virtual.VirtualScanner.Instance.FlashDir;
                            case TerminalManufacturer.MobileBase:
                                _flashDir = "\\Nand";
                                break;
                            default:
                                _flashDir = null;
                                break;
                        }
                    }
                    catch
                    {
                        // Any failure while identifying the terminal yields null, which is then
                        // cached like a normal result.
                        _flashDir = null;
                    }
                    _flashDirSet = true;
                }
                return _flashDir;
            }
        }

        /// <summary>
        /// Возвращает список флэш-накопителей устройства
        /// </summary>
        public static FlashInfo[] GetAllFlashDirs()
        {
            // Null means no known internal folder; in that case nothing is created and no root
            // folder is marked internal.
            string internalDir = InternalFlashDir;
            // Creating the folder first lets the root scan below find it and measure its volume.
            if (internalDir != null && !Directory.Exists(internalDir))
                Directory.CreateDirectory(internalDir);

            List<FlashInfo> result = new List<FlashInfo>();
            foreach (string dir in Directory.GetDirectories("\\"))
            {
                if (dir.Equals("\\Network", StringComparison.CurrentCultureIgnoreCase))
                    continue;

                // A root folder is kept only if it is the internal folder or has the Temporary
                // attribute. For example, with internalDir \FlashDisk, a plain \Windows folder is
                // skipped, while \FlashDisk is kept even without that attribute.
                bool isInternal = internalDir != null && dir.Equals(internalDir, StringComparison.CurrentCultureIgnoreCase);
                if ((new FileInfo(dir).Attributes & FileAttributes.Temporary) != FileAttributes.Temporary && !isInternal)
                    continue;

                long freeToCaller = 0;
                long totalBytes = 0;
                long totalFreeBytes = 0;
                // Folders whose space query fails are left out; FreeSpace takes the total free
                // bytes rather than the bytes available to the caller.
                if (GetDiskFreeSpaceEx(dir, ref freeToCaller, ref totalBytes, ref totalFreeBytes))
                {
                    FlashInfo info = new FlashInfo();
                    info.Path = dir;
                    info.FreeSpace = totalFreeBytes;
                    info.Size = totalBytes;
                    info.IsInternalFlash = isInternal;
                    result.Add(info);
                }
            }
            return result.ToArray();
        }
    }
}
