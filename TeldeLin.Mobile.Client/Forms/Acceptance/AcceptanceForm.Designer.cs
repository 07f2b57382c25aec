namespace BraroLin.TeldeLin.Mobile.Client.Forms.Acceptance
{
    partial class AcceptanceForm
    {
        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.CharacteristicLabel = new System.Windows.Forms.Label();
            this.FactPlanQtyLabel = new System.Windows.Forms.Label();
            this.PackageLabel = new System.Windows.Forms.Label();
            this.FactPlanQtyHeaderLabel = new System.Windows.Forms.Label();
            this.PackageHeaderLabel = new System.Windows.Forms.Label();
            this.CharacteristicHeaderLabel = new System.Windows.Forms.Label();
            this.NomenclatureNameLabel = new System.Windows.Forms.Label();
            this.QtyLabel = new System.Windows.Forms.Label();
            this.BarcodeLabel = new System.Windows.Forms.Label();
            this.QtyTextBox = new System.Windows.Forms.TextBox();
            this.BarcodeTextBox = new System.Windows.Forms.TextBox();
            this.MenuButton = new System.Windows.Forms.Button();
            this.BarcodeHeaderLabel = new System.Windows.Forms.Label();
            this.BarcodeInfoLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // HintLabel
            // 
            this.HintLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.HintLabel.Location = new System.Drawing.Point(0, 303);
            this.HintLabel.Size = new System.Drawing.Size(240, 17);
            // 
            // TitleLabel
            // 
            this.TitleLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.TitleLabel.Size = new System.Drawing.Size(205, 17);
            this.TitleLabel.Text = "Приёмка";
            // 
            // BatteryPicture
            // 
            this.BatteryPicture.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.BatteryPicture.Location = new System.Drawing.Point(205, 0);
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.UserNameLabel.Size = new System.Drawing.Size(240, 17);
            // 
            // CharacteristicLabel
            // 
            this.CharacteristicLabel.Location = new System.Drawing.Point(125, 185);
            this.CharacteristicLabel.Name = "CharacteristicLabel";
            this.CharacteristicLabel.Size = new System.Drawing.Size(86, 19);
            this.CharacteristicLabel.Text = "норм";
            // 
            // FactPlanQtyLabel
            // 
            this.FactPlanQtyLabel.Location = new System.Drawing.Point(125, 223);
            this.FactPlanQtyLabel.Name = "FactPlanQtyLabel";
            this.FactPlanQtyLabel.Size = new System.Drawing.Size(86, 19);
            this.FactPlanQtyLabel.Text = "0 / 2 ";
            // 
            // PackageLabel
            // 
            this.PackageLabel.Location = new System.Drawing.Point(125, 204);
            this.PackageLabel.Name = "PackageLabel";
            this.PackageLabel.Size = new System.Drawing.Size(86, 19);
            this.PackageLabel.Text = "ящик";
            // 
            // FactPlanQtyHeaderLabel
            // 
            this.FactPlanQtyHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.FactPlanQtyHeaderLabel.Location = new System.Drawing.Point(3, 223);
            this.FactPlanQtyHeaderLabel.Name = "FactPlanQtyHeaderLabel";
            this.FactPlanQtyHeaderLabel.Size = new System.Drawing.Size(102, 19);
            this.FactPlanQtyHeaderLabel.Text = "Факт / План:";
            // 
            // PackageHeaderLabel
            // 
            this.PackageHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.PackageHeaderLabel.Location = new System.Drawing.Point(3, 204);
            this.PackageHeaderLabel.Name = "PackageHeaderLabel";
            this.PackageHeaderLabel.Size = new System.Drawing.Size(86, 19);
            this.PackageHeaderLabel.Text = "Упаковка:";
            // 
            // CharacteristicHeaderLabel
            // 
            this.CharacteristicHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.CharacteristicHeaderLabel.Location = new System.Drawing.Point(3, 185);
            this.CharacteristicHeaderLabel.Name = "CharacteristicHeaderLabel";
            this.CharacteristicHeaderLabel.Size = new System.Drawing.Size(86, 19);
            this.CharacteristicHeaderLabel.Text = "Хар-ка:";
            // 
            // NomenclatureNameLabel
            // 
            this.NomenclatureNameLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.NomenclatureNameLabel.Location = new System.Drawing.Point(3, 115);
            this.NomenclatureNameLabel.Name = "NomenclatureNameLabel";
            this.NomenclatureNameLabel.Size = new System.Drawing.Size(234, 52);
            this.NomenclatureNameLabel.Text = "Наименование";
            this.NomenclatureNameLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // QtyLabel
            // 
            this.QtyLabel.Location = new System.Drawing.Point(3, 89);
            this.QtyLabel.Name = "QtyLabel";
            this.QtyLabel.Size = new System.Drawing.Size(65, 15);
            this.QtyLabel.Text = "Кол-во:";
            // 
            // BarcodeLabel
            // 
            this.BarcodeLabel.Location = new System.Drawing.Point(3, 60);
            this.BarcodeLabel.Name = "BarcodeLabel";
            this.BarcodeLabel.Size = new System.Drawing.Size(86, 15);
            this.BarcodeLabel.Text = "Штрихкод:";
            // 
            // QtyTextBox
            // 
            this.QtyTextBox.Location = new System.Drawing.Point(95, 89);
            this.QtyTextBox.Name = "QtyTextBox";
            this.QtyTextBox.Size = new System.Drawing.Size(142, 23);
            this.QtyTextBox.TabIndex = 1;
            // 
            // BarcodeTextBox
            // 
            this.BarcodeTextBox.Location = new System.Drawing.Point(95, 60);
            this.BarcodeTextBox.Name = "BarcodeTextBox";
            this.BarcodeTextBox.Size = new System.Drawing.Size(142, 23);
            this.BarcodeTextBox.TabIndex = 0;
            // 
            // MenuButton
            // 
            this.MenuButton.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.MenuButton.Location = new System.Drawing.Point(3, 268);
            this.MenuButton.Name = "MenuButton";
            this.MenuButton.Size = new System.Drawing.Size(234, 32);
            this.MenuButton.TabIndex = 2;
            this.MenuButton.Text = "Меню (F1)";
            // 
            // BarcodeHeaderLabel
            // 
            this.BarcodeHeaderLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.BarcodeHeaderLabel.Location = new System.Drawing.Point(3, 162);
            this.BarcodeHeaderLabel.Name = "BarcodeHeaderLabel";
            this.BarcodeHeaderLabel.Size = new System.Drawing.Size(100, 20);
            this.BarcodeHeaderLabel.Text = "Штрихкод:";
            // 
            // BarcodeInfoLabel
            // 
            this.BarcodeInfoLabel.Location = new System.Drawing.Point(125, 162);
            this.BarcodeInfoLabel.Name = "BarcodeInfoLabel";
            this.BarcodeInfoLabel.Size = new System.Drawing.Size(100, 20);
            this.BarcodeInfoLabel.Text = "2100012345678";
            //
            // AcceptanceForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.BarcodeInfoLabel);
            this.Controls.Add(this.BarcodeHeaderLabel);
            this.Controls.Add(this.MenuButton);
            this.Controls.Add(this.CharacteristicLabel);
            this.Controls.Add(this.FactPlanQtyLabel);
            this.Controls.Add(this.PackageLabel);
            this.Controls.Add(this.FactPlanQtyHeaderLabel);
            this.Controls.Add(this.PackageHeaderLabel);
            this.Controls.Add(this.CharacteristicHeaderLabel);
            this.Controls.Add(this.NomenclatureNameLabel);
            this.Controls.Add(this.QtyLabel);
            this.Controls.Add(this.BarcodeLabel);
            this.Controls.Add(this.QtyTextBox);
            this.Controls.Add(this.BarcodeTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "AcceptanceForm";
            this.Text = "Приёмка";
            this.TryClose += new System.ComponentModel.CancelEventHandler(this.OnFormTryClose);
            this.Loading += new System.EventHandler(this.OnFormLoading);
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            this.Controls.SetChildIndex(this.HintLabel, 0);
            this.Controls.SetChildIndex(this.TitleLabel, 0);
            this.Controls.SetChildIndex(this.BatteryPicture, 0);
            this.Controls.SetChildIndex(this.UserNameLabel, 0);
            this.Controls.SetChildIndex(this.BarcodeTextBox, 0);
            this.Controls.SetChildIndex(this.QtyTextBox, 0);
            this.Controls.SetChildIndex(this.BarcodeLabel, 0);
            this.Controls.SetChildIndex(this.QtyLabel, 0);
            this.Controls.SetChildIndex(this.NomenclatureNameLabel, 0);
            this.Controls.SetChildIndex(this.CharacteristicHeaderLabel, 0);
            this.Controls.SetChildIndex(this.PackageHeaderLabel, 0);
            this.Controls.SetChildIndex(this.FactPlanQtyHeaderLabel, 0);
            this.Controls.SetChildIndex(this.PackageLabel, 0);
            this.Controls.SetChildIndex(this.FactPlanQtyLabel, 0);
            this.Controls.SetChildIndex(this.CharacteristicLabel, 0);
            this.Controls.SetChildIndex(this.MenuButton, 0);
            this.Controls.SetChildIndex(this.BarcodeHeaderLabel, 0);
            this.Controls.SetChildIndex(this.BarcodeInfoLabel, 0);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
