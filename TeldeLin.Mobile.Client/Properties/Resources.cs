using System.Drawing;
using System.Reflection;

namespace BraroLin.TeldeLin.Mobile.Client.Properties
{
    /// <summary>
    /// Ресурсы приложения (встроены в сборку).
    /// </summary>
    internal static class Resources
    {
        private static Icon _chargingIcon;

        /// <summary>
        /// Значок зарядки батареи (пустая заготовка 16x16).
        /// </summary>
        internal static Icon ChargingIcon
        {
            get
            {
                // The icon is loaded once and cached. If the resource name does not match the
                // embedded file, the stream is null and creating the Icon fails.
                if (_chargingIcon == null)
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("BraroLin.TeldeLin.Mobile.Client.Properties.ChargingIcon.ico"))
                        _chargingIcon = new Icon(stream);
                return _chargingIcon;
            }
        }
    }
}
