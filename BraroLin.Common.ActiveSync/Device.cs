using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using BraroLin.Common.ActiveSync.Interop;
using BraroLin.Common.ActiveSync.Properties;
using System.IO;


namespace BraroLin.Common.ActiveSync
{
    /// <summary>
    /// Отображает устройство WinCE-систем, подключенное по ActiveSync
    /// </summary>
    public class Device : IDisposable
    {
        private object SyncRoot = new object();
        private ActiveSyncDesktop mobjParent;		//!< Родительский объект Active-Sync-десктопа
        private Interop.IRAPIDevice mcomDevice;		//!< COM-объект Windows-устройства, полученный из IRAPIDesktop
        private Interop.RAPI_DEVICEINFO DevInfo;	//!< Структура с информацией об устройстве...
        private Interop.IRAPISession mcomSession;	//!< COM-объект, представляющий активную сессию с устройством
        private bool mbolDisposed = false;			//!< Был ли освобожден объект?
        private string mstrManufacturer = string.Empty;	//!< Производитель терминала
        private string mstrModel = string.Empty;		//!< Модель терминала
        private string mstrSerialNumber = string.Empty;	//!< Серийный номер терминала
        private string _alternateSerialNumber = string.Empty;
        private static readonly string AgentPath = @"\Temp\TerminalAgentLite.dll"; //!< Полный путь к терминальному агенту на устройстве
        private static readonly string ReaderDllPath = @"\Temp\ReaderDll_9500PPC.dll"; //!< Полный путь к библиотеке управления сканером 9500PPC
        private string mstrFlashCard = string.Empty;
        private static readonly string FlashMacro = "$FLASH$";

        [Flags]
        public enum FormatMessageFlags : int
        {
            FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000,
        }

        [DllImport(@"kernel32", SetLastError = true)]
        private static extern uint FormatMessage(
            FormatMessageFlags dwFlags,
            IntPtr lpSource,
            int dwMessageId,
            int dwLanguageId,
            StringBuilder Buffer,
            int nSize,
            IntPtr pArguments
        );

        //! Конструктор КПК-устройства
        /// <param name="ComDevice">COM-устройство WindowsMobile, полученное из IRAPIDesktop</param>
        /// <param name="Parent">Родительский объект ActiveSync-десктопа</param>
        internal Device(Interop.IRAPIDevice ComDevice, ActiveSyncDesktop Parent)
        {
            mobjParent = Parent;
            mcomDevice = ComDevice;
            DevInfo = mcomDevice.GetDeviceInfo();
            mFile = new DeviceFile(this);
            mRegistry = new DeviceRegistry(this);
            mDirectory = new DeviceDirectory(this);
        }
        // Основные настройки терминала
        #region PublicProperties

        /// <summary>
        /// Открывает новую IRAPISession сессию с устройством, либо возвращает положительный
        /// результат, если сессия была открыта ранее.
        /// </summary>
        /// <returns>IRAPISession-объект для установленной сессии.</returns>
        internal Interop.IRAPISession OpenSession()
        {
            mobjParent.CheckCrossThreadCalls();
            lock (SyncRoot)  
            {
                if (mbolDisposed)
                    throw new ObjectDisposedException(@"Device");

                if ( mcomSession == null )
                {
                    if (DevInfo.OsVersionMajor < 5) { //WinCe 4.2
                        mcomSession = new CE42Session();
                    }
                    else {//WM5, WinCe 5.0
                        mcomSession = mcomDevice.CreateSession();
                    };
                    mcomSession.CeRapiInit();
                    if (GetDevicePlatform() == Platform.WindowsMobile5) {
                        SetOpenModel(); // в режиме WM5 открываем возможность загрузки dll и exe
                    }
                }
                return mcomSession;
            }
        }

        /// <summary>
        /// Закрывает сессию с устройством. После вызова данного метода все дочерние
        /// объекты данного терминала перестают работать.
        /// </summary>
        public void Dispose()
        {
            mobjParent.CheckCrossThreadCalls();
            lock ( SyncRoot )
            {
            mbolDisposed = true;
            if ( mcomSession != null )
            {
                mcomSession.CeRapiUninit();
                mcomSession = null;
            }
            mobjParent.RemoveDevice( this );
            }
        }

        /// <summary>
        /// Идентификатор сессии с КПК-устройством
        /// </summary>
        public Guid DeviceID {get {return DevInfo.DeviceId;}}
        /// <summary>
        /// Символьное имя КПК-устройства
        /// </summary>
        public string Name {get {return DevInfo.Name;}}
        /// <summary>
        /// Платформа, под управлением которой работает КПК-устройство
        /// </summary>
        public string PlatformName {get {return DevInfo.Platform;}}
        /// <summary>
        /// Операционная система КПК-устройства
        /// </summary>
        public Version OSVersion {get {return new Version(DevInfo.OsVersionMajor, DevInfo.OsVersionMinor);}}
        #endregion

