/*
 * Shows one item from a list at a time, full screen, with its picture, name and vendor code, and
 * lets the user page through the list with the arrow keys and close with Enter or Escape. The
 * constructor sets the starting index, creates the designer controls, places them in the grid
 * layout and registers six hot keys, all tied to one phase that is made current last. The list and
 * _currentIndex are the shared state. The arrow handlers move the index and reload the picture
 * from the server, while Render reads the same index to fill the title and labels and to choose
 * whether the picture is visible. SelectedNomenclature exposes the item at the current index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using BraroLin.Common.Translation;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using BraroLin.TeldeLin.Mobile.Client.WebService;
using HotKey = BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls.HotKey;
using System.Windows.Forms;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    public class NomenclaturePreviewForm : ApplicationForm
    {
        private HotKey _prevLeftHotKey;
        private HotKey _prevUpHotKey;
        private HotKey _nextRightHotKey;
        private HotKey _nextDownHotKey;
        private HotKey _okHotKey;
        private HotKey _cancelHotKey;
        /// <summary>
        /// The hint text has two lines, which is why AllocateControls gives the hint row the
        /// double-line height.
        /// </summary>
        private readonly Phase _phase = new Phase(@"Phase", TranslationTools.Translate("(Enter/Esc) - Подтв./Отмена\n(Стрелки) - Следующ./Предыдущ."));

        /// <summary>
        /// Held by reference, as passed in; the arrow handlers wrap the index within this list's
        /// Count.
        /// </summary>
        private readonly List<NomenclatureDto> _nomenclatures;
        /// <summary>
        /// Position of the shown item. It starts at the passed-in item's position, or at 0, and
        /// only the arrow handlers change it.
        /// </summary>
        private int _currentIndex;

        public NomenclatureDto SelectedNomenclature
        {
            get
            {
                // Returns null for a null or empty list instead of indexing, which lets LoadImage
                // return early.
                return _nomenclatures == null || !_nomenclatures.Any()
                    ? null
                    : _nomenclatures[_currentIndex];
            }
        }

        private PictureBox NomenclaturePicture;
        private Label NoImageLabel;
        private Label VendorLabel;
        private Label VendorHeaderLabel;
        private Label NomenclatureNameLabel;
        private IContainer components;

        public NomenclaturePreviewForm(List<NomenclatureDto> nomenclatures, NomenclatureDto selectedNomenclature)
        {
            _nomenclatures = nomenclatures;
            // An item that is not found gives -1, which falls back to the first item.
            _currentIndex = _nomenclatures.IndexOf(selectedNomenclature);
            if (_currentIndex < 0)
            {
                _currentIndex = 0;
            }
            
            // Must run before AllocateControls, which uses the controls created here and reads
            // NomenclatureNameLabel.Height (30 in the designer) as the name row's height.
            InitializeComponent();

            WindowState = FormWindowState.Maximized;

            AllocateControls();
            InitializeBusinessControls();
            CurrentPhase = _phase;
        }

        private void AllocateControls()
        {
            // Row 0 stretches to take whatever height the name and vendor rows leave, so the
            // picture area grows with the screen.
            ContentLayout.Rows.Add(SizeMode.Stretch, 1);
            ContentLayout.Rows.Add(SizeMode.Exact, NomenclatureNameLabel.Height);
            ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.LabelHeight);
            HintRow.Height.Mode = SizeMode.Exact;
            HintRow.Height.Value = GridLayout.Sizes.DoubleLineHintHeight;

            ContentLayout.Cols.Add(SizeMode.Auto, 0);
            ContentLayout.Cols.Add(SizeMode.Stretch, 1);

            // The no-image label and the picture get the same cell placement, and Render shows
            // exactly one of them. The label keeps its own height and is centred vertically.
            ContentLayout.Content.Add(new ControlWrapper(NoImageLabel, 0, 0, 1, 2) { HeightMode = SizeMode.Auto, VerticalAlignment = VerticalAlignment.Center });
            ContentLayout.Content.Add(new ControlWrapper(NomenclaturePicture, 0, 0, 1, 2));
            ContentLayout.Content.Add(new ControlWrapper(NomenclatureNameLabel, 1, 0, 1, 2));

            // Column 0 sizes to the header text, and the stretch column 1 gets the rest for the
            // vendor code.
            ContentLayout.Content.Add(new ControlWrapper(VendorHeaderLabel, 2, 0) { WidthMode = SizeMode.Auto, HeightMode = SizeMode.Auto });
            ContentLayout.Content.Add(new ControlWrapper(VendorLabel, 2, 1));

            MainLayout.AllocateContent();
        }

        /// <summary>
        /// Left and Up share the previous handler, and Right and Down share the next handler. Each
        /// key lists _phase as its only available phase, and the constructor makes that phase
        /// current after this call.
        /// </summary>
        private void InitializeBusinessControls()
        {
            _prevLeftHotKey = new HotKey("PrevLeftHotKey")
                {
                    Combination = Keys.Left
                };
            _prevLeftHotKey.AvailablePhases.Add(_phase);
            _prevLeftHotKey.Pressed += OnPrevHotKeyPressed;
            BusinessControls.Add(_prevLeftHotKey);

            _prevUpHotKey = new HotKey("PrevUpHotKey")
            {
                Combination = Keys.Up
            };
            _prevUpHotKey.AvailablePhases.Add(_phase);
            _prevUpHotKey.Pressed += OnPrevHotKeyPressed;
            BusinessControls.Add(_prevUpHotKey);

            _nextRightHotKey = new HotKey("NextHotKey")
                {
                    Combination = Keys.Right
                };
            _nextRightHotKey.AvailablePhases.Add(_phase);
            _nextRightHotKey.Pressed += OnNextHotKeyPressed;
            BusinessControls.Add(_nextRightHotKey);

            _nextDownHotKey = new HotKey("NextDownHotKey")
                {
                    Combination = Keys.Down
                };
            _nextDownHotKey.AvailablePhases.Add(_phase);
            _nextDownHotKey.Pressed += OnNextHotKeyPressed;
            BusinessControls.Add(_nextDownHotKey);

            _okHotKey = new HotKey("OkButton")
                {
                    Combination = Keys.Enter
                };
            _okHotKey.AvailablePhases.Add(_phase);
            _okHotKey.Pressed += OnOkHotKeyPressed;
            BusinessControls.Add(_okHotKey);

            _cancelHotKey = new HotKey("CancelHotKey")
                {
                    Combination = Keys.Escape
                };
            _cancelHotKey.AvailablePhases.Add(_phase);
            _cancelHotKey.Pressed += OnCancelHotKeyPressed;
            BusinessControls.Add(_cancelHotKey);
        }

        public override void Render()
        {
            base.Render();

            // Shows a one-based position: index 2 in a list of 5 gives "Просмотр (3/5)".
            TitleControl.Text = string.Format("Просмотр ({0}/{1})", _currentIndex + 1, _nomenclatures.Count);
            NomenclatureNameLabel.Text = SelectedNomenclature.Name;
            VendorLabel.Text = SelectedNomenclature.VendorCode;

            // Visibility follows whatever LoadImage last stored, so a missing picture shows the
            // no-image text instead.
            if (NomenclaturePicture.Image == null)
            {
                NomenclaturePicture.Visible = false;
                NoImageLabel.Visible = true;
            }
            else
            {
                NomenclaturePicture.Visible = true;
                NoImageLabel.Visible = false;
            }
        }

        private void OnFormLoading(object sender, EventArgs e)
        {
            LoadImage();
        }

        private void LoadImage()
        {
            if (SelectedNomenclature == null)
            {
                return;
            }

            using (var sa = new ServerAccess(@"запроса изображения номенклатуры"))
            {
                // Requests the small size of the item at the current index, passing the program's
                // session id.
                var pNomenclaturePicture = sa.Service.GetNomenclaturePicture(Program.Session.SessionId,
                                                                             SelectedNomenclature,
                                                                             PictureSize.Small, true);

                // A null or zero-length byte array clears the image, and Render turns that into
                // the no-image label.
                if (pNomenclaturePicture == null || !pNomenclaturePicture.Any())
                {
                    NomenclaturePicture.Image = null;
                }
                else
                {
                    using (var stream = new MemoryStream(pNomenclaturePicture))
                    {
                        NomenclaturePicture.Image = new Bitmap(stream);
                    }
                }
            }
        }

        /// <summary>
        /// Steps back with wrap-around: in a list of 5, index 0 becomes -1 and then 4. Only the
        /// image is reloaded here; the title and labels are set in Render.
        /// </summary>
        private void OnPrevHotKeyPressed(object sender, KeyEventArgs e)
        {
            _currentIndex--;

            if (_currentIndex < 0)
            {
                _currentIndex = _nomenclatures.Count - 1;
            }

            LoadImage();
        }

        /// <summary>
        /// Steps forward with wrap-around: in a list of 5, index 4 becomes 5, which equals Count,
        /// so it becomes 0.
        /// </summary>
        private void OnNextHotKeyPressed(object sender, KeyEventArgs e)
        {
            _currentIndex++;

            if (_currentIndex == _nomenclatures.Count)
            {
                _currentIndex = 0;
            }

            LoadImage();
        }

        /// <summary>
        /// Enter sets OK; SelectedNomenclature then reports the item at the index navigation left.
        /// </summary>
        private void OnOkHotKeyPressed(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void OnCancelHotKeyPressed(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The name and vendor-code texts set here are replaced by Render. The Loading subscription
        /// at the end is what triggers the first LoadImage.
        /// </summary>
        private void InitializeComponent()
        {
            NomenclaturePicture = new System.Windows.Forms.PictureBox();
            NoImageLabel = new System.Windows.Forms.Label();
            VendorLabel = new System.Windows.Forms.Label();
            VendorHeaderLabel = new System.Windows.Forms.Label();
            NomenclatureNameLabel = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // NomenclaturePicture
            // 
            NomenclaturePicture.Location = new System.Drawing.Point(3, 3);
            NomenclaturePicture.Name = "NomenclaturePicture";
            NomenclaturePicture.Size = new System.Drawing.Size(234, 257);
            NomenclaturePicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // NoImageLabel
            // 
            NoImageLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            NoImageLabel.Location = new System.Drawing.Point(3, 125);
            NoImageLabel.Name = "NoImageLabel";
            NoImageLabel.Size = new System.Drawing.Size(234, 25);
            NoImageLabel.Text = "Изображение отсутствует";
            NoImageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // VendorLabel
            // 
            VendorLabel.Location = new System.Drawing.Point(104, 293);
            VendorLabel.Name = "VendorLabel";
            VendorLabel.Size = new System.Drawing.Size(136, 17);
            VendorLabel.Text = "1 / 10";
            // 
            // VendorHeaderLabel
            // 
            VendorHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            VendorHeaderLabel.Location = new System.Drawing.Point(6, 293);
            VendorHeaderLabel.Name = "VendorHeaderLabel";
            VendorHeaderLabel.Size = new System.Drawing.Size(92, 17);
            VendorHeaderLabel.Text = "Артикул:";
            // 
            // NomenclatureNameLabel
            // 
            NomenclatureNameLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            NomenclatureNameLabel.Location = new System.Drawing.Point(6, 263);
            NomenclatureNameLabel.Name = "NomenclatureNameLabel";
            NomenclatureNameLabel.Size = new System.Drawing.Size(234, 30);
            NomenclatureNameLabel.Text = "Наименование выделенной позиции документа, длинное, в две строки";
            // 
            // NomenclaturePreviewForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(240, 320);
            ControlBox = false;
            Controls.Add(NomenclatureNameLabel);
            Controls.Add(NoImageLabel);
            Controls.Add(NomenclaturePicture);
            Controls.Add(VendorHeaderLabel);
            Controls.Add(VendorLabel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "NomenclaturePreviewForm";
            Text = "Просмотр";
            Loading += OnFormLoading;
            ResumeLayout(false);
        }
    }
}
