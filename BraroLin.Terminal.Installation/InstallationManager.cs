/*
 * Copies files and CAB packages from the local machine to a connected terminal through one Device
 * object, runs \windows\wceload.exe there to install them, and can register a CAB so it is
 * installed again after a cold boot. DeployAndInstallCab is the main path. It resolves the target
 * folders, copies the CAB with Deploy, and builds the wceload command line from the InstallOptions
 * flags. It then waits for the process and maps the outcome to InstallResult. For cold-boot
 * protection, AddColdProtectedCab deploys a Cabs.exe runner next to a Cabs.txt list and hooks the
 * runner into a manufacturer-specific startup mechanism by editing text, INI or XML files on the
 * device. DeployHelper and CleanUp form a pair that places and then removes the agent DLL in
 * \Temp.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Text;
using BraroLin.Common.ActiveSync;
using System.Xml;

namespace BraroLin.Terminal.Installation
{
    /// <summary>
    /// One removable storage root on the terminal. Path is the root-level folder, and FreeSpace is
    /// what GetFreeStorage returned when the FlashCards list was first built.
    /// </summary>
    public struct FlashCardInfo
    {
        public string Path;
        public long FreeSpace;
    }

    /// <summary>
    /// Outcome of DeployAndInstallCab. OK means wceload finished within the wait with exit code 0.
    /// Timeout means the wait did not succeed. Failed covers a zero process handle, a nonzero exit
    /// code, or a refused pre-install storage request.
    /// </summary>
    public enum InstallResult
    {
        OK,
        Failed,
        Timeout,
    }

    public class InstallationManager
    {
        /// <summary>
        /// Terminal folder where DeployHelper places the agent DLL and from which CleanUp deletes
        /// it.
        /// </summary>
        const string TempDir = @"\Temp";

        const string fnTerminalAgent = "TerminalAgentLite.dll";

        /// <summary>
        /// The single terminal connection that every operation uses; it is set once in the
        /// constructor.
        /// </summary>
        Device dev;
        string AppPath;
        string mstrSerialNumber = null;

        /// <summary>
        /// Cache behind FlashCards. It stays null until the property is first read; after that the
        /// same array, with its free-space snapshot, is returned.
        /// </summary>
        FlashCardInfo[] maFlashCards = null;

        public InstallationManager(Device device)
        {
            dev = device;

            // Read once at construction, so SerialNumber never queries the device again.
            mstrSerialNumber = dev.SerialNumber;
            // Resolves the local folder of the running assembly's first module; DeployHelper reads
            // the agent DLL from this folder.
            AppPath = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            AppPath = Path.GetDirectoryName(AppPath);
        }

        public string SerialNumber
        {
            get
            {
                return mstrSerialNumber;
            }
        }

        public FlashCardInfo[] FlashCards
        {
            get
            {
                // The list is built only on the first read. Later reads do not rescan the device,
                // so FreeSpace can be out of date after files have been deployed.
                if (maFlashCards == null)
                {
                    string[] RootDirs = dev.Directory.GetDirectories(@"\");

                    List<FlashCardInfo> InfoList = new List<FlashCardInfo>();

                    foreach (string dir in RootDirs)
                    {
                        // A root folder counts as a flash card when the device reports the
                        // Temporary attribute on it. \Network is excluded by name,
                        // case-insensitively, even when it carries that attribute.
                        if ((dev.File.GetAttributes(dir) & FileAttributes.Temporary) == FileAttributes.Temporary && !dir.Equals(@"\Network", StringComparison.CurrentCultureIgnoreCase))
                        {
                            //is a flash card
                            FlashCardInfo info = new FlashCardInfo();
                            info.Path = dir;
                            info.FreeSpace = dev.GetFreeStorage(dir);

                            InfoList.Add(info);
                        }
                    }

                    maFlashCards = InfoList.ToArray();
                }
                return maFlashCards;
            }
        }

        public Device Device
        {
            get { return dev; }
        }

        public TerminalManufacturer Manufacturer
        {
            get { return dev.Manufacturer; }
        }
        public TerminalModel Model
        {
            get { return dev.Model; }
        }

        #region Deploy

        /// <summary>
        /// Copies a local file into TerminalDir under the same name, creating the folder if needed.
        /// Before writing, it asks the device for storage equal only to the growth. For example, a
        /// 300,000-byte file replacing a 200,000-byte copy gives nSize 100,000. When the new file
        /// is the same size or smaller, no storage call is made.
        /// </summary>
        void Deploy(string FileName, string SourceDir, string TerminalDir)
        {
            string SourceFile = Path.Combine(SourceDir, FileName);
            byte[] buff = File.ReadAllBytes(SourceFile);
            dev.Directory.CreateDirectory(TerminalDir);
            string TermFileName = Path.Combine(TerminalDir, FileName);
            long nSize = buff.Length;
            if (dev.File.Exists(TermFileName))
            {
                // Clears attributes so that a read-only copy, such as a CAB that
                // DeployAndInstallCab marked read-only, can be opened and overwritten.
                dev.File.SetAttributes(TermFileName, 0);
                using (RapiFileStream fs = dev.File.Open(TermFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    nSize -= fs.Length;
                }
            }
            if (nSize > 0)
            {
                // this should only be done when nSize difference total is larger than 0
                // otherwise we will chew up space.
                dev.SetStorageSize((ulong)nSize, true);
            }
            dev.File.WriteAllBytes(TermFileName, buff);
        }

        /// <summary>
        /// Writes an in-memory buffer to a full terminal path. It creates the parent folder and
        /// clears attributes on any existing file so the file can be replaced. Unlike the other
        /// overload, it makes no storage request.
        /// </summary>
        void Deploy(byte[] Source, string TerminalFileName)
        {
            string DestDir = Path.GetDirectoryName(TerminalFileName);

            dev.Directory.CreateDirectory(DestDir);

            if (dev.File.Exists(TerminalFileName))
            {
                dev.File.SetAttributes(TerminalFileName, 0);
            }

            dev.File.WriteAllBytes(TerminalFileName, Source);
        }

        #endregion

        #region Cab

        /// <summary>
        /// Convenience overload that makes no pre-install storage request and never clears the
        /// install folder.
        /// </summary>
        public InstallResult DeployAndInstallCab(string CabFileName, string SourceDir, string CabDestDir, string InstallDestDir, int Timeout, bool ColdBootProtected, bool Silent)
        {
            return DeployAndInstallCab(CabFileName, SourceDir, CabDestDir, InstallDestDir, Timeout, ColdBootProtected, Silent, 0, false);
        }

        /// <summary>
        /// Copies the CAB, optionally sets a custom install folder through the registry, runs
        /// wceload with the built command line, and waits up to Timeout. Afterwards the CAB is
        /// either registered for cold-boot reinstall or deleted. The result is OK, Timeout or
        /// Failed, checked in that order.
        /// </summary>
        public InstallResult DeployAndInstallCab(string CabFileName, string SourceDir, string CabDestDir, string InstallDestDir, int Timeout, bool ColdBootProtected, bool Silent, ulong preInstallFreeSize, bool clearBeforeInstall)
        {
            // On the WindowsCE platform the custom install folder is dropped. As a result, no
            // registry entry is written and the CAB path goes on the command line instead.
            if (dev.GetDevicePlatform() == Platform.WindowsCE)
            {
                InstallDestDir = null;
            }

            //parse folder strings
            dev.ParseFlashMacro(ref InstallDestDir);
            // ParseFlashMacro rewrites both folder strings in place by reference. It runs before
            // the empty checks below, so those checks test the resolved values.
            dev.ParseFlashMacro(ref CabDestDir);

            // An explicitly given folder is kept even when cold-boot protection is requested; the
            // default protected folder is used only when none was given.
            if (ColdBootProtected && string.IsNullOrEmpty(CabDestDir))
            {
                //make sure it is copied to a place where it is not removed on cold reset
                CabDestDir = GetDefaultProtectedDir();
            }
            // Falls back to the device root when no folder is left after the checks above.
            if (string.IsNullOrEmpty(CabDestDir))
            {
                CabDestDir = @"\";
            }

            Deploy(CabFileName, SourceDir, CabDestDir);

            string CabTerminalFileName = Path.Combine(CabDestDir, CabFileName);

            // The copied CAB is marked read-only. Every later delete in this class clears
            // attributes first for that reason.
            dev.File.SetAttributes(CabTerminalFileName, FileAttributes.ReadOnly);

            // CustomLocation is true exactly when an install folder survived the platform check.
            // In that case the CAB path is left off the command line.
            string CmdLine = GetCabInstallCmdLine(CabTerminalFileName, Silent, InstallDestDir != null);
            if (InstallDestDir != null)
            {
                //NOTE: this causes the install to be performed by the install that is specified in the registry, NOT the CAB installer:
                // in case of concurrent install by cab installer and this registry installer the user is asked which one to use!
                dev.Registry.SetValue(RegistryRootKeys.LocalMachine, @"Software\Apps\Microsoft Application Installer\Install", CabTerminalFileName, InstallDestDir);

                // clear the directory if it already exists
                if (clearBeforeInstall && dev.File.Exists(InstallDestDir))
                    DeleteDirectoryContent(InstallDestDir);
            }
            // A value of 0 means no storage request. If the request is refused, the CAB is removed
            // (after clearing its read-only attribute) and Failed is returned without starting
            // wceload.
            if (preInstallFreeSize != 0)
            {
                if (!dev.SetStorageSize(preInstallFreeSize, true))
                {
                    dev.File.SetAttributes(CabTerminalFileName, 0);
                    dev.File.Delete(CabTerminalFileName, false);
                    return InstallResult.Failed;
                }
            }

            IntPtr ProcessHandle = dev.CreateProcess(@"\windows\wceload.exe", CmdLine);
            int exitCode = 0;
            // bOK reflects only whether the wait succeeded. exitCode starts at 0, so an exit code
            // that is never set does not by itself count as a failure.
            bool bOK = dev.WaitForProcess(ProcessHandle, Timeout, out exitCode);

            // A zero handle means the process could not be created on the device.
            bool bFailed = ProcessHandle == IntPtr.Zero || exitCode != 0;

            // Protected CABs stay on the device and are registered for reinstall. The marker file
            // in \Windows is opened with OpenOrCreate, so an existing marker keeps its content.
            if (ColdBootProtected)
            {
                AddColdProtectedCab(CabTerminalFileName, InstallDestDir, Silent, preInstallFreeSize);

                using(var fs = dev.File.Open(@"\Windows\CabInstallerMobile.txt",FileMode.OpenOrCreate))
                {
                    fs.Close();
                }
            }
            else if (dev.File.Exists(CabTerminalFileName))
            {
                // Unprotected copies are deleted after the run whatever its outcome; the read-only
                // attribute has to be cleared first.
                dev.File.SetAttributes(CabTerminalFileName, 0);
                dev.File.Delete(CabTerminalFileName, false);
            }

            // A failed wait takes precedence: when the wait fails and the handle is also zero, the
            // result is Timeout, not Failed.
            if (bOK && !bFailed)
            {
                return InstallResult.OK;
            }
            else if (!bOK)
            {
                return InstallResult.Timeout;
            }
            else
            {
                return InstallResult.Failed;
            }
        }

        /// <summary>
        /// Recurses depth-first and deletes every file below dir. The folders themselves are kept,
        /// so an empty folder tree remains.
        /// </summary>
        private void DeleteDirectoryContent(string dir)
        {
            foreach (string subdir in dev.Directory.GetDirectories(dir))
            {
                DeleteDirectoryContent(subdir);
            }
            foreach (string file in dev.Directory.GetFiles(dir))
            {
                dev.File.Delete(file);
            }
        }

        /// <summary>
        /// Bit flags combined by GetCabInstallFlags. They are turned into wceload switches and are
        /// also written as an integer into Cabs.txt.
        /// </summary>
        [Flags]
        enum InstallOptions
        {
            Silent = 1,
            NoDelete = 2,
            NoAskDest = 4,
            CustomLocation = 128,
        };

        /// <summary>
        /// Every result includes NoDelete. Examples: silent with the default location gives 1|2|4 =
        /// 7; not silent with a custom location gives 2|4|128 = 134; both give 135; neither gives
        /// 2.
        /// </summary>
        InstallOptions GetCabInstallFlags(string CabTerminalFileName, bool Silent, bool CustomLocation)
        {
            InstallOptions flags = InstallOptions.NoDelete;

            if (Silent)
            {
                flags |= InstallOptions.Silent | InstallOptions.NoAskDest; ;
            }
            if (CustomLocation)
            {
                flags |= InstallOptions.NoAskDest | InstallOptions.CustomLocation;
            }

            return flags;
        }

        /// <summary>
        /// Builds the wceload argument string from the flags. Switches come first, then, in some
        /// cases, the quoted CAB path.
        /// </summary>
        string GetCabInstallCmdLine(string CabTerminalFileName, bool Silent, bool CustomLocation)
        {
            string CmdLine = string.Empty;

            InstallOptions flags = GetCabInstallFlags(CabTerminalFileName, Silent, CustomLocation);
			
            // Off WindowsCE, exactly one of /noaskdest or /askdest is added. On WindowsCE neither
            // is added.
            if (dev.GetDevicePlatform() != Platform.WindowsCE)
            {//CE6 always asks if we do not specify the noaskdest option!
                if ((flags & InstallOptions.NoAskDest) != 0)
                {
                    CmdLine += "/noaskdest ";
                }
                else
                {
                    CmdLine += "/askdest ";
                }
            }

            // This condition always holds, because GetCabInstallFlags always sets NoDelete, so
            // /delete 0 is always present.
            if ((flags & InstallOptions.NoDelete) != 0)
            {
                CmdLine += "/delete 0 ";
            }
            if ((flags & InstallOptions.Silent) != 0)
            {
                CmdLine += "/noui ";
            }
            
            // With a custom location the CAB path is left out, because the registry entry written
            // by DeployAndInstallCab names the CAB instead.
            if (!CustomLocation)
            {
                CmdLine += "\"" + CabTerminalFileName + "\" ";
            }

            // Example: off WindowsCE, silent, default location and \Flash\app.cab give /noaskdest
            // /delete 0 /noui "\Flash\app.cab", with the trailing space trimmed.
            return CmdLine = CmdLine.TrimEnd(' ');
        }

        /// <summary>
        /// Overload that records a pre-install free size of 0 in Cabs.txt.
        /// </summary>
        void AddColdProtectedCab(string CabTerminalFileName, string InstallDestDir, bool Silent)
        {
            AddColdProtectedCab(CabTerminalFileName, InstallDestDir, Silent, 0);
        }

        /// <summary>
        /// Registers a CAB for reinstall after a cold boot. It deploys Cabs.exe, appends or
        /// replaces this CAB's line in Cabs.txt, and then hooks Cabs.exe into the startup file or
        /// folder that the terminal's manufacturer and model use. Several models and manufacturers
        /// are skipped entirely.
        /// </summary>
        void AddColdProtectedCab(string CabTerminalFileName, string InstallDestDir, bool Silent, ulong preInstallFreeSize)
        {
            // Sets the CAB read-only again so it stays on the flash storage as the source for
            // later reinstalls.
            dev.File.SetAttributes(CabTerminalFileName, FileAttributes.ReadOnly);

            // For these models and manufacturers the method returns early. The CAB is left
            // read-only in place, and no runner or startup hook is deployed.
            if (Model == TerminalModel.SymbolMC9000 ||
                Model == TerminalModel.SymbolMC9090K ||
                Model == TerminalModel.SymbolMC75 ||
                Model == TerminalModel.SymbolMC70 ||
                Model == TerminalModel.SymbolMC3090
                )
            {
                return;
            }
            if (Model == TerminalModel.HHP_CN3_701 || Model == TerminalModel.HHP_CN4_701 || Model == TerminalModel.HHP_CN3_MX_2614)
            {
                return;
            }
            if (Manufacturer == TerminalManufacturer.Opticon)
            {
                return;
            }
            if (Model == TerminalModel.Sii_TypicalHost)
            {
                return;
            }
            if (Manufacturer == TerminalManufacturer.PSC)
            {
                return;
            }

            GetCabInstallCmdLine(CabTerminalFileName, Silent, false);
            //Cabs executable and config file for different manufacturers
            string AutoInstallDir = dev.FlashCard;

            if (Manufacturer == TerminalManufacturer.Symbol && Model != TerminalModel.Symbol_MC9000_K)
            {
                AutoInstallDir = Path.Combine(AutoInstallDir, "AutoInstall");
            }

            string CabsExePath = Path.Combine(AutoInstallDir, "Cabs.exe");
            // Cabs.exe is written again on every call, replacing any existing copy.
            Deploy(Files.CabInstallerMobile, CabsExePath);

            // The flags are recomputed with CustomLocation set when an install folder exists. For
            // example, a silent CAB with a custom folder gives 135.
            int cabflags = (int)GetCabInstallFlags(CabTerminalFileName, Silent, InstallDestDir != null);

            //then activate it
            string ConfigFileName = Path.Combine(AutoInstallDir, "Cabs.txt");
            // Line format: flags,cab path,install folder,free size. A null folder leaves an empty
            // field, as in 7,\Flash\app.cab,,0. Searching by the CAB path replaces an earlier line
            // for the same CAB and moves it to the end.
            AddLineToFile(ConfigFileName, cabflags + "," + CabTerminalFileName + ","+InstallDestDir + "," + preInstallFreeSize, CabTerminalFileName);

            switch (Manufacturer)
            {
                case TerminalManufacturer.Intermec:
                    // Intermec: the Cabs.exe path is appended to AutoRun.ini on the flash card,
                    // after removing an identical line.
                    AddLineToFile(Path.Combine(dev.FlashCard, "AutoRun.ini"), CabsExePath);
                    break;

                case TerminalManufacturer.Velrara:
                    // On WindowsCE, two extra steps run: notwelcome.txt is created if absent, and
                    // certoff.exe is listed in Autoexec.txt.
                    if (dev.GetDevicePlatform() == Platform.WindowsCE)
                    {
                        //providing no user config is possible
                        using (Stream fs = dev.File.Open(Path.Combine(dev.FlashCard, "notwelcome.txt"), FileMode.OpenOrCreate))
                        {
                            fs.Close();
                        }

                        AddLineToFile(Path.Combine(dev.FlashCard, "Autoexec.txt"), @"\windows\certoff.exe");
                    }

                    // Install.exe is deployed to the flash card and listed in Autoexec.txt. The
                    // Install.ini it reads is rewritten below.
                    string InstallExePath = Path.Combine(dev.FlashCard, "Install.exe");
                    Deploy(Files.InstallExe, InstallExePath);

                    AddLineToFile(Path.Combine(dev.FlashCard, "Autoexec.txt"), InstallExePath);

                    string InstallIniPath = Path.Combine(dev.FlashCard, "Install.ini");
                    string[] Lines = new string[0];
                    // Clears attributes first so the file can be rewritten later. The second
                    // Exists check then reads the old content.
                    if (dev.File.Exists(InstallIniPath))
                    {
                        dev.File.SetAttributes(InstallIniPath,0);
                    }
                    if (dev.File.Exists(InstallIniPath))
                    {
                        byte[] Buff = dev.File.ReadAllBytes(InstallIniPath);
                        string sSettings = System.Text.Encoding.UTF8.GetString(Buff);
                        // The file is read as UTF-8 with blank lines dropped, and it is written
                        // back below with Encoding.Default.
                        Lines = sSettings.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    }

                    Dictionary<string, List<string>> Sections = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);

                    List<string> Section = null;
                    // Header lines in brackets become upper-cased keys that include the brackets,
                    // and repeated headers merge into one list. Lines that appear before the first
                    // header have no section and are dropped.
                    for (int i = 0; i < Lines.Length; i++)
                    {
                        string Line = Lines[i];
                        if (!string.IsNullOrEmpty(Line) && Line.Length != 0)
                        {
                            if (Line[0] == '[' && Line[Line.Length - 1] == ']')
                            {
                                if (!Sections.TryGetValue(Line.ToUpper(), out Section))
                                {
                                    Section = new List<string>();
                                    Sections.Add(Line.ToUpper(), Section);
                                }
                            }
                            else if (Section != null)
                            {
                                Section.Add(Line);
                            }
                        }
                    }

                    // Any existing [SETTINGS] content is replaced by a single line.
                    if (!Sections.TryGetValue("[SETTINGS]", out Section))
                    {
                        Section = new List<string>();
                        Sections.Add("[SETTINGS]", Section);
                    }
                    Section.Clear();
                    Section.Add("DisableDesktop=0,DisableTaskbar=0");


                    // Ensures a [NOASKREBOOT] section exists, adding it empty when missing;
                    // existing content is kept.
                    if (!Sections.ContainsKey("[NOASKREBOOT]"))
                    {
                        Sections.Add("[NOASKREBOOT]", new List<string>());
                    }

                    // Removes every [CLOSE] entry that contains the given text. The i-- step keeps
                    // the loop from skipping the entry that shifts into the removed slot.
                    if (Sections.TryGetValue("[CLOSE]", out Section))
                    {
                    	string sToClose = "Dialog,Date/Time Properties";
                        for (int i = 0; i < Section.Count; i++)
                        {
                            if (Section[i].Contains(sToClose))
                            {
                                Section.RemoveAt(i);
                                i--;
                            }
                        }
                    }

                    if (!Sections.TryGetValue("[EXECUTE]", out Section))
                    {
                        Section = new List<string>();
                        Sections.Add("[EXECUTE]", Section);
                    }
                    // Cabs.exe is listed in [EXECUTE] only once, using a case-insensitive
                    // comparison.
                    if (!Contains(Section, CabsExePath, true))
                    {
                        Section.Add(CabsExePath);
                    }

                    // Rewrites the whole file: each section header, then its lines, then a blank
                    // line. Content outside sections and blank lines is not preserved.
                    using (Stream fs = dev.File.Open(InstallIniPath, FileMode.Create))
                    using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default))
                    {
                        foreach (var pair in Sections)
                        {
                            sw.WriteLine(pair.Key);
                            foreach (string s in pair.Value)
                            {
                                sw.WriteLine(s);
                            }
                            sw.WriteLine();
                        }
                    }

                    break;

                case TerminalManufacturer.Honeywell:

                    // CN70 and CN70e use an AutoStart.ini line; other Honeywell models get a
                    // shortcut in the flash card's Startup folder.
                    if (Model == TerminalModel.HHP_CN70 ||
                        Model == TerminalModel.HHP_CN70e)
                    {
                        AddLineToFile(Path.Combine(dev.FlashCard, "AutoStart.ini"), CabsExePath);
                        break;
                    }

                    string Startup = Path.Combine(dev.FlashCard, "Startup");
                    dev.Directory.CreateDirectory(Startup);
                    string LnkPath = Path.Combine(Startup, "Cabs.lnk");
                    // Deletes any old shortcut before creating the new one, so the link points at
                    // the current Cabs.exe path.
                    dev.File.Delete(LnkPath, false);
                    dev.CreateShortcut(LnkPath, CabsExePath);

                    break;

                case TerminalManufacturer.Sii:
                    // Sii: deploys the StartUpCtl tool, its config file and its helper programs,
                    // creates the OnReset and OnRestore folders, and then makes sure OnRestore.txt
                    // lists the quoted Cabs.exe path.
                    string appstartup = @"\Application\Startup";
                    dev.Directory.CreateDirectory(appstartup);

                    string StartUpCtlPath = @"\Application\StartUp\StartUpCtl.exe";
                    Deploy(BraroLin.Terminal.Installation.Symbol.SymbolFiles.StartUpCtl, StartUpCtlPath);

                    string StartDir = @"\Application\StartUpCtl";
                    dev.Directory.CreateDirectory(StartDir);
                    byte[] sStartCtlContent = BraroLin.Terminal.Installation.Symbol.SymbolFiles.StartUpCtlConfig;
                    Deploy(sStartCtlContent, Path.Combine(StartDir, "StartUpCtlConfig.txt"));

                    string BinDir = Path.Combine(StartDir, "Bin");
                    dev.Directory.CreateDirectory(BinDir);

                    Deploy(BraroLin.Terminal.Installation.Symbol.SymbolFiles.copyfiles, Path.Combine(BinDir, "copyfiles.exe"));
                    Deploy(BraroLin.Terminal.Installation.Symbol.SymbolFiles.regmerge, Path.Combine(BinDir, "regmerge.exe"));

                    string OnReset = Path.Combine(StartDir, "OnReset");
                    dev.Directory.CreateDirectory(OnReset);

                    string Restore = Path.Combine(StartDir, "OnRestore");
                    dev.Directory.CreateDirectory(Restore);

                    string RestorePath = Path.Combine(Restore, "OnRestore.txt");

                    List<string> lines = new List<string>();
                    bool lineFound = false;
                    if (dev.File.Exists(RestorePath))
                    {
                        #region read file and determine if it already exists
                        dev.File.SetAttributes(RestorePath, 0);
                        byte[] fileContents = dev.File.ReadAllBytes(RestorePath);
                        // The UTF-16 byte-order mark is skipped only when the file starts with
                        // exactly those bytes. A file shorter than the mark is decoded from its
                        // first byte.
                        byte[] preambleBytes = System.Text.Encoding.Unicode.GetPreamble();
                        int preambleSize = 0;

                        if (preambleBytes != null && preambleBytes.Length <= fileContents.Length)
                        {
                            preambleSize = preambleBytes.Length;
                            for (int i = 0; i < preambleBytes.Length; i++)
                            {
                                if (preambleBytes[i] != fileContents[i])
                                {
                                    preambleSize = 0;
                                    break;
                                }
                            }
                        }

                        string sFileContents = Encoding.Unicode.GetString(fileContents, preambleSize, fileContents.Length - preambleSize);
                        string[] FileLines = sFileContents.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        lines.AddRange(FileLines);

                        // Lines are compared after trimming double quotes and ignoring case,
                        // because entries are stored quoted.
                        foreach (string line in lines)
                        {
                            if (!string.IsNullOrEmpty(line))
                            {
                                if (string.Equals(line.Trim(new char[] { '\"' }), CabsExePath, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    lineFound = true;
                                    break;
                                }
                            }
                        }
                        #endregion
                    }

                    // The file is rewritten only when the path is absent. The whole list is saved
                    // again in UTF-16, with the new quoted line last.
                    if(!lineFound)
                    {
                        lines.Add("\"" + CabsExePath + "\"");

                        using (Stream fs = dev.File.Open(RestorePath, FileMode.Create))
                        using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Unicode))
                        {
                            foreach (string line in lines)
                            {
                                sw.WriteLine(line);
                            }

                            sw.Flush();
                        }
                    }
                    break;

                case TerminalManufacturer.Psion_Teklogix:
                    // Psion Teklogix: adds a Program element for Cabs.exe to the reset Entry of
                    // the StartUp.xml file.
                    string StartUpXmlPath = @"\PocketStore\DATA\StartUp.xml";
                    XmlDocument StartUpDoc = new XmlDocument();
                    // A null resolver means no external resources are fetched while loading.
                    // Preserving whitespace keeps the original layout when the file is saved.
                    StartUpDoc.XmlResolver = null;
                    StartUpDoc.PreserveWhitespace = true;
                    using (RapiFileStream fs = dev.File.Open(StartUpXmlPath, FileMode.Open))
                    {
                        StartUpDoc.Load(fs);
                    }

                    XmlElement ResetEntry = StartUpDoc.SelectSingleNode("/StartUp/Entry[@condition=\"reset\"]") as XmlElement;
                    // The file is left untouched when there is no reset Entry or when a CabsExe
                    // program is already present, so repeated calls add it only once.
                    if (ResetEntry == null || ResetEntry.SelectSingleNode("Program[@name=\"CabsExe\"]") != null)
                    {
                        break;
                    }

                    XmlElement ProgramElement = StartUpDoc.CreateElement("Program");
                    ProgramElement.SetAttribute("name", "CabsExe");
                    ProgramElement.SetAttribute("condition", "cleanreset");
                    ProgramElement.SetAttribute("wait", "Wait");

                    XmlElement FileNameElement = StartUpDoc.CreateElement("Filename");
                    FileNameElement.InnerText = CabsExePath;
                    ProgramElement.AppendChild(FileNameElement);

                    XmlElement OptionElement = StartUpDoc.CreateElement("Option");
                    ProgramElement.AppendChild(OptionElement);

                    // The new Program element is placed before an existing Softreset child, or
                    // appended at the end when there is none.
                    XmlNode SoftResetNode = ResetEntry.SelectSingleNode("Softreset");
                    if (SoftResetNode != null)
                    {
                        ResetEntry.InsertBefore(ProgramElement, SoftResetNode);
                    }
                    else
                    {
                        ResetEntry.AppendChild(ProgramElement);
                    }

                    // Clears attributes before the file is opened for overwrite.
                    dev.File.SetAttributes(StartUpXmlPath, 0);
                    using (RapiFileStream fs = dev.File.Open(StartUpXmlPath, FileMode.Create))
                    {
                        StartUpDoc.Save(fs);
                    }
                    break;

                case TerminalManufacturer.HHP:
                    //not supported by device
                    break;

                // Symbol hooks are chosen per model. Models not listed here get Cabs.exe and
                // Cabs.txt but no startup hook.
                case TerminalManufacturer.Symbol:
                    switch (Model)
                    {
                        case TerminalModel.Symbol_MC9000_K:
                            // MC9000_K: a Launch line with the Cabs.exe path is added to the
                            // JmpStart.cld file.
                            AddLineToFile(@"\System\JmpStart.cld", "Launch," + CabsExePath + ",w");
                            break;
                        case TerminalModel.SymbolMC65:
                        case TerminalModel.SymbolMC67:
                            // Writes a fixed line containing the %ffname% placeholder and
                            // AutoInstall\Cabs.exe, matching the AutoInstall folder chosen above
                            // for Symbol models.
                            AddLineToFile(@"\Flash File Store\2577\autouser.dat", "EXEC \"\\%ffname%\\AutoInstall\\Cabs.exe\"");
                            break;
                        case TerminalModel.SymbolMC55:
                        case TerminalModel.SymbolMC75:
                            // hot boot reset using the application software profile is not supported..  
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Overload that treats a line as a duplicate only when the whole line matches, ignoring
        /// case.
        /// </summary>
        private void AddLineToFile(string FileName, string LineToAppend)
        {
            AddLineToFile(FileName, LineToAppend, null);
        }

        /// <summary>
        /// Reads the file with Encoding.Default and drops blank lines. It removes the first
        /// matching line, either an exact case-insensitive match or, when SubstringToSearch is
        /// given, any line containing it. It then appends LineToAppend and writes all lines joined
        /// by CRLF. Example: A, B, blank, C with "b" appended and no substring becomes A, C, b.
        /// </summary>
        private void AddLineToFile(string FileName, string LineToAppend, string SubstringToSearch)
        {
            if (dev.File.Exists(FileName))
            {
                dev.File.SetAttributes(FileName, 0);
            }

            List<string> lines = new List<string>();

            if (dev.File.Exists(FileName))
            {
                byte[] FileContents = dev.File.ReadAllBytes(FileName);
                string sFileContents = Encoding.Default.GetString(FileContents);
                lines.AddRange(sFileContents.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));

                for (int i = 0; i < lines.Count; i++)
                {
                    string line = lines[i];
                    bool found;

                    if (SubstringToSearch == null)
                    {
                        found = string.Equals(line, LineToAppend, StringComparison.CurrentCultureIgnoreCase);
                    }
                    else
                    {
                        found = line.IndexOf(SubstringToSearch, StringComparison.CurrentCultureIgnoreCase) >= 0;
                    }

                    if (found)
                    {
                        // Only the first match is removed; later duplicates stay in the file.
                        lines.RemoveAt(i);
                        break;
                    }
                }
            }

            lines.Add(LineToAppend);

            using (Stream fs = dev.File.Open(FileName, FileMode.Create))
            using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default))
            {
                sw.WriteLine(string.Join("\r\n", lines.ToArray()));
            }
        }

        /// <summary>
        /// Linear scan using string.Compare; IgnoreCase decides whether case is ignored.
        /// </summary>
        bool Contains(IEnumerable<string> Items, string Item, bool IgnoreCase)
        {
            foreach (string s in Items)
            {
                if (string.Compare(s, Item, IgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the flash card root, or its AutoInstall subfolder for the two listed models.
        /// DeployAndInstallCab uses it when cold-boot protection is requested and no CAB folder was
        /// given.
        /// </summary>
        public string GetDefaultProtectedDir()
        {
            string ProtectedDir = dev.FlashCard;
            if (Model == TerminalModel.HHP_CN70PocketDriver || Model == TerminalModel.HHP_CN70eRFID)
            {
                //FLASH CARD NEEDS TO HAVE AUTOINSTALL FOLDER..
                ProtectedDir = Path.Combine(ProtectedDir, "AutoInstall");
            }
            return ProtectedDir;
        }

        #endregion

        #region Deploy Helper

        /// <summary>
        /// Copies the agent DLL from the local application folder into \Temp on the terminal.
        /// </summary>
        public void DeployHelper()
        {
            dev.Directory.CreateDirectory(TempDir);
            Deploy(fnTerminalAgent, AppPath, TempDir);
        }

        /// <summary>
        /// Deletes the agent DLL that DeployHelper placed in \Temp.
        /// </summary>
        public void CleanUp()
        {
            dev.File.Delete(Path.Combine(TempDir, fnTerminalAgent), false);
        }

        #endregion
    }
}
