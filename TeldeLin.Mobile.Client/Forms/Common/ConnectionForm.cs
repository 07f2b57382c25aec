/*
 * Shows a connection dialog that lists known and discovered servers and lets the user pick one.
 * Loading fills the grid from Settings.ServerList, then starts a DiscoveryClient whose ServerFound
 * events add or update entries in that same list on the form's thread. Save and Delete only flip
 * an entry's InServerList flag and persist Settings. Connect checks the server with a Noop call,
 * then stores its address and ends with DialogResult.OK. Render is re-run on every row change to
 * sync the buttons and label with the selection.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using log4net;

using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.Common.Translation;
using BraroLin.UI.Grid;

using Button = BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls.PushingButton;
using Grid = BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls.Grid;
using TextBox = BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls.InputField;

#endregion

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    /// <summary>
    /// Форма подключения к серверу
    /// </summary>
    public class ConnectionForm : ApplicationForm
    {
        #region Private Fields

        /// <summary>
        /// Named logger used for this form's info and debug messages; connection failures are
        /// logged through Program.Log instead.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger("ConnectionForm");

        /// <summary>
        /// The only phase of this form: every business control registered below lists it as
        /// available, and the constructor makes it current.
        /// </summary>
        private readonly Phase _searchPhase = new Phase("SearchPhase", TranslationTools.Translate("Поиск сервера..."));

        /// <summary>
        /// Created in OnFormLoading and stopped and disposed in OnFormClosing, so it lives only
        /// while the form is open.
        /// </summary>
        private DiscoveryClient _discovery;

        /// <summary>
        /// Business-control wrappers around the designer controls below; they carry hot keys,
        /// phases and the Pressed handlers.
        /// </summary>
        private Grid _serverListGrid;
        private PushingButton _saveServerButton;
        private PushingButton _deleteServerButton;
        private PushingButton _addServerButton;
        private PushingButton _exitButton;
        private PushingButton _connectButton;

        /// <summary>
        /// Designer-created controls; AllocateControls places them in the layout and
        /// InitializeBusinessControls wraps them.
        /// </summary>
        private IContainer components;
        private FullRowSelectDataGrid ServerListDataGrid;
        private System.Windows.Forms.Label DataBaseTypeLabel;
        private System.Windows.Forms.Label DataBaseTypeValueLabel;
        private System.Windows.Forms.Button SaveServerButton;
        private System.Windows.Forms.Button DeleteServerButton;
        private System.Windows.Forms.Button ConnectButton;
        private System.Windows.Forms.Button AddServerButton;
        private System.Windows.Forms.Button ExitButton;

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор
        /// </summary>
        public ConnectionForm()
        {
            // Must run first: the layout and business-control setup below both use the controls it
            // creates.
            InitializeComponent();

            // Установка размерия формы
            WindowState = FormWindowState.Maximized;

            // Uses the controls created above, which is why it follows InitializeComponent.
            AllocateControls();

            InitializeBusinessControls();

            // Set last, after all six controls have listed this phase as available.
            CurrentPhase = _searchPhase;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a grid of a stretching row for the server list, one fixed label row and two fixed
        /// button rows, then lets MainLayout place the content.
        /// </summary>
        private void AllocateControls()
        {
            // Создание сетки
            ContentLayout.Rows.Add( SizeMode.Stretch, 1 );
            ContentLayout.Rows.Add( SizeMode.Exact, GridLayout.Sizes.LabelHeight );
            ContentLayout.Rows.Add( SizeMode.Exact, GridLayout.Sizes.ButtonHeight );
            ContentLayout.Rows.Add( SizeMode.Exact, GridLayout.Sizes.ButtonHeight );

            ContentLayout.Cols.Add( SizeMode.Stretch, 12 );
            ContentLayout.Cols.Add( SizeMode.Stretch, 10 );
            ContentLayout.Cols.Add( SizeMode.Stretch, 11 );
            ContentLayout.Cols.Add( SizeMode.Stretch, 11 );

            // Passing ContentLayout.Cols.Count makes the list and the value label use the full
            // column count, so adding a column keeps them full width.
            var dataGridContentItem = new ControlWrapper( ServerListDataGrid, 0, 0, 1, ContentLayout.Cols.Count );
            ContentLayout.Content.Add( dataGridContentItem );

            var dataBaseTypeLabelContentItem = new ControlWrapper( DataBaseTypeLabel, 1, 0 );
            ContentLayout.Content.Add( dataBaseTypeLabelContentItem );

            var dataBaseTypeValueLabelContentItem = new ControlWrapper( DataBaseTypeValueLabel, 1, 1, 1, ContentLayout.Cols.Count );
            ContentLayout.Content.Add( dataBaseTypeValueLabelContentItem );

            var saveServerButtonLabelContentItem = new ControlWrapper( SaveServerButton, 2, 0, 1, 2 );
            ContentLayout.Content.Add( saveServerButtonLabelContentItem );

            // Gets the same placement arguments as the Save button; Render shows at most one of
            // the two, so they share one spot.
            var deleteServerButtonDeleteContentItem = new ControlWrapper( DeleteServerButton, 2, 0, 1, 2 );
            ContentLayout.Content.Add( deleteServerButtonDeleteContentItem );

            var addServerButtonAddContentItem = new ControlWrapper( AddServerButton, 2, 2, 1, 2 );
            ContentLayout.Content.Add( addServerButtonAddContentItem );

            var exitButtonContentItem = new ControlWrapper( ExitButton, 3, 0, 1, 2 );
            ContentLayout.Content.Add( exitButtonContentItem );

            var connectButtonContentItem = new ControlWrapper( ConnectButton, 3, 2, 1, 2 );
            ContentLayout.Content.Add( connectButtonContentItem );

            // Runs only after every wrapper has been added, so all of them are placed in one pass.
            MainLayout.AllocateContent();
        }

        /// <summary>
        /// Wraps each designer control in a business control with its hot key and handler and
        /// registers it with the form. Each Pressed handler goes through
        /// BusinessControlLogger.WrapPressed.
        /// </summary>
        private void InitializeBusinessControls()
        {
            // Double-click on a row connects, the same as the Connect button; NeedColors
            // highlights the current server.
            _serverListGrid = new Grid( "ServerListGrid", ServerListDataGrid )
                                  {
                                      ScrollMode = GridScrollMode.Selection
                                  };
            _serverListGrid.AvailablePhases.Add( _searchPhase );
            _serverListGrid.DoubleClicked += OnServerListGridDoubleClicked;
            _serverListGrid.NeedColors += OnServerListGridNeedColors;
            BusinessControls.Add( _serverListGrid );

            _connectButton = new PushingButton( "ConnectButton" )
                                 {
                                     Button = ConnectButton,
                                     HotKey = Keys.Enter
                                 };
            _connectButton.AvailablePhases.Add( _searchPhase );
            _connectButton.Pressed += BusinessControlLogger.WrapPressed( OnConnectButtonPressed );
            BusinessControls.Add( _connectButton );

            _saveServerButton = new PushingButton( "SaveServerButton" )
                                    {
                                        Button = SaveServerButton,
                                        HotKey = Keys.F1
                                    };
            _saveServerButton.AvailablePhases.Add( _searchPhase );
            _saveServerButton.Pressed += BusinessControlLogger.WrapPressed( OnSaveServerButtonPressed );
            BusinessControls.Add( _saveServerButton );

            // Shares F1 with the Save button; Render keeps only one of the two visible when a row
            // is selected.
            _deleteServerButton = new PushingButton( "DeleteServerButton" )
                                      {
                                          Button = DeleteServerButton,
                                          HotKey = Keys.F1
                                      };
            _deleteServerButton.AvailablePhases.Add( _searchPhase );
            _deleteServerButton.Pressed += BusinessControlLogger.WrapPressed( OnDeleteServerButtonPressed );
            BusinessControls.Add( _deleteServerButton );

            _addServerButton = new PushingButton( "AddServerButton" )
                                   {
                                       Button = AddServerButton,
                                       HotKey = Keys.F2
                                   };
            _addServerButton.AvailablePhases.Add( _searchPhase );
            _addServerButton.Pressed += BusinessControlLogger.WrapPressed( OnAddServerButtonPressed );
            BusinessControls.Add( _addServerButton );

            _exitButton = new PushingButton( "ExitButton" )
                              {
                                  Button = ExitButton,
                                  HotKey = Keys.Escape
                              };
            _exitButton.AvailablePhases.Add( _searchPhase );
            _exitButton.Pressed += BusinessControlLogger.WrapPressed( OnExitButtonPressed );
            BusinessControls.Add( _exitButton );

            // Добавление горячих клавиш на кнопки
            ConnectButton.Text += string.Format( " ({0})", "Enter" );
            // The hot key is formatted by its enum name, e.g. Keys.F1 turns "Сохранить" into
            // "Сохранить (F1)". Connect uses the literal "Enter" text instead.
            SaveServerButton.Text += string.Format( " ({0})", _saveServerButton.HotKey );
            DeleteServerButton.Text += string.Format( " ({0})", _deleteServerButton.HotKey );
            AddServerButton.Text += string.Format( " ({0})", _addServerButton.HotKey );
            ExitButton.Text += string.Format( " ({0})", _exitButton.HotKey );
        }

        /// <summary>
        /// Updates the dependent controls from the selected row; it runs after base.Render, so
        /// these values are the last ones applied.
        /// </summary>
        public override void Render()
        {
            base.Render();

            var currentServerWrapper = ServerListDataGrid.SelectedItem as ServerWrapper;
            if( currentServerWrapper != null )
            {
                DataBaseTypeValueLabel.Text = currentServerWrapper.DataBaseType;
                // A saved server offers Delete and an unsaved one offers Save, so exactly one of
                // the two is visible.
                _saveServerButton.Visible = !currentServerWrapper.InServerList;
                _deleteServerButton.Visible = currentServerWrapper.InServerList;
                ConnectButton.Enabled = true;
            }
            else
            {
                // With no selection there is nothing to save or connect to, so the label is
                // cleared and Save is shown but disabled.
                DataBaseTypeValueLabel.Text = string.Empty;
                _saveServerButton.Visible = true;
                _saveServerButton.Enabled = false;
                _deleteServerButton.Visible = false;
                ConnectButton.Enabled = false;
            }
        }

        /// <summary>
        /// Returns true only if the server answers a Noop call within a ServerAccess scope. Any
        /// exception, such as a bad URL or unreachable host, is logged and turns into false, with
        /// an error box only when showMessage is set.
        /// </summary>
        private bool VerifyServer( string url, bool showMessage )
        {
            try
            {
                // Вызов службы Noop
                using( var serverAccess = new ServerAccess(@"проверки связи", url) )
                {
                    serverAccess.Service.Noop();
                }
            }
            catch( Exception ex )
            {
                Program.Log.Error( "Ошибка подключения к серверу " + url, ex );

                if( showMessage )
                {
                    Utils.ShowErrorMessage( @"Не удалось подключиться к серверу." );
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Shared by double-click and the Connect button; does nothing when no row is selected.
        /// </summary>
        private void Connection()
        {
            var selectedWrapper = ServerListDataGrid.SelectedItem as ServerWrapper;
            if( selectedWrapper == null )
            {
                return;
            }

            // The grid holds only the IP address; ConnectionManager builds the full service URL
            // from it.
            string serverUrl = ConnectionManager.GetServerUrl( selectedWrapper.IpAddress );

            if( VerifyServer( serverUrl, true ) )
            {
                _log.InfoFormat( "Проверка подключения к серверу {0} выполнена", serverUrl );

                // A successful connection also marks the server as saved, so it sorts to the top
                // next time.
                selectedWrapper.InServerList = true;
                Settings.WebServiceAddress = serverUrl;
                Settings.Save();

                // Setting DialogResult ends the form when it is shown modally; on failure the form
                // stays open for another choice.
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Rebuilds the grid from Settings.ServerList and tries to keep the selected item; it is
        /// called after every change to that list.
        /// </summary>
        private void RefreshDataGrid()
        {
            var savedPosition = ServerListDataGrid.SelectedItem;

            // OrderBy on the negated flag puts saved servers first, since false sorts before true;
            // ties go by name. Example: A saved, B unsaved, C saved gives A, C, B.
            var sortResult = Settings.ServerList
                .OrderBy( s => !s.InServerList )
                .ThenBy( s => s.ServerName );

            // Materialised as a List because OnServerListGridNeedColors casts the grid's
            // DataSource back to List<ServerWrapper>.
            var serverList = sortResult.ToList();
            _serverListGrid.SetDataSource( serverList, new DataSourceSetting
                                                           {
                                                               HideColumnsWoSettings = true,
                                                               NullText = string.Empty
                                                           },
                                           new ColumnSetting( "ServerName" )
                                               {
                                                   ColumnHeader = "Имя сервера",
                                                   AutoWidthToFit = true
                                               },
                                           new ColumnSetting( "IpAddress" )
                                               {
                                                   ColumnHeader = "IP адрес",
                                                   AutoWidthOnContent = true
                                               } );

            // Восстановление позиции курсора
            if( savedPosition != null )
            {
                // The saved item is the same object reference, which the new list still contains
                // because it holds the same ServerWrapper instances.
                ServerListDataGrid.SelectedItem = savedPosition;
            }
            else if( Settings.ServerList.Count > 0 )
            {
                //Если позицию восстановить не удалось,
                //то устанавливаем выделенной первую строку
                ServerListDataGrid.SelectedRowIndex = 0;
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Shows the stored servers first, then starts discovery so found servers are merged in as
        /// they arrive.
        /// </summary>
        private void OnFormLoading( object sender, EventArgs e )
        {
            _log.Info( @"Загружается форма подключения к серверу" );

            // Обновление списка серверов

            RefreshDataGrid();

            // Создание и запуск клиента обнаружения
            var defaultUri = new Uri( Settings.DefaultWebServiceAddress );

            // Discovery is given the port of the default service address and a three-second
            // TimeSpan; new Uri throws if that setting is not an absolute URI.
            _discovery = new DiscoveryClient();
            _discovery.ServerFound += OnServerFound;
            _discovery.Start( defaultUri.Port, TimeSpan.FromSeconds( 3 ) );
        }

        /// <summary>
        /// Merges one discovered server into Settings.ServerList. The work is posted with
        /// BeginInvoke so the list and grid are changed on the form's thread.
        /// </summary>
        private void OnServerFound( object sender, ServerFoundEventArgs e )
        {
            BeginInvoke( new Action( () =>
            {
                DiscoveryServiceHost serviceHost = e.Host;
                string serverUrl = ConnectionManager.GetServerUrl( serviceHost.Address.Address.ToString() );
                _log.DebugFormat( "Найден сервер {0}", serverUrl );

                var server = new ServerWrapper
                                 {
                                     ServerName = serviceHost.HostName,
                                     IpAddress = serviceHost.Address.Address.ToString(),
                                     DataBaseType = serviceHost.DataBaseType
                                 };

                // Matching uses ServerWrapper.Equals, so a known server found again updates its
                // stored entry instead of adding a duplicate.
                var storedServer = Settings.ServerList.FirstOrDefault( s => s.Equals( server ) );

                // A new server is added unsaved, so it sorts below the saved ones; Settings are
                // not saved here, unlike the update branch.
                if( storedServer == null )
                {
                    _log.DebugFormat( "Найден новый сервер {0}", server.ToString() );

                    // Добавление нового сервера
                    Settings.ServerList.Add( server );
                    RefreshDataGrid();
                }
                else
                {
                    // Обновить существующий
                    if( storedServer.ServerName != server.ServerName
                        || storedServer.DataBaseType != server.DataBaseType )
                    {
                        _log.DebugFormat( "Обновление сервера \r\nСтарые значения: {0}\r\nНовые значения: {1}",
                                          storedServer.ToString(), server.ToString() );

                        // Обновить имя сервера
                        storedServer.RefreshServer( server );

                        // Сохранение
                        Settings.Save();

                        // Обновление таблицы - для отображения изменений на экране
                        RefreshDataGrid();
                    }
                }
            } ) );
        }

        private void OnServerListGridDoubleClicked( object sender, EventArgs e )
        {
            Connection();
        }

        /// <summary>
        /// Colours only the row of the current server: darker teal when it is also selected, light
        /// green otherwise, always with black text. Other rows keep the grid's default colours.
        /// </summary>
        private void OnServerListGridNeedColors( object sender, NeedColorsEventArgs e )
        {
            var dataSource = (System.Collections.Generic.List<ServerWrapper>)ServerListDataGrid.DataSource;
            // e.Row is used as an index into the list passed to SetDataSource by RefreshDataGrid.
            ServerWrapper currentServerWrapper = dataSource[e.Row];

            if( currentServerWrapper != null && currentServerWrapper.IsCurrentServer )
            {
                Color currentServerColor = (object)currentServerWrapper == ServerListDataGrid.SelectedItem
                                         ? Color.FromArgb( 10, 150, 150 )
                                         : Color.LightGreen;

                var backgroundBrush = new SolidBrush( currentServerColor );
                e.BackColorBrush = backgroundBrush;

                var foreBrush = new SolidBrush( Color.Black );
                e.ForeColorBrush = foreBrush;
            }
        }

        private void OnConnectButtonPressed( object sender, EventArgs e )
        {
            Connection();
        }

        /// <summary>
        /// Expects the selected row to match an entry of Settings.ServerList by Equals; First
        /// throws if none matches.
        /// </summary>
        private void OnSaveServerButtonPressed( object sender, EventArgs e )
        {
            var selectedServer = ServerListDataGrid.SelectedItem as ServerWrapper;
            _log.DebugFormat( "Пользователь сохраняет сервер: {0}", selectedServer );

            ServerWrapper storedServer = Settings.ServerList.First( s => s.Equals( selectedServer ) );
            storedServer.InServerList = true;

            Settings.Save();
            RefreshDataGrid();
        }

        /// <summary>
        /// Only clears the saved flag; the entry stays in the list, now sorted among the unsaved
        /// servers.
        /// </summary>
        private void OnDeleteServerButtonPressed( object sender, EventArgs e )
        {
            var selectedServer = ServerListDataGrid.SelectedItem as ServerWrapper;
            _log.DebugFormat( "Пользователь удаляет сервер: {0}", selectedServer );

            ServerWrapper storedServer = Settings.ServerList.First( s => s.Equals( selectedServer ) );
            storedServer.InServerList = false;

            Settings.Save();
            RefreshDataGrid();
        }

        private void OnAddServerButtonPressed( object sender, EventArgs e )
        {
            // Показать форму ввода IP - адреса сервера
            using( var dlg = new AddServerForm() )
            {
                // The grid is refreshed only when the dialog returns OK; a cancelled dialog leaves
                // the list as it was.
                if( dlg.ShowDialog() == DialogResult.OK )
                {
                    RefreshDataGrid();
                }
            }
        }

        private void OnExitButtonPressed( object sender, EventArgs e )
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Wired in InitializeComponent; re-rendering on every selection change keeps the buttons
        /// and database label in step with the row.
        /// </summary>
        private void OnServerListDataGridSelectedRowIndexPropertyChanged( object sender,
                                                                          SelectedRowIndexChangedEventArgs e )
        {
            Render();
        }

        /// <summary>
        /// Unsubscribes before stopping so no ServerFound handler is queued against a closing form.
        /// </summary>
        private void OnFormClosing( object sender, CancelEventArgs e )
        {
            _log.Info( @"Закрывается форма подключения к серверу" );

            // Остановка клиента обнаружения и освобождение ресурсов
            _discovery.ServerFound -= OnServerFound;
            _discovery.Stop();
            _discovery.Dispose();
        }

        #endregion

        #region Designer

        /// <summary>
        /// Disposes the designer container only when disposing from code and when one exists, then
        /// lets the base class release the rest.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Creates the controls with fixed pixel positions and sizes; AllocateControls later places
        /// them in the grid layout. It also wires the row-change, Loading and Closing handlers.
        /// BeginInit and SuspendLayout bracket the setup, and ResumeLayout(false) ends it without
        /// an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            ServerListDataGrid = new FullRowSelectDataGrid();
            DataBaseTypeLabel = new System.Windows.Forms.Label();
            DataBaseTypeValueLabel = new System.Windows.Forms.Label();
            SaveServerButton = new System.Windows.Forms.Button();
            DeleteServerButton = new System.Windows.Forms.Button();
            ConnectButton = new System.Windows.Forms.Button();
            AddServerButton = new System.Windows.Forms.Button();
            ExitButton = new System.Windows.Forms.Button();
            ( (ISupportInitialize)ServerListDataGrid ).BeginInit();
            SuspendLayout();
            // 
            // HintLabel
            // 
            HintLabel.Font = new Font( "Tahoma", 10F, FontStyle.Bold );
            // 
            // BatteryPicture
            // 
            BatteryPicture.BackColor = Color.FromArgb( 192, 192, 192 );
            // 
            // UserNameLabel
            // 
            UserNameLabel.Font = new Font( "Tahoma", 10F, FontStyle.Regular );
            UserNameLabel.Size = new Size( 1920, 0 );
            // 
            // ServerListDataGrid
            // 
            ServerListDataGrid.BackgroundColor = Color.FromArgb( 128, 128, 128 );
            ServerListDataGrid.FixSelection = false;
            ServerListDataGrid.Location = new Point( 3, 20 );
            ServerListDataGrid.Name = "ServerListDataGrid";
            ServerListDataGrid.RowHeadersVisible = false;
            ServerListDataGrid.Size = new Size( 232, 170 );
            ServerListDataGrid.TabIndex = 0;
            ServerListDataGrid.TabStop = false;
            ServerListDataGrid.SelectedRowIndexPropertyChanged += OnServerListDataGridSelectedRowIndexPropertyChanged;
            // 
            // DataBaseTypeLabel
            // 
            DataBaseTypeLabel.Location = new Point( 3, 210 );
            DataBaseTypeLabel.Name = "DataBaseTypeLabel";
            DataBaseTypeLabel.Size = new Size( 75, 20 );
            DataBaseTypeLabel.Text = "Тип базы:";
            // 
            // DataBaseTypeValueLabel
            // 
            DataBaseTypeValueLabel.Location = new Point( 77, 210 );
            DataBaseTypeValueLabel.Name = "DataBaseTypeValueLabel";
            DataBaseTypeValueLabel.Size = new Size( 100, 20 );
            DataBaseTypeValueLabel.Text = "Розница";
            // 
            // SaveServerButton
            // 
            SaveServerButton.Location = new Point( 3, 231 );
            SaveServerButton.Name = "SaveServerButton";
            SaveServerButton.Size = new Size( 75, 20 );
            SaveServerButton.TabIndex = 1;
            SaveServerButton.Text = "Сохранить";
            // 
            // DeleteServerButton
            // 
            DeleteServerButton.Location = new Point( 53, 231 );
            DeleteServerButton.Name = "DeleteServerButton";
            DeleteServerButton.Size = new Size( 60, 20 );
            DeleteServerButton.TabIndex = 2;
            DeleteServerButton.Text = "Удалить";
            // 
            // ConnectButton
            // 
            ConnectButton.Location = new Point( 125, 257 );
            ConnectButton.Name = "ConnectButton";
            ConnectButton.Size = new Size( 110, 20 );
            ConnectButton.TabIndex = 5;
            ConnectButton.Text = "Выбрать";
            // 
            // AddServerButton
            // 
            AddServerButton.Location = new Point( 125, 231 );
            AddServerButton.Name = "AddServerButton";
            AddServerButton.Size = new Size( 110, 20 );
            AddServerButton.TabIndex = 4;
            AddServerButton.Text = "Добавить";
            // 
            // ExitButton
            // 
            ExitButton.Location = new Point( 3, 257 );
            ExitButton.Name = "ExitButton";
            ExitButton.Size = new Size( 110, 20 );
            ExitButton.TabIndex = 3;
            ExitButton.Text = "Выход";
            // 
            // ConnectionForm
            // 
            AutoScaleDimensions = new SizeF( 96F, 96F );
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size( 238, 291 );
            Controls.Add( DataBaseTypeLabel );
            Controls.Add( DeleteServerButton );
            Controls.Add( AddServerButton );
            Controls.Add( SaveServerButton );
            Controls.Add( ExitButton );
            Controls.Add( DataBaseTypeValueLabel );
            Controls.Add( ConnectButton );
            Controls.Add( ServerListDataGrid );
            FormBorderStyle = FormBorderStyle.None;
            Name = "ConnectionForm";
            Text = "Подключение к серверу";
            WindowState = FormWindowState.Normal;
            Closing += OnFormClosing;
            Loading += OnFormLoading;
            Controls.SetChildIndex( ServerListDataGrid, 0 );
            Controls.SetChildIndex( ConnectButton, 0 );
            Controls.SetChildIndex( DataBaseTypeValueLabel, 0 );
            Controls.SetChildIndex( ExitButton, 0 );
            Controls.SetChildIndex( SaveServerButton, 0 );
            Controls.SetChildIndex( AddServerButton, 0 );
            Controls.SetChildIndex( HintLabel, 0 );
            Controls.SetChildIndex( BatteryPicture, 0 );
            Controls.SetChildIndex( UserNameLabel, 0 );
            Controls.SetChildIndex( DeleteServerButton, 0 );
            Controls.SetChildIndex( DataBaseTypeLabel, 0 );
            ( (ISupportInitialize)ServerListDataGrid ).EndInit();
            ResumeLayout( false );
        }

        #endregion
    }
}
