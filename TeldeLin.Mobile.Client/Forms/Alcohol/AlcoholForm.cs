/*
 * Drives scanning of alcohol items against one document on a handheld form. A barcode typed or
 * scanned in the barcode phase goes to ProcessBarcode, which asks the server for a document line
 * and then tries an excise-mark serial number, a box, or binding the barcode to a nomenclature. A
 * found line is stored in _line by AfterLineSelection, which then moves to the quantity phase,
 * moves to the excise-mark phase, or adds one piece at once. ProcessQty and ProcessExciseMark send
 * the input to the server, then clear _line and return to the barcode phase. The menu button and
 * hotkeys open discrepancies, nomenclature search, finishing, and the two persisted mode toggles.
 * Render rebuilds labels and visibility from _line and CurrentPhase.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using BraroLin.Barcode;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using BraroLin.Common.Translation;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Alcohol
{
	public partial class AlcoholForm : ApplicationForm
	{
	    private static log4net.ILog _log = log4net.LogManager.GetLogger("AcceptanceForm");

	    /// <summary>
	    /// The document passed to the constructor. Its type selects the title text, decides whether
	    /// unknown barcodes are looked up as boxes, and decides whether finishing checks the
	    /// document state first; it is also passed to the discrepancy form and to the server's
	    /// FinishDocument.
	    /// </summary>
	    private DocumentDto _document;

	    /// <summary>
	    /// Operation identifier sent with AddQtyToLine and AddSerialNumber. A new GUID string is
	    /// made on every line selection and again before every excise-mark submission, so each such
	    /// server call carries the id of the current step.
	    /// </summary>
	    private string _operationId;

	    /// <summary>
	    /// Copy of the persisted single-piece setting. When true, selecting a non-excise line calls
	    /// ProcessQty(1) straight away instead of opening the quantity phase. SwitchEntryType flips
	    /// it.
	    /// </summary>
	    private bool _isSinglePieceEntry;

	    /// <summary>
	    /// The selected document line, wrapped so that its change notifications call OnLineChanged.
	    /// Null means no selection: Render hides the info labels and the quantity field is
	    /// unavailable. The wrapper is disposed before it is replaced or cleared.
	    /// </summary>
	    private ClientWatchableObject<DocumentLineDto> _line;

	    /// <summary>
	    /// Package that came with the selected line; AddQtyToLine receives it with the quantity.
	    /// </summary>
	    private PackageDto _inputtedPackage;

	    private Layouts.GridRow _barcodeRow;

	    /// <summary>
	    /// Starting phase and the phase returned to after each completed entry. The F5 and F6
	    /// hotkeys work only here.
	    /// </summary>
	    private readonly Forms.BusinessControls.Phase _barcodePhase;

	    /// <summary>
	    /// Phase for typing a quantity; the quantity field is available in it only while _line is
	    /// set.
	    /// </summary>
	    private readonly Forms.BusinessControls.Phase _qtyPhase;

	    /// <summary>
	    /// Phase for scanning the excise mark of an excise nomenclature.
	    /// </summary>
	    private readonly Forms.BusinessControls.Phase _exciseMarkPhase;

	    /// <summary>
	    /// Text of the last barcode entered. FindNomenclature(true) sends it to AddBarcode when
	    /// binding a new barcode. It is cleared after a box prompt, after the serial-number path,
	    /// and when an excise line is refused in marks-only mode.
	    /// </summary>
	    private string _barcode;

	    /// <summary>
	    /// Mark being submitted. It is set before the server call and cleared afterwards, whether
	    /// the call succeeds or fails.
	    /// </summary>
	    private string _exciseMark;

	    /// <summary>
	    /// Bound to BarcodeTextBox; takes keyboard and scanner input in the barcode phase.
	    /// </summary>
	    private Forms.BusinessControls.InputField _barcodeField;

	    /// <summary>
	    /// Bound to QtyTextBox; takes float-number symbols from the keyboard only.
	    /// </summary>
	    private Forms.BusinessControls.InputField _qtyField;

	    /// <summary>
	    /// Bound to MarkTextBox; takes keyboard and scanner input in the excise-mark phase.
	    /// </summary>
	    private Forms.BusinessControls.InputField _exciseMarkField;

	    /// <summary>
	    /// Wraps the designer MenuButton with the F1 hotkey, in every phase.
	    /// </summary>
	    private Forms.BusinessControls.PushingButton _menuButton;

	    /// <summary>
	    /// Escape opens the same menu as F1.
	    /// </summary>
	    private Forms.BusinessControls.HotKey _menuHotKey;

	    /// <summary>
	    /// F2, F3 and F4 duplicate the discrepancies, search and finish menu entries; ShowMenu
	    /// enables each entry according to its hotkey.
	    /// </summary>
	    private Forms.BusinessControls.HotKey _processDiscrepanciesHotKey;

	    private Forms.BusinessControls.HotKey _findNomenclatureHotKey;

	    private Forms.BusinessControls.HotKey _finishDocumentHotKey;

	    /// <summary>
	    /// F5 and F6 are registered for the barcode phase only, so ShowMenu greys out their entries
	    /// in other phases.
	    /// </summary>
	    private Forms.BusinessControls.HotKey _switchEntryTypeHotKey;

	    private Forms.BusinessControls.HotKey _switchScanModeHotKey;

		/// <summary>
		/// Render fills UserNameLabel with the session user's full name.
		/// </summary>
		public override bool ShowUserName { get { return true; } }

		/// <summary>
		/// True for acceptance and realization documents; then a barcode with no line is tried as a
		/// box through GetBoxInfo.
		/// </summary>
		public bool IsBoxUsed { get; set; }

		/// <summary>
		/// In marks-only mode the barcode field also accepts DmCode and DataMatrix. A barcode with
		/// no line is tried as a serial number, and selecting an excise line by ordinary barcode is
		/// refused with a request to scan the mark.
		/// </summary>
		public bool IsScanOfExciseMarkOnly { get; set; }

		/// <summary>
		/// In group mode ProcessExciseMark keeps the line and the excise-mark phase after a mark is
		/// added, so later marks go to the same line.
		/// </summary>
		public bool IsScanOfExciseMarkGroup { get; set; }
        
	    /// <summary>
	    /// Values carried by the menu buttons and switched on in ShowMenu after the menu closes.
	    /// </summary>
	    private enum CustomAction
	    {
            Discrepancies,
            Search,
            Finish,
            SwitchFilter,
            BarcodeInput,
            SwitchEntryType,
            SwitchScanMode
	    }
        
		/// <summary>
		/// Joins the current nomenclature's alcohol codes with ", ". For example, codes "A" and "B"
		/// give "A, B". Returns an empty string when there is no line, no nomenclature or no code
		/// list.
		/// </summary>
		public string AlcoholCodes
		{
			get
			{
				return _line != null && _line.Object.Nomenclature != null && _line.Object.Nomenclature.AlcoholCodes != null
					? string.Join(", ", _line.Object.Nomenclature.AlcoholCodes)
					: string.Empty;
			}
		}

        /// <summary>
        /// The phases are created first because InitializeBusinessControls registers them on the
        /// fields and hotkeys. The settings are copied before any render reads them.
        /// </summary>
        public AlcoholForm(DocumentDto document)
		{
            // The barcode hint is a delegate calling CreateBarcodePhaseHintText, so its wording
            // follows IsScanOfExciseMarkOnly at the moment the delegate runs.
            _barcodePhase = new Forms.BusinessControls.Phase("BarcodePhase", () => TranslationTools.Translate(CreateBarcodePhaseHintText()));
            _qtyPhase = new Forms.BusinessControls.Phase("QtyPhase", () => TranslationTools.Translate("Введите кол-во (F1 - меню)"));
            _exciseMarkPhase = new Forms.BusinessControls.Phase("ExciseMarkPhase", () => TranslationTools.Translate("Введите акцизную марку (F1 - меню)"));

            _document = document;
		    _isSinglePieceEntry = Utilities.Settings.IsSinglePieceEntry;
		    IsScanOfExciseMarkOnly = Utilities.Settings.IsScanOfExciseMarkOnly;
		    IsScanOfExciseMarkGroup = Utilities.Settings.IsScanOfExciseMarkGroup;
		    // Box lookup applies to acceptance and realization documents only; inventory,
		    // registration and write-off documents skip GetBoxInfo.
		    IsBoxUsed = document.DocumentType == DocumentType.AlcoholAcceptance || document.DocumentType == DocumentType.AlcoholRealization;

			// The designer controls must exist before AllocateControls places them and before
			// InitializeBusinessControls binds text boxes and labels to fields. Maximized replaces
			// the designer's Normal window state.
			InitializeComponent();
			WindowState = FormWindowState.Maximized;
			AllocateControls();
			InitializeBusinessControls();

			CurrentPhase = _barcodePhase;
		}
		
	    /// <summary>
	    /// Places the designer controls in an 11-row, 2-column grid, shrinks the hint area, then
	    /// asks MainLayout to allocate. Row 0 holds the barcode and row 1 holds both the quantity
	    /// and the mark inputs. Row 2 holds the nomenclature name, rows 3 to 8 hold header/value
	    /// pairs, row 9 stretches, and row 10 holds the menu button.
	    /// </summary>
	    private void AllocateControls()
		{
			// The hint row gets a fixed height of the double-line hint size minus 4, so the
			// two-line barcode-phase hint fits.
			HintRow.Height.Mode = Layouts.SizeMode.Exact;
			HintRow.Height.Value = Layouts.GridLayout.Sizes.DoubleLineHintHeight - 4;
			Font font = HintLabel.Font;
			// Rebuilds the hint font one point smaller with the same name and style. The
			// designer's Tahoma 10 bold becomes Tahoma 9 bold.
			var newFont = new Font(font.Name, font.Size - 1, font.Style);
			HintLabel.Font = newFont;

			// The barcode row is kept in _barcodeRow; the other rows are addressed by index. Rows
			// 3 to 8 are two pixels shorter than a label to fit six info lines.
			_barcodeRow = ContentLayout.Rows.Add(Layouts.SizeMode.Exact, Layouts.GridLayout.Sizes.TextboxHeight);
			ContentLayout.Rows.Add(Layouts.SizeMode.Exact, Layouts.GridLayout.Sizes.TextboxHeight);
			ContentLayout.Rows.Add(Layouts.SizeMode.Exact, Layouts.GridLayout.Sizes.LabelHeight * 2 - 5);
			ContentLayout.Rows.Add(Layouts.SizeMode.Exact, (Layouts.GridLayout.Sizes.LabelHeight - 2) * 2 - 4);
			ContentLayout.Rows.Add(Layouts.SizeMode.Exact, Layouts.GridLayout.Sizes.LabelHeight - 2);
			ContentLayout.Rows.Add(Layouts.SizeMode.Exact, Layouts.GridLayout.Sizes.LabelHeight - 2);
			ContentLayout.Rows.Add(Layouts.SizeMode.Exact, Layouts.GridLayout.Sizes.LabelHeight - 2);
			ContentLayout.Rows.Add(Layouts.SizeMode.Exact, Layouts.GridLayout.Sizes.LabelHeight - 2);
			ContentLayout.Rows.Add(Layouts.SizeMode.Exact, Layouts.GridLayout.Sizes.LabelHeight - 2);
			// A stretch row of weight 1 takes the leftover height, which keeps the menu button in
			// row 10 at the bottom.
			ContentLayout.Rows.Add(Layouts.SizeMode.Stretch, 1);
			ContentLayout.Rows.Add(Layouts.SizeMode.Exact, Layouts.GridLayout.Sizes.ButtonHeight - 6);

			// Column 0 is a fixed 83 pixels for captions; column 1 stretches to take the rest of
			// the width.
			ContentLayout.Cols.Add(Layouts.SizeMode.Exact, 83);
			ContentLayout.Cols.Add(Layouts.SizeMode.Stretch, 1);

			ContentLayout.Content.Add(new Layouts.ControlWrapper(BarcodeLabel, 0, 0)
			                          	{
											WidthMode = Layouts.SizeMode.Stretch,
			                          		HeightMode = Layouts.SizeMode.Auto,
											HorizontalAlignment = HorizontalAlignment.Left
			                          	});
			ContentLayout.Content.Add(new Layouts.ControlWrapper(BarcodeTextBox, 0, 1));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(QtyLabel, 1, 0)
			                          	{
			                          		WidthMode = Layouts.SizeMode.Auto,
			                          		HeightMode = Layouts.SizeMode.Auto,
											HorizontalAlignment = HorizontalAlignment.Left
			                          	});
			ContentLayout.Content.Add(new Layouts.ControlWrapper(QtyTextBox, 1, 1));
			// The mark caption and box share row 1 with the quantity pair. Render shows at most
			// one pair, chosen by the current phase.
			ContentLayout.Content.Add(new Layouts.ControlWrapper(MarkLabel, 1, 0)
			                          	{
			                          		WidthMode = Layouts.SizeMode.Stretch,
			                          		HeightMode = Layouts.SizeMode.Auto,
			                          		HorizontalAlignment = HorizontalAlignment.Left
			                          	});
			ContentLayout.Content.Add(new Layouts.ControlWrapper(MarkTextBox, 1, 1));
			// The name spans every column (Cols.Count is 2 here) so long names can wrap across the
			// full width.
			ContentLayout.Content.Add(new Layouts.ControlWrapper(NomenclatureNameLabel, 2, 0, 1, ContentLayout.Cols.Count));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(ManufacturerHeaderLabel, 3, 0));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(AlcoholCodesHeaderLabel, 4, 0));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(AlcoholProofHeaderLabel, 5, 0));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(AlcoholVolumeHeaderLabel, 6, 0));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(AlcoholTypeHeaderLabel, 7, 0));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(FactPlanQtyHeaderLabel, 8, 0));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(ManufacturerLabel, 3, 1));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(AlcoholCodesLabel, 4, 1));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(AlcoholProofLabel, 5, 1));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(AlcoholVolumeLabel, 6, 1));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(AlcoholTypeLabel, 7, 1));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(FactPlanQtyLabel, 8, 1));
			ContentLayout.Content.Add(new Layouts.ControlWrapper(MenuButton, 10, 0, 1, ContentLayout.Cols.Count));

			MainLayout.AllocateContent();
		}

        /// <summary>
        /// Builds the input fields, button and hotkeys and adds each to BusinessControls. For each
        /// input field it sets the text box, label, input sources and handler, and adds phases to
        /// AvailablePhases, ResetPhases and InputSinkPhases. Handlers for fields and the button are
        /// wrapped by BusinessControlLogger.
        /// </summary>
        private void InitializeBusinessControls ()
        {
            // EAN-13, EAN-8 and GS1-128 are always enabled. DmCode and DataMatrix are enabled by
            // delegates that read IsScanOfExciseMarkOnly, so SwitchScanMode changes what the field
            // accepts without rebuilding it.
            _barcodeField = new Forms.BusinessControls.InputField ("BarcodeField", new []{
                      new Forms.BusinessControls.SymbologyEnabled (Symbology.Ean13, true),
                      new Forms.BusinessControls.SymbologyEnabled (Symbology.Ean8, true),
                      new Forms.BusinessControls.SymbologyEnabled (Symbology.Gs1_128, true),
                      new Forms.BusinessControls.SymbologyEnabled (Symbology.DmCode, () => IsScanOfExciseMarkOnly),
                      new Forms.BusinessControls.SymbologyEnabled (Symbology.DataMatrix, () => IsScanOfExciseMarkOnly)
            });
            _barcodeField.TextBox = BarcodeTextBox;
            _barcodeField.Label = BarcodeLabel;
            _barcodeField.InputSource = Forms.BusinessControls.InputSources.Keyboard |
                                        Forms.BusinessControls.InputSources.BarcodeScanner;
            _barcodeField.Inputted +=
                Forms.BusinessControls.BusinessControlLogger.WrapInputted (OnBarcodeInputted);
            _barcodeField.AvailablePhases.Add (_barcodePhase);
            _barcodeField.ResetPhases.Add (_barcodePhase);
            _barcodeField.InputSinkPhases.Add (_barcodePhase);
            BusinessControls.Add (_barcodeField);

            _qtyField = new Forms.BusinessControls.InputField ("QtyField")
            {
                TextBox = QtyTextBox, Label = QtyLabel, ValidSymbols = Forms.BusinessControls.SymbolCategory.FloatNumbers,
                InputSource = Forms.BusinessControls.InputSources.Keyboard
            };
            _qtyField.Inputted += Forms.BusinessControls.BusinessControlLogger.WrapInputted (OnQtyInputted);
            // The condition delegate makes the quantity phase available to this field only while a
            // line is selected.
            _qtyField.AvailablePhases.Add (_qtyPhase, () => _line != null);
            _qtyField.ResetPhases.Add (_barcodePhase);
            _qtyField.ResetPhases.Add (_qtyPhase);
            _qtyField.InputSinkPhases.Add (_qtyPhase);
            BusinessControls.Add (_qtyField);

            // Only the DataMatrix symbologies are enabled; EAN-13, EAN-8 and GS1-128 are passed as
            // false, so linear codes are not taken as marks.
            _exciseMarkField = new Forms.BusinessControls.InputField ("ExciseMarkField",
                new []{
                    new Forms.BusinessControls.SymbologyEnabled (Symbology.DmCode, true),
                    new Forms.BusinessControls.SymbologyEnabled (Symbology.DataMatrix, true),
                    new Forms.BusinessControls.SymbologyEnabled (Symbology.Ean13, false),
                    new Forms.BusinessControls.SymbologyEnabled (Symbology.Ean8, false),
                    new Forms.BusinessControls.SymbologyEnabled (Symbology.Gs1_128, false)
                });
            _exciseMarkField.TextBox = MarkTextBox;
            _exciseMarkField.Label = MarkLabel;
            _exciseMarkField.InputSource = Forms.BusinessControls.InputSources.Keyboard |
                                            Forms.BusinessControls.InputSources.BarcodeScanner;
            _exciseMarkField.Inputted +=
                Forms.BusinessControls.BusinessControlLogger.WrapInputted (OnExciseMarkInputted);
            _exciseMarkField.AvailablePhases.Add (_exciseMarkPhase);
            _exciseMarkField.ResetPhases.Add (_exciseMarkPhase);
            _exciseMarkField.InputSinkPhases.Add (_exciseMarkPhase);
            BusinessControls.Add (_exciseMarkField);

            _menuButton = new Forms.BusinessControls.PushingButton ("MenuButton") {Button = MenuButton, HotKey = Keys.F1};
            _menuButton.AvailablePhases.Add(Forms.BusinessControls.Phase.AnyPhase);
            _menuButton.Pressed += Forms.BusinessControls.BusinessControlLogger.WrapPressed(OnMenuButtonPressed);
            BusinessControls.Add(_menuButton);

            _menuHotKey = new Forms.BusinessControls.HotKey ("MenuHotKey") {Combination = Keys.Escape};
            _menuHotKey.AvailablePhases.Add (Forms.BusinessControls.Phase.AnyPhase);
            _menuHotKey.Pressed += OnMenuHotKeyPressed;
            BusinessControls.Add (_menuHotKey);

            _processDiscrepanciesHotKey = new Forms.BusinessControls.HotKey ("ProcessDiscrepanciesHotKey") {Combination = Keys.F2};
            _processDiscrepanciesHotKey.AvailablePhases.Add (Forms.BusinessControls.Phase.AnyPhase);
            _processDiscrepanciesHotKey.Pressed += OnProcessDiscrepanciesHotKeyPressed;
            BusinessControls.Add (_processDiscrepanciesHotKey);

            _findNomenclatureHotKey = new Forms.BusinessControls.HotKey ("FindNomenclatureHotKey") {Combination = Keys.F3};
            _findNomenclatureHotKey.AvailablePhases.Add (Forms.BusinessControls.Phase.AnyPhase);
            _findNomenclatureHotKey.Pressed += OnFindNomenclatureHotKeyPressed;
            BusinessControls.Add (_findNomenclatureHotKey);

            _finishDocumentHotKey = new Forms.BusinessControls.HotKey ("FinishDocumentHotKey") {Combination = Keys.F4};
            _finishDocumentHotKey.AvailablePhases.Add (Forms.BusinessControls.Phase.AnyPhase);
            _finishDocumentHotKey.Pressed += OnFinishDocumentHotKeyPressed;
            BusinessControls.Add (_finishDocumentHotKey);

            // F5 and F6 are bound to the barcode phase only, so the entry type and scan mode
            // cannot change while a quantity or mark is pending.
            _switchEntryTypeHotKey = new Forms.BusinessControls.HotKey("SwitchEntryTypeHotKey") { Combination = Keys.F5 };
            _switchEntryTypeHotKey.AvailablePhases.Add(_barcodePhase);
            _switchEntryTypeHotKey.Pressed += OnSwitchEntryTypeHotKeyPressed;
            BusinessControls.Add(_switchEntryTypeHotKey);

            _switchScanModeHotKey = new Forms.BusinessControls.HotKey("SwitchScanModeHotKey") { Combination = Keys.F6 };
            _switchScanModeHotKey.AvailablePhases.Add(_barcodePhase);
            _switchScanModeHotKey.Pressed += OnSwitchScanModeHotKeyPressed;
            BusinessControls.Add(_switchScanModeHotKey);
		}

		/// <summary>
		/// Refreshes the title, captions and info block from _document, the settings, CurrentPhase
		/// and _line. OnLineChanged calls it on the UI thread. The name is cleared first, so it
		/// stays empty when no line is selected.
		/// </summary>
		public override void Render ()
		{
			base.Render ();

			TitleControl.Text = string.Format ("{0} {1}", GetDocumentTypeName(_document.DocumentType),
			                                   _document.Number);
			TitleControl.BackColor = SystemColors.ActiveCaption;

			UserNameLabel.Text = Program.Session.User.FullName;
		    // "(+1)" in the caption shows that single-piece entry is on.
		    BarcodeLabel.Text = _isSinglePieceEntry ? "Штрихкод (+1):" : "Штрихкод:";
			NomenclatureNameLabel.Text = string.Empty;

			bool showInfo = _line != null;
			// Each input pair is visible only in its own phase. The two pairs share grid row 1, so
			// at most one of them shows.
			QtyLabel.Visible = QtyTextBox.Visible = CurrentPhase == _qtyPhase;
			MarkLabel.Visible = MarkTextBox.Visible = CurrentPhase == _exciseMarkPhase;
			ManufacturerHeaderLabel.Visible = showInfo;
			AlcoholCodesHeaderLabel.Visible = showInfo;
			AlcoholProofHeaderLabel.Visible = showInfo;
			AlcoholVolumeHeaderLabel.Visible = showInfo;
			AlcoholTypeHeaderLabel.Visible = showInfo;
			FactPlanQtyHeaderLabel.Visible = showInfo;
			ManufacturerLabel.Visible = showInfo;
			AlcoholCodesLabel.Visible = showInfo;
			AlcoholProofLabel.Visible = showInfo;
			AlcoholVolumeLabel.Visible = showInfo;
			AlcoholTypeLabel.Visible = showInfo;
			FactPlanQtyLabel.Visible = showInfo;
			
			if (!showInfo)
				return;

			// Volume visibility is set again after the block above, so an unspecified volume stays
			// hidden even when a line is selected.
			AlcoholVolumeHeaderLabel.Visible = _line.Object.Nomenclature.AlcoholVolumeSpecified;
			AlcoholVolumeLabel.Visible = _line.Object.Nomenclature.AlcoholVolumeSpecified;

			NomenclatureNameLabel.Text = _line.Object.Nomenclature.Name;
			ManufacturerLabel.Text = _line.Object.Nomenclature.AlcoholVendor;
			AlcoholCodesLabel.Text = AlcoholCodes;
			// G29 is a general numeric format. For a decimal value of 0.500 the volume line reads
			// "0.5 л" instead of keeping the trailing zeros.
			AlcoholProofLabel.Text = string.Format ("{0:G29}", _line.Object.Nomenclature.AlcoholProof);
			AlcoholVolumeLabel.Text = string.Format ("{0:G29} л", _line.Object.Nomenclature.AlcoholVolume);
			AlcoholTypeLabel.Text = _line.Object.Nomenclature.AlcoholType;
			// Quantities use invariant culture. For example, FactQty 3, GivenQty 12 and a package
			// named "шт" give "3 / 12 шт"; without a package the text ends in a trailing space.
			FactPlanQtyLabel.Text = string.Format ("{0} / {1} {2}",
			                                       _line.Object.FactQty.ToString (CultureInfo.InvariantCulture),
			                                       _line.Object.GivenQty.ToString (CultureInfo.InvariantCulture),
			                                       _line.Object.Package != null ? _line.Object.Package.Name : string.Empty);
        }

		private void OnFormLoading(object sender, EventArgs e)
		{
			Program.Log.InfoFormat("Загружается форма реализации");
		}
        
        /// <summary>
        /// Maps the five alcohol document types to title names; any other type gives an empty
        /// string.
        /// </summary>
        private string GetDocumentTypeName(DocumentType type)
        {
			string documentType = string.Empty;
			switch (type)
			{
				case DocumentType.AlcoholAcceptance:
					documentType = "Приёмка алкоголя";
					break;
				case DocumentType.AlcoholInventory:
					documentType = "Пересчёт алкоголя";
					break;
				case DocumentType.AlcoholRealization:
					documentType = "Отгрузка алкоголя";
					break;
				case DocumentType.AlcoholRegistration:
					documentType = "Постановка на баланс";
					break;
                case DocumentType.AlcoholWriteOff:
                    documentType = "Списание алкоголя";
                    break;
			}

            return documentType;
        }

		/// <summary>
		/// Overload used when the caller wants the normal phase change after selection.
		/// </summary>
		private void AfterLineSelection(DocumentLineDto line, BarcodeDto barcode, PackageDto package) { AfterLineSelection(line, barcode, package, true); }

		/// <summary>
		/// Replaces the selection, then picks the next phase. A null line leaves the form with no
		/// selection. An excise line in marks-only mode keeps the line selected but clears _barcode
		/// and stays in the current phase. A non-excise line in single-piece mode adds 1 at once
		/// and returns to the barcode phase. Otherwise excise lines go to the mark phase and others
		/// to the quantity phase. switchPhases is false on the serial-number path, which adds the
		/// mark itself.
		/// </summary>
		private void AfterLineSelection(DocumentLineDto line, BarcodeDto barcode, PackageDto package, bool switchPhases)
		{
			if (_line != null)
			{
				_line.Dispose();
				_line = null;
			}

			if (line == null)
				return;

			_barcode = barcode != null ? barcode.BarcodeText : null;
			// OnLineChanged is registered here, so changes to this line re-render the form.
			_line = new Client.Communication.ClientWatchableObject<DocumentLineDto>(line, OnLineChanged);
			_inputtedPackage = package;
		    // A fresh operation id for this selection; ProcessQty sends it with the quantity.
		    _operationId = Guid.NewGuid().ToString();

			if (switchPhases)
			{
				if (line.Nomenclature.IsExcise && IsScanOfExciseMarkOnly)
				{
					Utilities.Utils.ShowInfoMessage("Необходимо считать марку!");
					_barcode = null;
					return;
				}
				if (!line.Nomenclature.IsExcise && _isSinglePieceEntry)
				{
					// ProcessQty clears _line and sets the barcode phase when it succeeds. The
					// explicit phase assignment also covers the case where ProcessQty ends with an
					// error and keeps the line.
					ProcessQty (1);
					CurrentPhase = _barcodePhase;
				}
				else
				{
					CurrentPhase = line.Nomenclature.IsExcise ? _exciseMarkPhase : _qtyPhase;
				}
			}

		}

		/// <summary>
		/// Change notifications may come from a non-UI thread. When InvokeRequired, the handler
		/// posts itself to the UI thread with BeginInvoke and returns, and the posted call does the
		/// Render.
		/// </summary>
		private void OnLineChanged(object sender, EventArgs eventArgs)
		{
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(OnLineChanged), new[] { sender, eventArgs });
                return;
            }

            Program.Log.Info("Получено изменение строки на форме инвентаризации");
            Render();
        }

		/// <summary>
		/// Empty input is ignored. The text is stored in _barcode before lookup so that the binding
		/// path in FindNomenclature(true) can send it to AddBarcode.
		/// </summary>
		private void OnBarcodeInputted(object sender, Forms.BusinessControls.InputtedEventArgs e)
		{
			var barcode = e.Text;
			if (string.IsNullOrEmpty (barcode))
				return;
			_barcode = e.Text;
            ProcessBarcode(barcode);
		}

		private void OnQtyInputted(object sender, Forms.BusinessControls.InputtedEventArgs e)
		{
            // SafeParseDecimal yields null for text that is not a number; the form then shows an
            // error and stays in the quantity phase. Zero parses and reaches ProcessQty, which
            // skips the server call but still clears the line.
            var qtyNullable = Utilities.Utils.SafeParseDecimal (e.Text);

			if (!qtyNullable.HasValue)
			{
				Utilities.Utils.ShowErrorMessage ("Некорректное число!");
				return;
			}

		    ProcessQty(qtyNullable.Value);
		}

		/// <summary>
		/// Empty marks are ignored. A non-empty mark is stored in _exciseMark and sent for the
		/// current line.
		/// </summary>
		private void OnExciseMarkInputted (object sender, Forms.BusinessControls.InputtedEventArgs e)
		{
			var mark = e.Text;
			if (string.IsNullOrEmpty (mark))
				return;
			_exciseMark = e.Text;
			ProcessExciseMark (mark);
		}
		/// <summary>
		/// Builds and shows the action menu, then runs the chosen action. Each entry is enabled
		/// only if its hotkey is available in the current phase, and it shows that hotkey.
		/// Cancelling or choosing Back does nothing.
		/// </summary>
		private void ShowMenu()
		{
			// The entry-type label offers the opposite of the current state: SwitchOffText while
			// single-piece entry is on, SwitchOnText while it is off.
			var subOffText = _isSinglePieceEntry ? Consts.SwitchOffText : Consts.SwitchOnText;
			var subMenu = $"{subOffText} поштучный ввод";
			// The label names the current scan mode, and group mode is checked first. With both
			// flags false it reads "EAN + марка".
			var format = IsScanOfExciseMarkGroup ? "EAN + марки группой" : IsScanOfExciseMarkOnly ? "Только марки" : "EAN + марка";
			using (var menu = new Common.SelectActionForm (new []
			                                               {
			                                               	Common.SelectActionForm.ActionButton.GetBackButton (),
			                                               	new Common.SelectActionForm.ActionButton ("Расхождения", CustomAction.Discrepancies)
			                                               		{
			                                               			Enabled = IsControlEnabled (_processDiscrepanciesHotKey, CurrentPhase),
			                                               			HotKey = _processDiscrepanciesHotKey.Combination,
			                                               		},
			                                               	new Common.SelectActionForm.ActionButton ("Поиск номенклатуры", CustomAction.Search)
			                                               		{
			                                               			Enabled = IsControlEnabled (_findNomenclatureHotKey, CurrentPhase),
			                                               			HotKey = _findNomenclatureHotKey.Combination,
			                                               		},
			                                               	new Common.SelectActionForm.ActionButton ("Завершить", CustomAction.Finish)
			                                               		{
			                                               			Enabled = IsControlEnabled (_finishDocumentHotKey, CurrentPhase),
			                                               			HotKey = _finishDocumentHotKey.Combination,
			                                               		},
			                                               	new Common.SelectActionForm.ActionButton (subMenu, CustomAction.SwitchEntryType)
			                                               		{
			                                               			Enabled = IsControlEnabled (_switchEntryTypeHotKey, CurrentPhase),
			                                               			HotKey = _switchEntryTypeHotKey.Combination,
			                                               		},
			                                               	new Common.SelectActionForm.ActionButton (format, CustomAction.SwitchScanMode)
			                                               		{
			                                               			Enabled = IsControlEnabled (_switchScanModeHotKey, CurrentPhase),
			                                               			HotKey = _switchScanModeHotKey.Combination,
			                                               		}
			                                               }))
			{
				if (menu.ShowDialog () != DialogResult.OK || menu.SelectionResult == Common.SelectActionForm.BackAction)
					return;
				var action = (CustomAction)menu.SelectionResult;
				switch (action)
				{
				    case CustomAction.Discrepancies:
						ProcessDiscrepancies ();
						break;
					case CustomAction.Search:
						FindNomenclature ();
						break;
					case CustomAction.Finish:
						FinishDocument ();
						break;
					case CustomAction.SwitchEntryType:
                        SwitchEntryType();
						break;
					case CustomAction.SwitchScanMode:
					    SwitchScanMode();
					    // The menu is reopened after a scan-mode switch, so the user can step
					    // through the three modes and see the new label each time.
					    ShowMenu();
					    break;
				}
			}
		}

	    private void OnProcessDiscrepanciesHotKeyPressed(object sender, KeyEventArgs e)
		{
			ProcessDiscrepancies();
		}

        /// <summary>
        /// Resolves a scanned barcode through a chain of server lookups inside one ServerAccess. It
        /// tries a document line first, then a serial number in marks-only mode, then a box when
        /// IsBoxUsed. After that it offers to bind the barcode to a nomenclature if the user may
        /// append barcodes, and otherwise shows a warning. An invalid-session fault sets
        /// DialogResult to Abort; other exceptions are logged and shown.
        /// </summary>
        private void ProcessBarcode(string barcode)
        {
            try
            {
                using (var service = new ServerAccess("запроса строки по документу"))
                {
                    var barcodesOrLine = service.Service.GetBarcodesOrLine(Program.Session.SessionId, barcode);
                    if (barcodesOrLine.Line != null)
                    {
                        // When the server returns a line, the first barcode detail supplies both
                        // the barcode and the package for the selection.
                        AfterLineSelection(barcodesOrLine.Line, barcodesOrLine.BarcodeDetails.First().Barcode, barcodesOrLine.BarcodeDetails.First().Barcode.Package);
                        return;
                    }
                    
                    if (IsScanOfExciseMarkOnly)
                    {
                        GetSerialNumberNomenclatureResult serialNumberResult = null;
                        try
                        {
                            // Any exception from the serial-number lookup is swallowed and treated
                            // as "not a mark", so the chain goes on to the box and binding checks.
                            serialNumberResult = service.Service.GetSerialNumberNomenclature(Program.Session.SessionId, barcode);
                        }
                        catch
                        {
                        }
                        if (serialNumberResult != null)
                        {
                            try
                            {
                                _exciseMark = barcode;
                                var lineInformation = service.Service.GetLine(Program.Session.SessionId, serialNumberResult.Nomenclature, serialNumberResult.Characteristic, serialNumberResult.Package);
                                if (lineInformation == null)
                                {
                                    Utilities.Utils.ShowInfoMessage("Строка в задании не надена!");
                                    return;
                                }
                                var package = lineInformation.Barcode != null ? lineInformation.Barcode.Package : lineInformation.Line.Package;
                                // Phases are not switched because the mark is added right below.
                                // The following AddSerialNumber call uses its own new operation
                                // id.
                                AfterLineSelection(lineInformation.Line, lineInformation.Barcode, package, false);
                                _operationId = Guid.NewGuid().ToString();
                                service.Service.AddSerialNumber(Program.Session.SessionId, lineInformation.Line, _exciseMark, _operationId);
                            }
                            finally
                            {
                                // Both texts are cleared in finally, so the serial-number path
                                // leaves no barcode or mark behind even if GetLine or
                                // AddSerialNumber throws.
                                _barcode = null;
                                _exciseMark = null;
                            }
                            return;
                        }
                    }

                    DocumentBoxDto docBox = null;
                    if (IsBoxUsed)
                    {
                        docBox = service.Service.GetBoxInfo(Program.Session.SessionId, barcode);
                    }

                    if (IsBoxUsed && docBox != null)
                    {    
                        // Example: BoxesCount 2 and BottlesCount 24 give "(содержит коробок: 2,
                        // всего бутылок: 24)". BoxesCount 0 and BottlesCount 6 give "(содержит
                        // бутылок: 6)".
                        var boxInfo = docBox.BoxesCount > 0 ? $"(содержит коробок: {docBox.BoxesCount}, всего бутылок: {docBox.BottlesCount})" : $"(содержит бутылок: {docBox.BottlesCount})";
                        var message = $"Принять коробку {docBox.BoxNumber} {boxInfo}?";
                        var result = Utilities.Utils.ShowQuestionMessage(message);
                        if (result == DialogResult.Yes)
                        {
                            service.Service.ProcessBox(Program.Session.SessionId, docBox);
                        }

                        // The barcode is cleared whether or not the box was accepted.
                        _barcode = null;
                    }
                    else if (Program.Session.User.CanAppendBarcode)
                    {
                        // Answering Yes opens FindNomenclature(true), which binds the barcode held
                        // in _barcode to the chosen nomenclature.
                        var message =
                            $"Товар по штрихкоду {barcode} не найден!\r\nПривязать штрихкод к существующей номенклатуре?";
                        var result = Utilities.Utils.ShowQuestionMessage(message);
                        if (result == DialogResult.Yes)
                        {
                            FindNomenclature(true);
                        }
                    }
                    else
                    {
                        Utilities.Utils.ShowWarningMessage($"Товар по штрихкоду {barcode} не найден!");
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Log.Error ("Ошибка при обработке ШК", ex);
				// An invalid-session fault shows the description and sets the form's DialogResult
				// to Abort. Any other exception shows the generic error message.
				if (IxbeNiaOnline.Common.WebService.FaultCodes.IsInvalidSession (ex))
				{
					Utilities.Utils.ShowErrorMessage (IxbeNiaOnline.Common.WebService.FaultCodes.InvalidSessionDescription);
					DialogResult = DialogResult.Abort;
				}
				else
				{
				    Utilities.Utils.ShowUnhandledExceptionMessage(ex);
				}
            }
        }

        /// <summary>
        /// Sends a quantity for the selected line; callers reach it only with _line set. Watching
        /// is paused around the server call. When the call succeeds, the quantity is zero, or the
        /// session is invalid, watching is cancelled, the line is disposed and the barcode phase is
        /// set. Any other error sets exit, restarts watching and keeps the line and phase, so the
        /// user can retry.
        /// </summary>
        private void ProcessQty(decimal qty)
		{
			bool exit = false;
			try
			{
				_line.PauseWatch();
                // A zero quantity skips the server call but still ends the line like a successful
                // entry.
                if (qty != 0)
                {
                    using (var service = new ServerAccess("изменения количества по строке"))
                    {
                        service.Service.AddQtyToLine(Program.Session.SessionId, _line.Object, qty, true, _inputtedPackage, _operationId);
                    }
                }
			}
			catch (Exception exception)
			{
                Program.Log.Error("Ошибка при обработке кол-ва", exception);
			    if (IxbeNiaOnline.Common.WebService.FaultCodes.IsInvalidSession(exception))
			    {
			        Utilities.Utils.ShowErrorMessage(IxbeNiaOnline.Common.WebService.FaultCodes.InvalidSessionDescription);
			        DialogResult = DialogResult.Abort;
			    }
			    else
			    {
			        exit = true;
                    Utilities.Utils.ShowUnhandledExceptionMessage(exception);
                }
			}
			finally
			{
				if (!exit)
				{
					_line.CancelWatch();
					_line.Dispose();
					_line = null;
					CurrentPhase = _barcodePhase;
				}
				else
				{
					_line.StartWatch();
				}
			}
		}

		/// <summary>
		/// Adds a mark to the selected line with a fresh operation id. Outside group mode the
		/// barcode is cleared, the barcode phase is set, and after success the line is disposed. In
		/// group mode, or after an error, watching restarts and the line stays selected. On error
		/// the phase is unchanged and the mark is cleared.
		/// </summary>
		private void ProcessExciseMark(string exciseMark)
		{
			bool exit = false;
            _operationId = Guid.NewGuid().ToString();
            try
			{
				if (_line != null)
				{
					_line.PauseWatch();

					// The empty-mark check means no server call for empty text. The form still
					// leaves group mode's mark phase in that case, through the condition below.
					if (!string.IsNullOrEmpty(exciseMark))
					{
						using (var service = new ServerAccess("работы с маркой"))
						{
							service.Service.AddSerialNumber(Program.Session.SessionId, _line.Object, exciseMark, _operationId);
						}
					}
				}
				// With group mode on and a non-empty mark, the phase and _barcode stay as they are
				// so the next scan adds another mark to the same line.
				if (!IsScanOfExciseMarkGroup || string.IsNullOrEmpty(exciseMark))
				{
					_barcode = null;
					CurrentPhase = _barcodePhase;
				}
				_exciseMark = null;
			}
			catch (Exception exception)
			{
				exit = true;
				Utilities.Utils.ShowUnhandledExceptionMessage(exception);
				_exciseMark = null;
			}
			finally
			{
				if (_line != null)
				{
					if (!exit && !IsScanOfExciseMarkGroup)
					{
						_line.CancelWatch();
						_line.Dispose();
						_line = null;
					}
					else
					{
						_line.StartWatch();
					}
				}
			}
		}

		private void OnFindNomenclatureHotKeyPressed(object sender, KeyEventArgs e)
		{
			FindNomenclature();
		}

		private void OnFinishDocumentHotKeyPressed(object sender, KeyEventArgs e)
		{
			FinishDocument();
		}

		private void OnInputBarcodeHotKeyPressed(object sender, KeyEventArgs e)
		{
			ProcessInputBarcode();
		}

		/// <summary>
		/// Toggles between the barcode and quantity phases; from any other phase it goes to the
		/// barcode phase.
		/// </summary>
		private void ProcessInputBarcode()
		{
			if (CurrentPhase == _barcodePhase)
			{
				CurrentPhase = _qtyPhase;
			}
			else
			{
				CurrentPhase = _barcodePhase;
			}
		}

		/// <summary>
		/// Plain search with no barcode binding.
		/// </summary>
		private bool FindNomenclature()
		{
            return FindNomenclature(false);
		}

		/// <summary>
		/// Lets the user pick a nomenclature, characteristic and package, optionally binds _barcode
		/// to them, and then selects the matching document line. An Abort result from the picker
		/// sets this form's DialogResult to Abort. Any non-OK result or missing nomenclature
		/// returns false. It returns true once the server calls finish, even when GetLine finds no
		/// line, and returns false after showing any exception.
		/// </summary>
		private bool FindNomenclature(bool newBarcodeAdd)
		{
			try
			{
				NomenclatureDto nomenclature;
				CharacteristicDto characteristic;
				PackageDto package;
				using (var form = new Common.SelectNomenclatureForm())
				{
					var selectFormResult = form.ShowDialog ();
					if (selectFormResult == DialogResult.Abort)
					{
						DialogResult = DialogResult.Abort;
					}
					if (selectFormResult != DialogResult.OK)
						return false;
					nomenclature = form.Nomenclature;
					characteristic = form.Characteristic;
					package = form.Package;
					if (nomenclature == null)
						return false;

				    if (newBarcodeAdd)
				    {

				        // The characteristic line appears in the confirmation text only when a
				        // characteristic was chosen.
				        var characteristicText = characteristic == null
				            ? string.Empty
				            : $"Характеристика: {characteristic.Name}\r\n";
				        var text =
				            $"{nomenclature.Name}\r\n{characteristicText}Упаковка: {package.Name}\r\nШтрихкод: {_barcode}";
				        Program.Log.InfoFormat(@"Показ окна подтверждения привязки штрихкода: ""{0}""", text);
				        using (
				            var selectQuestuonForm = new Common.SelectActionForm ("Привязка штрихкода", text,
				                96,
				                new Common.SelectActionForm.ActionButton ("Привязать", true),
				                new Common.SelectActionForm.ActionButton ("Отменить", false)))
				        {
				            // The two buttons carry the values true and false. A non-OK close,
				            // Back, or false all cancel the binding and return false before any
				            // server call.
				            if (selectQuestuonForm.ShowDialog () != DialogResult.OK ||
				                selectQuestuonForm.SelectionResult == Common.SelectActionForm.BackAction ||
				                !(bool) selectQuestuonForm.SelectionResult)
				            {
				                Program.Log.InfoFormat ("Привязка ШК отменена, выход из окна выбора номенклатуры");
				                return false;
				            }
				            Program.Log.InfoFormat ("Привязка ШК произведена, продолжение работы с номенклатурой");
				        }
				    }
				}
				

				using (var service = new ServerAccess("добавления строки по номенклатуре"))
				{
					var barcodeText = string.Empty;
				    if (newBarcodeAdd)
				    {
				        // AddBarcode runs before GetLine, so the new barcode text is available to
				        // put into the barcode box.
				        var barcode = service.Service.AddBarcode(Program.Session.SessionId, _barcode, nomenclature, characteristic, package);
				        barcodeText = barcode.BarcodeText;
				    }
					var lineInformation = service.Service.GetLine(Program.Session.SessionId, nomenclature, characteristic, package);
					if (lineInformation != null)
					{
						// The barcode box shows the newly bound barcode first. Otherwise it shows
						// the barcode returned with the line, and otherwise it is emptied.
						if (!string.IsNullOrEmpty(barcodeText))
						{
							BarcodeTextBox.Text = barcodeText;
						}
						else if (lineInformation.Barcode != null)
						{
							BarcodeTextBox.Text = lineInformation.Barcode.BarcodeText;
						}
						else
						{
							BarcodeTextBox.Text = string.Empty;
						}

						// The package chosen in the picker, not the line's package, goes to the
						// selection with the normal phase switch.
						AfterLineSelection(lineInformation.Line, lineInformation.Barcode, package);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
			    Utilities.Utils.ShowUnhandledExceptionMessage(ex);
				return false;
			}
		}

        /// <summary>
        /// Shows discrepancies for the document. An Abort result from that form is passed on to
        /// this form's DialogResult.
        /// </summary>
        private void ProcessDiscrepancies()
        {
            using (var form = new Common.DiffLinesForm(_document))
            {
                var formResult = form.ShowDialog();
                if (formResult == DialogResult.Abort)
                {
                    DialogResult = DialogResult.Abort;
                }
            }
        }

	    /// <summary>
	    /// Asks how to end the document, confirms, sends the choice to the server, and closes the
	    /// form. The dictionary gives both the button captions and the verb that starts the
	    /// confirmation text. Back or cancel in the first menu returns before any server access.
	    /// Declining the confirmation or a failed state check returns without finishing. Errors are
	    /// handled like those in ProcessBarcode.
	    /// </summary>
	    private void FinishDocument()
	    {
            var finishTypeNames = new Dictionary<FinishType, string>();
            finishTypeNames[FinishType.Write] = "Завершить";
            finishTypeNames[FinishType.Hold] = "Отложить";
            finishTypeNames[FinishType.Cancel] = "Отменить";
            FinishType type;
            using (var form = new Common.SelectActionForm(new[]
                {
                    Common.SelectActionForm.ActionButton.GetBackButton(),
                    new Common.SelectActionForm.ActionButton(finishTypeNames[FinishType.Write], FinishType.Write),
                    new Common.SelectActionForm.ActionButton(finishTypeNames[FinishType.Hold], FinishType.Hold),
                    new Common.SelectActionForm.ActionButton(finishTypeNames[FinishType.Cancel], FinishType.Cancel)
                }))
            {
                if (form.ShowDialog() != DialogResult.OK || form.SelectionResult == Common.SelectActionForm.BackAction)
                    return;
                type = (FinishType)form.SelectionResult;
            }

	        try
	        {
                using (var service = new ServerAccess("завершения работы с документом"))
                {
                    // The confirmation reads as verb, "документ", the session's current document
                    // number, "от", and its date formatted with DateShortTimeFormat.
                    var message = string.Format(@"{0} документ {1} от {2}?",
                                                finishTypeNames[type],
                                                Program.Session.CurrentDocument.Number,
                                                Program.Session.CurrentDocument.Date.ToString(Consts.DateShortTimeFormat));
                    // The state check applies only to writing an acceptance or realization
                    // document; holding and cancelling skip it.
                    if (type == FinishType.Write)
                    {
                        if (_document.DocumentType == DocumentType.AlcoholAcceptance ||
                            _document.DocumentType == DocumentType.AlcoholRealization)
                        {
                            DocumentState documentState;
                            bool resultValid;
							service.Service.GetDocumentState(Program.Session.SessionId, out documentState, out resultValid);
                            // If the server reports the result as invalid, the user sees a server
                            // error and the document is not finished.
                            if (!resultValid)
                            {
                                Utilities.Utils.ShowErrorMessage("Серверная ошибка!");
                                return;
                            }

                            // Incomplete or overdelivered lines add a warning prefix to the same
                            // confirmation question; any other state leaves the question
                            // unchanged.
                            switch (documentState)
                            {
                                case DocumentState.IncompleteLines:
                                    message = @"Документ обработан не полностью! " + message;
                                    break;
                                case DocumentState.OverdeliveryLines:
                                    message = @"В документе есть превышение! " + message;
                                    break;
                            }
                        }
                    }

                    var result = Utilities.Utils.ShowQuestionMessage(message);
                    if (result != DialogResult.Yes)
                        return;

	                service.Service.FinishDocument (Program.Session.SessionId, _document, type, true);
                }
                // Close runs after the ServerAccess block has been disposed, and only when
                // FinishDocument returned without an exception.
                Close();
            }
	        catch (Exception exception)
	        {
                Program.Log.Error("Ошибка при обработке нажатия на кнопку завершения", exception);
				if (IxbeNiaOnline.Common.WebService.FaultCodes.IsInvalidSession (exception))
				{
					Utilities.Utils.ShowErrorMessage (IxbeNiaOnline.Common.WebService.FaultCodes.InvalidSessionDescription);
					DialogResult = DialogResult.Abort;
				}
				else
				{
                    Utilities.Utils.ShowUnhandledExceptionMessage(exception);
				}
	        }
	    }

		/// <summary>
		/// Disposes the line wrapper when the form tries to close. It does not touch e.Cancel.
		/// </summary>
		private void OnFormTryClose(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_line != null)
			{
				_line.Dispose();
				_line = null;
			}
		}

		private void OnMenuButtonPressed(object sender, EventArgs e)
		{
			ShowMenu();
		}

		private void OnMenuHotKeyPressed(object sender, KeyEventArgs e)
		{
			ShowMenu();
		}

	    /// <summary>
	    /// The hint for marks-only mode says that non-excise item barcodes, boxes or marks may be
	    /// scanned; otherwise it asks for a bottle or box barcode. Both end with the F1 menu
	    /// reminder.
	    /// </summary>
	    private string CreateBarcodePhaseHintText()
	    {
            return (IsScanOfExciseMarkOnly ? "Считайте ШК неакцизного товара, коробки или марки" : "Считайте ШК бутылки или коробки") + " (F1 - меню)";
	    }

		/// <summary>
		/// Cycles the scan mode from neither flag to group, from group to marks-only, and from
		/// marks-only back to neither. Marks-only is checked first, so if both flags were loaded as
		/// true the result is neither. Both flags are saved to the settings and the barcode hint is
		/// rebuilt. The barcode field's DataMatrix delegates read the new flag directly, so the
		/// change takes effect at once.
		/// </summary>
		private void SwitchScanMode()
		{
			if (IsScanOfExciseMarkOnly)
			{
                IsScanOfExciseMarkGroup = false;
                IsScanOfExciseMarkOnly = false;
			}
			else if (IsScanOfExciseMarkGroup)
			{
                IsScanOfExciseMarkGroup = false;
                IsScanOfExciseMarkOnly = true;
			}
			else
			{
				IsScanOfExciseMarkGroup = true;
                IsScanOfExciseMarkOnly = false;
			}
		    Utilities.Settings.IsScanOfExciseMarkGroup = IsScanOfExciseMarkGroup;
		    Utilities.Settings.IsScanOfExciseMarkOnly = IsScanOfExciseMarkOnly;
		    Utilities.Settings.Save();
		    _barcodePhase.Hint = CreateBarcodePhaseHintText();

		}

		/// <summary>
		/// Flips single-piece entry and saves it. AfterLineSelection uses the new value on the next
		/// selection, and BarcodeLabel shows it the next time Render runs.
		/// </summary>
		private void SwitchEntryType()
		{
		    _isSinglePieceEntry = !_isSinglePieceEntry;
		    Utilities.Settings.IsSinglePieceEntry = _isSinglePieceEntry;
		    Utilities.Settings.Save();
        }

		private void OnSwitchEntryTypeHotKeyPressed(object sender, KeyEventArgs e)
		{
            SwitchEntryType();
		}

		private void OnSwitchScanModeHotKeyPressed(object sender, KeyEventArgs e)
		{
            SwitchScanMode();
		}
	}
}