        /// <summary>
        /// Проверяет, не была получена какая-нибудь ошибка предыдущей операцией с устройством.
        /// В случае, если операция прошла с ошибкой, инициирует обработку этой ошибки с выдачей
        /// соответствующего исключения. Если ошибка не была получена, данный метод ничего
        /// не делает
        /// </summary>
        internal void CheckLastError()
        {
            CheckLastError(0);
        }

        /// <summary>
        /// Проверяет, не была получена какая-нибудь ошибка предыдущей операцией с устройством.
        /// В случае, если операция прошла с ошибкой, инициирует обработку этой ошибки с выдачей
        /// соответствующего исключения. Если ошибка не была получена, данный метод ничего
        /// не делает
        /// </summary>
        internal void CheckLastError(int code)
        {
            mobjParent.CheckCrossThreadCalls();
            lock(SyncRoot)
            {
                if (mcomSession == null)
                {
                    throw new ObjectDisposedException(@"IRAPISession");
                }

                if (code == 0)
                {
                    code = mcomSession.CeGetLastError();
                }
                if (code == 0)
                {
                    code = mcomSession.CeRapiGetError();
                }

                if (code != 0)
                {
                    var df = new StringBuilder(4 * 1024);
                    FormatMessage(FormatMessageFlags.FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, code, 0, df, df.Capacity, IntPtr.Zero);
                    string errorMessage = df.ToString();
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = errorMessage.TrimEnd('\r', '\n');
                    }
                    else if (code >= 0x0 && code < 0x10000)
                    {
                        errorMessage = string.Format("Ошибка RAPI {0}", code);
                    }
                    else
                    {
                        errorMessage = string.Format("Ошибка RAPI 0x{0:X}", code);
                    }
                    throw new Win32Exception(errorMessage);
                }
            }
        }

        #region File Services members
        /// <summary>
        /// Предоставляет доступ к сервисам файловой системы
        /// </summary>
        public DeviceFile File { get { return mFile; } } DeviceFile mFile;
        /// <summary>
        /// Предоставляет доступ к сервисам управления системным реестром
        /// </summary>
        public DeviceRegistry Registry { get { return mRegistry; } } DeviceRegistry mRegistry;
        #endregion

        #region Directory members
        /// <summary>
        /// Предоставляет доступ к сервисам работы c каталогами.
        /// </summary>
        public DeviceDirectory Directory { get { return mDirectory; } } DeviceDirectory mDirectory;
        #endregion

        #region Misc Service Members
        /// <summary>
        /// Эквивалентна нативной CreateProcess()
        /// </summary>
        /// <param name="ApplicationName">Путь к исполняемому файлу</param>
        /// <returns>Программный дескриптор созданного процесса</returns>
        public IntPtr CreateProcess(string ApplicationName)
        {
            return this.CreateProcess(ApplicationName, null);
        }

        public IntPtr CreateProcess(string ApplicationName, string CommandLine)
        {
            PROCESS_INFORMATION ProcInfo = new PROCESS_INFORMATION();
            ProcInfo.dwProcessId = ProcInfo.dwThreadId = 0;
            ProcInfo.hProcess = ProcInfo.hThread = IntPtr.Zero;
            
            int res = OpenSession().CeCreateProcess(ApplicationName, CommandLine, IntPtr.Zero, IntPtr.Zero,
                false, ProcessCreationFlags.None, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref ProcInfo);
            if (res == 0)
            {
                if (OpenSession().CeGetLastError() == 87) // в случае WM5 может быть непонятная ошибка 87
                {
                    var session2 = new CE42Session();
                    res = session2.CeCreateProcess(ApplicationName, CommandLine, IntPtr.Zero, IntPtr.Zero,
                        false, ProcessCreationFlags.None, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref ProcInfo);
                    if (res == 0)
                    {
                        CheckLastError(session2.CeGetLastError());
                        return IntPtr.Zero;
                    }
                }
                else 
                {
                    CheckLastError();
                    return IntPtr.Zero;
                }
            }
            return ProcInfo.hProcess;
        }

        /// <summary>
        /// Возвращает размер доступного свободного пространства в хранилище объектов
        /// устройства (файловая система)
        /// </summary>
        public int FreeStoreSpace 
        {
            get 
            {
                STORE_INFORMATION info = new STORE_INFORMATION();
                OpenSession().CeGetStoreInformation(ref info);
                return info.dwFreeSize;
            }
        }

