/*
 * Implements the COM-registered driver that presents a server-side barcode collection document to
 * a host as a data collection terminal. Each public entry point with side effects runs its work
 * through MethodCall, which logs entry and exit, turns any exception into a false return and keeps
 * the message for GetLastError. The connection lives in the shared Global.Client. OpenService
 * creates and authorizes it lazily with the configured address and password, then looks up the
 * user for the configured login. That user's active session supplies the device id that later
 * calls must match.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver;
using BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.Properties;
using BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.Util;
using BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.Exceptions;
using BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.XmlEntites;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;
using log4net;

namespace BraroLin.IxbeNiaOnline.OneEs.OneEsEquipmentDriver.ComTypes {
    /// <summary>
    /// With ClassInterfaceType.None only the declared interface is exposed to COM, and hosts create
    /// the object by the ProgId.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IIxbeNiaOnlineEquipmentDriver))]
    [Guid("AEFA847D-807B-4F26-881B-E2DDD8A55B3B")]
    [ComVisible(true)]
    [Description("BRAROLIN: IxbeNia Online, драйвер подключаемого оборудования для ТСД")]
    [ProgId("IxbeNiaOnline.OneEsDriver")]
    public class IxbeNiaOnlineEquipmentDriver : IIxbeNiaOnlineEquipmentDriver {

        private ILog _log;
        private string Password { get; set; }
        private string UserLogin { get; set; }
        private string _locale;
        private string ServerAddress { get; set; } = Consts.Defaults.ServerAddress;
        private bool ClearTablesAfterDownload { get; set; } = Consts.Defaults.ClearTablesAfterDownload;
        /// <summary>
        /// Set only by OpenService. While it is null, any call that reads it throws, and MethodCall
        /// reports that throw as a failure.
        /// </summary>
        private UserDto _activeUser;
        /// <summary>
        /// Message of the most recent failed call. Each successful MethodCall clears it back to
        /// null.
        /// </summary>
        private string _errorDescription;

        public IxbeNiaOnlineEquipmentDriver() {
            Global.Initialize();
            _log = LogManager.GetLogger(GetType());
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription when this is called
        /// repeatedly. The returned IUnknown pointer carries a reference that the caller must
        /// release.
        /// </summary>
        public static IntPtr CreateInstanceAsInterface() {
            AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            return Marshal.GetIUnknownForObject(new IxbeNiaOnlineEquipmentDriver());
        }

        /// <summary>
        /// Probes for a missing dependency next to this assembly's own module. For a request for
        /// log4net, it tries "&lt;module dir&gt;\log4net.dll". If that file is absent or fails to
        /// load, it returns null and normal resolution failure follows.
        /// </summary>
        private static Assembly OnAssemblyResolve(Object sender, ResolveEventArgs args) {
            var comPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            var assemblyName = new AssemblyName(args.Name);
            assemblyName.CodeBase = Path.Combine(comPath, assemblyName.Name + ".dll");
            if (File.Exists(assemblyName.CodeBase)) {
                try {
                    return Assembly.Load(assemblyName);
                }
                catch {
                }
            }
            return null;
        }

        public void SetLocale(string locale) {
            _locale = locale;
        }

        public string GetVersion() {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public bool GetDescription(out string name, out string description, out string equipmentType, out int interfaceRevision, out bool integrationLibrary, out bool mainDriverInstalled, out string downloadUrl) {
            // All values are constants. No integration library or separate main driver is
            // declared.
            name = "IxbeNia Online";
            description = "BRAROLIN: IxbeNia Online, драйвер подключаемого оборудования для ТСД";
            equipmentType = "ТерминалСбораДанных";
            interfaceRevision = 1002;
            integrationLibrary = false;
            mainDriverInstalled = false;
            downloadUrl = "http://ixbenia.example";
            return true;
        }

        public int GetLastError(out string errorDescription) {
            errorDescription = _errorDescription ?? string.Empty;
            return 0;
        }

        public bool GetParameters(out string parameters) {
            parameters = Resources.ParametersXml;
            return true;
        }

        public bool SetParameter(string name, object value) {
            // The password is replaced by "..." in the entry log. Parameter names are matched
            // case-sensitively.
            return MethodCall(() => SetParameterInternal(name, value), MethodInfo.GetCurrentMethod(), new object[] { name, name == "Password" ? "..." : value });
        }

        private void SetParameterInternal(string name, object value) {
            // The equipment type parameter is accepted but ignored.
            if (name == Consts.ParameterNames.EqupimentType) {
                return;
            }
            // Unknown names are ignored and still succeed. A value of the wrong type throws on the
            // cast and the call returns false, and a null for ClearTablesAfterDownload throws on
            // unboxing.
            switch (name) {
                case "ServerAddress":
                    // Only a real change closes the client, so the next OpenService reconnects
                    // with the new value. A login change needs no close because OpenService looks
                    // up the user again each time.
                    if (ServerAddress != (string)value) {
                        ServerAddress = (string)value;
                        CloseService();
                    }
                    break;
                case "Password":
                    if (Password != (string)value) {
                        Password = (string)value;
                        CloseService();
                    }
                    break;
                case "UserLogin":
                    UserLogin = (string)value;
                    break;
                case "ClearTablesAfterDownload":
                    ClearTablesAfterDownload = (bool)value;
                    break;
            }
        }

        public bool Open(out string deviceId) {
            OpenResult returnData = new OpenResult();
            deviceId = string.Empty;
            var success = MethodCall(() => {
                returnData = OpenInternal();
            }, MethodInfo.GetCurrentMethod());
            // On failure returnData keeps its default, so deviceId ends up null rather than the
            // empty string assigned above.
            deviceId = returnData.DeviceId;
            return success;
        }

        public bool Close(string deviceId) {
            return MethodCall(() => CloseInternal(deviceId), MethodInfo.GetCurrentMethod(), deviceId);
        }

        public bool DeviceTest(out string additionalDescription, out string demoModeIsActivated) {
            DeviceTestResult returnData = new DeviceTestResult();
            additionalDescription = string.Empty; // Входит в свойство _errorDescription
            demoModeIsActivated = string.Empty;
            var success = MethodCall(() => returnData = DeviceTestInternal(), MethodInfo.GetCurrentMethod());
            // After success this is null, because MethodCall clears the field. After failure it
            // holds the exception message.
            additionalDescription = _errorDescription;
            demoModeIsActivated = returnData.DemoModeIsActivated;
            return success;
        }

        public bool GetAdditionalActions(out string actions) {
            // DoAdditionalAction acts only on the name "ClearTable".
            actions = Resources.ActionsXml;
            return true;
        }

        public bool DoAdditionalAction(string actionName) {
            return MethodCall(() => DoAdditionalActionInternal(actionName), MethodInfo.GetCurrentMethod(), actionName);
        }

        public bool UploadTable(string deviceId, string goodsTable, string packageStatus) {
            // The goods table is logged as "..." rather than its content.
            return MethodCall(() => UploadTableInternal(deviceId, goodsTable, packageStatus), MethodInfo.GetCurrentMethod(), deviceId, "...", packageStatus);
        }

        public bool DownloadTable(string deviceId, out string downloadTable) {
            DownloadTableResult returnData = new DownloadTableResult();
            downloadTable = string.Empty;
            var success = MethodCall(() => returnData = DownloadTableInternal(deviceId), MethodInfo.GetCurrentMethod(), deviceId);
            downloadTable = returnData.DownloadTable;
            return success;
        }

        public bool ClearTable(string deviceId) {
            return MethodCall(() => ClearTableInternal(deviceId), MethodInfo.GetCurrentMethod(), deviceId);
        }

        private OpenResult OpenInternal() {
            OpenResult returnData = new OpenResult();
            OpenService();
            returnData.DeviceId = _activeUser.ActiveSession.DeviceId;
            return returnData;
        }

        /// <summary>
        /// The device id is not checked. Closing just drops the shared client.
        /// </summary>
        private void CloseInternal(string deviceId) {
            CloseService();
        }

        /// <summary>
        /// Opens, reads the demo flag and closes again, so after success Global.Client is null.
        /// </summary>
        private DeviceTestResult DeviceTestInternal() {
            DeviceTestResult returnData = new DeviceTestResult();
            OpenService();
            returnData.DemoModeIsActivated = (_activeUser.ActiveSession.DemoMode ? "Демо-режим" : string.Empty);
            CloseService();
            return returnData;
        }

        private void DoAdditionalActionInternal(string actionName) {
            switch (actionName) {
                case "ClearTable":
                    OpenService();
                    // Passing the session's own device id makes CheckSerialNumber pass.
                    ClearTableInternal(_activeUser.ActiveSession.DeviceId);
                    CloseService();
                    break;
            }
        }

        /// <summary>
        /// The exception message becomes the GetLastError text.
        /// </summary>
        private bool UploadTableInternal(string deviceId, string goodsTable, string packageStatus) {
            throw new Exception("Выгрузка данных на ТСД не поддерживается.");
        }

        private DownloadTableResult DownloadTableInternal(string deviceId) {
            // The id is checked before any server call.
            CheckSerialNumber(deviceId);
            DownloadTableResult returnData = new DownloadTableResult();
            var document = Global.Client.GetVirtualDocument(_activeUser);
            if (document == null) throw new Exception("Отсутствует данные режима «Сбор штрихкодов без документа»!");
            // A document held by any user is refused, so data still being collected or set aside
            // is not taken.
            if (document.Users.Any()) {
                throw new Exception("Невозможно загрузить данные, которые в настоящий момент находятся в работе на ТСД или отложены.");
            }
            var barcodes = Global.Client.GetDocumentLinesWithBarcodes(document);
            // Lines with a zero or negative fact quantity are dropped before the barcode check, so
            // they never block the download.
            barcodes = barcodes.Where(x => x.Line.FactQty > 0).ToArray();
            // One kept line without a barcode aborts the whole download. The message names the
            // item, its characteristic if set, and the package when it differs from the item's
            // base unit, for example package "Box" against unit "pcs".
            var firstWithoutBarcode = barcodes.FirstOrDefault(x => x.Barcode == null);
            if (firstWithoutBarcode != null) {
                var unloadLine = firstWithoutBarcode.Line;
                var extraNomenclature = "\"" + unloadLine.Nomenclature.Name + "\"";
                if (unloadLine.Characteristic != null) {
                    extraNomenclature += string.Format(", характеристика \"{0}\"", unloadLine.Characteristic);
                }
                if (unloadLine.Package.Name != unloadLine.Nomenclature.Unit.Name) {
                    extraNomenclature += ", упаковка \"" + unloadLine.Package.Name + "\"";
                }
                throw new Exception("Невозможно выгрузить данные из ТСД: для товара " + extraNomenclature + " отсутствует штрихкод.");
            }
            var table = new XmlCollectedDataTable {
                Records = barcodes.Select(x => new XmlCollectedDataLine {
                    Barcode = x.Barcode.BarcodeText,
                    Quantity = x.Line.FactQty
                }).ToList()
            };
            // For two records with quantities 3 and 2.5, the log shows 2 lines and a total of 5.5.
            int linesCount = table.Records.Count;
            decimal totalQuantity = table.Records.Sum(x => x.Quantity);
            returnData.DownloadTable = XmlTools.Serialize(table);
            _log.InfoFormat("Загружен документ. Строк: {0}; общее количество: {1}", linesCount, totalQuantity);
            // The document is deleted only after serialization has succeeded. If the delete
            // throws, the whole call fails and the host receives no table.
            if (ClearTablesAfterDownload) {
                Global.Client.DeleteDocument(document);
                _log.Info("Данные удалены после успешной загрузки.");

            }
            return returnData;
        }

        /// <summary>
        /// A missing document counts as already cleared and is not an error.
        /// </summary>
        private void ClearTableInternal(string deviceId) {
            CheckSerialNumber(deviceId);
            var document = Global.Client.GetVirtualDocument(_activeUser);
            if (document != null) {
                if (document.Users.Any()) {
                    throw new Exception("Невозможно удалить данные, которые в настоящий момент находятся в работе на ТСД или отложены.");
                }
                Global.Client.DeleteDocument(document);
            }
        }

        private void OpenService() {
            // A faulted WCF channel cannot be reused, so it is discarded and rebuilt.
            if (Global.Client?.State == CommunicationState.Faulted) {
                CloseService();
            }
            if (Global.Client == null) {
                // Authorization runs once per new client, not on every OpenService.
                Global.Client = new DispatcherServiceClient(ServerAddress, null, Global.CheckCertificate);
                Global.Client.Authorize(Password);
            }
            // The user is fetched on every call, which also refreshes the session's device id and
            // demo flag.
            _activeUser = Global.Client.GetVirtualDocumentUser(UserLogin);
            if (_activeUser.ActiveSession.DemoMode) {
                _log.InfoFormat("Демо-режим");
            }
        }

        /// <summary>
        /// Close can throw on a broken channel, so Abort is tried as a fallback. Both errors are
        /// only logged.
        /// </summary>
        private void CloseService() {
            try {
                if (Global.Client != null) {
                    Global.Client.Close();
                }
            }
            catch (Exception x) {
                _log.Error("Ошибка вызова ServiceBase.Close", x);
                try {
                    Global.Client.Abort();
                }
                catch (Exception x2) {
                    _log.Error("Ошибка вызова ServiceBase.Abort", x2);
                }
            }
            // The client is cleared even when both Close and Abort fail, so the next OpenService
            // builds a new one.
            Global.Client = null;
        }

        /// <summary>
        /// Compares the ids exactly, and needs a prior OpenService because it reads _activeUser.
        /// </summary>
        private void CheckSerialNumber(string deviceId) {
            var activeId = _activeUser.ActiveSession.DeviceId;
            if (deviceId != activeId) {
                throw new WrongSerialNumberException(deviceId, activeId);
            }
        }

        /// <summary>
        /// Exceptions never reach COM from here. The error text is cleared only after the action
        /// completes, and LogLeave runs in the finally block so exit is logged with the outcome
        /// either way.
        /// </summary>
        private bool MethodCall(Action method, MethodBase methodInfo, params object[] parameters) {
            bool success = false;
            MethodLog.LogEnter(_log, methodInfo, parameters);
            try {
                method();
                _errorDescription = null;
                success = true;
            }
            catch (Exception x) {
                _errorDescription = x.Message;
                _log.Error("Ошибка при вызове метода " + methodInfo.Name, x);
            }
            finally {
                MethodLog.LogLeave(_log, methodInfo, success);
            }
            return success;
        }

        /// <summary>
        /// These small structs carry a value out of the lambda. Their default holds null when the
        /// action fails.
        /// </summary>
        private struct OpenResult {
            public string DeviceId { get; set; }
        }

        private struct DeviceTestResult {
            public string DemoModeIsActivated { get; set; }
        }

        private struct DownloadTableResult {
            public string DownloadTable { get; set; }
        }
    }
}
