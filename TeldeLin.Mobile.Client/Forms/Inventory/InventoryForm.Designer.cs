using System.Windows.Forms;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Inventory
{
    public partial class InventoryForm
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

        private void InitializeComponent()
        {
            this.BarcodeLabel = new System.Windows.Forms.Label();
            this.BarcodeTextBox = new System.Windows.Forms.TextBox();
            this.NomenclatureNameLabel = new System.Windows.Forms.Label();
            this.QtyTextBox = new System.Windows.Forms.TextBox();
            this.QtyLabel = new System.Windows.Forms.Label();
            this.CharacteristicHeaderLabel = new System.Windows.Forms.Label();
            this.PackageHeaderLabel = new System.Windows.Forms.Label();
            this.PackageLabel = new System.Windows.Forms.Label();
            this.CharacteristicLabel = new System.Windows.Forms.Label();
            this.MenuButton = new System.Windows.Forms.Button();
            this.FactPlanQtyLabel = new System.Windows.Forms.Label();
            this.FactPlanQtyHeaderLabel = new System.Windows.Forms.Label();
            this.BarcodeInfoLabel = new System.Windows.Forms.Label();
            this.BarcodeHeaderLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // HintLabel
            // 
            this.HintLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.HintLabel.Location = new System.Drawing.Point(0, 301);
            this.HintLabel.Size = new System.Drawing.Size(240, 17);
            // 
            // TitleLabel
            // 
            this.TitleLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.TitleLabel.Size = new System.Drawing.Size(198, 17);
            this.TitleLabel.Text = "Инвентаризация Online";
            // 
            // BatteryPicture
            // 
            this.BatteryPicture.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.BatteryPicture.Location = new System.Drawing.Point(204, 0);
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.UserNameLabel.Size = new System.Drawing.Size(240, 17);
            // 
            // BarcodeLabel
            // 
            this.BarcodeLabel.Location = new System.Drawing.Point(3, 41);
            this.BarcodeLabel.Name = "BarcodeLabel";
            this.BarcodeLabel.Size = new System.Drawing.Size(86, 15);
            this.BarcodeLabel.Text = "Штрихкод:";
            // 
            // BarcodeTextBox
            // 
            this.BarcodeTextBox.Location = new System.Drawing.Point(95, 41);
            this.BarcodeTextBox.Name = "BarcodeTextBox";
            this.BarcodeTextBox.Size = new System.Drawing.Size(142, 23);
            this.BarcodeTextBox.TabIndex = 0;
            // 
            // NomenclatureNameLabel
            // 
            this.NomenclatureNameLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.NomenclatureNameLabel.Location = new System.Drawing.Point(3, 96);
            this.NomenclatureNameLabel.Name = "NomenclatureNameLabel";
            this.NomenclatureNameLabel.Size = new System.Drawing.Size(234, 48);
            this.NomenclatureNameLabel.Text = "Наименование";
            this.NomenclatureNameLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // QtyTextBox
            // 
            this.QtyTextBox.Location = new System.Drawing.Point(95, 70);
            this.QtyTextBox.Name = "QtyTextBox";
            this.QtyTextBox.Size = new System.Drawing.Size(142, 23);
            this.QtyTextBox.TabIndex = 1;
            // 
            // QtyLabel
            // 
            this.QtyLabel.Location = new System.Drawing.Point(3, 70);
            this.QtyLabel.Name = "QtyLabel";
            this.QtyLabel.Size = new System.Drawing.Size(65, 15);
            this.QtyLabel.Text = "Кол-во:";
            // 
            // CharacteristicHeaderLabel
            // 
            this.CharacteristicHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.CharacteristicHeaderLabel.Location = new System.Drawing.Point(3, 166);
            this.CharacteristicHeaderLabel.Name = "CharacteristicHeaderLabel";
            this.CharacteristicHeaderLabel.Size = new System.Drawing.Size(86, 19);
            this.CharacteristicHeaderLabel.Text = "Хар-ка:";
            // 
            // PackageHeaderLabel
            // 
            this.PackageHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.PackageHeaderLabel.Location = new System.Drawing.Point(3, 185);
            this.PackageHeaderLabel.Name = "PackageHeaderLabel";
            this.PackageHeaderLabel.Size = new System.Drawing.Size(86, 19);
            this.PackageHeaderLabel.Text = "Упаковка:";
            // 
            // PackageLabel
            // 
            this.PackageLabel.Location = new System.Drawing.Point(125, 185);
            this.PackageLabel.Name = "PackageLabel";
            this.PackageLabel.Size = new System.Drawing.Size(86, 19);
            this.PackageLabel.Text = "ящик";
            // 
            // CharacteristicLabel
            // 
            this.CharacteristicLabel.Location = new System.Drawing.Point(125, 166);
            this.CharacteristicLabel.Name = "CharacteristicLabel";
            this.CharacteristicLabel.Size = new System.Drawing.Size(86, 19);
            this.CharacteristicLabel.Text = "норм";
            // 
            // MenuButton
            // 
            this.MenuButton.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.MenuButton.Location = new System.Drawing.Point(3, 261);
            this.MenuButton.Name = "MenuButton";
            this.MenuButton.Size = new System.Drawing.Size(234, 32);
            this.MenuButton.TabIndex = 2;
            this.MenuButton.Text = "Меню (F1)";
            // 
            // FactPlanQtyLabel
            // 
            this.FactPlanQtyLabel.Location = new System.Drawing.Point(125, 204);
            this.FactPlanQtyLabel.Name = "FactPlanQtyLabel";
            this.FactPlanQtyLabel.Size = new System.Drawing.Size(86, 19);
            this.FactPlanQtyLabel.Text = "0 / 2 ";
            // 
            // FactPlanQtyHeaderLabel
            // 
            this.FactPlanQtyHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.FactPlanQtyHeaderLabel.Location = new System.Drawing.Point(3, 204);
            this.FactPlanQtyHeaderLabel.Name = "FactPlanQtyHeaderLabel";
            this.FactPlanQtyHeaderLabel.Size = new System.Drawing.Size(102, 19);
            this.FactPlanQtyHeaderLabel.Text = "Факт / План:";
            // 
            // BarcodeInfoLabel
            // 
            this.BarcodeInfoLabel.Location = new System.Drawing.Point(125, 147);
            this.BarcodeInfoLabel.Name = "BarcodeInfoLabel";
            this.BarcodeInfoLabel.Size = new System.Drawing.Size(100, 20);
            this.BarcodeInfoLabel.Text = "2100012345678";
            // 
            // BarcodeHeaderLabel
            // 
            this.BarcodeHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.BarcodeHeaderLabel.Location = new System.Drawing.Point(3, 147);
            this.BarcodeHeaderLabel.Name = "BarcodeHeaderLabel";
            this.BarcodeHeaderLabel.Size = new System.Drawing.Size(100, 20);
            this.BarcodeHeaderLabel.Text = "Штрихкод:";
            // 
            // InventoryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.BarcodeInfoLabel);
            this.Controls.Add(this.BarcodeHeaderLabel);
            this.Controls.Add(this.FactPlanQtyLabel);
            this.Controls.Add(this.FactPlanQtyHeaderLabel);
            this.Controls.Add(this.MenuButton);
            this.Controls.Add(this.CharacteristicLabel);
            this.Controls.Add(this.PackageLabel);
            this.Controls.Add(this.PackageHeaderLabel);
            this.Controls.Add(this.CharacteristicHeaderLabel);
            this.Controls.Add(this.NomenclatureNameLabel);
            this.Controls.Add(this.QtyLabel);
            this.Controls.Add(this.BarcodeLabel);
            this.Controls.Add(this.QtyTextBox);
            this.Controls.Add(this.BarcodeTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "InventoryForm";
            this.Text = "Инвентаризация Online";
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            this.TryClose += new System.ComponentModel.CancelEventHandler(OnFormTryClose);
            this.Loading += new System.EventHandler(OnFormLoading);
            this.Controls.SetChildIndex(this.BarcodeTextBox, 0);
            this.Controls.SetChildIndex(this.QtyTextBox, 0);
            this.Controls.SetChildIndex(this.BarcodeLabel, 0);
            this.Controls.SetChildIndex(this.QtyLabel, 0);
            this.Controls.SetChildIndex(this.NomenclatureNameLabel, 0);
            this.Controls.SetChildIndex(this.CharacteristicHeaderLabel, 0);
            this.Controls.SetChildIndex(this.PackageHeaderLabel, 0);
            this.Controls.SetChildIndex(this.PackageLabel, 0);
            this.Controls.SetChildIndex(this.CharacteristicLabel, 0);
            this.Controls.SetChildIndex(this.MenuButton, 0);
            this.Controls.SetChildIndex(this.UserNameLabel, 0);
            this.Controls.SetChildIndex(this.HintLabel, 0);
            this.Controls.SetChildIndex(this.TitleLabel, 0);
            this.Controls.SetChildIndex(this.BatteryPicture, 0);
            this.Controls.SetChildIndex(this.FactPlanQtyHeaderLabel, 0);
            this.Controls.SetChildIndex(this.FactPlanQtyLabel, 0);
            this.Controls.SetChildIndex(this.BarcodeHeaderLabel, 0);
            this.Controls.SetChildIndex(this.BarcodeInfoLabel, 0);
            this.ResumeLayout(false);
        }

        private Label BarcodeLabel;
        private TextBox BarcodeTextBox;
        private Label NomenclatureNameLabel;
        private TextBox QtyTextBox;
        private Label QtyLabel;
        private Label CharacteristicHeaderLabel;
        private Label PackageHeaderLabel;
        private Label PackageLabel;
        private Label CharacteristicLabel;
        private Button MenuButton;
        private Label FactPlanQtyLabel;
        private Label FactPlanQtyHeaderLabel;
        private Label BarcodeInfoLabel;
        private Label BarcodeHeaderLabel;
    }
}
