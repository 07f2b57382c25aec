using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using BraroLin.Common.Translation;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.Terminal.Hardware.Bluetooth;

namespace BraroLin.TeldeLin.Mobile.Client.Utilities
{
    /// <summary>
    /// Общие служебные методы клиента: сообщения пользователю, разбор чисел, пути, устройство.
    /// </summary>
    internal static class Utils
    {
        private static class Consts
        {
            internal static readonly string TaskbarClassName = "HHTaskBar";
            internal static readonly int SwHide = 0;
            internal static readonly int SwShow = 5;
            internal static readonly AddressFamily BluetoothAddressFamily = (AddressFamily)32;
            internal static readonly ProtocolType RfcommProtocol = (ProtocolType)3;
            internal static readonly Guid SerialPortService = new Guid("00001101-0000-1000-8000-00805F9B34FB");
        }

        /// <summary>
        /// Путь к файлу конфигурации приложения (рядом с exe).
        /// </summary>
        public static string ConfigPath
        {
            // The config file name is the full assembly path with the extension appended, not a
            // replacement of ".exe".
            get { return Assembly.GetExecutingAssembly().Location + Client.Consts.ConfigFileExtension; }
        }

        /// <summary>
        /// Версия приложения, которую сервер сверяет с минимальной.
        /// </summary>
        public static string AppVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public static bool IsWinCe
        {
            get { return Environment.OSVersion.Platform == PlatformID.WinCE; }
        }

        public static void ShowErrorMessage(string message)
        {
            ShowMessage(message, MessageBoxIcon.Hand);
        }

        public static void ShowWarningMessage(string message)
        {
            ShowMessage(message, MessageBoxIcon.Exclamation);
        }

        public static void ShowInfoMessage(string message)
        {
            ShowMessage(message, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// The caption defaults to the application name, and Yes is the default button.
        /// </summary>
        public static DialogResult ShowQuestionMessage(string message)
        {
            return ShowQuestionMessage(message, Client.Consts.AppName);
        }

        public static DialogResult ShowQuestionMessage(string message, string caption)
        {
            return MessageBox.Show(TranslationTools.Translate(message), TranslationTools.Translate(caption), MessageBoxButtons.YesNo,
                                   MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// The error is logged before the blocking message box. An invalid session shows a fixed
        /// description instead of the exception text.
        /// </summary>
        public static void ShowUnhandledExceptionMessage(Exception exception)
        {
            Program.Log.Error("Необработанная ошибка", exception);
            if (FaultCodes.IsInvalidSession(exception))
                ShowErrorMessage(FaultCodes.InvalidSessionDescription);
            else
                ShowErrorMessage(TranslationTools.Translate("Ошибка:") + "\n" + exception.Message);
        }

        private static void ShowMessage(string message, MessageBoxIcon icon)
        {
            // Only the message is translated. The caption is always the application name.
            MessageBox.Show(TranslationTools.Translate(message), Client.Consts.AppName, MessageBoxButtons.OK, icon,
                            MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Разбирает число с точкой или запятой; null, если это не число.
        /// </summary>
        public static decimal? SafeParseDecimal(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            decimal value;
            // Commas become dots before parsing, so "1,5" gives 1.5. Because of this, "1,234.5"
            // becomes "1.234.5" and yields null. Whitespace-only text also yields null.
            var normalized = text.Trim().Replace(',', '.');
            if (decimal.TryParse(normalized, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Скрывает и блокирует панель задач Windows CE.
        /// </summary>
        public static void LockTaskbar()
        {
            // Unlock reverses both steps. Hidden and disabled are restored separately.
            var taskbar = Win32.FindWindow(Consts.TaskbarClassName, null);
            Win32.ShowWindow(taskbar, Consts.SwHide);
            Win32.EnableWindow(taskbar, false);
        }

        public static void UnlockTaskbar()
        {
            var taskbar = Win32.FindWindow(Consts.TaskbarClassName, null);
            Win32.ShowWindow(taskbar, Consts.SwShow);
            Win32.EnableWindow(taskbar, true);
        }

        /// <summary>
        /// Отправляет данные на Bluetooth-принтер (RFCOMM, последовательный порт) по адресу вида 0012F3A1B2C3 или 00:12:F3:A1:B2:C3.
        /// </summary>
        public static void SendBluetoothData(byte[] data, string address)
        {
            // Off Windows CE the Bluetooth address is ignored. PrinterStandInAddress must be set
            // as exactly "host:port", e.g. "localhost:9100" connects to port 9100.
            if (!IsWinCe)
            {
                // Стека Bluetooth Windows CE нет: данные получает заменитель принтера
                var standIn = Settings.PrinterStandInAddress.Split(':');
                using (var client = new TcpClient(standIn[0], int.Parse(standIn[1])))
                    client.GetStream().Write(data, 0, data.Length);
                return;
            }
            using (var socket = new Socket(Consts.BluetoothAddressFamily, SocketType.Stream, Consts.RfcommProtocol))
            {
                socket.Connect(new BluetoothEndPoint(address, Consts.SerialPortService));
                socket.Send(data);
                // Both directions are shut down before the socket is disposed.
                socket.Shutdown(SocketShutdown.Both);
            }
        }

        /// <summary>
        /// Адрес Bluetooth-устройства в виде SOCKADDR_BTH (Winsock CE).
        /// </summary>
        private sealed class BluetoothEndPoint : EndPoint
        {
            private readonly long _address;
            private readonly Guid _service;

            public BluetoothEndPoint(string address, Guid service)
            {
                _address = BluetoothAddress.Parse(address).ToInt64();
                _service = service;
            }

            public override AddressFamily AddressFamily
            {
                get { return Consts.BluetoothAddressFamily; }
            }

            /// <summary>
            /// The buffer is 40 bytes. The family occupies bytes 0–1 and the padding bytes 2–7 stay
            /// zero. The address goes in bytes 8–15 in BitConverter byte order, the service GUID in
            /// bytes 16–31 in ToByteArray order, and the port bytes 32–39 stay zero.
            /// </summary>
            public override SocketAddress Serialize()
            {
                // addressFamily (2) + выравнивание (6) + btAddr (8) + serviceClassId (16) + port (4)
                var result = new SocketAddress(Consts.BluetoothAddressFamily, 40);
                var address = BitConverter.GetBytes(_address);
                for (int i = 0; i < address.Length; i++)
                    result[8 + i] = address[i];
                var service = _service.ToByteArray();
                for (int i = 0; i < service.Length; i++)
                    result[16 + i] = service[i];
                return result;
            }
        }
    }
}
