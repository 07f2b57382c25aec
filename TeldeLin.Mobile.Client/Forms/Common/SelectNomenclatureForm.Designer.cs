namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    partial class SelectNomenclatureForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.Grid = new BraroLin.UI.Grid.FullRowSelectDataGrid();
            this.TextToSearchLabel = new System.Windows.Forms.Label();
            this.TextToSearchTextBox = new System.Windows.Forms.TextBox();
            this.NomenclatureInfoLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // HintLabel
            // 
            this.HintLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.HintLabel.Location = new System.Drawing.Point(0, 300);
            this.HintLabel.Size = new System.Drawing.Size(240, 17);
            // 
            // TitleLabel
            // 
            this.TitleLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.TitleLabel.Size = new System.Drawing.Size(200, 17);
            this.TitleLabel.Text = "Выбор номенклатуры";
            // 
            // BatteryPicture
            // 
            this.BatteryPicture.BackColor = System.Drawing.Color.FromArgb(192, 192, 192);
            this.BatteryPicture.Location = new System.Drawing.Point(205, 0);
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.UserNameLabel.Location = new System.Drawing.Point(14, 0);
            this.UserNameLabel.Size = new System.Drawing.Size(240, 17);
            // 
            // Grid
            // 
            this.Grid.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
            this.Grid.FixSelection = false;
            this.Grid.Location = new System.Drawing.Point(3, 56);
            this.Grid.Name = "Grid";
            this.Grid.RowHeadersVisible = false;
            this.Grid.Size = new System.Drawing.Size(234, 186);
            this.Grid.TabIndex = 2;
            this.Grid.TabStop = false;
            this.Grid.SelectedRowIndexPropertyChanged += new System.EventHandler<BraroLin.UI.Grid.SelectedRowIndexChangedEventArgs>(this.OnSelectedGridRowChanged);
            // 
            // TextToSearchLabel
            // 
            this.TextToSearchLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.TextToSearchLabel.Location = new System.Drawing.Point(3, 32);
            this.TextToSearchLabel.Name = "TextToSearchLabel";
            this.TextToSearchLabel.Size = new System.Drawing.Size(98, 13);
            this.TextToSearchLabel.Text = "Текст для поиска:";
            // 
            // TextToSearchTextBox
            // 
            this.TextToSearchTextBox.Location = new System.Drawing.Point(107, 27);
            this.TextToSearchTextBox.Name = "TextToSearchTextBox";
            this.TextToSearchTextBox.Size = new System.Drawing.Size(130, 23);
            this.TextToSearchTextBox.TabIndex = 4;
            // 
            // NomenclatureInfoLabel
            // 
            this.NomenclatureInfoLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.NomenclatureInfoLabel.Location = new System.Drawing.Point(3, 249);
            this.NomenclatureInfoLabel.Name = "NomenclatureInfoLabel";
            this.NomenclatureInfoLabel.Size = new System.Drawing.Size(234, 45);
            this.NomenclatureInfoLabel.Text = "ШК и наименование выделенной позиции документа, длинное, в две строки";
            // 
            // SelectNomenclatureForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.NomenclatureInfoLabel);
            this.Controls.Add(this.TextToSearchLabel);
            this.Controls.Add(this.TextToSearchTextBox);
            this.Controls.Add(this.Grid);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SelectNomenclatureForm";
            this.Text = "Выбор номенклатуры";
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            this.Loading += new System.EventHandler(this.OnFormLoading);
            this.Controls.SetChildIndex(this.Grid, 0);
            this.Controls.SetChildIndex(this.TextToSearchTextBox, 0);
            this.Controls.SetChildIndex(this.TextToSearchLabel, 0);
            this.Controls.SetChildIndex(this.UserNameLabel, 0);
            this.Controls.SetChildIndex(this.NomenclatureInfoLabel, 0);
            this.Controls.SetChildIndex(this.HintLabel, 0);
            this.Controls.SetChildIndex(this.TitleLabel, 0);
            this.Controls.SetChildIndex(this.BatteryPicture, 0);
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private BraroLin.UI.Grid.FullRowSelectDataGrid Grid;
        private System.Windows.Forms.Label TextToSearchLabel;
        private System.Windows.Forms.TextBox TextToSearchTextBox;
        private System.Windows.Forms.Label NomenclatureInfoLabel;
    }
}
