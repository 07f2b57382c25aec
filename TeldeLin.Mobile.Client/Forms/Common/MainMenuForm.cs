/*
 * Main menu of the mobile client, which opens the work mode the user picks and runs the document
 * for it. The constructor pairs each designer button with its document types in ModeWrapper
 * entries. It lays out only the buttons the session allows and registers a hot-keyed PushingButton
 * for each. Pressing a mode button selects a document through one or more modal dialogs, starts it
 * on the server, then shows the form that runs it. Labeling instead resolves a printer, template
 * and price kinds from saved settings or user choice. A DialogResult.Abort from any child dialog
 * is copied onto this form so it passes outward. Program.Session.CurrentDocument is shared state:
 * it is read at construction to resume an unfinished document, set while a document runs and
 * cleared afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Exceptions;
using BraroLin.TeldeLin.Mobile.Client.Forms.Acceptance;
using BraroLin.TeldeLin.Mobile.Client.Forms.Alcohol;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Forms.Inventory;
using BraroLin.TeldeLin.Mobile.Client.Forms.Labeling;
using BraroLin.TeldeLin.Mobile.Client.Forms.Realization;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.Common.Translation;
using BraroLin.UI.Grid;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
	public class MainMenuForm : ApplicationForm
	{
		/// <summary>
		/// The one phase this form uses: every PushingButton lists it in AvailablePhases and the
		/// constructor makes it current, so all buttons are active together.
		/// </summary>
		private readonly Phase _selectPhase = new Phase("SelectPhase", TranslationTools.Translate("Выберите режим"));
		/// <summary>
		/// Set from the session in the constructor and resumed once in OnFormLoading; null means
		/// nothing to resume.
		/// </summary>
		private DocumentDto _unfinishedDocument;

		#region Кнопки для меню
		/// <summary>
		/// Business-control wrappers around the designer buttons below, created in
		/// InitializeBusinessControls, where each one gets a hot key and a press handler.
		/// </summary>
		private PushingButton _inventoryOnlineBtn;
		private PushingButton _realizationBtn;
		private PushingButton _acceptanceBtn;
		private PushingButton _barcodeCollectionBtn;
		private PushingButton _labelingBtn;
		private PushingButton _alcoholAcceptanceBtn;
		private PushingButton _alcoholWriteOffBtn;
		private PushingButton _alcoholInventoryBtn;
		private PushingButton _alcoholRealizationBtn;
		private PushingButton _alcoholRegistrationBtn;
		private PushingButton _closeButton;
		#endregion

		#region Конструкторы
		/// <summary>
		/// Конструктор.
		/// </summary>
		public MainMenuForm()
		{
			// Read before anything else so a document left in the session by an earlier run can be
			// resumed when the form loads.
			_unfinishedDocument = Program.Session.CurrentDocument;

			// Must run before ModeButtons is built, because it creates the Button instances the
			// wrappers hold; built earlier, they would hold nulls.
			InitializeComponent();

			WindowState = FormWindowState.Maximized;
			CloseKey = Keys.Escape;

			// List order is display order: AllocateControls places the available buttons top to
			// bottom in this sequence. Labeling and Close are always shown; the rest show only if
			// the session allows one of their document types.
			ModeButtons = new List<ModeWrapper>
			{
				new ModeWrapper(InventoryButton, DocumentType.Inventory),
				new ModeWrapper(RealizationButton, DocumentType.Realization),
				new ModeWrapper(AcceptanceButton, DocumentType.Acceptance),
				new ModeWrapper(BarcodeCollectionButton, DocumentType.BarcodeCollection),
				new ModeWrapper(LabelingButton, true),
				new ModeWrapper(AlcoholAcceptanceButton, DocumentType.AlcoholAcceptance),
				new ModeWrapper(AlcoholWriteOffButton, DocumentType.AlcoholWriteOff),
				new ModeWrapper(AlcoholInventoryButton, DocumentType.AlcoholInventory),
				new ModeWrapper(AlcoholRealizationButton, DocumentType.AlcoholRealization),
				new ModeWrapper(AlcoholRegistrationButton, DocumentType.AlcoholRegistration),
				new ModeWrapper(CloseButton, true)
			};

			// Needs ModeButtons filled; afterwards CurrentPhase is set last, once every business
			// control has registered the phase.
			AllocateControls();
			InitializeBusinessControls();

			CurrentPhase = _selectPhase;
		}

		/// <summary>
		/// Список кнопок выбора режимов.
		/// </summary>
		private List<ModeWrapper> ModeButtons { get; set; }
		#endregion

		#region Свойства
		/// <summary>
		/// Always true, so the header shows the user name that Render fills in.
		/// </summary>
		public override bool ShowUserName
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region Методы

		/// <summary>
		/// Builds a one-column grid with a row per available button. With more than seven buttons,
		/// every row stretches at weight 1 and they share the height evenly. With fewer, each row
		/// takes the fixed button height, and a final stretching row absorbs the leftover space so
		/// the buttons stay packed at the top. Example: if all 11 are available, 11 &gt; 7 gives
		/// stretch; with 5 available, 5 rows of ButtonHeight plus one filler row.
		/// </summary>
		private void AllocateControls()
		{
			ContentLayout.Cols.Add(SizeMode.Stretch, 1);

			int rowNumber = 0;

			// Materialised once with ToArray so availability is evaluated a single time for both
			// the count check and the loop.
			ModeWrapper[] allVisibleButtons = ModeButtons.Where(x => x.IsAvailable).ToArray();
			SizeMode size = (allVisibleButtons.Length > 7) ? SizeMode.Stretch : SizeMode.AutoSize;

			foreach (ModeWrapper modeButton in allVisibleButtons)
			{
				ContentLayout.Rows.Add(size, (size == SizeMode.AutoSize) ? GridLayout.Sizes.ButtonHeight : 1);
				// rowNumber is post-incremented, so the first button goes in row 0, the next in
				// row 1, and so on.
				ContentLayout.Content.Add(new ControlWrapper(modeButton.ModeButton, rowNumber++, 0));
			}

			// Hidden buttons get no grid row; they are only made invisible, so they take no space.
			foreach (ModeWrapper unavailableButton in ModeButtons.Where(x => !x.IsAvailable))
			{
				unavailableButton.ModeButton.Visible = false;
			}

			if (size == SizeMode.AutoSize)
			{
				ContentLayout.Rows.Add(SizeMode.Stretch, 1);
			}

			// Applies the rows and content added above; the grid is not laid out until this runs.
			MainLayout.AllocateContent();
		}

		/// <summary>
		/// Registers one PushingButton per designer button. Hot keys D1 to D9 and D0 match the
		/// numbers in the button captions, and F4 closes. Every handler is wrapped by
		/// BusinessControlLogger.WrapPressed before it is attached.
		/// </summary>
		private void InitializeBusinessControls()
		{
			_inventoryOnlineBtn = new PushingButton("InventoryOnlineBtn") { Button = InventoryButton, HotKey = Keys.D1 };
			_inventoryOnlineBtn.AvailablePhases.Add(_selectPhase);
			_inventoryOnlineBtn.Pressed += BusinessControlLogger.WrapPressed(OnInventoryOnlineBtnPressed);
			BusinessControls.Add(_inventoryOnlineBtn);

			_realizationBtn = new PushingButton("RealizationBtn") { Button = RealizationButton, HotKey = Keys.D2 };
			_realizationBtn.AvailablePhases.Add(_selectPhase);
			_realizationBtn.Pressed += BusinessControlLogger.WrapPressed(OnRealizationBtnPressed);
			BusinessControls.Add(_realizationBtn);

			_acceptanceBtn = new PushingButton("AcceptanceBtn") { Button = AcceptanceButton, HotKey = Keys.D3 };
			_acceptanceBtn.AvailablePhases.Add(_selectPhase);
			_acceptanceBtn.Pressed += BusinessControlLogger.WrapPressed(OnAcceptanceBtnPressed);
			BusinessControls.Add(_acceptanceBtn);

			_barcodeCollectionBtn = new PushingButton("BarcodeCollectionBtn") { Button = BarcodeCollectionButton, HotKey = Keys.D4 };
			_barcodeCollectionBtn.AvailablePhases.Add(_selectPhase);
			_barcodeCollectionBtn.Pressed += BusinessControlLogger.WrapPressed(OnBarcodeCollectionBtnPressed);
			BusinessControls.Add(_barcodeCollectionBtn);

			_labelingBtn = new PushingButton("LabelingBtn") { Button = LabelingButton, HotKey = Keys.D5 };
			_labelingBtn.AvailablePhases.Add(_selectPhase);
			_labelingBtn.Pressed += BusinessControlLogger.WrapPressed(OnLabelingBtnPressed);
			BusinessControls.Add(_labelingBtn);

			_alcoholAcceptanceBtn = new PushingButton("AlcoholAcceptanceBtn") { Button = AlcoholAcceptanceButton, HotKey = Keys.D6 };
			_alcoholAcceptanceBtn.AvailablePhases.Add(_selectPhase);
			_alcoholAcceptanceBtn.Pressed += BusinessControlLogger.WrapPressed(OnAlcoholAcceptanceBtnPressed);
			BusinessControls.Add(_alcoholAcceptanceBtn);

			_alcoholWriteOffBtn = new PushingButton("AlcoholWriteOffBtn") { Button = AlcoholWriteOffButton, HotKey = Keys.D7 };
			_alcoholWriteOffBtn.AvailablePhases.Add(_selectPhase);
			_alcoholWriteOffBtn.Pressed += BusinessControlLogger.WrapPressed(OnAlcoholWriteOffBtnPressed);
			BusinessControls.Add(_alcoholWriteOffBtn);

			_alcoholInventoryBtn = new PushingButton("AlcoholInventoryBtn") { Button = AlcoholInventoryButton, HotKey = Keys.D8 };
			_alcoholInventoryBtn.AvailablePhases.Add(_selectPhase);
			_alcoholInventoryBtn.Pressed += BusinessControlLogger.WrapPressed(OnAlcoholInventoryBtnPressed);
			BusinessControls.Add(_alcoholInventoryBtn);

			_alcoholRealizationBtn = new PushingButton("AlcoholRealizationBtn") { Button = AlcoholRealizationButton, HotKey = Keys.D9 };
			_alcoholRealizationBtn.AvailablePhases.Add(_selectPhase);
			_alcoholRealizationBtn.Pressed += BusinessControlLogger.WrapPressed(OnAlcoholRealizationBtnPressed);
			BusinessControls.Add(_alcoholRealizationBtn);

			_alcoholRegistrationBtn = new PushingButton("AlcoholRegistrationBtn") { Button = AlcoholRegistrationButton, HotKey = Keys.D0 };
			_alcoholRegistrationBtn.AvailablePhases.Add(_selectPhase);
			_alcoholRegistrationBtn.Pressed += BusinessControlLogger.WrapPressed(OnAlcoholRegistrationBtnPressed);
			BusinessControls.Add(_alcoholRegistrationBtn);

			_closeButton = new PushingButton("CloseButton") { Button = CloseButton, HotKey = Keys.F4 };
			_closeButton.AvailablePhases.Add(_selectPhase);
			_closeButton.Pressed += BusinessControlLogger.WrapPressed(OnCloseButtonPressed);
			BusinessControls.Add(_closeButton);
		}

		/// <summary>
		/// After the base render, replaces the user name label with the full name of the session
		/// user.
		/// </summary>
		public override void Render()
		{
			base.Render();

			UserNameLabel.Text = Program.Session.User.FullName;
		}

		/// <summary>
		/// Handles the custom Loading event wired in InitializeComponent. If a document was current
		/// when the form was built, it reopens that document's execution form before the menu is
		/// used. Abort from that form aborts this one and returns early, leaving
		/// _unfinishedDocument set. Any other result clears it so the document is not resumed
		/// again.
		/// </summary>
		private void OnFormLoading(object sender, EventArgs e)
		{
			Program.Log.InfoFormat("Загружается форма главного меню");

			if (_unfinishedDocument != null)
			{
				Program.Log.InfoFormat("Обнаружен незавершенный документ: {0}", _unfinishedDocument.Number);

				// Passes the document's own TableName, which only the barcode collection form
				// uses.
				using (ApplicationForm form = GetExecutionForm(_unfinishedDocument, _unfinishedDocument.TableName))
				{
					DialogResult result = form.ShowDialog();
					Program.Log.InfoFormat("UnfinishedDocumentForm.DialogResult: {0}", result);
					if (result == DialogResult.Abort)
					{
						DialogResult = DialogResult.Abort;
						return;
					}
				}

				_unfinishedDocument = null;
			}
		}

		/// <summary>
		/// Shortcut for document types where the selection dialog does not offer creation; only
		/// Acceptance passes true.
		/// </summary>
		private DocumentDto SelectDocument(DocumentType documentType)
		{
			return SelectDocument(documentType, false);
		}

		/// <summary>
		/// Returns the chosen document, or null whenever the user cancels at any step. OK with a
		/// document continues; Abort also sets this form's DialogResult to Abort; any other result
		/// just returns null. A document without FillMode then needs a choice between refilling it
		/// (FillIn, with a confirmation) and adding to it (Correction). Every path inside the loop
		/// returns, so it runs once.
		/// </summary>
		private DocumentDto SelectDocument(DocumentType documentType, bool allowCreation)
		{
			while (true)
			{
				DocumentDto selected;
				using (SelectDocumentForm selectDocumentForm = new SelectDocumentForm(documentType, allowCreation))
				{
					DialogResult result = selectDocumentForm.ShowDialog();
					Program.Log.InfoFormat("SelectDocumentForm.DialogResult: {0}", result);
					switch (result)
					{
						case DialogResult.OK:
							selected = selectDocumentForm.SelectedDocument;
							break;
						case DialogResult.Abort:
							DialogResult = DialogResult.Abort;
							return null;
						default:
							return null;
					}

					if (selected == null)
					{
						return null;
					}
				}

				// Documents that already carry a fill mode skip the prompt and keep that mode.
				if (!selected.FillMode.HasValue)
				{
					using (SelectActionForm modeSelectionForm = new SelectActionForm(
						SelectActionForm.ActionButton.GetBackButton(),
						new SelectActionForm.ActionButton("Ввести данные заново", DocumentFillMode.FillIn)
						{
							HotKey = Keys.F2,
							ConfirmationOptions = new SelectActionForm.ActionButtonConfirmationOptions("Вы действительно хотите очистить документ и начать его заполнение заново?")
						},
						new SelectActionForm.ActionButton("Дополнить данные", DocumentFillMode.Correction)
						{
							HotKey = Keys.F3
						}))
					{
						// Back, or closing the dialog without OK, cancels the whole selection
						// rather than returning to the document list.
						if (modeSelectionForm.ShowDialog() != DialogResult.OK || modeSelectionForm.SelectionResult == SelectActionForm.BackAction)
						{
							return null;
						}

						// SelectionResult holds the value attached to the chosen ActionButton, so
						// only FillIn or Correction can reach this cast.
						selected.FillMode = (DocumentFillMode)modeSelectionForm.SelectionResult;
					}
				}

				return selected;
			}
		}

		/// <summary>
		/// Variant for barcode collection that also resolves which table part to fill. It follows
		/// the same selection and fill-mode steps, but the confirmation text warns that the table
		/// part is overwritten on completion. tableName is set to null first so the out parameter
		/// is assigned on every early return.
		/// </summary>
		private DocumentDto SelectDocument(DocumentType documentType, DocumentTypeNameDto documentTypeName, out string tableName)
		{
			while (true)
			{
				DocumentDto selected;
				using (SelectDocumentForm selectDocumentForm = new SelectDocumentForm(documentType, documentTypeName))
				{
					tableName = null;
					DialogResult result = selectDocumentForm.ShowDialog();
					Program.Log.InfoFormat("SelectDocumentForm.DialogResult: {0}", result);
					switch (result)
					{
						case DialogResult.OK:
							selected = selectDocumentForm.SelectedDocument;
							break;
						case DialogResult.Abort:
							DialogResult = DialogResult.Abort;
							return null;
						default:
							return null;
					}

					if (selected == null)
					{
						return null;
					}
				}

				if (!selected.FillMode.HasValue)
				{
					using (SelectActionForm modeSelectionForm = new SelectActionForm(
						SelectActionForm.ActionButton.GetBackButton(),
						new SelectActionForm.ActionButton("Ввести данные заново", DocumentFillMode.FillIn)
						{
							HotKey = Keys.F2,
							ConfirmationOptions = new SelectActionForm.ActionButtonConfirmationOptions("При завершении документа его табличная часть будет перезаписана новыми собранными данными. Продолжить?")
						},
						new SelectActionForm.ActionButton("Дополнить данные", DocumentFillMode.Correction)
						{
							HotKey = Keys.F3
						}))
					{
						if (modeSelectionForm.ShowDialog() != DialogResult.OK || modeSelectionForm.SelectionResult == SelectActionForm.BackAction)
						{
							return null;
						}

						selected.FillMode = (DocumentFillMode)modeSelectionForm.SelectionResult;
					}
				}

				// Table part resolution. If the type has more than one table part and the document
				// names none, the user picks one. Otherwise the document's own table name wins,
				// else the type's first. Example: TableNames {"A","B"} with no document table
				// prompts the user; {"A"} gives "A"; an empty list gives null.
				string tableNameFromSelected = selected.TableName;
				if (documentTypeName.TableNames.Count() > 1 && string.IsNullOrEmpty(tableNameFromSelected))
				{
					tableName = null;
					string[] tableNames = documentTypeName.TableNames;
					// Each name is wrapped in TableName so the list form can bind its "Name"
					// column.
					List<TableName> lst = new List<TableName>();
					foreach (string name in tableNames)
					{
						lst.Add(new TableName(name));
					}

					using (ListForm listForm = new ListForm(
						"Табличные части",
						"Выберите табличную часть",
						lst,
						new DataSourceSetting { HideColumnsWoSettings = true, NullText = string.Empty },
						new ColumnSetting("Name") { ColumnHeader = "Название" }
					))
					{
						if (listForm.ShowDialog() != DialogResult.OK)
						{
							return null;
						}

						tableName = ((TableName)listForm.SelectedItem).Name;
					}
				}
				else
				{
					// ?? only falls back on null, so a document whose TableName is an empty string
					// keeps it and then fails the check below.
					tableName = tableNameFromSelected ?? documentTypeName.TableNames.FirstOrDefault();
				}

				// No usable table part means the document cannot be run, so selection ends as if
				// cancelled.
				if (string.IsNullOrEmpty(tableName))
				{
					return null;
				}

				return selected;
			}
		}

		/// <summary>
		/// Maps a document type to the form that runs it. VirtualDocument and BarcodeCollection
		/// share BarcodeCollectionForm, the only form that receives tableName. The five alcohol
		/// types share AlcoholForm. Any other type throws WrongDocumentTypeException.
		/// </summary>
		private ApplicationForm GetExecutionForm(DocumentDto document, string tableName)
		{
			switch (document.DocumentType)
			{
				case DocumentType.Inventory:
					return new InventoryForm(document);
				case DocumentType.Realization:
					return new RealizationForm(document);
				case DocumentType.Acceptance:
					return new AcceptanceForm(document);
				case DocumentType.VirtualDocument:
				case DocumentType.BarcodeCollection:
					return new BarcodeCollectionForm(document, tableName);
				case DocumentType.AlcoholAcceptance:
				case DocumentType.AlcoholInventory:
				case DocumentType.AlcoholRealization:
				case DocumentType.AlcoholRegistration:
				case DocumentType.AlcoholWriteOff:
					return new AlcoholForm(document);
				default:
					throw new WrongDocumentTypeException(document.DocumentType);
			}
		}

		/// <summary>
		/// Runs a document with no table part; used by every mode except barcode collection.
		/// </summary>
		private void ExecuteDocument(DocumentDto document)
		{
			ExecuteDocument(document, null);
		}

		/// <summary>
		/// Puts the document in the session, starts it on the server with its fill mode and table
		/// part, and stores the document the server returns in place of the local one. A server
		/// failure is logged and shown, and no execution form opens. Once the execution form
		/// closes, the session document is cleared. An Abort result is then copied to this form.
		/// </summary>
		private void ExecuteDocument(DocumentDto document, string tableName)
		{
			Program.Session.CurrentDocument = document;

			Program.Log.InfoFormat("Запускается задание");

			try
			{
				using (ServerAccess access = new ServerAccess("начала работы с документом"))
				{
					document = access.Service.StartDocument(Program.Session.SessionId, document, document.FillMode, true, tableName);
					// The returned document replaces the local one, so the execution form works on
					// the server's started copy.
					Program.Session.CurrentDocument = document;
				}
			}
			catch (Exception ex)
			{
				Program.Log.Error("Ошибка при запуске документа", ex);
				Utils.ShowUnhandledExceptionMessage(ex);
				return;
			}

			using (ApplicationForm executionForm = GetExecutionForm(document, tableName))
			{
				DialogResult result = executionForm.ShowDialog();
				Program.Log.InfoFormat("ExecutionForm.DialogResult: {0}", result);
				// Cleared only after the form closes, so a document still running stays in the
				// session that the constructor reads for resuming.
				Program.Session.CurrentDocument = null;

				if (result == DialogResult.Abort)
				{
					DialogResult = DialogResult.Abort;
				}
			}
		}

		#endregion

		#region Обработчики событий

		private void OnInventoryOnlineBtnPressed(object sender, EventArgs e)
		{
			DocumentDto document = SelectDocument(DocumentType.Inventory);
			if (document == null)
			{
				return;
			}

			ExecuteDocument(document);
		}

		private void OnRealizationBtnPressed(object sender, EventArgs e)
		{
			DocumentDto document = SelectDocument(DocumentType.Realization);
			if (document == null)
			{
				return;
			}

			ExecuteDocument(document);
		}

		private void OnAcceptanceBtnPressed(object sender, EventArgs e)
		{
			// Acceptance is the only mode whose document list offers creation of a new document.
			DocumentDto document = SelectDocument(DocumentType.Acceptance, true);
			if (document == null)
			{
				return;
			}

			ExecuteDocument(document);
		}

		/// <summary>
		/// Barcode collection first asks for a document type fetched from the server. A pseudo
		/// entry is inserted at index 0 for working without a document. That entry reuses the first
		/// virtual document the server returns for the widest possible date range, or creates and
		/// starts a new one if none exists; no table part is chosen. Any real type goes through
		/// table-part selection instead.
		/// </summary>
		private void OnBarcodeCollectionBtnPressed(object sender, EventArgs e)
		{
			List<DocumentTypeNameDto> values;
			using (ServerAccess access = new ServerAccess("запроса типов документов"))
			{
				values = access.Service.GetDocumentTypeNames(Program.Session.SessionId, DocumentType.BarcodeCollection, true).ToList();
				// Inserted at the top so the no-document option is listed first; it is recognised
				// later only by its TypeName.
				values.Insert(0, new DocumentTypeNameDto
				{
					CanCreate = true,
					CanModify = true,
					DisplayName = "<Без документа>",
					TypeName = Consts.WithoutDocumentName
				});
			}

			DocumentTypeNameDto documentTypeName;
			using (ListForm listForm = new ListForm(
				"Типы документов",
				"Выберите тип документа",
				values,
				new DataSourceSetting { HideColumnsWoSettings = true, NullText = string.Empty },
				new ColumnSetting("DisplayName") { ColumnHeader = "Название" }
			))
			{
				if (listForm.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				// The as-cast yields null if the selected item is not a DocumentTypeNameDto, which
				// ends the handler without running anything.
				documentTypeName = listForm.SelectedItem as DocumentTypeNameDto;
				if (documentTypeName == null)
				{
					return;
				}
			}

			string tableName = null;
			DocumentDto document;
			if (documentTypeName.TypeName == Consts.WithoutDocumentName)
			{
				using (ServerAccess access = new ServerAccess("запроса типов документов"))
				{
					// DateTime.MinValue to DateTime.MaxValue spans all dates, so the date range
					// does not narrow the virtual document search.
					DocumentsResult result = access.Service.GetDocuments(Program.Session.SessionId, DocumentType.VirtualDocument, true, DateTime.MinValue, true, DateTime.MaxValue, true, string.Empty, string.Empty, documentTypeName);
					document = result.TopDocuments.FirstOrDefault();
					if (document == null)
					{
						document = access.Service.CreateAndStartDocument(Program.Session.SessionId, new VirtualDocumentHeaderDto());
					}
				}
			}
			else
			{
				document = SelectDocument(DocumentType.BarcodeCollection, documentTypeName, out tableName);
			}

			if (document == null)
			{
				return;
			}

			// tableName stays null on the no-document path and comes from the out parameter
			// otherwise.
			ExecuteDocument(document, tableName);
		}
		private void OnAlcoholAcceptanceBtnPressed(object sender, EventArgs e)
		{
			DocumentDto document = SelectDocument(DocumentType.AlcoholAcceptance);
			if (document == null)
			{
				return;
			}

			ExecuteDocument(document);
		}

		private void OnAlcoholWriteOffBtnPressed(object sender, EventArgs e)
		{
			DocumentDto document = SelectDocument(DocumentType.AlcoholWriteOff);
			if (document == null)
			{
				return;
			}

			ExecuteDocument(document);
		}

		private void OnAlcoholInventoryBtnPressed(object sender, EventArgs e)
		{
			DocumentDto document = SelectDocument(DocumentType.AlcoholInventory);
			if (document == null)
			{
				return;
			}

			ExecuteDocument(document);
		}

		private void OnAlcoholRealizationBtnPressed(object sender, EventArgs e)
		{
			DocumentDto document = SelectDocument(DocumentType.AlcoholRealization);
			if (document == null)
			{
				return;
			}

			ExecuteDocument(document);
		}

		private void OnAlcoholRegistrationBtnPressed(object sender, EventArgs e)
		{
			DocumentDto document = SelectDocument(DocumentType.AlcoholRegistration);
			if (document == null)
			{
				return;
			}

			ExecuteDocument(document);
		}

		/// <summary>
		/// Collects everything the labeling form needs, taking each value from Settings when a
		/// saved one is still valid and asking the user otherwise. The order is printer, template
		/// for that printer's type, main price kind, then optional second price kind. Each new
		/// choice is saved at once. Cancelling, or finding no template or no price kind, ends the
		/// handler without opening the labeling form.
		/// </summary>
		private void OnLabelingBtnPressed(object sender, EventArgs e)
		{
			PrinterType printerType = PrinterType.Tsc;
			string deviceName = string.Empty;
			string deviceAddress = string.Empty;
			PrintingTemplateDto template = null;
			List<PrintingTemplateDto> templates = null;
			PriceKindDto priceKind = null;
			List<PriceKindDto> priceKinds = new List<PriceKindDto>();
			PriceKindDto secondPriceKind = null;
			List<PriceKindDto> secondPriceKinds = new List<PriceKindDto>();

			// An empty saved address means no printer was chosen yet; the Bluetooth dialog then
			// provides name, address and type, and all three are saved together.
			if (string.IsNullOrEmpty(Settings.PrintingDeviceAddress))
			{
				using (EnumBluetoothDevicesForm printerChoise = new EnumBluetoothDevicesForm())
				{
					if (printerChoise.ShowDialog() != DialogResult.OK)
					{
						return;
					}

					deviceName = printerChoise.DeviceName;
					deviceAddress = printerChoise.DeviceAddress;
					printerType = printerChoise.PrinterType;
				}

				Settings.PrintingDeviceAddress = deviceAddress;
				Settings.PrintingDeviceName = deviceName;
				Settings.PrinterType = printerType;
				Settings.Save();
			}
			else
			{
				deviceName = Settings.PrintingDeviceName;
				deviceAddress = Settings.PrintingDeviceAddress;
				printerType = Settings.PrinterType;
			}

			using (ServerAccess access = new ServerAccess("запроса шаблонов для мобильного принтера"))
			{
				PrintingTemplateDto[] temps = access.Service.GetPrintingTemplates(Program.Session.SessionId, printerType, true);
				// Sorted by name ignoring case in the current culture, so "b" and "A" list as "A",
				// "b".
				templates = temps.OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
			}

			if (!string.IsNullOrEmpty(Settings.PrintingTemplateId))
			{
				// A saved template id that no longer matches any template fetched for this printer
				// type gives null, which triggers the prompt below.
				template = templates.FirstOrDefault(x => x.Id == Settings.PrintingTemplateId);
			}

			// The user is asked only when no saved template matched and there are templates to
			// choose from; an empty list ends the handler.
			if (template == null && templates.Any())
			{
				using (ListForm listForm = new ListForm(
					"Шаблоны",
					"Выберите шаблон",
					templates,
					new DataSourceSetting { HideColumnsWoSettings = true, NullText = string.Empty },
					new ColumnSetting("Name") { ColumnHeader = "Название" }
				))
				{
					if (listForm.ShowDialog() != DialogResult.OK)
					{
						return;
					}

					template = listForm.SelectedItem as PrintingTemplateDto;
					if (template == null)
					{
						return;
					}

					Settings.PrintingTemplateId = template.Id;
					Settings.Save();
				}
			}
			else if (template == null)
			{
				return;
			}

			using (ServerAccess access = new ServerAccess("запроса типов цены"))
			{
				PriceKindDto[] prKinds = access.Service.GetPriceKinds(Program.Session.SessionId);
				priceKinds = prKinds.OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
			}

			if (!string.IsNullOrEmpty(Settings.PrintingPriceKindId))
			{
				// Same rule as for templates: a saved id missing from the fetched list leads to a
				// new prompt.
				priceKind = priceKinds.FirstOrDefault(x => x.Id == Settings.PrintingPriceKindId);
			}

			if (priceKind == null && priceKinds.Any())
			{
				using (ListForm listForm = new ListForm(
					"Типы цены",
					"Выберите тип цены",
					priceKinds,
					new DataSourceSetting { HideColumnsWoSettings = true, NullText = string.Empty },
					new ColumnSetting("Name") { ColumnHeader = "Название" }
				))
				{
					if (listForm.ShowDialog() != DialogResult.OK)
					{
						return;
					}

					priceKind = listForm.SelectedItem as PriceKindDto;
					if (priceKind == null)
					{
						return;
					}

					Settings.PrintingPriceKindId = priceKind.Id;
					Settings.Save();
				}
			}
			else if (priceKind == null)
			{
				return;
			}
			// Placeholder list entry for choosing no second price; it is recognised by its Id and
			// turned into null below.
			PriceKindDto noop = new PriceKindDto() { Id = "noop", Name = "Не использовать вторую цену" };
			using (ServerAccess access = new ServerAccess("запроса типов цены"))
			{
				PriceKindDto[] priceKinds1 = access.Service.GetPriceKinds(Program.Session.SessionId);
				// Не может быть, чтобы 2 прайс был такой же как первый
				secondPriceKinds.Add(noop);
				// Kinds are filtered by name, not Id, so any kind whose name equals the main
				// kind's name is left out.
				secondPriceKinds.AddRange(priceKinds1.Where(x => x.Name != priceKind.Name).OrderBy(y => y.Name, StringComparer.CurrentCultureIgnoreCase).ToList());
			}

			// When an id is already saved, the stored choice is looked up without a prompt; an id
			// found in no entry gives null.
			if (!string.IsNullOrEmpty(Settings.PrintingSecondPriceKindId))
			{
				secondPriceKind = secondPriceKinds.FirstOrDefault(x => x.Id == Settings.PrintingSecondPriceKindId);
			}
			else if (secondPriceKinds.Any())
			{
				using (ListForm listForm = new ListForm(
					"Типы цены",
					"Выберите второй тип цены",
					secondPriceKinds,
					new DataSourceSetting { HideColumnsWoSettings = true, NullText = string.Empty },
					new ColumnSetting("Name") { ColumnHeader = "Название" }
				))
				{
					if (listForm.ShowDialog() != DialogResult.OK)
					{
						secondPriceKind = null;
					}
					else
					{
						PriceKindDto selectedItem = listForm.SelectedItem as PriceKindDto;
						// Cancelling the dialog, an unexpected item type and the placeholder all
						// mean no second price kind.
						secondPriceKind = selectedItem == null ? null : selectedItem.Id == noop.Id ? null : selectedItem;
					}
				}
			}
			else
			{
				secondPriceKind = null;
			}

			// The outcome is always written back: the chosen kind's id, or a fixed placeholder id
			// when no second price kind is used.
			Settings.PrintingSecondPriceKindId = secondPriceKind != null ? secondPriceKind.Id : Guid.Empty.ToString();
			Settings.Save();
			using (LabelingForm labelingForm = new LabelingForm(printerType, deviceName, deviceAddress, template, priceKind, secondPriceKind))
			{
				DialogResult result = labelingForm.ShowDialog();
				Program.Log.InfoFormat("LabelingForm.DialogResult: {0}", result);
				// Cleared after labeling closes, matching what ExecuteDocument does after running
				// a document.
				Program.Session.CurrentDocument = null;

				if (result == DialogResult.Abort)
				{
					DialogResult = DialogResult.Abort;
				}
			}
		}

		/// <summary>
		/// Also reached with F4 through the close PushingButton.
		/// </summary>
		private void OnCloseButtonPressed(object sender, EventArgs e)
		{
			Close();
		}

		#endregion

		#region Компоненты формы

		private System.ComponentModel.IContainer components;
		private Button InventoryButton;
		private Button RealizationButton;
		private Button AcceptanceButton;
		private Button CloseButton;
		private Button BarcodeCollectionButton;
		private Button LabelingButton;
		private Button AlcoholAcceptanceButton;
		private Button AlcoholWriteOffButton;
		private Button AlcoholInventoryButton;
		private Button AlcoholRealizationButton;
		private Button AlcoholRegistrationButton;

		/// <summary>
		/// Disposes the designer container, when one exists, before the base form releases its own
		/// resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-style setup that creates the buttons with captions and tab order and wires the
		/// Loading event. Each SetChildIndex(x, 0) call moves a control to the front of the
		/// z-order, so controls listed later end up on top of those listed earlier.
		/// </summary>
		private void InitializeComponent()
		{
			InventoryButton = new Button();
			RealizationButton = new Button();
			AcceptanceButton = new Button();
			CloseButton = new Button();
			BarcodeCollectionButton = new Button();
			LabelingButton = new Button();
			AlcoholAcceptanceButton = new Button();
			AlcoholWriteOffButton = new Button();
			AlcoholInventoryButton = new Button();
			AlcoholRealizationButton = new Button();
			AlcoholRegistrationButton = new Button();
			SuspendLayout();
			// 
			// HintLabel
			// 
			HintLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
			HintLabel.Location = new Point(0, 453);
			HintLabel.Size = new Size(240, 17);
			// 
			// TitleLabel
			// 
			TitleLabel.Font = new Font("Tahoma", 8F, FontStyle.Bold);
			TitleLabel.Text = "Главное меню";
			// 
			// BatteryPicture
			// 
			BatteryPicture.BackColor = Color.FromArgb(192, 192, 192);
			// 
			// UserNameLabel
			// 
			UserNameLabel.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			UserNameLabel.Location = new Point(0, 19);
			UserNameLabel.Size = new Size(240, 17);
			// 
			// InventoryButton
			// 
			InventoryButton.Location = new Point(3, 42);
			InventoryButton.Name = "InventoryButton";
			InventoryButton.Size = new Size(232, 32);
			InventoryButton.TabIndex = 0;
			InventoryButton.Text = "1. Инвентаризация";
			// 
			// RealizationButton
			// 
			RealizationButton.Location = new Point(3, 80);
			RealizationButton.Name = "RealizationButton";
			RealizationButton.Size = new Size(232, 32);
			RealizationButton.TabIndex = 1;
			RealizationButton.Text = "2. Реализация";
			// 
			// AcceptanceButton
			// 
			AcceptanceButton.Location = new Point(3, 118);
			AcceptanceButton.Name = "AcceptanceButton";
			AcceptanceButton.Size = new Size(232, 32);
			AcceptanceButton.TabIndex = 2;
			AcceptanceButton.Text = "3. Приёмка";
			// 
			// CloseButton
			// 
			CloseButton.Location = new Point(3, 419);
			CloseButton.Name = "CloseButton";
			CloseButton.Size = new Size(232, 32);
			CloseButton.TabIndex = 11;
			CloseButton.Text = "F4. Выход";
			// 
			// BarcodeCollectionButton
			// 
			BarcodeCollectionButton.Location = new Point(3, 154);
			BarcodeCollectionButton.Name = "BarcodeCollectionButton";
			BarcodeCollectionButton.Size = new Size(232, 32);
			BarcodeCollectionButton.TabIndex = 3;
			BarcodeCollectionButton.Text = "4. Сбор штрихкодов";
			// 
			// LabelingButton
			// 
			LabelingButton.Location = new Point(3, 192);
			LabelingButton.Name = "LabelingButton";
			LabelingButton.Size = new Size(232, 32);
			LabelingButton.TabIndex = 4;
			LabelingButton.Text = "5. Мобильная перемаркировка";
			// 
			// AlcoholAcceptanceButton
			// 
			AlcoholAcceptanceButton.Location = new Point(3, 230);
			AlcoholAcceptanceButton.Name = "AlcoholAcceptanceButton";
			AlcoholAcceptanceButton.Size = new Size(232, 32);
			AlcoholAcceptanceButton.TabIndex = 6;
			AlcoholAcceptanceButton.Text = "6. ЕГАИС: Приёмка алкоголя";
			// 
			// AlcoholWriteOffButton
			// 
			AlcoholWriteOffButton.Location = new Point(3, 268);
			AlcoholWriteOffButton.Name = "AlcoholWriteOffButton";
			AlcoholWriteOffButton.Size = new Size(232, 32);
			AlcoholWriteOffButton.TabIndex = 7;
			AlcoholWriteOffButton.Text = "7. ЕГАИС: Списание алкоголя";
			// 
			// AlcoholInventoryButton
			// 
			AlcoholInventoryButton.Location = new Point(3, 306);
			AlcoholInventoryButton.Name = "AlcoholInventoryButton";
			AlcoholInventoryButton.Size = new Size(232, 32);
			AlcoholInventoryButton.TabIndex = 8;
			AlcoholInventoryButton.Text = "8. ЕГАИС: Пересчёт алкоголя";
			// 
			// AlcoholRealizationButton
			// 
			AlcoholRealizationButton.Location = new Point(3, 344);
			AlcoholRealizationButton.Name = "AlcoholRealizationButton";
			AlcoholRealizationButton.Size = new Size(232, 32);
			AlcoholRealizationButton.TabIndex = 9;
			AlcoholRealizationButton.Text = "9. ЕГАИС: Отгрузка алкоголя";
			// 
			// AlcoholRegistrationButton
			// 
			AlcoholRegistrationButton.Location = new Point(3, 382);
			AlcoholRegistrationButton.Name = "AlcoholRegistrationButton";
			AlcoholRegistrationButton.Size = new Size(232, 32);
			AlcoholRegistrationButton.TabIndex = 10;
			AlcoholRegistrationButton.Text = "0. ЕГАИС: Постановка на баланс";
			// 
			// MainMenuForm
			// 
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(640, 480);
			Controls.Add(AlcoholRegistrationButton);
			Controls.Add(AlcoholRealizationButton);
			Controls.Add(AlcoholInventoryButton);
			Controls.Add(AlcoholWriteOffButton);
			Controls.Add(AlcoholAcceptanceButton);
			Controls.Add(LabelingButton);
			Controls.Add(BarcodeCollectionButton);
			Controls.Add(InventoryButton);
			Controls.Add(RealizationButton);
			Controls.Add(AcceptanceButton);
			Controls.Add(CloseButton);
			FormBorderStyle = FormBorderStyle.None;
			Name = "MainMenuForm";
			Text = "Главное меню";
			Loading += new EventHandler(OnFormLoading);
			Controls.SetChildIndex(TitleLabel, 0);
			Controls.SetChildIndex(CloseButton, 0);
			Controls.SetChildIndex(AcceptanceButton, 0);
			Controls.SetChildIndex(RealizationButton, 0);
			Controls.SetChildIndex(InventoryButton, 0);
			Controls.SetChildIndex(HintLabel, 0);
			Controls.SetChildIndex(BatteryPicture, 0);
			Controls.SetChildIndex(UserNameLabel, 0);
			Controls.SetChildIndex(BarcodeCollectionButton, 0);
			Controls.SetChildIndex(LabelingButton, 0);
			Controls.SetChildIndex(AlcoholAcceptanceButton, 0);
			Controls.SetChildIndex(AlcoholWriteOffButton, 0);
			Controls.SetChildIndex(AlcoholInventoryButton, 0);
			Controls.SetChildIndex(AlcoholRealizationButton, 0);
			Controls.SetChildIndex(AlcoholRegistrationButton, 0);
			ResumeLayout(false);
		}

		#endregion

		#region Обертки

		/// <summary>
		/// Wraps a table part name in an object whose Name property the list form can display.
		/// </summary>
		private class TableName
		{
			public string Name { get; set; }
			public TableName(string name)
			{
				Name = name;
			}
		}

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

		/// <summary>
		/// Links a menu button to the document types it serves and decides whether the button is
		/// shown.
		/// </summary>
		private class ModeWrapper
		{
			/// <summary>
			/// When true, the button is shown whatever the session allows; set only by the bool
			/// constructor.
			/// </summary>
			private bool _explicitAvailable;

			public ModeWrapper(Button button, DocumentType mode)
				: this(button, new[] { mode })
			{
			}

			public ModeWrapper(Button button, DocumentType[] modes)
			{
				ModeButton = button;
				Modes = modes;
			}

			/// <summary>
			/// Used for buttons that do not depend on a document type, such as Labeling and Close.
			/// The one-element array gives Modes a default entry so it is never null.
			/// </summary>
			public ModeWrapper(Button button, bool explicitAvailable)
				: this(button, new DocumentType[1])
			{
				_explicitAvailable = explicitAvailable;
			}

			public Button ModeButton { get; set; }

			public DocumentType[] Modes { get; set; }

			/// <summary>
			/// An explicitly available button is always shown; otherwise it is shown when at least
			/// one of its modes appears in the session's AvailableModes.
			/// </summary>
			public bool IsAvailable
			{
				get
				{
					if (!_explicitAvailable)
					{
						return Modes.Any(m => Program.Session.AvailableModes.Contains(m));
					}
					else
					{
						return true;
					}
				}
			}
		}
		#endregion
	}
}