        /// <summary>
        /// Возвращает символьное представление диска для флеш-карты терминала.
        /// </summary>
        public string FlashCard
        {
            get
            {
                GetTerminalInfoInternal();
                return mstrFlashCard;
            }
        }

        // Вызов любой функции произвольной DLL-библиотеки

        /// <summary>
        /// Позволяет вызвать произвольную функцию CE-библиотеки, явно не поддерживаемую
        /// данным программным продуктом.
        /// </summary>
        /// <param name="FileName">Путь к динамической библиотеке на терминале</param>
        /// <param name="FunctionName">Символьное имя функции</param>
        /// <param name="InData">Двоичный буфер входных данных</param>
        /// <returns>
        /// Двоичный буфер фыходных данных. Если рабоа функции закончилась ошибкой,
        /// возвращает null
        /// </returns>
        public byte[] InvokeDll(string FileName, string FunctionName, byte[] InData)
        {
            mobjParent.CheckCrossThreadCalls();
            // Проверяем параметры вызова
            byte[] InBytes = InData ?? new byte[0];

            int OutBytes = 0;
            IntPtr pOutput = IntPtr.Zero;
            OpenSession().CeRapiInvoke(FileName, FunctionName, InBytes.Length, InBytes, out OutBytes, out pOutput, IntPtr.Zero, 0);

            byte[] _OutData = null;
            if (OutBytes > 0 && pOutput != IntPtr.Zero)
            {
                _OutData = new byte[OutBytes];
                Marshal.Copy(pOutput, _OutData, 0, OutBytes);
            }
            if (pOutput != IntPtr.Zero)
            {
                API.LocalFree(pOutput);
                pOutput = IntPtr.Zero;
            }
            return _OutData;
        }

        /// <summary>
        /// Разворачиваем DLL-библиотеку с терминальным агентом
        /// </summary>
        private void DeployAgent(bool Force)
        {
            if (Force || !File.Exists(AgentPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(AgentPath)); //на WM6 параллельный вызов RAPI-вызовы возможен только при существовании папки \Temp
                var buf = Resources.TerminalAgentLite;
                File.WriteAllBytes(AgentPath, buf);
                if (GetDevicePlatform() == Platform.PocketPC)
                {
                    if (File.Exists(@"\DiskOnChip") &&
                        (File.GetAttributes(@"\DiskOnChip") & FileAttributes.Temporary) == FileAttributes.Temporary)
                    {
                        var buf2 = Resources.ReaderDll_9500PPC; //показать сканером VelraRa 9500PPC под WM5
                        try
                        {
                            File.WriteAllBytes(ReaderDllPath, buf2);
                        }
                        catch { }
                    }
                }
            }
        }

        private void DeleteAgent()
        {
            try
            {
                File.Delete(AgentPath, false);
            }
            catch { }
            try
            {
                File.Delete(ReaderDllPath, false);
            }
            catch { }
        }

        public Platform GetDevicePlatform()
        {
            //http://pocketpcdn.com/articles/wm_version.html
            //WM5.0/CE5, 5.1/Win Embedded CE6.0
            if ((OSVersion.Major == 6) && (OSVersion.Minor == 0)) return Platform.WindowsCE5;
            if ((OSVersion.Major == 6) && (OSVersion.Minor >= 1)) return Platform.WindowsMobile5;
            if ((OSVersion.Major == 5) && (OSVersion.Minor == 0)) return Platform.WindowsCE5;
            if ((OSVersion.Major == 5) && (OSVersion.Minor >= 1)) return Platform.WindowsMobile5;
            if ((OSVersion.Major == 4) && (OSVersion.Minor >= 21)) return Platform.PocketPC;
            if ((OSVersion.Major == 4) && (OSVersion.Minor == 20)) return Platform.WindowsCE4;
            return Platform.Unknown;
        }

        private bool mbolAgentInvoked = false;

        private TerminalManufacturer mManufacturer;
        private TerminalModel mModel;

