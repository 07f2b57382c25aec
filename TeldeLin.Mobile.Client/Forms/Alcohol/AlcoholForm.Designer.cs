using System;
using System.Windows.Forms;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Alcohol
{
    partial class AlcoholForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        System.Windows.Forms.Label ManufacturerLabel;
        System.Windows.Forms.Label FactPlanQtyLabel;
        System.Windows.Forms.Label AlcoholCodesLabel;
        System.Windows.Forms.Label FactPlanQtyHeaderLabel;
        System.Windows.Forms.Label AlcoholCodesHeaderLabel;
        System.Windows.Forms.Label ManufacturerHeaderLabel;
        System.Windows.Forms.Label NomenclatureNameLabel;
        System.Windows.Forms.Label QtyLabel;
        System.Windows.Forms.Label BarcodeLabel;
        System.Windows.Forms.TextBox QtyTextBox;
        System.Windows.Forms.TextBox BarcodeTextBox;
        private Button MenuButton;
        private System.Windows.Forms.Label MarkLabel;
        private System.Windows.Forms.TextBox MarkTextBox;
        private System.Windows.Forms.Label AlcoholProofLabel;
        private System.Windows.Forms.Label AlcoholProofHeaderLabel;
        private System.Windows.Forms.Label AlcoholVolumeLabel;
        private System.Windows.Forms.Label AlcoholVolumeHeaderLabel;
        private System.Windows.Forms.Label AlcoholTypeLabel;
        private System.Windows.Forms.Label AlcoholTypeHeaderLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.ManufacturerLabel = new System.Windows.Forms.Label();
			this.FactPlanQtyLabel = new System.Windows.Forms.Label();
			this.AlcoholCodesLabel = new System.Windows.Forms.Label();
			this.FactPlanQtyHeaderLabel = new System.Windows.Forms.Label();
			this.AlcoholCodesHeaderLabel = new System.Windows.Forms.Label();
			this.ManufacturerHeaderLabel = new System.Windows.Forms.Label();
			this.NomenclatureNameLabel = new System.Windows.Forms.Label();
			this.QtyLabel = new System.Windows.Forms.Label();
			this.BarcodeLabel = new System.Windows.Forms.Label();
			this.QtyTextBox = new System.Windows.Forms.TextBox();
			this.BarcodeTextBox = new System.Windows.Forms.TextBox();
			this.MenuButton = new System.Windows.Forms.Button();
			this.MarkLabel = new System.Windows.Forms.Label();
			this.MarkTextBox = new System.Windows.Forms.TextBox();
			this.AlcoholProofLabel = new System.Windows.Forms.Label();
			this.AlcoholProofHeaderLabel = new System.Windows.Forms.Label();
			this.AlcoholVolumeLabel = new System.Windows.Forms.Label();
			this.AlcoholVolumeHeaderLabel = new System.Windows.Forms.Label();
			this.AlcoholTypeLabel = new System.Windows.Forms.Label();
			this.AlcoholTypeHeaderLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// HintLabel
			// 
			this.HintLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.HintLabel.Location = new System.Drawing.Point(0, 343);
			this.HintLabel.Size = new System.Drawing.Size(240, 17);
			// 
			// TitleLabel
			// 
			this.TitleLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.TitleLabel.Size = new System.Drawing.Size(205, 17);
			this.TitleLabel.Text = "Реализация";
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
			// ManufacturerLabel
			// 
			this.ManufacturerLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.ManufacturerLabel.Location = new System.Drawing.Point(125, 185);
			this.ManufacturerLabel.Name = "ManufacturerLabel";
			this.ManufacturerLabel.Size = new System.Drawing.Size(86, 19);
			this.ManufacturerLabel.Text = "Кристалл";
			// 
			// FactPlanQtyLabel
			// 
			this.FactPlanQtyLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.FactPlanQtyLabel.Location = new System.Drawing.Point(125, 286);
			this.FactPlanQtyLabel.Name = "FactPlanQtyLabel";
			this.FactPlanQtyLabel.Size = new System.Drawing.Size(86, 19);
			this.FactPlanQtyLabel.Text = "0 / 2 ";
			// 
			// AlcoholCodesLabel
			// 
			this.AlcoholCodesLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.AlcoholCodesLabel.Location = new System.Drawing.Point(125, 204);
			this.AlcoholCodesLabel.Name = "AlcoholCodesLabel";
			this.AlcoholCodesLabel.Size = new System.Drawing.Size(86, 19);
			this.AlcoholCodesLabel.Text = "12345";
			// 
			// FactPlanQtyHeaderLabel
			// 
			this.FactPlanQtyHeaderLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.FactPlanQtyHeaderLabel.Location = new System.Drawing.Point(3, 286);
			this.FactPlanQtyHeaderLabel.Name = "FactPlanQtyHeaderLabel";
			this.FactPlanQtyHeaderLabel.Size = new System.Drawing.Size(102, 19);
			this.FactPlanQtyHeaderLabel.Text = "Факт / План:";
			// 
			// AlcoholCodesHeaderLabel
			// 
			this.AlcoholCodesHeaderLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.AlcoholCodesHeaderLabel.Location = new System.Drawing.Point(3, 204);
			this.AlcoholCodesHeaderLabel.Name = "AlcoholCodesHeaderLabel";
			this.AlcoholCodesHeaderLabel.Size = new System.Drawing.Size(86, 19);
			this.AlcoholCodesHeaderLabel.Text = "Алкокоды:";
			// 
			// ManufacturerHeaderLabel
			// 
			this.ManufacturerHeaderLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.ManufacturerHeaderLabel.Location = new System.Drawing.Point(3, 185);
			this.ManufacturerHeaderLabel.Name = "ManufacturerHeaderLabel";
			this.ManufacturerHeaderLabel.Size = new System.Drawing.Size(127, 19);
			this.ManufacturerHeaderLabel.Text = "Производ.:";
			// 
			// NomenclatureNameLabel
			// 
			this.NomenclatureNameLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
			this.NomenclatureNameLabel.Location = new System.Drawing.Point(3, 155);
			this.NomenclatureNameLabel.Name = "NomenclatureNameLabel";
			this.NomenclatureNameLabel.Size = new System.Drawing.Size(234, 52);
			this.NomenclatureNameLabel.Text = "Наименование";
			this.NomenclatureNameLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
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
			this.MenuButton.Location = new System.Drawing.Point(3, 303);
			this.MenuButton.Name = "MenuButton";
			this.MenuButton.Size = new System.Drawing.Size(234, 32);
			this.MenuButton.TabIndex = 2;
			this.MenuButton.Text = "Меню (F1)";
			// 
			// MarkLabel
			// 
			this.MarkLabel.Location = new System.Drawing.Point(3, 119);
			this.MarkLabel.Name = "MarkLabel";
			this.MarkLabel.Size = new System.Drawing.Size(65, 15);
			this.MarkLabel.Text = "Марка:";
			// 
			// MarkTextBox
			// 
			this.MarkTextBox.Location = new System.Drawing.Point(95, 118);
			this.MarkTextBox.Name = "MarkTextBox";
			this.MarkTextBox.Size = new System.Drawing.Size(142, 23);
			this.MarkTextBox.TabIndex = 15;
			// 
			// AlcoholProofLabel
			// 
			this.AlcoholProofLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.AlcoholProofLabel.Location = new System.Drawing.Point(125, 223);
			this.AlcoholProofLabel.Name = "AlcoholProofLabel";
			this.AlcoholProofLabel.Size = new System.Drawing.Size(86, 19);
			this.AlcoholProofLabel.Text = "20";
			// 
			// AlcoholProofHeaderLabel
			// 
			this.AlcoholProofHeaderLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.AlcoholProofHeaderLabel.Location = new System.Drawing.Point(3, 223);
			this.AlcoholProofHeaderLabel.Name = "AlcoholProofHeaderLabel";
			this.AlcoholProofHeaderLabel.Size = new System.Drawing.Size(86, 19);
			this.AlcoholProofHeaderLabel.Text = "Крепость:";
			// 
			// AlcoholVolumeLabel
			// 
			this.AlcoholVolumeLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.AlcoholVolumeLabel.Location = new System.Drawing.Point(125, 242);
			this.AlcoholVolumeLabel.Name = "AlcoholVolumeLabel";
			this.AlcoholVolumeLabel.Size = new System.Drawing.Size(86, 19);
			this.AlcoholVolumeLabel.Text = "1 л";
			// 
			// AlcoholVolumeHeaderLabel
			// 
			this.AlcoholVolumeHeaderLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.AlcoholVolumeHeaderLabel.Location = new System.Drawing.Point(3, 242);
			this.AlcoholVolumeHeaderLabel.Name = "AlcoholVolumeHeaderLabel";
			this.AlcoholVolumeHeaderLabel.Size = new System.Drawing.Size(86, 19);
			this.AlcoholVolumeHeaderLabel.Text = "Объём:";
			// 
			// AlcoholTypeLabel
			// 
			this.AlcoholTypeLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.AlcoholTypeLabel.Location = new System.Drawing.Point(125, 261);
			this.AlcoholTypeLabel.Name = "AlcoholTypeLabel";
			this.AlcoholTypeLabel.Size = new System.Drawing.Size(86, 19);
			// 
			// AlcoholTypeHeaderLabel
			// 
			this.AlcoholTypeHeaderLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.AlcoholTypeHeaderLabel.Location = new System.Drawing.Point(3, 261);
			this.AlcoholTypeHeaderLabel.Name = "AlcoholTypeHeaderLabel";
			this.AlcoholTypeHeaderLabel.Size = new System.Drawing.Size(86, 19);
			this.AlcoholTypeHeaderLabel.Text = "Тип:";
			// 
			// AlcoholForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 439);
			this.Controls.Add(this.AlcoholTypeLabel);
			this.Controls.Add(this.AlcoholTypeHeaderLabel);
			this.Controls.Add(this.AlcoholVolumeLabel);
			this.Controls.Add(this.AlcoholVolumeHeaderLabel);
			this.Controls.Add(this.AlcoholProofLabel);
			this.Controls.Add(this.AlcoholProofHeaderLabel);
			this.Controls.Add(this.MarkTextBox);
			this.Controls.Add(this.MarkLabel);
			this.Controls.Add(this.MenuButton);
			this.Controls.Add(this.ManufacturerLabel);
			this.Controls.Add(this.FactPlanQtyLabel);
			this.Controls.Add(this.AlcoholCodesLabel);
			this.Controls.Add(this.FactPlanQtyHeaderLabel);
			this.Controls.Add(this.AlcoholCodesHeaderLabel);
			this.Controls.Add(this.ManufacturerHeaderLabel);
			this.Controls.Add(this.NomenclatureNameLabel);
			this.Controls.Add(this.QtyLabel);
			this.Controls.Add(this.BarcodeLabel);
			this.Controls.Add(this.QtyTextBox);
			this.Controls.Add(this.BarcodeTextBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "AlcoholForm";
			this.Text = "Реализация";
			this.WindowState = System.Windows.Forms.FormWindowState.Normal;
			this.TryClose += new System.ComponentModel.CancelEventHandler(this.OnFormTryClose);
			this.Loading += new System.EventHandler(this.OnFormLoading);
			this.Controls.SetChildIndex(this.HintLabel, 0);
			this.Controls.SetChildIndex(this.TitleLabel, 0);
			this.Controls.SetChildIndex(this.BatteryPicture, 0);
			this.Controls.SetChildIndex(this.UserNameLabel, 0);
			this.Controls.SetChildIndex(this.BarcodeTextBox, 0);
			this.Controls.SetChildIndex(this.QtyTextBox, 0);
			this.Controls.SetChildIndex(this.BarcodeLabel, 0);
			this.Controls.SetChildIndex(this.QtyLabel, 0);
			this.Controls.SetChildIndex(this.NomenclatureNameLabel, 0);
			this.Controls.SetChildIndex(this.ManufacturerHeaderLabel, 0);
			this.Controls.SetChildIndex(this.AlcoholCodesHeaderLabel, 0);
			this.Controls.SetChildIndex(this.FactPlanQtyHeaderLabel, 0);
			this.Controls.SetChildIndex(this.AlcoholCodesLabel, 0);
			this.Controls.SetChildIndex(this.FactPlanQtyLabel, 0);
			this.Controls.SetChildIndex(this.ManufacturerLabel, 0);
			this.Controls.SetChildIndex(this.MenuButton, 0);
			this.Controls.SetChildIndex(this.MarkLabel, 0);
			this.Controls.SetChildIndex(this.MarkTextBox, 0);
			this.Controls.SetChildIndex(this.AlcoholProofHeaderLabel, 0);
			this.Controls.SetChildIndex(this.AlcoholProofLabel, 0);
			this.Controls.SetChildIndex(this.AlcoholVolumeHeaderLabel, 0);
			this.Controls.SetChildIndex(this.AlcoholVolumeLabel, 0);
			this.Controls.SetChildIndex(this.AlcoholTypeHeaderLabel, 0);
			this.Controls.SetChildIndex(this.AlcoholTypeLabel, 0);
			this.ResumeLayout(false);

        }
        #endregion
    }
}
