namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    partial class AddServerForm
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
            this.ServerAddressLabel = new System.Windows.Forms.Label();
            this.ServerAddressTextBox = new System.Windows.Forms.TextBox();
            this.CancelButton = new System.Windows.Forms.Button();
            this.AddButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // HintLabel
            // 
            this.HintLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            // 
            // BatteryPicture
            // 
            this.BatteryPicture.BackColor = System.Drawing.Color.FromArgb(192, 192, 192);
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.UserNameLabel.Size = new System.Drawing.Size(1600, 0);
            // 
            // ServerAddressLabel
            // 
            this.ServerAddressLabel.Location = new System.Drawing.Point(3, 30);
            this.ServerAddressLabel.Name = "ServerAddressLabel";
            this.ServerAddressLabel.Size = new System.Drawing.Size(117, 20);
            this.ServerAddressLabel.Text = "IP адрес сервера:";
            this.ServerAddressLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ServerAddressTextBox
            // 
            this.ServerAddressTextBox.Location = new System.Drawing.Point(126, 29);
            this.ServerAddressTextBox.Name = "ServerAddressTextBox";
            this.ServerAddressTextBox.Size = new System.Drawing.Size(111, 23);
            this.ServerAddressTextBox.TabIndex = 5;
            // 
            // CancelButton
            // 
            this.CancelButton.Location = new System.Drawing.Point(3, 269);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(100, 30);
            this.CancelButton.TabIndex = 6;
            this.CancelButton.Text = "Отмена";
            // 
            // AddButton
            // 
            this.AddButton.Location = new System.Drawing.Point(137, 269);
            this.AddButton.Name = "AddButton";
            this.AddButton.Size = new System.Drawing.Size(100, 30);
            this.AddButton.TabIndex = 7;
            this.AddButton.Text = "Добавить";
            // 
            // AddServerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.Controls.Add(this.ServerAddressLabel);
            this.Controls.Add(this.ServerAddressTextBox);
            this.Controls.Add(this.AddButton);
            this.Controls.Add(this.CancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "AddServerForm";
            this.Text = "Добавление сервера";
            this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            this.Controls.SetChildIndex(this.CancelButton, 0);
            this.Controls.SetChildIndex(this.AddButton, 0);
            this.Controls.SetChildIndex(this.ServerAddressTextBox, 0);
            this.Controls.SetChildIndex(this.ServerAddressLabel, 0);
            this.Controls.SetChildIndex(this.HintLabel, 0);
            this.Controls.SetChildIndex(this.BatteryPicture, 0);
            this.Controls.SetChildIndex(this.UserNameLabel, 0);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label ServerAddressLabel;
        private System.Windows.Forms.TextBox ServerAddressTextBox;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Button AddButton;
    }
}