        /// <summary>
        /// Внутреннее использование. Узнает производитель терминала, Модель, Серийный номер.
        /// </summary>
        private void GetTerminalInfoInternal()
        {
            lock (SyncRoot)
            {
                if (mbolAgentInvoked)
                    return;

                DeployAgent(true);

                byte[] _OutBytes = InvokeDll(AgentPath, "GetTerminalInfo", null);
                DeleteAgent();
                string[] strOut;
                string strInfo = Encoding.Unicode.GetString(_OutBytes).TrimEnd('\0');
                strOut = strInfo.Split(new string[] { "\r\n" }, StringSplitOptions.None);

                if (strOut.Length != 4)
                    throw new Exception("Терминальный агент вернул неверные данные.");

                mstrManufacturer = strOut[0];
                mstrModel = strOut[1];
                mstrSerialNumber = strOut[2];
                _alternateSerialNumber = strOut[3];

                // делаем Enum-типы
                try
                {
                    if (string.IsNullOrEmpty(mstrManufacturer))
                        mManufacturer = TerminalManufacturer.Unknown;
                    else
                        mManufacturer = (TerminalManufacturer)Enum.Parse(typeof(TerminalManufacturer), mstrManufacturer);
                }
                catch { mManufacturer = TerminalManufacturer.Unknown; }
                try
                {
                    if (string.IsNullOrEmpty(mstrModel))
                        mModel = TerminalModel.Unknown;
                    else
                        mModel = (TerminalModel)Enum.Parse(typeof(TerminalModel), mstrModel);
                }
                catch { mModel = TerminalModel.Unknown; }

                // выбираем путь к флеш-карте
                switch (mManufacturer)
                {
                    case TerminalManufacturer.CipherLab:
                        if (mModel == TerminalModel.CipherLab9700)
                            mstrFlashCard = @"\USER_DATA";
                        else
                            mstrFlashCard = @"\DiskOnChip";
                        break;
                    case TerminalManufacturer.Unitech:
                        mstrFlashCard = @"\Flash Storage";
                        break;
                    case TerminalManufacturer.Velrara:
                        if ((mModel == TerminalModel.VelraraPegaso)
                            |(mModel == TerminalModel.VelraraSkorpioX3)
                            |(mModel == TerminalModel.VelraraFalconX3)
                        ) mstrFlashCard = @"\FlashDisk";
                        else
                            mstrFlashCard = @"\BACKUP";
                        break;
                    case TerminalManufacturer.Metrologic:
                        mstrFlashCard = "";
                        break;
                    case TerminalManufacturer.Symbol:
                        if ((mModel == TerminalModel.SymbolMC3100_CE600)
                            | (mModel == TerminalModel.SymbolMC3000_500Core)
                            | (mModel == TerminalModel.SymbolMC3000_500Prof)
                            | (mModel == TerminalModel.SymbolMC2180)
                            | (mModel == TerminalModel.SymbolMC2100)
                        ) mstrFlashCard = @"\Application";
                        else
                            mstrFlashCard = @"\Storage Card";
                        break;
                    case TerminalManufacturer.Honeywell:
                        switch (mModel)
                        {
                            case TerminalModel.HoneywellDolphin6100:
                            case TerminalModel.HoneywellDolphin6000:
                            case TerminalModel.HoneywellScanPal5100:
                                mstrFlashCard = @"\Honeywell";
                                break;
                            case TerminalModel.HoneywellMX7Tecton:
                            case TerminalModel.HoneywellMX7TectonWM:
                                mstrFlashCard = @"\System";
                                break;
                            case TerminalModel.HoneywellIntermecCK3X:
                            case TerminalModel.HoneywellIntermecCK3R:
                                mstrFlashCard = @"\Flash File Store";
                                break;
                            default:
                                mstrFlashCard = @"\IPSM";
                                break;
                        }
                        break;
                    case TerminalManufacturer.Bluebird:
                        mstrFlashCard = @"\PocketStore";
                        break;
                    case TerminalManufacturer.Casio:
                        mstrFlashCard = @"\FlashDisk";
                        break;
                    case TerminalManufacturer.PointMobile:
                        if (mModel == TerminalModel.PointMobilePM260 && File.Exists(@"\File Store") && 
                            (File.GetAttributes(@"\File Store") & FileAttributes.Temporary) == FileAttributes.Temporary)
                            mstrFlashCard = @"\File Store";
                        else
                            mstrFlashCard = @"\FlashDisk";
                        break;
                    case TerminalManufacturer.MobileBase:
                        mstrFlashCard = @"\Nand";
                        break;
                    case TerminalManufacturer.Unknown:
                    default:
                        mstrFlashCard = "";
                        break;
                }

                mbolAgentInvoked = true;
            }
        }

