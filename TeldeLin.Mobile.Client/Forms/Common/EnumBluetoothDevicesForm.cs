using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraroLin.Common.Translation;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.Terminal.Hardware.Bluetooth;
using BraroLin.UI.Grid;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    /// <summary>
    /// Поиск Bluetooth-устройств и выбор принтера этикеток с его типом.
    /// </summary>
    internal class EnumBluetoothDevicesForm : ApplicationForm
    {
        /// <summary>
        /// Строка списка устройств.
        /// </summary>
        private class DeviceLine
        {
            /// <summary>
            /// An empty name becomes a translated placeholder. The address is 12 upper-case hex
            /// digits, zero-padded, so 0x1A2B gives "000000001A2B".
            /// </summary>
            public DeviceLine(BT_DEV_INFO device)
            {
                Name = string.IsNullOrEmpty(device.Name) ? TranslationTools.Translate("(без имени)") : device.Name;
                Address = device.Address.ToInt64().ToString("X12");
            }

            public string Name { get; private set; }

            public string Address { get; private set; }
        }

        private readonly Phase _selectPhase = new Phase("SelectPhase",
            TranslationTools.Translate("Выберите принтер (F2 - искать снова)"));

        private List<DeviceLine> _devices = new List<DeviceLine>();
        private Grid _grid;
        private PushingButton _selectButton;
        private PushingButton _cancelButton;
        private HotKey _refreshHotKey;

        /// <summary>
        /// Business controls append key hints to the button texts before the layout is built.
        /// </summary>
        public EnumBluetoothDevicesForm()
        {
            InitializeComponent();
            WindowState = FormWindowState.Maximized;
            Text = TranslationTools.Translate("Выбор принтера");
            InitializeBusinessControls();
            AllocateControls();
            CurrentPhase = _selectPhase;
        }

        public string DeviceName { get; private set; }

        /// <summary>
        /// Адрес устройства: 12 шестнадцатеричных цифр.
        /// </summary>
        public string DeviceAddress { get; private set; }

        /// <summary>
        /// Like DeviceName and DeviceAddress, this is set only when the dialog ends with OK.
        /// </summary>
        public PrinterType PrinterType { get; private set; }

        private void AllocateControls()
        {
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight);

            ContentLayout.Cols.Add(SizeMode.Stretch, 1);
            ContentLayout.Cols.Add(SizeMode.Stretch, 1);

            // The grid spans both columns of the first row. Cancel is on the left and Select on
            // the right of the second row.
            ContentLayout.Content.Add(new ControlWrapper(DevicesGrid, 0, 0, 1, 2));
            ContentLayout.Content.Add(new ControlWrapper(CancelButton, 1, 0));
            ContentLayout.Content.Add(new ControlWrapper(SelectButton, 1, 1));

            MainLayout.AllocateContent();
        }

        private void InitializeBusinessControls()
        {
            Loading += OnFormLoading;

            _grid = new Grid("DevicesGrid", DevicesGrid) { ScrollMode = GridScrollMode.Selection };
            // The grid and Cancel work in any phase. Select needs a selected row, and F2 works
            // only while choosing.
            _grid.AvailablePhases.Add(Phase.AnyPhase);
            _grid.DoubleClicked += OnGridDoubleClicked;
            BusinessControls.Add(_grid);

            _selectButton = new PushingButton("SelectButton") { Button = SelectButton, HotKey = Keys.Enter };
            _selectButton.AvailablePhases.Add(_selectPhase, () => DevicesGrid.SelectedItem != null);
            _selectButton.Pressed += BusinessControlLogger.WrapPressed(OnSelectButtonPressed);
            BusinessControls.Add(_selectButton);

            _cancelButton = new PushingButton("CancelButton") { Button = CancelButton, HotKey = Keys.Escape };
            _cancelButton.AvailablePhases.Add(Phase.AnyPhase);
            _cancelButton.Pressed += BusinessControlLogger.WrapPressed(OnCancelButtonPressed);
            BusinessControls.Add(_cancelButton);

            _refreshHotKey = new HotKey("RefreshHotKey") { Combination = Keys.F2 };
            _refreshHotKey.AvailablePhases.Add(_selectPhase);
            _refreshHotKey.Pressed += OnRefreshHotKeyPressed;
            BusinessControls.Add(_refreshHotKey);

            SelectButton.Text += " (Enter)";
            CancelButton.Text += " (Esc)";
        }

        /// <summary>
        /// Ищет Bluetooth-устройства поблизости.
        /// </summary>
        private void FindDevices()
        {
            try
            {
                Program.Log.Info("Поиск Bluetooth-устройств");
                // The wait cursor is reset in finally, even when the search throws.
                Cursor.Current = Cursors.WaitCursor;
                _devices = BluetoothUtils.FindDevices().Select(x => new DeviceLine(x)).ToList();
                Program.Log.InfoFormat("Найдено Bluetooth-устройств: {0}", _devices.Count);
            }
            catch (Exception ex)
            {
                Program.Log.Error("Ошибка поиска Bluetooth-устройств", ex);
                Utils.ShowErrorMessage(TranslationTools.Translate("Не удалось выполнить поиск Bluetooth-устройств:") + "\n" + ex.Message);
                // After a failure the list is empty, so the grid shows no rows and Select stays
                // unavailable.
                _devices = new List<DeviceLine>();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // Rebinds after every search, including a failed one, so old results never remain.
            _grid.SetDataSource(_devices,
                                new DataSourceSetting { HideColumnsWoSettings = true, NullText = string.Empty },
                                new ColumnSetting("Name") { ColumnHeader = "Устройство", AutoWidthToFit = true },
                                new ColumnSetting("Address") { ColumnHeader = "Адрес", AutoWidthOnContent = true });
            if (_devices.Count > 0)
                DevicesGrid.SelectedRowIndex = 0;
        }

        private void SelectDevice()
        {
            var device = DevicesGrid.SelectedItem as DeviceLine;
            // A double click or Enter with nothing selected does nothing.
            if (device == null)
                return;

            using (var typeForm = new SelectActionForm(
                SelectActionForm.ActionButton.GetBackButton(),
                new SelectActionForm.ActionButton("Zebra", PrinterType.Zebra) { HotKey = Keys.F2 },
                new SelectActionForm.ActionButton("TSC", PrinterType.Tsc) { HotKey = Keys.F3 }))
            {
                typeForm.Text = TranslationTools.Translate("Тип принтера");
                // Back or closing the type dialog keeps this form open and leaves all result
                // properties unchanged.
                if (typeForm.ShowDialog() != DialogResult.OK || typeForm.SelectionResult == SelectActionForm.BackAction)
                    return;
                // SelectionResult holds the PrinterType passed to the chosen ActionButton.
                PrinterType = (PrinterType)typeForm.SelectionResult;
            }

            DeviceName = device.Name;
            DeviceAddress = device.Address;
            Program.Log.InfoFormat("Выбран принтер {0} ({1}), тип {2}", DeviceName, DeviceAddress, PrinterType);
            // DeviceName, DeviceAddress and PrinterType are all set before OK is returned to the
            // caller.
            DialogResult = DialogResult.OK;
        }

        #region Обработчики событий

        private void OnFormLoading(object sender, EventArgs e)
        {
            FindDevices();
        }

        private void OnRefreshHotKeyPressed(object sender, KeyEventArgs e)
        {
            FindDevices();
        }

        private void OnGridDoubleClicked(object sender, EventArgs e)
        {
            SelectDevice();
        }

        private void OnSelectButtonPressed(object sender, EventArgs e)
        {
            SelectDevice();
        }

        private void OnCancelButtonPressed(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        private FullRowSelectDataGrid DevicesGrid;
        private Button SelectButton;
        private Button CancelButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            DevicesGrid = new FullRowSelectDataGrid();
            SelectButton = new Button();
            CancelButton = new Button();
            SuspendLayout();
            // 
            // DevicesGrid
            // 
            DevicesGrid.BackgroundColor = Color.FromArgb(128, 128, 128);
            DevicesGrid.FixSelection = false;
            DevicesGrid.Name = "DevicesGrid";
            DevicesGrid.RowHeadersVisible = false;
            DevicesGrid.Size = new Size(234, 200);
            DevicesGrid.TabStop = false;
            // 
            // SelectButton
            // 
            SelectButton.Name = "SelectButton";
            SelectButton.Size = new Size(113, 32);
            SelectButton.TabStop = false;
            SelectButton.Text = "Выбрать";
            // 
            // CancelButton
            // 
            CancelButton.Name = "CancelButton";
            CancelButton.Size = new Size(113, 32);
            CancelButton.TabStop = false;
            CancelButton.Text = "Отмена";
            // 
            // EnumBluetoothDevicesForm
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(240, 320);
            Controls.Add(DevicesGrid);
            Controls.Add(SelectButton);
            Controls.Add(CancelButton);
            Name = "EnumBluetoothDevicesForm";
            ResumeLayout(false);
        }

        #endregion
    }
}
