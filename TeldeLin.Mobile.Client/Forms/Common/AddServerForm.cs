/*
 * Lets the user enter a server IP address and adds it to the saved server list. The constructor
 * lays out a three-row grid, registers the buttons, the input field and the Enter/Escape hot keys,
 * then switches to the address-entry phase. Submitting the field, pressing Add or pressing Enter
 * all run AddServer. AddServer checks the text, rejects addresses already listed, asks the server
 * for its host name and database type, and on success saves the list and closes with OK. Cancel
 * and Escape close with Cancel.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using log4net;

using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.WebService;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    public partial class AddServerForm : ApplicationForm
    {
        private readonly ILog _log = LogManager.GetLogger("AddServerForm");

        private readonly Phase _enterServerAddressPhase = new Phase("EnterServerAddressPhase", "Введите адрес сервера");
        private InputField _serverAddressField;
        private PushingButton _addButton;
        private PushingButton _cancelButton;
        private HotKey _enterKey;
        private HotKey _cancelKey;

        public AddServerForm()
        {
            InitializeComponent();
            // Overrides the Normal window state set by the designer code above.
            WindowState = FormWindowState.Maximized;

            _log.Info("Загружается форма добавления сервера");
            AllocateControls();
            InitializeBusinessControls();
            // Set last, after the business controls are registered, so the address field's sink
            // phase is the active one.
            CurrentPhase = _enterServerAddressPhase;
        }

        #region Функции

        private void AllocateControls()
        {
            // Row 0 holds the address label and box, row 1 stretches to push the buttons down, and
            // row 2 holds the buttons; the two columns share the width equally.
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight);
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight);

            ContentLayout.Cols.Add(SizeMode.Stretch, 1);
            ContentLayout.Cols.Add(SizeMode.Stretch, 1);

            // ControlWrapper takes (row, column), so the label sits left of the text box and
            // Cancel sits left of Add.
            ContentLayout.Content.Add(new ControlWrapper(ServerAddressLabel, 0, 0));
            ContentLayout.Content.Add(new ControlWrapper(ServerAddressTextBox, 0, 1));
            ContentLayout.Content.Add(new ControlWrapper(CancelButton, 2, 0));
            ContentLayout.Content.Add(new ControlWrapper(AddButton, 2, 1));

            MainLayout.AllocateContent();
        }

        private void InitializeBusinessControls()
        {
            _addButton = new PushingButton("AddButton")
            {
                Button = AddButton
            };
            _addButton.AvailablePhases.Add(Phase.AnyPhase);
            // The buttons and the field get logging wrappers; the hot keys below attach their
            // handlers directly.
            _addButton.Pressed += BusinessControlLogger.WrapPressed(OnAddButtonPressed);
            BusinessControls.Add(_addButton);

            _cancelButton = new PushingButton("CancelButton")
            {
                Button = CancelButton
            };
            _cancelButton.AvailablePhases.Add(Phase.AnyPhase);
            _cancelButton.Pressed += BusinessControlLogger.WrapPressed(OnCancelButtonPressed);
            BusinessControls.Add(_cancelButton);

            _serverAddressField = new InputField("ServerAddressField")
            {
                TextBox = ServerAddressTextBox,
                Label = ServerAddressLabel,
                InputSource = InputSources.Keyboard,
                SelectAll = true
            };
            _serverAddressField.Inputted += BusinessControlLogger.WrapInputted(OnServerAddressInputted);
            _serverAddressField.AvailablePhases.Add(Phase.AnyPhase);
            // Only in this phase does the field take input; the other controls accept
            // Phase.AnyPhase.
            _serverAddressField.InputSinkPhases.Add(_enterServerAddressPhase);
            BusinessControls.Add(_serverAddressField);

            _enterKey = new HotKey("EnterKey")
            {
                Combination = Keys.Enter
            };
            _enterKey.AvailablePhases.Add(Phase.AnyPhase);
            _enterKey.Pressed += OnEnterKeyPressed;
            BusinessControls.Add(_enterKey);

            _cancelKey = new HotKey("CancelKey")
            {
                Combination = Keys.Escape
            };
            _cancelKey.AvailablePhases.Add(Phase.AnyPhase);
            _cancelKey.Pressed += OnCancelKeyPressed;
            BusinessControls.Add(_cancelKey);
        }

        private void AddServer()
        {
            String ipAddress = ServerAddressTextBox.Text;
            _log.DebugFormat("Выполняется добавление сервера \"{0}\"", ipAddress);

            // True only for non-empty text that matches the address pattern; an empty box fails at
            // the first test and shows the error.
            Boolean result = !(String.IsNullOrEmpty(ipAddress) || (!Regex.IsMatch(ipAddress, Consts.IpAddressRegex)));

            if (!result)
            {
                _log.DebugFormat("Введен некорректный IP адрес: {0}", ipAddress);
                Utils.ShowErrorMessage("Введен некорректный IP адрес!");
                return;
            }
            // Duplicates are found by exact string equality on the stored address.
            ServerWrapper currentServer = Settings.ServerList.FirstOrDefault(s => s.IpAddress == ipAddress);
            if (currentServer != null)
            {
                _log.DebugFormat("Введен IP адрес ({0}) сервера, уже находящегося в списке серверов", ipAddress);
                Utils.ShowErrorMessage(String.Format("Сервер {0} уже есть в списке серверов!", ipAddress));
                return;
            }

            ServerInfoResult serverInfo = null;
            Boolean available = false;

            _log.InfoFormat("Получение информации о сервере {0}", ipAddress);
            String serverUrl = ConnectionManager.GetServerUrl(ipAddress);
            try
            {
                // Any exception from building the connection or from GetServerInfo lands in the
                // catch below.
                using (ServerAccess serverAccess = new ServerAccess("получения информации о сервере", serverUrl))
                {
                    serverInfo = serverAccess.Service.GetServerInfo();
                    available = true;
                }
            }
            catch (Exception ex)
            {
                _log.Error(String.Format("Ошибка при получение информации о сервере {0}", ipAddress), ex);

                // On Yes the server is added with placeholder info; on No, available stays false,
                // nothing is saved and the form stays open for another try.
                DialogResult dialogResult = Utils.ShowQuestionMessage("Не удалось подключиться к серверу. Добавить его в список?", "Добавление сервера");
                if (dialogResult == DialogResult.Yes)
                {
                    // The address stands in for the host name because the real one could not be
                    // fetched.
                    serverInfo = new ServerInfoResult
                    {
                        HostName = ipAddress,
                        InfoBaseType = String.Empty
                    };
                    available = true;
                }
            }

            // available becomes true only after serverInfo has been assigned in one of the two
            // branches above.
            if (available)
            {
                ServerWrapper _newserver = new ServerWrapper
                {
                    IpAddress = ipAddress,
                    ServerName = serverInfo.HostName,
                    DataBaseType = serverInfo.InfoBaseType,
                    InServerList = true
                };
                Settings.ServerList.Add(_newserver);
                // The list is saved right after the add, so the new entry persists even if the
                // caller does nothing else.
                Settings.Save();

                _log.DebugFormat("Добавлен новый сервер: {0}", _newserver);

                // Setting DialogResult ends the modal form; it is reached only after the save.
                DialogResult = DialogResult.OK;
            }
        }

        #endregion

        #region Обработчики событий

        /// <summary>
        /// The field, the Add button and the Enter key all lead to the same AddServer call.
        /// </summary>
        private void OnServerAddressInputted(Object sender, InputtedEventArgs e)
        {
            AddServer();
        }

        private void OnAddButtonPressed(Object sender, EventArgs e)
        {
            AddServer();
        }

        private void OnCancelButtonPressed(Object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void OnEnterKeyPressed(object sender, KeyEventArgs e)
        {
            AddServer();
        }

        private void OnCancelKeyPressed(object sender, KeyEventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        #endregion
    }
}
