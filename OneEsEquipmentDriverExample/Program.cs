using System;
using BraroLin.IxbeNiaOnline.OneEs.OneEsEquipmentDriver.ComTypes;

namespace OneEsEquipmentDriverExample
{
    /// <summary>
    /// Играет роль 1С: создаёт драйвер по ProgId и вызывает его в том порядке, в каком это делает 1С,
    /// печатая ответы. Аргументы: адрес сервера, пароль диспетчера, логин пользователя ТСД.
    /// </summary>
    internal static class Program
    {
        private const string ProgId = "IxbeNiaOnline.OneEsDriver";

        private static IIxbeNiaOnlineEquipmentDriver _driver;

        private static int Main(string[] args)
        {
            string serverAddress = args.Length > 0 ? args[0] : "127.0.0.1";
            string password = args.Length > 1 ? args[1] : string.Empty;
            string userLogin = args.Length > 2 ? args[2] : string.Empty;

            // Под Windows драйвер, зарегистрированный в COM (regasm), создаётся по ProgId; в Mono COM нет — создаётся сам класс.
            Type driverType = (Environment.OSVersion.Platform == PlatformID.Win32NT ? Type.GetTypeFromProgID(ProgId) : null) ?? typeof(IxbeNiaOnlineEquipmentDriver);
            _driver = (IIxbeNiaOnlineEquipmentDriver)Activator.CreateInstance(driverType);

            Console.WriteLine("GetVersion: " + _driver.GetVersion());

            string name, description, equipmentType, downloadUrl;
            int interfaceRevision;
            bool integrationLibrary, mainDriverInstalled;
            _driver.GetDescription(out name, out description, out equipmentType, out interfaceRevision, out integrationLibrary, out mainDriverInstalled, out downloadUrl);
            Console.WriteLine("GetDescription: {0}; {1}; {2}; ревизия {3}; {4}", name, description, equipmentType, interfaceRevision, downloadUrl);

            string parameters;
            _driver.GetParameters(out parameters);
            Console.WriteLine("GetParameters:" + Environment.NewLine + parameters);

            Report("SetParameter ServerAddress", _driver.SetParameter("ServerAddress", serverAddress));
            Report("SetParameter Password", _driver.SetParameter("Password", password));
            Report("SetParameter UserLogin", _driver.SetParameter("UserLogin", userLogin));
            Report("SetParameter ClearTablesAfterDownload", _driver.SetParameter("ClearTablesAfterDownload", false));
            Report("SetParameter EqupimentType", _driver.SetParameter("EqupimentType", equipmentType));

            // Тест устройства 1С вызывает из настроек драйвера, до подключения: он сам открывает и закрывает соединение
            string additionalDescription, demoModeIsActivated;
            Report("DeviceTest", _driver.DeviceTest(out additionalDescription, out demoModeIsActivated), demoModeIsActivated);

            string deviceId;
            Report("Open", _driver.Open(out deviceId), "идентификатор устройства: " + deviceId);

            string table;
            Report("DownloadTable", _driver.DownloadTable(deviceId, out table), Environment.NewLine + table);

            Report("ClearTable", _driver.ClearTable(deviceId));
            Report("Close", _driver.Close(deviceId));
            return 0;
        }

        private static void Report(string call, bool success, string result = null)
        {
            if (success)
            {
                Console.WriteLine(call + ": успешно " + result);
                return;
            }

            string error;
            _driver.GetLastError(out error);
            Console.WriteLine(call + ": ошибка: " + error);
        }
    }
}
