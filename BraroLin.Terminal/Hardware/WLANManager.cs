using System;

using BraroLin.Barcode;
using BraroLin.Terminal.Hardware.CipherLab;
using BraroLin.Common.ActiveSync;

namespace BraroLin.Terminal.Hardware {
    /// <summary>
    /// Предоставляет статический доступ к интерфейсу управлению WiFi на текущем терминале.
    /// </summary>
    public static class WLANManager {
        /// <summary>
        /// Возвращает интерфейс управления WiFi на текущем устройстве.
        /// </summary>
        /// <remarks>Для проверки поддержки управления WiFi на текущем устройстве используйте Supports.</remarks>
        public static IWLANManager Instance {
            get {
                // The model list here and in Supports must match, because Supports is the
                // non-throwing check callers make before reading this property.
                if (BarcodeReader.CurrentReader.Model == TerminalModel.CipherLab9600CE)
                    return CipherLab9600WLANManager.Instance;
                else if (BarcodeReader.CurrentReader.Model == TerminalModel.CipherLab9300CE)
                    return CipherLab9300WLANManager.Instance;
                else
                    throw new NotSupportedException("Управление WiFi не поддерживается на этом терминале.");
            }
        }

        /// <summary>
        /// Возвращает true если модель текущего терминала поддерживает управление WiFi.
        /// </summary>
        public static bool Supports {
            get {
                // Never throws. A model without a branch here is reported as false even if
                // Instance could handle it.
                if (BarcodeReader.CurrentReader.Model == TerminalModel.CipherLab9600CE)
                    return true;
                else if (BarcodeReader.CurrentReader.Model == TerminalModel.CipherLab9300CE)
                    return true;
                else
                    return false;
            }
        }
    }
}