        /// <summary>
        /// Возвращает серийный номер терминального устройства.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                GetTerminalInfoInternal();
                return mstrSerialNumber;
            }
        }

        /// <summary>
        /// Возвращает альтернативный серийный номер терминального устройства.
        /// </summary>
        public string AlternateSerialNumber
        {
            get
            {
                GetTerminalInfoInternal();
                return _alternateSerialNumber;
            }
        }

        /// <summary>
        /// Возвращает производителя
        /// </summary>
        public TerminalManufacturer Manufacturer
        {
            get
            {
                GetTerminalInfoInternal();
                return mManufacturer;
            }
        }

        /// <summary>
        /// Возвращает модель
        /// </summary>
        public TerminalModel Model
        {
            get
            {
                GetTerminalInfoInternal();
                return mModel;
            }
        }

        /// <summary>
        /// Получает сведения о производителе, модели и серийном номере терминала
        /// </summary>
        /// <param name="Manufacturer">Производитель терминала</param>
        /// <param name="Model">Модель устройства</param>
        /// <param name="SerialNumber">Серийный номер</param>
        public void GetTerminalInfo(out string Manufacturer, out string Model, out string SerialNumber)
        {
            GetTerminalInfoInternal();
            Manufacturer = mstrManufacturer;
            Model = mstrModel;
            SerialNumber = mstrSerialNumber;
        }
        #endregion
        #region Process Managing
        /// <summary>
        /// Синхронно дожидается завершения указанного процесса. Время ожидания указывается
        /// в секундах.
        /// </summary>
        /// <param name="hProcess">Программный дескриптор процесса, который нужно дождаться</param>
        /// <param name="Timeout">Время, которое нужно подождать, в секундах</param>
        /// <returns>True, если процесс завершился корректно, false, если истекло время ожидания</returns>
        public bool WaitForProcess(IntPtr hProcess, int Timeout)
        {
            int dummy;
            return WaitForProcess(hProcess, Timeout, out dummy);
        }

        /// <summary>
        /// Синхронно дожидается завершения указанного процесса. Время ожидания указывается
        /// в секундах.
        /// </summary>
        /// <param name="hProcess">Программный дескриптор процесса, который нужно дождаться</param>
        /// <param name="Timeout">Время, которое нужно подождать, в секундах</param>
        /// <param name="ExitCode">Код, которые вернул завершившийся процесс</param>
        /// <returns>True, если процесс завершился корректно, false, если истекло время ожидания</returns>
        public bool WaitForProcess(IntPtr hProcess, int Timeout, out int ExitCode)
        {
            ExitCode = -1;

            DeployAgent(true);
            for (int i = 0; i < Timeout; ++i)
            {
                if (IsProcessFinished(hProcess, out ExitCode))
                    return true;
                System.Threading.Thread.Sleep(1000);
            }
            return false;
        }

        public void ParseFlashMacro(ref string inStr)
        {
            GetTerminalInfoInternal();
            if (!string.IsNullOrEmpty(inStr) && inStr.Contains(FlashMacro))
                inStr = inStr.Replace(FlashMacro, FlashCard);
        }

        public long GetFreeStorage(string drive)
        {
            ParseFlashMacro(ref drive);
            if (string.IsNullOrEmpty(drive))
                drive = @"\";

            DeployAgent(true);
            byte[] buffer = InvokeDll(AgentPath, "GetStorageFreeSize", Encoding.Unicode.GetBytes(drive));
            DeleteAgent();
            if (buffer == null)
            {
                return -1;
            }
            var freeSizeB = BitConverter.ToInt32(buffer, 0);
            return freeSizeB;
        }

        public long GetFreeStorageKb(string drive)
        {
            var freeSizeB = GetFreeStorage(drive);
            if (freeSizeB < 0)
                return freeSizeB;
            return freeSizeB / 1024;
        }

        public long GetFreeStorageMb(string drive)
        {
            var freeSizeKb = GetFreeStorageKb(drive);
            if (freeSizeKb < 0)
                return freeSizeKb;
            return freeSizeKb / 1024;
        }

        public bool ChangeStorageSize(UInt32 sizeMB, bool checkSize)
        {
            return SetStorageSize(sizeMB * 1024UL * 1024UL, checkSize);
        }

        public bool SetStorageSize(ulong availableFreeSize, bool checkSize)
        {
            var param = new List<byte>();
            param.AddRange(BitConverter.GetBytes(checkSize ? 1 : 0));
            param.AddRange(BitConverter.GetBytes(availableFreeSize));
            DeployAgent(true);
            byte[] buffer = InvokeDll(AgentPath, "ChangeStorageSize", param.ToArray());
            DeleteAgent();
            if (buffer == null)
            {
                return false;
            }
            var procEx = BitConverter.ToInt32(buffer, 0);
            return procEx == 0;
        }

        internal bool IsProcessFinished(IntPtr hProcess, out int ExitCode)
        {
            byte[] InData = BitConverter.GetBytes((UInt32)(hProcess.ToInt64()));
            byte[] PackedResult = InvokeDll(AgentPath, "IsProcessComplete", InData);
            if (PackedResult == null)
            {
                ExitCode = -1;
                return false;
            }
            var procEx = BitConverter.ToInt32(PackedResult, 0);
            ExitCode = BitConverter.ToInt32(PackedResult, 4);
            return (procEx != 0);
        }

        private void SetOpenModel()
        {
            //явно указываем WM5, CAB-файлы и EXE-файлы...
            if (GetDevicePlatform() == Platform.WindowsMobile5)
                if ((int)Registry.GetValue(RegistryRootKeys.HKEY_LOCAL_MACHINE, @"Security\Policies\Policies","00001001",2) != 1)
                {
                    File.WriteAllBytes(@"\SetPolicies.exe", Resources.SetPolicies);
                    CreateProcess(@"\SetPolicies.exe");
                    //в случае <5 секунд хотя бы одно из приложений, работающих с kernel rights, вылетает
                    for (int i = 0; i < 10; i++)
                    {
                    	System.Threading.Thread.Sleep(1000);
                        if ((int)Registry.GetValue(RegistryRootKeys.HKEY_LOCAL_MACHINE, @"Security\Policies\Policies", "00001001",2) == 1)
                            break;
                    }
                    File.Delete(@"\SetPolicies.exe", false);
                };

            Registry.SetValue(RegistryRootKeys.HKEY_LOCAL_MACHINE, @"Security\CertMod", "AllowUntrustedApps", 1);
            Registry.SetValue(RegistryRootKeys.HKEY_LOCAL_MACHINE, @"Security\Policies\Policies", "00001006", 1); //runFromPath
            Registry.SetValue(RegistryRootKeys.HKEY_LOCAL_MACHINE, @"Security\Policies\Policies", "0000101a", 1);
            Registry.SetValue(RegistryRootKeys.HKEY_LOCAL_MACHINE, @"Security\Policies\Policies", "0000101b", 1);
        }

        /// <summary>
        /// Эквивалентна нативной SHCreateShortcut
        /// </summary>
        public void CreateShortcut(string Shortcut, string Target)
        {
            if (!OpenSession().CeSHCreateShortcut(Shortcut, Target)) CheckLastError();
        }
        #endregion
    }

    partial class CE42Session : IRAPISession
    {
        public void CeRapiInit()
        {
            RAPI.CeRapiInit();
        }

        public int CeRapiUninit()
        {
            return RAPI.CeRapiUninit();
        }

        public int CeGetLastError()
        {
            return RAPI.CeGetLastError();
        }

        public int CeRapiGetError()
        {
            return RAPI.CeRapiGetError();
        }

        public void CeRapiFreeBuffer(IntPtr Buffer)
        {
            RAPI.CeRapiFreeBuffer(Buffer);
        }


        public IntPtr CeFindFirstFile(string FileName, ref CE_FIND_DATA FindData)
        {
            return RAPI.CeFindFirstFile(FileName, ref FindData);
        }
        public bool CeFindNextFile(IntPtr FoundFile, ref CE_FIND_DATA FindData)
        {
            return RAPI.CeFindNextFile(FoundFile, ref FindData);
        }
        public bool CeFindClose(IntPtr FoundFile)
        {
            return RAPI.CeFindClose(FoundFile);
        }
        public int CeGetFileAttributes(string FileName)
        {
            return RAPI.CeGetFileAttributes(FileName);
        }
        public bool CeSetFileAttributes(string FileName, int FileAttrib)
        {
            return RAPI.CeSetFileAttributes(FileName, FileAttrib);
        }

        public IntPtr CeCreateFile(string lpFileName, DesiredAccess dwDesiredAccess,
            FileShare dwShareMode, IntPtr lpSecurityAttributes, FileMode dwCreationDisposition,
            int dwFlagsAndAttributes, IntPtr hTemplateFile)
        {
            return RAPI.CeCreateFile(lpFileName, dwDesiredAccess, dwShareMode, lpSecurityAttributes,
                dwCreationDisposition, dwFlagsAndAttributes, hTemplateFile);
        }

        public bool CeReadFile(IntPtr hFile, byte[] Buffer, int nNumberOfBytesToRead,
            ref int lpNumberOfBytesRead, IntPtr lpOverlapped)
        {
            return RAPI.CeReadFile(hFile, Buffer, nNumberOfBytesToRead, ref lpNumberOfBytesRead, lpOverlapped);
        }

        public bool CeWriteFile(IntPtr hFile, byte[] Buffer, int nNumberOfBytesToWrite,
            ref int lpNumberOfBytesWritten, IntPtr lpOverlapped)
        {
            return RAPI.CeWriteFile(hFile, Buffer, nNumberOfBytesToWrite,
                ref lpNumberOfBytesWritten, lpOverlapped);
        }
        public bool CeCloseHandle(IntPtr hObject)
        {
            return RAPI.CeCloseHandle(hObject);
        }

        public bool CeFindAllFiles(string Path, FindAllFilesFlags Flags, ref int FoundCount,
            ref IntPtr ppFindDataArray)
        {
            return RAPI.CeFindAllFiles(Path, Flags, ref FoundCount,
                ref ppFindDataArray);
        }

        public void CeFindFirstDatabase()
        {
            throw new NotSupportedException();
        }
        public void CeFindNextDatabase()
        {
            throw new NotSupportedException();
        }
        public void CeOidGetInfo()
        {
            throw new NotSupportedException();
        }

        public void CeCreateDatabase()
        {
            throw new NotSupportedException();

        }
        public void CeOpenDatabase()
        {
            throw new NotSupportedException();
        }
        public void CeDeleteDatabase()
        {
            throw new NotSupportedException();
        }
        public void CeReadRecordProps()
        {
            throw new NotSupportedException();
        }
        public void CeWriteRecordProps()
        {
            throw new NotSupportedException();
        }
        public void CeDeleteRecord()
        {
            throw new NotSupportedException();
        }
        public void CeSeekDatabase()
        {
            throw new NotSupportedException();
        }
        public void CeSetDatabaseInfo()
        {
            throw new NotSupportedException();
        }

        public int CeSetFilePointer(IntPtr hFile, int Distance, ref int lpDistanceToMoveHigh,
            SeekOrigin MoveMethod)
        {
            return RAPI.CeSetFilePointer(hFile, Distance, ref lpDistanceToMoveHigh, MoveMethod);
        }

        public bool CeSetEndOfFile(System.IntPtr hFile)
        {
            return RAPI.CeSetEndOfFile(hFile);
        }

        public bool CeCreateDirectory(string PathName, IntPtr SecurityAttributes)
        {
            return RAPI.CeCreateDirectory(PathName, SecurityAttributes);
        }

        public bool CeRemoveDirectory(string PathName)
        {
            return RAPI.CeRemoveDirectory(PathName);
        }

        public int CeCreateProcess(string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes,
            IntPtr lpThreadAttributes, bool bInheritHandles, ProcessCreationFlags dwCreationFlags,
            IntPtr lpEnvironment, IntPtr lpCurrentDirectory, IntPtr lpStartupInfo,
            ref PROCESS_INFORMATION lpProcessInformation)
        {
            return RAPI.CeCreateProcess(lpApplicationName, lpCommandLine, lpProcessAttributes, lpThreadAttributes,
                bInheritHandles, dwCreationFlags, lpEnvironment, lpCurrentDirectory,
                lpStartupInfo, ref lpProcessInformation);
        }

        public bool CeMoveFile(string ExistingFileName, string NewFileName)
        {
            return RAPI.CeMoveFile(ExistingFileName, NewFileName);
        }

        public bool CeCopyFile(string ExistingFileName, string NewFileName, bool bFailIfExists)
        {
            return RAPI.CeCopyFile(ExistingFileName, NewFileName, bFailIfExists);
        }

        public bool CeDeleteFile(string FileName)
        {
            return RAPI.CeDeleteFile(FileName);
        }

        public UInt32 CeGetFileSize(IntPtr hFile, ref int FileSizeHigh)
        {
            return RAPI.CeGetFileSize(hFile, ref FileSizeHigh);
        }


        public int CeRegOpenKeyEx(IntPtr hKey, string lpszSubKey, int dwReserved,
            int samDesired, ref IntPtr phkResult)
        {
            return RAPI.CeRegOpenKeyEx(hKey, lpszSubKey, dwReserved, samDesired, ref phkResult);
        }

        public int CeRegEnumKeyEx(IntPtr hKey, int dwIndex, StringBuilder lpName, out int lpcbName, IntPtr lpReserved,
            IntPtr lpClass, IntPtr lpcbClass, IntPtr lpftLastWriteTime)
        {
            return RAPI.CeRegEnumKeyEx(hKey, dwIndex, lpName, out lpcbName, lpReserved, lpClass, lpcbClass, lpftLastWriteTime);
        }

        public int CeRegCreateKeyEx(IntPtr hKey, string lpszSubKey, int dwReserved,
            IntPtr lpszClass, int fdwOptions, int samDesired, IntPtr lpSecurityAttributes,
            ref IntPtr phkResult, ref CreateKeyDisposition lpdwDisposition)
        {
            return RAPI.CeRegCreateKeyEx(hKey, lpszSubKey, dwReserved, lpszClass, fdwOptions,
                samDesired, lpSecurityAttributes, ref phkResult, ref lpdwDisposition);
        }

        public int CeRegCloseKey(IntPtr hKey)
        {
            return RAPI.CeRegCloseKey(hKey);
        }

        public int CeRegDeleteKey(IntPtr hKey, string lpszSubKey)
        {
            return RAPI.CeRegDeleteKey(hKey, lpszSubKey);
        }

        public int CeRegEnumValue(IntPtr hKey, int dwIndex, StringBuilder lpszValueName, out int lpcbValueName, IntPtr lpReserved,
            IntPtr lpType, IntPtr lpData, IntPtr lpcbData)
        {
            return RAPI.CeRegEnumValue(hKey, dwIndex, lpszValueName, out lpcbValueName, lpReserved, lpType, lpData, lpcbData);
        }

        public int CeRegDeleteValue(IntPtr hKey, string lpszValueName)
        {
            return RAPI.CeRegDeleteValue(hKey, lpszValueName);
        }
        public void CeRegQueryInfoKey(IntPtr hKey, IntPtr lpClass, IntPtr lpcbClass, IntPtr lpReserved,
            out int lpcSubKeys, IntPtr lpcbMaxSubKeyLen, IntPtr lpcbMaxClassLen, out int lpcValues,
            IntPtr lpcbMaxValueNameLen, IntPtr lpcbMaxValueLen, IntPtr lpcbSecurityDescriptor,
            IntPtr lpftLastWriteTime)
        {
            RAPI.CeRegQueryInfoKey(hKey, lpClass, lpcbClass, lpReserved, out lpcSubKeys,
                lpcbMaxSubKeyLen, lpcbMaxClassLen, out lpcValues, lpcbMaxValueNameLen,
                lpcbMaxValueLen, lpcbSecurityDescriptor, lpftLastWriteTime);
        }

        public int CeRegQueryValueEx(IntPtr hKey, string lpValueName, IntPtr lpReserved,
            ref RegType lpType, byte[] lpData, ref int lpcbData)
        {
            return RAPI.CeRegQueryValueEx(hKey, lpValueName, lpReserved, ref lpType, lpData, ref lpcbData);
        }

        public int CeRegSetValueEx(IntPtr hKey, string lpValueName, IntPtr lpReserved,
            RegType lpType, byte[] lpIntData, int cbData)
        {
            return RAPI.CeRegSetValueEx(hKey, lpValueName, lpReserved, lpType, lpIntData, cbData);
        }

        public bool CeGetStoreInformation(ref STORE_INFORMATION lpsi)
        {
            return RAPI.CeGetStoreInformation(ref lpsi);
        }

        public void CeGetSystemMetrics()
        {
            throw new NotSupportedException();
        }
        public void CeGetDesktopDeviceCaps()
        {
            throw new NotSupportedException();
        }
        public void CeFindAllDatabases()
        {
            throw new NotSupportedException();
        }
        public void CeGetSystemInfo()
        {
            throw new NotSupportedException();
        }

        public bool CeSHCreateShortcut(string lpszShortcut, string lpszTarget)
        {
            return RAPI.CeSHCreateShortcut(lpszShortcut, lpszTarget);
        }

        public void CeSHGetShortcutTarget()
        {
            throw new NotSupportedException();
        }
        public void CeCheckPassword()
        {
            throw new NotSupportedException();
        }
        public void CeGetFileTime()
        {
            throw new NotSupportedException();
        }
        public void CeSetFileTime()
        {
            throw new NotSupportedException();
        }
        public void CeGetVersionEx()
        {
            throw new NotSupportedException();
        }
        public void CeGetWindow()
        {
            throw new NotSupportedException();
        }
        public void CeGetWindowLong()
        {
            throw new NotSupportedException();
        }
        public void CeGetWindowText()
        {
            throw new NotSupportedException();
        }
        public void CeGetClassName()
        {
            throw new NotSupportedException();
        }
        public void CeGlobalMemoryStatus()
        {
            throw new NotSupportedException();
        }
        public void CeGetSystemPowerStatusEx()
        {
            throw new NotSupportedException();
        }
        public void CeGetTempPath()
        {
            throw new NotSupportedException();
        }
        public void CeGetSpecialFolderPath()
        {
            throw new NotSupportedException();
        }

        public void CeRapiInvoke(string DllPath, string pFunctionName, Int32 cbInput,
            byte[] pInput, out int pcbOutput, out IntPtr ppOutput,
            IntPtr ppIRAPIStream, Int32 dwReserved)
        {
            RAPI.CeRapiInvoke(DllPath, pFunctionName, cbInput, pInput, out pcbOutput, out ppOutput,
                ppIRAPIStream, dwReserved);
        }	
    }
}
