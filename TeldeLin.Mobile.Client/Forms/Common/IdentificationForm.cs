/*
 * Lets the user pick a user from a list fetched from the server and then enter a password to open
 * a session. The form works in two phases: in the login phase the grid and the Enter hot key
 * choose a user, and in the password phase the password field takes input. Esc and the menu button
 * stay active in every phase. The Loading event and the menu's refresh action fill the user list,
 * Render binds it to the grid, and a successful password input stores the session in
 * Program.Session and sets DialogResult to OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BraroLin.Barcode;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.Common.Translation;
using BraroLin.Licensing;
using BraroLin.UI.Grid;
using Grid = BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls.Grid;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    /// <summary>
    /// Форма идентификации пользователя
    /// </summary>
    public partial class IdentificationForm : ApplicationForm
    {
        /// <summary>
        /// Filled by LoadUsers, sorted by FullName; after any LoadUsers call it is a list (empty on
        /// failure), but before the first call it is null, which Render checks.
        /// </summary>
        private List<UserDto> _users;

        /// <summary>
        /// The business controls list these two instances in their phase sets, and the handlers
        /// compare CurrentPhase against them with ==.
        /// </summary>
        private readonly Phase _loginPhase = new Phase("LoginPhase", TranslationTools.Translate("Введите свой логин"));
        private readonly Phase _passwordPhase = new Phase("PasswordPhase", TranslationTools.Translate("Введите пароль"));

        private HotKey _escKey;
        private PushingButton _menuButton;
        private Grid _grid;
        private InputField _passwordField;
        private HotKey _selectUserHotKey;

        public IdentificationForm()
        {
            // Must run first, because AllocateControls and InitializeBusinessControls use the
            // designer controls that it creates.
            InitializeComponent();

            WindowState = FormWindowState.Maximized;

            AllocateControls();

            InitializeBusinessControls();

            //В качестве начальной устанавливаем фазу выбора пользователя
            CurrentPhase = _loginPhase;
        }

        private void OnIdentificationFormLoading(object sender, EventArgs e)
        {
            // Silent mode: a failure at load time is only logged, with no message box.
            LoadUsers(true);
        }


        /// <summary>
        /// Returns true when the server call succeeds; on any exception it logs the error (silent)
        /// or shows it, then sets an empty user list and returns false.
        /// </summary>
        public bool LoadUsers(bool silent)
        {
            Program.Log.InfoFormat("Загружается форма идентификации");
            
            try
            {
                using (var server = new ServerAccess("идентификации"))
                {
                    // OrderBy is a stable sort, so users with equal FullName keep the server's
                    // order.
                    _users = server.Service.GetUsers().OrderBy(x => x.FullName).ToList();

                    Program.Log.InfoFormat("Получен список пользователей ({0})", _users.Count);
                }
                
                return true;
            }
            catch (Exception exx)
            {
                if (silent)
                {
                    Program.Log.Error("Ошибка при получении пользователей", exx);
                }
                else
                {
                    Utils.ShowUnhandledExceptionMessage(exx);
                }
                _users = new List<UserDto>();
                return false;
            }
        }

        /// <summary>
        /// Builds four rows: invite label, stretching grid, password line, menu button. Builds two
        /// columns: one sized to the password label, and one that stretches.
        /// </summary>
        private void AllocateControls()
        {
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight);

            ContentLayout.Cols.Add(SizeMode.Auto, 0);
            ContentLayout.Cols.Add(SizeMode.Stretch, 1);

            // InviteLabel, Grid and MenuButton pass 1 and 2 as the last arguments, so that they
            // cover both columns, while row 2 is split between the label and the text box.
            ContentLayout.Content.Add(new ControlWrapper(InviteLabel, 0, 0, 1, 2));
            ContentLayout.Content.Add(new ControlWrapper(Grid, 1, 0, 1, 2));
            ContentLayout.Content.Add(new ControlWrapper(PasswordLabel, 2, 0)
                {
                    WidthMode = SizeMode.Auto, HeightMode = SizeMode.Auto, VerticalAlignment = VerticalAlignment.Center
                });
            ContentLayout.Content.Add(new ControlWrapper(PasswordTextBox, 2, 1));
            ContentLayout.Content.Add(new ControlWrapper(MenuButton, 3, 0, 1, 2));

            // Runs after all rows, columns and wrappers have been added.
            MainLayout.AllocateContent();
        }

        private void InitializeBusinessControls()
        {
            // Esc and the menu button are added to Phase.AnyPhase, so they work in both phases.
            _escKey = new HotKey("EscKey") {Combination = Keys.Escape};
            _escKey.AvailablePhases.Add(Phase.AnyPhase);
            _escKey.Pressed += OnEscKeyPressed;
            BusinessControls.Add(_escKey);

            _menuButton = new PushingButton("MenuButton") {Button = MenuButton, HotKey = Keys.F1};
            _menuButton.AvailablePhases.Add(Phase.AnyPhase);
            // Only the menu and password handlers are wrapped with BusinessControlLogger; the
            // other handlers are attached directly.
            _menuButton.Pressed += BusinessControlLogger.WrapPressed(OnMenuButtonPressed);
            BusinessControls.Add(_menuButton);

            // Here "new Grid" is the business control type from the using alias, while the second
            // Grid argument is the designer's FullRowSelectDataGrid field.
            _grid = new Grid("Grid", Grid) {ScrollMode = GridScrollMode.Selection};
            _grid.AvailablePhases.Add(_loginPhase);
            _grid.InputSinkPhases.Add(_loginPhase);
            _grid.DoubleClicked += OnGridDoubleClicked;
            BusinessControls.Add(_grid);

            _passwordField = new InputField("PasswordField")
                {TextBox = PasswordTextBox, Label = PasswordLabel, InputSource = InputSources.Keyboard};
            _passwordField.Inputted += BusinessControlLogger.WrapInputted(OnPasswordInputted);
            _passwordField.AvailablePhases.Add(_passwordPhase);
            // The password field is listed in ResetPhases for both phases, including the login
            // phase that follows a failed authorization.
            _passwordField.ResetPhases.Add(_loginPhase);
            _passwordField.ResetPhases.Add(_passwordPhase);
            _passwordField.InputSinkPhases.Add(_passwordPhase);
            BusinessControls.Add(_passwordField);

            _selectUserHotKey = new HotKey("SelectUserHotKey") {Combination = Keys.Enter};
            _selectUserHotKey.AvailablePhases.Add(_loginPhase);
            _selectUserHotKey.Pressed += OnSelectUserHotKeyPressed;
            BusinessControls.Add(_selectUserHotKey);
        }

        /// <summary>
        /// In the login phase Esc closes the form; in the password phase it returns to user
        /// selection. In any other phase it does nothing.
        /// </summary>
        private void OnEscKeyPressed(object sender, KeyEventArgs e)
        {
            if (CurrentPhase == _loginPhase)
            {
                Close();
            }
            else if (CurrentPhase == _passwordPhase)
            {
                CurrentPhase = _loginPhase;
            }
        }

        public override void Render()
        {
            base.Render();

            // Rebinds the current _users on every render and shows only the FullName column,
            // because columns without settings are hidden.
            _grid.SetDataSource(_users, new DataSourceSetting()
            {
                HideColumnsWoSettings = true,
                NullText = string.Empty,
                IgnoreHeaderWidthAsMin = false
            },
            new[]
                {
                    new ColumnSetting("FullName")
                        {ColumnHeader = TranslationTools.Translate("Пользователь"), AutoWidthToFit = true}
                });
            // Preselects the first user; with an empty list FirstOrDefault returns null, so
            // nothing gets selected.
            if (Grid.SelectedItem == null && _users != null)
            {
                Grid.SelectedItem = _users.FirstOrDefault();
            }
        }

        private void OnMenuButtonPressed(object sender, EventArgs e)
        {
            using (var form = new SelectActionForm(new[]
                {
                    SelectActionForm.ActionButton.GetBackButton(),
                    new SelectActionForm.ActionButton("Обновить", CustomAction.Refresh),
                    new SelectActionForm.ActionButton("Выйти из программы", CustomAction.Exit)
                }))
            {
                // Cancelling the dialog or choosing Back leaves the form unchanged.
                if (form.ShowDialog() != DialogResult.OK || form.SelectionResult == SelectActionForm.BackAction)
                {
                    return;
                }

                // SelectionResult holds the CustomAction value given to the chosen ActionButton.
                var result = (CustomAction) form.SelectionResult;
                switch (result)
                {
                    case CustomAction.Refresh:
                        // Returns to user selection before reloading, and this reload shows errors
                        // instead of only logging them.
                        CurrentPhase = _loginPhase;
                        LoadUsers(false);
                        break;
                    case CustomAction.Exit:
                        Close();
                        break;
                }
            }
        }

        private void OnGridDoubleClicked(object sender, EventArgs e)
        {
            SelectUser();
        }

        private void OnSelectUserHotKeyPressed(object sender, KeyEventArgs e)
        {
            SelectUser();
        }

        /// <summary>
        /// Moves to the password phase only when the grid's selected item is a UserDto; with an
        /// empty grid the attempt is logged and nothing changes.
        /// </summary>
        private void SelectUser()
        {
            Program.Log.InfoFormat("Пробуем выбрать пользователя");

            var user = Grid.SelectedItem as UserDto;
            if (user != null)
            {
                Program.Log.InfoFormat("Пользователь: {0}", user.FullName);
                CurrentPhase = _passwordPhase;
            }
        }

        private void OnPasswordInputted(object sender, InputtedEventArgs e)
        {
            try
            {
                //Пытаемся получить лицензионный файл
                string sn = BarcodeReader.SerialNumber;
                string filename;

                byte[] license = null;

                // License bytes are read only when the verifier reports a valid license and
                // returns its file name; otherwise null is sent to Authorize.
                if (LicenseVerifier.IsValidLicense(sn, out filename))
                {
                    using (var stream = System.IO.File.Open(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read,
                                                            System.IO.FileShare.Read))
                    {
                        license = new byte[stream.Length];
                        stream.Read(license, 0, license.Length);
                    }
                }
                using (var server = new ServerAccess("идентификации"))
                {
                    // The cast relies on the password phase being reached only through SelectUser,
                    // which requires a selected UserDto.
                    SessionDto session = server.Service.Authorize(BarcodeReader.CurrentReader.SerialNumber,
                                                                   ((UserDto) Grid.SelectedItem).Login, PasswordTextBox.Text,
                                                                   license,
                                                                   Utils.AppVersion);

                    // A missing session or user counts as a rejected login and sends the user back
                    // to the login phase.
                    if (session == null || session.User == null)
                    {
                        Utils.ShowErrorMessage(TranslationTools.Translate("Не удалось авторизоваться!"));
                        CurrentPhase = _loginPhase;
                        return;
                    }

                    Program.Log.InfoFormat("Авторизация успешна. Незавершенный документ: {0}",
                        session.CurrentDocument != null ? session.CurrentDocument.Number : string.Empty);

                    // Stored before the demo notice and before DialogResult is set.
                    Program.Session = session;

                    

                    if (Program.Session.DemoMode)
                    {
                        Program.Log.InfoFormat("Приложение работает в демо-режиме.");
                        // The message includes the serial number that is needed to license the
                        // device.
                        Utils.ShowInfoMessage(
                            "Приложение работает в демо-режиме с ограничениями по функциональности. Для получения доступа ко всем возможностям программы необходимо лицензировать данное устройство.\r\nСерийный номер: " + sn);
                    }

                    // Setting DialogResult on a form shown with ShowDialog ends that dialog.
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from file access, the server or the cast, is shown here,
                // and CurrentPhase stays as it was.
                Utils.ShowErrorMessage("Ошибка идентификации:\n" + ex.Message);
            }
        }

        /// <summary>
        /// These values are returned as SelectionResult by the menu's Refresh and Exit buttons.
        /// </summary>
        private enum CustomAction
        {
            /// <summary>
            /// Обновить список пользователей
            /// </summary>
            Refresh,

            /// <summary>
            /// Выйти из программы
            /// </summary>
            Exit
        }
    }
}
