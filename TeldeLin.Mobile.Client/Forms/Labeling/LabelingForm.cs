/*
 * Runs a handheld relabeling screen: a barcode (scanned or typed) or a product picked in a search
 * dialog is looked up on the server with the chosen first and optional second price kind. The
 * result goes into form fields that Render displays. The Print action has the server render those
 * fields with the chosen template and sends the bytes to a Bluetooth printer. Printer, template
 * and price kinds arrive through the constructor and can be changed from the F1 menu or the F5–F8
 * hot keys. Changes are saved to Settings, and template and price kind changes clear the shown
 * product through ResetValues. Every server call is wrapped in its own short-lived ServerAccess
 * scope.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Forms.Common;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.UI.Grid;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Labeling
{
	/// <summary>
	/// A single input phase is used: the barcode field receives input only in _barcodePhase, while
	/// the buttons and hot keys are registered for Phase.AnyPhase.
	/// </summary>
	public class LabelingForm : ApplicationForm
	{
		#region Поля

		/// <summary>
		/// Template used to render tags; null until the user picks one, and the Print action
		/// refuses to print while it is null.
		/// </summary>
		private PrintingTemplateDto _template;
		/// <summary>
		/// First price kind, sent with every product lookup so the server returns the matching
		/// Price.
		/// </summary>
		private PriceKindDto _priceKind;
		/// <summary>
		/// Optional second price kind; null means only one price is requested and shown.
		/// </summary>
		private PriceKindDto _secondPriceKind;
		/// <summary>
		/// Reference to the barcode input row kept from AllocateControls; it is always row 0 of the
		/// content grid.
		/// </summary>
		private GridRow _barcodeRow;

		/// <summary>
		/// Фаза ввода штрихкода
		/// </summary>
		private readonly Phase _barcodePhase = new Phase("BarcodePhase", "Считайте ШК товара");

		/// <summary>
		/// Название устройства печати
		/// </summary>
		/// <remarks>Например "SPP"</remarks>
		private string _printerName;

		/// <summary> Тип принтера. </summary>
		private PrinterType _printerType;

		/// <summary>
		/// MAC-адрес устройства печати
		/// </summary>
		private string _printerAddress;

		/// <summary>
		/// Штрихкод, который ввел пользователь
		/// </summary>
		private string _barcode;

		/// <summary>
		/// Номенклатура, которую запросили для изменения
		/// </summary>
		private NomenclatureDto _nomenclature;

		/// <summary>
		/// Упаковка
		/// </summary>
		private PackageDto _package;

		/// <summary>
		/// Характеристика, которую запросили для изменения
		/// </summary>
		private CharacteristicDto _characteristic;

		/// <summary>
		/// Цена
		/// </summary>
		private string _priceString;

		/// <summary>
		/// Цена
		/// </summary>
		private string _secondPriceString;

		/// <summary>
		/// Набор значимых полей с заполнеиными значениями, который отображается в форме.
		/// </summary>
		private PriceTagFieldsDto _fields;

		/// <summary>
		/// Доступные характеристики для выбранной номенклатуры
		/// </summary>
		private readonly List<CharacteristicDto> _availableCharacteristics;

		///<summary> Использовать пустую характеристику. </summary>
		private bool _allowNoCharacteristic;

		#endregion

		#region BusinessControls

		/// <summary> Поле для ввода штрихкода </summary>
		private InputField _barcodeField;

		/// <summary> Кнопка "Печать" </summary>
		private PushingButton _printButton;

		/// <summary> Кнопка "Меню" </summary>
		private PushingButton _menuButton;

		/// <summary> Кнопка действия "Выйти в главное меню" </summary>
		private HotKey _escapeHotKey;

		/// <summary> Кнопка действия "Поиск номенклатуры" </summary>
		private HotKey _findNomenclatureHotKey;

		/// <summary> Кнопка действия "Выбрать характеристику" </summary>
		private HotKey _selectCharacteristicHotKey;
		/// <summary> Кнопка действия "Выбор принтера" </summary>
		private HotKey _selectPrinterHotKey;
		/// <summary> Кнопка действия "Выбор шаблона" </summary>
		private HotKey _selectTemplateHotKey;
		/// <summary> Кнопка действия "Выбор типа цены" </summary>
		private HotKey _selectPriceKindHotKey;
		/// <summary> Кнопка действия "Выбор второго типа цены" </summary>
		private HotKey _selectSecondPriceKindHotKey;
		#endregion

		#region Элементы формы

		/// <summary>
		/// Designer container, disposed in Dispose when the form is disposed explicitly.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Label CharacteristicLabel;
		private Label PriceLabel;
		private Label PackageLabel;
		private Label PriceHeaderLabel;
		private Label PackageHeaderLabel;
		private Label CharacteristicHeaderLabel;
		private Label NomenclatureNameLabel;
		private Label BarcodeLabel;
		private TextBox BarcodeTextBox;
		private Button MenuButton;
		private Button PrintButton;
		private Label PrinterHeaderLabel;
		private Label TemplateHeaderLabel;
		private Label PriceKindHeaderLabel;
		private Label PrinterLabel;
		private Label TemplateLabel;
		private Label PriceKindLabel;

		#endregion

		/// <summary>
		/// Tells the base form to show the user name strip, which Render fills from the session
		/// user.
		/// </summary>
		public override bool ShowUserName {
			get { return true; }
		}

		/// <summary>
		/// Receives the printer, template and price kinds chosen before the form opens; any of the
		/// DTOs may be null and is then picked later through the menu.
		/// </summary>
		public LabelingForm(PrinterType printerType, string printerName, string printerAddress, PrintingTemplateDto template, PriceKindDto priceKind, PriceKindDto secondPriceKind)
		{
			_printerType = printerType;
			_printerName = printerName;
			_printerAddress = printerAddress;
			_priceKind = priceKind;
			_secondPriceKind = secondPriceKind;
			_template = template;
			// Created once and reused: later code clears and refills this list instead of
			// replacing it, which is why the field can be readonly.
			_availableCharacteristics = new List<CharacteristicDto>();
			// Must run before AllocateControls and InitializeBusinessControls, because both read
			// the controls it creates.
			InitializeComponent();
			// Set after InitializeComponent, which assigns FormWindowState.Normal; reversing the
			// order would leave the form unmaximized.
			WindowState = FormWindowState.Maximized;
			AllocateControls();
			InitializeBusinessControls();
			// Entering the barcode phase last makes the barcode field the input sink once all
			// controls exist.
			CurrentPhase = _barcodePhase;
		}

		/// <summary>
		/// Разместить визуальные контрлы в контроллере разметки
		/// </summary>
		private void AllocateControls()
		{
			// Штрихкод / Текстбокс для ввода
			_barcodeRow =
				ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.TextboxHeight);
			// Название номенклатуры
			ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight * 3 - 10);
			// Принтер
			ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
			// Шаблон
			ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
			// Тип цены
			ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight * 2 - 3);
			// Цена
			ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
			// Упаковка
			ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
			// Характеристика
			ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
			// Свободное пространство
			ContentLayout.Rows.Add(SizeMode.Stretch, 1);
			// Кнопки Меню/Печать
			ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight);

			// Заголовок
			ContentLayout.Cols.Add(SizeMode.Exact, 100);
			// Тело
			ContentLayout.Cols.Add(SizeMode.Stretch, 1);

			// Штрихкод
			ContentLayout.Content.Add(new ControlWrapper(BarcodeLabel, 0, 0) {
				WidthMode = SizeMode.Auto,
				HeightMode = SizeMode.Auto,
				HorizontalAlignment = HorizontalAlignment.Left
		    });
			// Row 0 pairs the caption in column 0 with the text box stretched across column 1.
			ContentLayout.Content.Add(new ControlWrapper(BarcodeTextBox, 0, 1));

			// Название номенклатуры
			ContentLayout.Content.Add(new ControlWrapper(NomenclatureNameLabel, 1, 0, 1, ContentLayout.Cols.Count));

			// Label "Принтер"
			ContentLayout.Content.Add(new ControlWrapper(PrinterHeaderLabel, 2, 0));
			// Header captions occupy column 0 of rows 2 to 7, in the same order as the rows
			// declared above.
			ContentLayout.Content.Add(new ControlWrapper(TemplateHeaderLabel, 3, 0));
			ContentLayout.Content.Add(new ControlWrapper(PriceKindHeaderLabel, 4, 0));
			ContentLayout.Content.Add(new ControlWrapper(PriceHeaderLabel, 5, 0));
			ContentLayout.Content.Add(new ControlWrapper(PackageHeaderLabel, 6, 0));
			ContentLayout.Content.Add(new ControlWrapper(CharacteristicHeaderLabel, 7, 0));

			// Имя принтера
			ContentLayout.Content.Add(new ControlWrapper(PrinterLabel, 2, 1));
			// Value labels sit in column 1 of the same rows, so each value lines up with its
			// header.
			ContentLayout.Content.Add(new ControlWrapper(TemplateLabel, 3, 1));
			ContentLayout.Content.Add(new ControlWrapper(PriceKindLabel, 4,1));
			ContentLayout.Content.Add(new ControlWrapper(PriceLabel, 5, 1));
			ContentLayout.Content.Add(new ControlWrapper(PackageLabel, 6, 1));
			ContentLayout.Content.Add(new ControlWrapper(CharacteristicLabel, 7, 1));

			// Кнопка "Меню"
			ContentLayout.Content.Add(new ControlWrapper(MenuButton, 9, 0, 1, 1));

			// Кнопка "Печать"
			ContentLayout.Content.Add(new ControlWrapper(PrintButton, 9, 1, 1, 1));

			// Applies the rows, columns and wrappers declared above; it is called only after every
			// wrapper has been added.
			MainLayout.AllocateContent();
		}

		/// <summary>
		/// Binds each WinForms control or key to a business control and registers it with the base
		/// form, which dispatches keys and scanner input to them.
		/// </summary>
		private void InitializeBusinessControls()
		{
			// Поле для ввода штрихкода
			_barcodeField =new InputField("BarcodeField") {
				TextBox = BarcodeTextBox,
				Label = BarcodeLabel,
				InputSource = InputSources.Keyboard | InputSources.BarcodeScanner,
			};
			// Wrapped so every barcode entry passes through BusinessControlLogger before
			// OnBarcodeInputted runs.
			_barcodeField.Inputted += BusinessControlLogger.WrapInputted(OnBarcodeInputted);
			// Listed in both collections so the field is active and also receives keyboard and
			// scanner input while the barcode phase is current.
			_barcodeField.AvailablePhases.Add(_barcodePhase);
			_barcodeField.InputSinkPhases.Add(_barcodePhase);
			BusinessControls.Add(_barcodeField);

			// Кнопка "Печать"
			_printButton = new PushingButton("PrintButton") {
				Button = PrintButton,
				HotKey = Keys.F10,
			};
			// Available in every phase, so F10 also fires when the on-screen button is disabled;
			// OnPrintButtonPressed then returns early because _fields is null.
			_printButton.AvailablePhases.Add(Phase.AnyPhase);
			_printButton.Pressed += BusinessControlLogger.WrapPressed(OnPrintButtonPressed);
			BusinessControls.Add(_printButton);

			// Кнопка "Меню"
			_menuButton = new PushingButton("MenuButton") {
				Button = MenuButton,
				HotKey = Keys.F1,
			};
			// The menu opens from any phase with F1 or the button.
			_menuButton.AvailablePhases.Add(Phase.AnyPhase);
			_menuButton.Pressed += BusinessControlLogger.WrapPressed(OnMenuButtonPressed);
			BusinessControls.Add(_menuButton);

			// Отмена обработки
			_escapeHotKey = new HotKey("EscapeHotKey") {
				Combination = Keys.Escape};
			// Escape closes the form directly without a confirmation.
			_escapeHotKey.AvailablePhases.Add(Phase.AnyPhase);
			_escapeHotKey.Pressed += OnEscapePressed;
			BusinessControls.Add(_escapeHotKey);

			// Поиск номенклатуры
			_findNomenclatureHotKey = new HotKey("FindNomenclatureHotKey") {
				Combination = Keys.F3};
			// F3 opens the product search dialog from any phase.
			_findNomenclatureHotKey.AvailablePhases.Add(Phase.AnyPhase);
			_findNomenclatureHotKey.Pressed += OnFindNomenclatureHotKeyPressed;
			BusinessControls.Add(_findNomenclatureHotKey);

			// Выбор характеристики
			_selectCharacteristicHotKey = new HotKey("SelectCharacteristicHotKey") { Combination = Keys.F4 };
			// F4 reaches SelectCharacteristic without the menu's Count > 0 check, so it also opens
			// when only the empty characteristic is allowed.
			_selectCharacteristicHotKey.AvailablePhases.Add(Phase.AnyPhase);
			_selectCharacteristicHotKey.Pressed += OnSelectCharacteristicHotKeyPressed;
			BusinessControls.Add(_selectCharacteristicHotKey);

			// Выбор принтера
			_selectPrinterHotKey = new HotKey("SelectPrinterHotKey") { Combination = Keys.F5 };
			// F5 starts the printer change, which continues into template selection.
			_selectPrinterHotKey.AvailablePhases.Add(Phase.AnyPhase);
			_selectPrinterHotKey.Pressed += OnSelectPrinterHotKeyPressed;
			BusinessControls.Add(_selectPrinterHotKey);

			// Выбор шаблона
			_selectTemplateHotKey = new HotKey("SelectTemplateHotKey") { Combination = Keys.F6 };
			// F6 picks a template without chaining on to price kinds.
			_selectTemplateHotKey.AvailablePhases.Add(Phase.AnyPhase);
			_selectTemplateHotKey.Pressed += OnSelectTemplateHotKeyPressed;
			BusinessControls.Add(_selectTemplateHotKey);

			// Выбор типа цены
			_selectPriceKindHotKey = new HotKey("SelectPriceKindHotKey") { Combination = Keys.F7 };
			// F7 picks the first price kind; it chains to the second only when both kinds end up
			// with the same Id.
			_selectPriceKindHotKey.AvailablePhases.Add(Phase.AnyPhase);
			_selectPriceKindHotKey.Pressed += OnSelectPriceKindHotKeyPressed;
			BusinessControls.Add(_selectPriceKindHotKey);

			// Выбор второго типа цены
			_selectSecondPriceKindHotKey = new HotKey("SelectSecondPriceKindHotKey") { Combination = Keys.F8 };
			// F8 reopens the second price kind list, which always offers the option to drop the
			// second price.
			_selectSecondPriceKindHotKey.AvailablePhases.Add(Phase.AnyPhase);
			_selectSecondPriceKindHotKey.Pressed += OnSelectSecondPriceKindHotKeyPressed;
			BusinessControls.Add(_selectSecondPriceKindHotKey);
		}

		/// <summary>
		/// Отобразить состояние элементов формы
		/// </summary>
		public override void Render()
		{
			// Base rendering runs first; the rest refreshes this form's labels from the fields.
			base.Render();
			// Shows the barcode text returned by the server, which can differ from what was typed;
			// after ResetValues it is empty.
			BarcodeTextBox.Text = _barcode;
			// Selecting the text lets the next scan or typed entry replace it.
			BarcodeTextBox.SelectAll();
			UserNameLabel.Text = Program.Session.User.FullName;
			NomenclatureNameLabel.Text = string.Empty;
			PrinterLabel.Text = _printerName;
			TemplateLabel.Text = _template == null ? string.Empty : _template.Name;
			// Joins the two price kind names, e.g. "Retail / Wholesale", or just "Retail" when no
			// second kind is set.
			PriceKindLabel.Text = string.Format("{0}{1}", _priceKind == null ? string.Empty : _priceKind.Name, 
				_secondPriceKind == null ? string.Empty : " / " + _secondPriceKind.Name);
			// Visibility depends only on these two nulls: the characteristic rows need a
			// characteristic, while the package and price rows and the Print button need a
			// product.
			var hasNomenclature = _nomenclature != null;
			var hasCharacteristic = _characteristic != null;
			CharacteristicHeaderLabel.Visible = hasCharacteristic;
			PackageHeaderLabel.Visible = hasNomenclature;
			PriceHeaderLabel.Visible = hasNomenclature;
			CharacteristicLabel.Visible = hasCharacteristic;
			PackageLabel.Visible = hasNomenclature;
			PriceLabel.Visible = hasNomenclature;
			PrintButton.Enabled = hasNomenclature;
			// Without a product the remaining labels keep old text, which stays hidden because the
			// rows were just made invisible.
			if (!hasNomenclature) {
				return;
			}
			// Prices are already formatted strings; e.g. "99.90 / 89.90", or "99.90" alone when
			// the second price string is null or empty.
			PriceLabel.Text = string.Format("{0}{1}", _priceString, string.IsNullOrEmpty(_secondPriceString) ? string.Empty : " / " + _secondPriceString);
			NomenclatureNameLabel.Text = _nomenclature.Name;
			CharacteristicLabel.Text = _characteristic != null
				? _characteristic.Name
				: string.Empty;
			PackageLabel.Text = _package != null
				? _package.Name
				: string.Empty;
		}

		private void OnFormLoading(object sender, EventArgs e)
		{
			// Hooked to the Loading event in InitializeComponent; it only writes a log entry.
			Program.Log.InfoFormat("Загружается форма перемаркировки");
		}

		private void OnBarcodeInputted(object sender, InputtedEventArgs e)
		{
			// Empty submissions are ignored so an accidental Enter does not clear the current
			// product.
			var barcode = e.Text;
			if (string.IsNullOrEmpty(barcode)) {
				return;
			}
			// Stored before the lookup, but ProcessBarcode calls ResetValues and then overwrites
			// this with the server's barcode text, or leaves it empty when nothing is found.
			_barcode = e.Text;
			ProcessBarcode(barcode);
		}

		/// <summary>
		/// Показать меню действий
		/// </summary>
		private void ShowMenu()
		{
			// Most entries are enabled through the same phase check the hot keys use, and each
			// shows its hot key.
			using (var form = new SelectActionForm(new[] {
				SelectActionForm.ActionButton.GetBackButton(),
				new SelectActionForm.ActionButton("Поиск номенклатуры", CustomAction.Search) {
					Enabled = IsControlEnabled(_findNomenclatureHotKey, CurrentPhase),
					HotKey = _findNomenclatureHotKey.Combination
				},
				new SelectActionForm.ActionButton("Выбрать характеристику", CustomAction.SelectCharacteristic) {
					Enabled = _availableCharacteristics.Count > 0,
					HotKey = _selectCharacteristicHotKey.Combination
				},
									new SelectActionForm.ActionButton("Выбор принтера", CustomAction.SelectPrinter) {
						Enabled = IsControlEnabled(_selectPrinterHotKey, CurrentPhase),
						HotKey = _selectPrinterHotKey.Combination},
				new SelectActionForm.ActionButton("Выбор шаблона", CustomAction.SelectTemplate) {
					Enabled = IsControlEnabled(_selectTemplateHotKey, CurrentPhase),
					HotKey = _selectTemplateHotKey.Combination},
				new SelectActionForm.ActionButton("Выбор типа цены", CustomAction.SelectPriceKind) {
					Enabled = IsControlEnabled(_selectPriceKindHotKey, CurrentPhase),
						HotKey = _selectPriceKindHotKey.Combination},
				new SelectActionForm.ActionButton("Выбор второго типа цены", CustomAction.SelectSecondPriceKind) {
					Enabled = IsControlEnabled(_selectSecondPriceKindHotKey, CurrentPhase),
					HotKey = _selectSecondPriceKindHotKey.Combination},
			})) {
				// Cancel and the Back entry both leave the form unchanged.
				if (form.ShowDialog() != DialogResult.OK || form.SelectionResult == SelectActionForm.BackAction) {
					return;
				}
				// SelectionResult carries the CustomAction given to the chosen button, so the cast
				// maps it back to a handler.
				var action = (CustomAction)form.SelectionResult;
				switch (action) {
					case CustomAction.Search:
						FindNomenclature();
						break;
					case CustomAction.SelectCharacteristic:
						SelectCharacteristic();
						break;
					case CustomAction.SelectPrinter:
						SelectPrinter();
						break;
					case CustomAction.SelectTemplate:
						// Menu picks pass false, so choosing a template here does not lead on to
						// price kinds.
						SelectTemplate(false);
						break;
					case CustomAction.SelectPriceKind:
						SelectPriceKind(false);
						break;
					case CustomAction.SelectSecondPriceKind:
						SelectSecondPriceKind();
						break;
				}
			}
		}

		/// <summary>
		/// Выбрать характеристику, ручной с четом характеристики выбранной номенклатуры
		/// </summary>
		private void SelectCharacteristic()
		{
			// Opens the list when there are real characteristics or the empty one is allowed;
			// otherwise the call does nothing.
			if (_availableCharacteristics.Count > 0 || _allowNoCharacteristic) {
				// Wrapped and sorted by name for display in the list form.
				var list = _availableCharacteristics.Select(ch => new CharacteristicWrapper(ch)).OrderBy(cw => cw.Name).ToList();
				if (_allowNoCharacteristic) { // если "Пустая" характеристика доступна, то добавляем ее и она выше всех
					// A wrapper around null stands for "no characteristic" and is placed first,
					// before the sorted entries.
					list.Insert(0, new CharacteristicWrapper(null));
				}
				using (var form = new ListForm("Характеристики", "Выберите характеристику", list, new DataSourceSetting {
					HideColumnsWoSettings = true,
					NullText = string.Empty
				}, new ColumnSetting("Name") {
					ColumnHeader = "Название",
				})) {
					if (form.ShowDialog() != DialogResult.OK) {
						return;
					}
					var selectedCharacteristic = form.SelectedItem as CharacteristicWrapper;
					if (selectedCharacteristic == null) {
						return;
					}
					// _nomenclature and _package are read here, before GetPriceTagValues runs
					// ResetValues, so the product and package survive the reset and are re-queried
					// with the new characteristic.
					GetPriceTagValues(_nomenclature, selectedCharacteristic.Characteristic, _package);
				}
			}
		}

		/// <summary>
		/// Выбрать принтер
		/// </summary>
		private void SelectPrinter()
		{
			// The device dialog returns name, address and printer type together; on cancel nothing
			// changes.
			using (var form = new EnumBluetoothDevicesForm()) {
				if (form.ShowDialog() != DialogResult.OK) {
					return;
				}
				_printerName = form.DeviceName;
				_printerAddress = form.DeviceAddress;
				_printerType = form.PrinterType;
				// Cleared because a template belongs to a printer type; it stays null until
				// SelectTemplate picks a new one.
				_template = null;
			}
			// Сохраняем выбранный принтер
			Settings.PrintingDeviceName = _printerName;
			// The new device is saved before the template prompt, so it is kept even if no
			// template is chosen.
			Settings.PrintingDeviceAddress = _printerAddress;
			Settings.PrinterType = _printerType;
			// если менялся принтер, то надо спросить шаблон: шаблоны бывают как для BIXOLON, так и Проприетарные. но это не гарантия
			Settings.PrintingTemplateId = string.Empty;
			Settings.Save();
			// при смене принтера нужно обязательно подобрать/выбрать шаблон
			SelectTemplate(false); 
		}

		/// <summary>
		/// Выбрать шаблон печати для текущего типа принтера
		/// </summary>
		/// <param name="continueSelection">Продолжить выбором типа цены.</param>
		private void SelectTemplate(bool continueSelection)
		{
			// Fetched for the current _printerType only and sorted by name, ignoring case under
			// the current culture.
			List<PrintingTemplateDto> templates = null;
			using (var serverAccess = new ServerAccess("запроса шаблонов для мобильного принтера")) {
				// запрашиваем с сервера шаблоны по типу принтера 
				var all = serverAccess.Service.GetPrintingTemplates(Program.Session.SessionId, _printerType, true);
				templates = all.OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
			}
			// если на сервере есть шаблоны
			if (templates.Any()) {
				using (var form = new ListForm("Шаблоны", "Выберите шаблон", templates, new DataSourceSetting {
					HideColumnsWoSettings = true,
					NullText = string.Empty
				}, new ColumnSetting("Name") {
					ColumnHeader = "Название",
				})) {
					if (form.ShowDialog() != DialogResult.OK) {
						return;
					}
					var selectedTemplate = form.SelectedItem as PrintingTemplateDto;
					if (selectedTemplate == null) {
						return;
					}
					_template = selectedTemplate;
					// Clears the shown product, so a new scan is needed before printing with the
					// new template.
					ResetValues();
				}
			} else {
				return;
			}
			// Reached only after a successful pick, so _template is non-null here.
			Settings.PrintingTemplateId = _template.Id;
			Settings.Save();
			// Chaining runs template, then first price kind, then second price kind.
			if (continueSelection) { // идем дальше, выбирать тип цены
				SelectPriceKind(true);
			}
		}

		/// <summary>
		/// Выбрать тип цены
		/// </summary>
		private void SelectPriceKind(bool continueSelection)
		{
			List<PriceKindDto> priceKinds = null;
			using (var serverAccess = new ServerAccess("запроса типов цены")) {
				// All price kinds are fetched on every call and sorted by name, ignoring case.
				var all = serverAccess.Service.GetPriceKinds(Program.Session.SessionId);
				priceKinds = all.OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
			}
			// если на сервере есть типы цены
			if (priceKinds.Any()) {
				// по умолчанию выбираем последний выбранный тип цены
				var selectedPriceKind = priceKinds.Where(x => x.Id == Settings.PrintingPriceKindId)
				                                  .FirstOrDefault();
				using (var form = new ListForm("Типы цены", "Выберите тип цены", priceKinds, selectedPriceKind, new DataSourceSetting {
					HideColumnsWoSettings = true,
					NullText = string.Empty
				}, new ColumnSetting("Name") {
					ColumnHeader = "Название",
				})) {
					if (form.ShowDialog() != DialogResult.OK) {
						return;
					}
					var selectedPriceKind2 = form.SelectedItem as PriceKindDto;
					if (selectedPriceKind2 == null) {
						return;
					}
					// Cancel or an empty selection returns above, so the previous kind and
					// Settings stay untouched.
					_priceKind = selectedPriceKind2;
					// обновляем поля связанные с ценой, но не тянем характеристики (по этому сброс всех полей, а не обновление)
					ResetValues();
				}
			} else {
				return;
			}
			// Only a confirmed pick is saved.
			Settings.PrintingPriceKindId = _priceKind.Id;
			Settings.Save();
			if (continueSelection) { 
				// идем дальше, выбираем второй тип цены
				SelectSecondPriceKind();
			} else {
				// если второй тип цены совпал с первым, то второй тип цены надо выбрать заново
				if (_secondPriceKind != null && _priceKind.Id==_secondPriceKind.Id) {
					SelectSecondPriceKind();
				}
			}
		}

		/// <summary> Выбор второго типа цены </summary>
		private void SelectSecondPriceKind()
		{
			// добавляем пустую цену
			var priceKinds = new List<PriceKindDto>();
			// A sentinel entry whose Id "noop" can be told apart from server kinds; choosing it
			// means no second price.
			var noOpPriceKind = new PriceKindDto {
				Id = "noop",
				Name = "Не использовать вторую цену"
			};
			using (var serverAccess = new ServerAccess("запроса типов цены")) {
				var priceKindsWithoutFirst = serverAccess.Service.GetPriceKinds(Program.Session.SessionId);
				// The sentinel goes first, so the list is never empty.
				priceKinds.Add(noOpPriceKind);
				// Kinds whose Name equals the first kind's name are left out; with no first kind,
				// every server kind is listed.
				priceKinds.AddRange(priceKindsWithoutFirst
				                    	.Where(x => _priceKind == null || x.Name != _priceKind.Name) // не давать выбирать тоже самое
				                    	.OrderBy(y => y.Name, StringComparer.CurrentCultureIgnoreCase).ToList());
			}
			// если есть из чего выбирать
			if (priceKinds.Any()) {
				// по умолчанию выбираем последний выбранный тип цены
				var selectedPriceKind = priceKinds.Where(x => x.Id == Settings.PrintingSecondPriceKindId)
				                                  .FirstOrDefault();
				using (var form = new ListForm("Типы цены", "Выберите второй тип цены", priceKinds, selectedPriceKind, new DataSourceSetting {
					HideColumnsWoSettings = true,
					NullText = string.Empty
				}, new ColumnSetting("Name") {
																	ColumnHeader = "Название",
															 	})) {
					// Unlike the other selectors, cancelling here clears the second price kind
					// rather than keeping it.
					if (form.ShowDialog() != DialogResult.OK) {
						_secondPriceKind = null;
					} else {
					var selectedPriceKind2 = form.SelectedItem as PriceKindDto;
					// A null selection and the sentinel both become null; only a real server kind
					// is kept.
					_secondPriceKind = selectedPriceKind2 == null
						? null
						: selectedPriceKind2.Id == noOpPriceKind.Id
							? null // значит должно быть указано в настройках, что вторую цену использовать не надо
							: selectedPriceKind2;
				}
				}
			} else {
				_secondPriceKind = null;
			}
			// No second kind is saved as Guid.Empty's string form, so a later Settings lookup
			// finds nothing to preselect.
			Settings.PrintingSecondPriceKindId = _secondPriceKind == null
				? Guid.Empty.ToString()
				: _secondPriceKind.Id;
			// Saved and reset even on cancel, so the shown prices always match the current price
			// kinds.
			Settings.Save();
			// обновляем поля связанные с ценой, но не тянем характеристики (по этому сброс всех полей, а не обновление)
			ResetValues();
		}

		/// <summary>
		/// Получить список характеристик
		/// </summary>
		/// <param name="requireSelection">Флаг необходимости выбора характеристики.</param>
		private void GetCharacteristics(bool requireSelection)
		{
			// Without a product the list and flag are left as they are; only the selection step
			// below may still run.
			if (_nomenclature != null) {
				using (var serverAccess = new ServerAccess("запроса информации о характеристиках товаре")) {
					var options = serverAccess.Service.GetNomenclatureOptions(Program.Session.SessionId, _nomenclature);
					// The server decides whether "no characteristic" is a valid choice;
					// SelectCharacteristic reads this flag.
					_allowNoCharacteristic = options.AllowNoCharacteristic;
					// Refilled from scratch so characteristics of an earlier product never remain;
					// a null Characteristics collection leaves the list empty.
					_availableCharacteristics.Clear();
					if (options.Characteristics != null) {
						foreach (var ch in options.Characteristics) {
							_availableCharacteristics.Add(ch);
						}
					}
				}
			}
			// Если номенклатура определена под данной характеристикой, то выбор характеристики не нужен
			if (requireSelection) {
				// ProcessBarcode passes true when the barcode did not identify a characteristic;
				// GetPriceTagValues always passes false.
				SelectCharacteristic();
			}
		}

		/// <summary>
		/// Сбросить все поля формы в значения "по умолчанию"
		/// </summary>
		private void ResetValues()
		{
			// Clearing _fields is what makes the Print action a no-op until the next successful
			// lookup.
			_fields = null;
			_nomenclature = null;
			_characteristic = null;
			_package = null;
			// Printer, template and price kind fields are left alone; only product data is
			// cleared.
			_barcode = string.Empty;
			_priceString = string.Empty;
			_secondPriceString = string.Empty;
			_availableCharacteristics.Clear();
		}

		/// <summary>
		/// Обработать отсканированный штрихкод.
		/// </summary>
		/// <param name="barcode">Отсканированный штрихкод.</param>
		private bool ProcessBarcode(string barcode)
		{
			// Defaults assume a plain barcode; the regex below may replace realBarcode and set a
			// price taken from the barcode.
			bool isBarcodeWithInfo = false;
			string realBarcode = barcode;
			Decimal priceFromBarcode = 0;
			var props = new Dictionary<string,string>();
			// Properties are copied into a dictionary so a key can be looked up; without a
			// template the dictionary stays empty and no regex parsing happens.
			if (_template != null) {
				foreach(var p in _template.Properties) {
					props.Add(p.Key, p.Value);
				}
			}

			#region разбор шк с ценой
			// The template may define a pattern with named groups "Barcode" and "Price" for
			// barcodes that carry a price.
			if(props.ContainsKey("BarcodeWithPriceRegexp")) {
				var regex = props["BarcodeWithPriceRegexp"];
				var re = new System.Text.RegularExpressions.Regex(regex);
				var match = re.Match(barcode);
				if(match.Success) {
					isBarcodeWithInfo = true;
					realBarcode = match.Groups["Barcode"].Value;
					// The Price group is read as hundredths: e.g. a group value "12345" becomes
					// 123.45.
					priceFromBarcode = System.Convert.ToDecimal(match.Groups["Price"].Value);
					priceFromBarcode = priceFromBarcode/100;
				}
			}
			#endregion

			try {
				using (var serverAccess = new ServerAccess("запроса информации о товаре")) {
					// Called inside the server scope before the lookup, so a failed lookup leaves
					// the form empty rather than showing the previous product.
					ResetValues();
					// Looks up the product by the extracted barcode and asks for both price kinds
					// at once.
					var result = serverAccess.Service.GetPriceTagInfoByBarcode(Program.Session.SessionId, realBarcode, _priceKind, _secondPriceKind);
					if (result != null) {
						_nomenclature = result.Nomenclature;
						_barcode = result.Barcode == null ? null : result.Barcode.BarcodeText;
						_characteristic = result.Characteristic;
						_package = result.Package;
						// "N2" formats with two decimals and culture-specific group separators,
						// e.g. 1234.5 becomes "1,234.50" under an English culture.
						_priceString = result.Price.ToString("N2");
						_secondPriceString = !result.SecondPrice.HasValue ? null : result.SecondPrice.Value.ToString("N2");
						// A separate DTO holds exactly what the server will render into the tag on
						// printing.
						_fields = new PriceTagFieldsDto();
		_fields.Barcode = result.Barcode;
		_fields.Characteristic = result.Characteristic;
		_fields.Nomenclature = result.Nomenclature;
		_fields.Package = result.Package;
		_fields.Price = result.Price;
		_fields.SecondPrice = result.SecondPrice;
		// The characteristic dialog opens only when the barcode did not pin one down.
		GetCharacteristics(_characteristic == null);
				               	// When the barcode carried a price that differs from the server
				               	// price, a tag is rendered and sent to the printer at once,
				               	// without pressing Print; e.g. a barcode price of 99.90 against a
				               	// server price of 109.90 triggers a print.
				               	if(isBarcodeWithInfo && priceFromBarcode != result.Price) {
				                    var bytes = serverAccess.Service.RenderPriceTagTemplate(Program.Session.SessionId, _template, _fields);
				               		Utils.SendBluetoothData(bytes, _printerAddress);
				               	}
				}else{
				// The message shows the barcode as scanned, not the part extracted by the regex.
				Utils.ShowInfoMessage(string.Format("Товар по штрихкоду {0} не найден!",barcode));
				return false;
				}
					// True means a product was found; OnBarcodeInputted ignores the return value.
					return true;
				}
			} catch (Exception exception) {
				Program.Log.Error("Ошибка при обработке ШК", exception);
				// An expired session sets this form's DialogResult to Abort, which closes the
				// modal form so the caller can handle a new login.
				if (FaultCodes.IsInvalidSession(exception)) {
					Utils.ShowErrorMessage(FaultCodes.InvalidSessionDescription);
					DialogResult = DialogResult.Abort;
				} else {
					Utils.ShowUnhandledExceptionMessage(exception);
				}
			}
			// Reached only after an exception was reported.
			return false;
		}

		/// <summary>
		/// Обработать информацию о товаре, полученную от сервера
		/// </summary>
		/// <param name="nomenclature">Номенклатура.</param>
		/// <param name="characteristic">Характеристика.</param>
		/// <param name="package">Упаковка.</param>
		private void GetPriceTagValues(NomenclatureDto nomenclature, CharacteristicDto characteristic, PackageDto package)
		{
			using (var serverAccess = new ServerAccess("запроса информации о товаре")) {
				// The arguments were read before this reset, so clearing the fields does not lose
				// the requested product.
				ResetValues();
				var result = serverAccess.Service.GetPriceTagInfo(Program.Session.SessionId, nomenclature, characteristic,
				                                                  package, _priceKind, _secondPriceKind);
				// A null result leaves the form fully reset, so the product rows are hidden and
				// printing is disabled.
				if (result != null) {
					_nomenclature = result.Nomenclature;
					_barcode = result.Barcode == null ? null : result.Barcode.BarcodeText;
					_characteristic = result.Characteristic;
					_package = result.Package;
					_priceString = result.Price.ToString("N2");
					_secondPriceString = !result.SecondPrice.HasValue ? null : result.SecondPrice.Value.ToString("N2");
					_fields = new PriceTagFieldsDto();
					_fields.Barcode = result.Barcode;
					_fields.Characteristic = result.Characteristic;
					_fields.Nomenclature = result.Nomenclature;
					_fields.Package = result.Package;
					_fields.Price = result.Price;
					_fields.SecondPrice = result.SecondPrice;
					// Refreshes the characteristic list for the new product without prompting.
					GetCharacteristics(false);
				}
			}
		}

		private void OnFindNomenclatureHotKeyPressed(object sender, KeyEventArgs e)
		{
			FindNomenclature();
		}

		private void OnSelectCharacteristicHotKeyPressed(object sender, KeyEventArgs e)
		{
			SelectCharacteristic();
		}

		private void OnSelectPrinterHotKeyPressed(object sender, KeyEventArgs e)
		{
			SelectPrinter();
		}

		private void OnSelectTemplateHotKeyPressed(object sender, KeyEventArgs e)
		{
			SelectTemplate(false);
		}

		private void OnSelectPriceKindHotKeyPressed(object sender, KeyEventArgs e)
		{
			SelectPriceKind(false);
		}

		private void OnSelectSecondPriceKindHotKeyPressed(object sender, KeyEventArgs e)
		{
			SelectSecondPriceKind();
		}

		/// <summary>
		/// Поиск номенклатуры по графическому интерфейсу.
		/// </summary>
		private bool FindNomenclature()
		{
			try {
				using (var form = new SelectNomenclatureForm()) {
					var result = form.ShowDialog();
					// Abort from the search dialog is passed on, closing this form as well.
					if (result == DialogResult.Abort) {
						DialogResult = DialogResult.Abort;
						return false;
					}
					if (result != DialogResult.OK) {
						return false;
					}
					NomenclatureDto nomenclature = form.Nomenclature;
					CharacteristicDto characteristic = form.Characteristic;
					PackageDto package = form.Package;
					// A dialog that returns OK without a product is treated like a cancel.
					if (nomenclature == null) {
						return false;
					}
					GetPriceTagValues(nomenclature, characteristic, package);
				}
				return true;
			} catch (Exception e) {
				Utils.ShowUnhandledExceptionMessage(e);
				return false;
			}
		}

		/// <summary> Действие при нажатии на кнопку печати ценника </summary>
		private void OnPrintButtonPressed(object sender, EventArgs e)
		{
			// The server scope opens before the checks, so the early returns still leave through
			// its using block.
			using (var serverAccess = new ServerAccess("формирования ценника")) {
				// Nothing has been looked up yet, or the last lookup was cleared by ResetValues.
				if (_fields == null) {
					return;
				}
				if (_template == null) {
					MessageBox.Show("Пожалуйста, выберите шаблон для печати!");
					return;
				}
				// The server turns the template and fields into printer bytes, which are sent to
				// the printer's stored MAC address.
				var bytes = serverAccess.Service.RenderPriceTagTemplate(
					Program.Session.SessionId, _template, _fields);
				Utils.SendBluetoothData(bytes, _printerAddress);
			}
		}

		/// <summary> Действие при нажатии на кнопку открытия меню </summary>
		private void OnMenuButtonPressed(object sender, EventArgs e)
		{
			ShowMenu();
		}

		/// <summary> Действие при нажатии на кнопку выхода в Главное меню </summary>
		private void OnEscapePressed(object sender, KeyEventArgs e)
		{
			// Closing the form ends relabeling and returns to the caller.
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			// Only the designer container is disposed here; the base class handles the rest.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls with fixed positions for a 240x320 client area; the base form's
		/// shared controls are only restyled here.
		/// </summary>
		private void InitializeComponent()
		{
			CharacteristicLabel = new Label();
			PriceLabel = new Label();
			PackageLabel = new Label();
			PriceHeaderLabel = new Label();
			PackageHeaderLabel = new Label();
			CharacteristicHeaderLabel = new Label();
			NomenclatureNameLabel = new Label();
			BarcodeLabel = new Label();
			BarcodeTextBox = new TextBox();
			MenuButton = new Button();
			PrintButton = new Button();
			PrinterHeaderLabel = new Label();
			TemplateHeaderLabel = new Label();
			PriceKindHeaderLabel = new Label();
			PrinterLabel = new Label();
			TemplateLabel = new Label();
			PriceKindLabel = new Label();
			SuspendLayout();
			// HintLabel
			HintLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			HintLabel.Location = new Point(0, 303);
			HintLabel.Size = new Size(240, 17);
			// TitleLabel
			TitleLabel.Font = new Font("Tahoma", 8F, FontStyle.Bold);
			TitleLabel.Size = new Size(205, 17);
			TitleLabel.Text = "Мобильная перемаркировка";
			// BatteryPicture
			BatteryPicture.BackColor = Color.FromArgb(192, 192, 192);
			BatteryPicture.Location = new Point(205, 0);
			// UserNameLabel
			UserNameLabel.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			UserNameLabel.Size = new Size(240, 17);
			// CharacteristicLabel
			CharacteristicLabel.Location = new Point(125, 171);
			CharacteristicLabel.Name = "CharacteristicLabel";
			CharacteristicLabel.Size = new Size(86, 19);
			CharacteristicLabel.Text = "норм";
			// PriceLabel
			PriceLabel.Location = new Point(125, 211);
			PriceLabel.Name = "PriceLabel";
			PriceLabel.Size = new Size(86, 19);
			PriceLabel.Text = "99.90";
			// PackageLabel
			PackageLabel.Location = new Point(125, 191);
			PackageLabel.Name = "PackageLabel";
			PackageLabel.Size = new Size(86, 19);
			PackageLabel.Text = "ящик";
			// PriceHeaderLabel
			PriceHeaderLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			PriceHeaderLabel.Location = new Point(3, 209);
			PriceHeaderLabel.Name = "PriceHeaderLabel";
			PriceHeaderLabel.Size = new Size(102, 19);
			PriceHeaderLabel.Text = "Цена:";
			// PackageHeaderLabel
			PackageHeaderLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			PackageHeaderLabel.Location = new Point(3, 191);
			PackageHeaderLabel.Name = "PackageHeaderLabel";
			PackageHeaderLabel.Size = new Size(86, 19);
			PackageHeaderLabel.Text = "Упаковка:";
			// CharacteristicHeaderLabel
			CharacteristicHeaderLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			CharacteristicHeaderLabel.Location = new Point(3, 172);
			CharacteristicHeaderLabel.Name = "CharacteristicHeaderLabel";
			CharacteristicHeaderLabel.Size = new Size(86, 19);
			CharacteristicHeaderLabel.Text = "Хар-ка:";
			// NomenclatureNameLabel
			NomenclatureNameLabel.Font = new Font("Tahoma", 11F, FontStyle.Regular);
			NomenclatureNameLabel.Location = new Point(3, 88);
			NomenclatureNameLabel.Name = "NomenclatureNameLabel";
			NomenclatureNameLabel.Size = new Size(234, 52);
			NomenclatureNameLabel.Text = "Наименование";
			NomenclatureNameLabel.TextAlign = ContentAlignment.TopCenter;
			// BarcodeLabel
			BarcodeLabel.Location = new Point(3, 60);
			BarcodeLabel.Name = "BarcodeLabel";
			BarcodeLabel.Size = new Size(86, 15);
			BarcodeLabel.Text = "Штрихкод:";
			// BarcodeTextBox
			BarcodeTextBox.Location = new Point(95, 60);
			BarcodeTextBox.Name = "BarcodeTextBox";
			BarcodeTextBox.Size = new Size(142, 23);
			BarcodeTextBox.TabIndex = 0;
			// MenuButton
			MenuButton.Font = new Font("Tahoma", 9F, FontStyle.Regular);
			MenuButton.Location = new Point(3, 241);
			MenuButton.Name = "MenuButton";
			MenuButton.Size = new Size(234, 32);
			MenuButton.TabIndex = 1;
			MenuButton.Text = "Меню (F1)";
			// PrintButton
			PrintButton.Font = new Font("Tahoma", 9F, FontStyle.Regular);
			PrintButton.Location = new Point(3, 274);
			PrintButton.Name = "PrintButton";
			PrintButton.Size = new Size(234, 32);
			PrintButton.TabIndex = 2;
			PrintButton.Text = "Печать (F10)";
			// PrinterHeaderLabel
			PrinterHeaderLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			PrinterHeaderLabel.Location = new Point(3, 121);
			PrinterHeaderLabel.Name = "PrinterHeaderLabel";
			PrinterHeaderLabel.Size = new Size(86, 19);
			PrinterHeaderLabel.Text = "Принтер:";
			// TemplateHeaderLabel
			TemplateHeaderLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			TemplateHeaderLabel.Location = new Point(3, 137);
			TemplateHeaderLabel.Name = "TemplateHeaderLabel";
			TemplateHeaderLabel.Size = new Size(102, 19);
			TemplateHeaderLabel.Text = "Шаблон:";
			// PriceKindHeaderLabel
			PriceKindHeaderLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			PriceKindHeaderLabel.Location = new Point(3, 153);
			PriceKindHeaderLabel.Name = "PriceKindHeaderLabel";
			PriceKindHeaderLabel.Size = new Size(102, 19);
			PriceKindHeaderLabel.Text = "Тип цены:";
			// PrinterLabel
			PrinterLabel.Location = new Point(125, 121);
			PrinterLabel.Name = "PrinterLabel";
			PrinterLabel.Size = new Size(86, 19);
			PrinterLabel.Text = "SPP";
			// TemplateLabel
			TemplateLabel.Location = new Point(125, 137);
			TemplateLabel.Name = "TemplateLabel";
			TemplateLabel.Size = new Size(86, 19);
			TemplateLabel.Text = "Ценник";
			// PriceKindLabel
			PriceKindLabel.Location = new Point(125, 153);
			PriceKindLabel.Name = "PriceKindLabel";
			PriceKindLabel.Size = new Size(86, 19);
			PriceKindLabel.Text = "Розничная";
			// LabelingForm
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(240, 320);
			Controls.Add(PriceKindLabel);
			Controls.Add(TemplateLabel);
			Controls.Add(PrinterLabel);
			Controls.Add(PriceKindHeaderLabel);
			Controls.Add(TemplateHeaderLabel);
			Controls.Add(PrinterHeaderLabel);
			Controls.Add(PrintButton);
			Controls.Add(MenuButton);
			Controls.Add(CharacteristicLabel);
			Controls.Add(PriceLabel);
			Controls.Add(PackageLabel);
			Controls.Add(PriceHeaderLabel);
			Controls.Add(PackageHeaderLabel);
			Controls.Add(CharacteristicHeaderLabel);
			Controls.Add(NomenclatureNameLabel);
			Controls.Add(BarcodeLabel);
			Controls.Add(BarcodeTextBox);
			FormBorderStyle = FormBorderStyle.None;
			Name = "LabelingForm";
			Text = "Мобильная перемаркировка";
			WindowState = FormWindowState.Normal;
			Loading += OnFormLoading;
			Controls.SetChildIndex(HintLabel, 0);
			Controls.SetChildIndex(TitleLabel, 0);
			Controls.SetChildIndex(BatteryPicture, 0);
			Controls.SetChildIndex(UserNameLabel, 0);
			Controls.SetChildIndex(BarcodeTextBox, 0);
			Controls.SetChildIndex(BarcodeLabel, 0);
			Controls.SetChildIndex(NomenclatureNameLabel, 0);
			Controls.SetChildIndex(CharacteristicHeaderLabel, 0);
			Controls.SetChildIndex(PackageHeaderLabel, 0);
			Controls.SetChildIndex(PriceHeaderLabel, 0);
			Controls.SetChildIndex(PackageLabel, 0);
			Controls.SetChildIndex(PriceLabel, 0);
			Controls.SetChildIndex(CharacteristicLabel, 0);
			Controls.SetChildIndex(MenuButton, 0);
			Controls.SetChildIndex(PrintButton, 0);
			Controls.SetChildIndex(PrinterHeaderLabel, 0);
			Controls.SetChildIndex(TemplateHeaderLabel, 0);
			Controls.SetChildIndex(PriceKindHeaderLabel, 0);
			Controls.SetChildIndex(PrinterLabel, 0);
			Controls.SetChildIndex(TemplateLabel, 0);
			Controls.SetChildIndex(PriceKindLabel, 0);
			ResumeLayout(false);
		}

		/// <summary> Сведения о принтере </summary>
		private class PrinterInfo
		{
			public string Name { get; set; }

			public string Address { get; set; }

			public PrinterInfo(string name, string address)
			{
				Name = name;
				Address = address;
			}
		}

		/// <summary> Действия меню </summary>
		private enum CustomAction
		{
			Search = 0,
			SelectCharacteristic = 1,
			SelectPrinter = 2,
			SelectTemplate = 3,
			SelectPriceKind = 4,
			SelectSecondPriceKind = 5,
			BarcodeInput = 6,
		}
	}
}
