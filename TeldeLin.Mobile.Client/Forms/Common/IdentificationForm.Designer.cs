namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    partial class IdentificationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Grid = new BraroLin.UI.Grid.FullRowSelectDataGrid();
            this.InviteLabel = new System.Windows.Forms.Label();
            this.PasswordTextBox = new System.Windows.Forms.TextBox();
            this.MenuButton = new System.Windows.Forms.Button();
            this.PasswordLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // HintLabel
            // 
            this.HintLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            // 
            // BatteryPicture
            // 
            this.BatteryPicture.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.UserNameLabel.Size = new System.Drawing.Size(1920, 0);
            // 
            // Grid
            // 
            this.Grid.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.Grid.FixSelection = false;
            this.Grid.Location = new System.Drawing.Point(3, 41);
            this.Grid.Name = "Grid";
            this.Grid.RowHeadersVisible = false;
            this.Grid.Size = new System.Drawing.Size(234, 222);
            this.Grid.TabIndex = 0;
            this.Grid.TabStop = false;
            // 
            // InviteLabel
            // 
            this.InviteLabel.Location = new System.Drawing.Point(0, 19);
            this.InviteLabel.Name = "InviteLabel";
            this.InviteLabel.Size = new System.Drawing.Size(237, 19);
            this.InviteLabel.Text = "Выберите пользователя:";
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.Location = new System.Drawing.Point(74, 269);
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.PasswordTextBox.Size = new System.Drawing.Size(163, 23);
            this.PasswordTextBox.TabIndex = 1;
            // 
            // MenuButton
            // 
            this.MenuButton.Location = new System.Drawing.Point(3, 298);
            this.MenuButton.Name = "MenuButton";
            this.MenuButton.Size = new System.Drawing.Size(234, 32);
            this.MenuButton.TabIndex = 2;
            this.MenuButton.TabStop = false;
            this.MenuButton.Text = "Меню (F1)";
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.Location = new System.Drawing.Point(3, 273);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new System.Drawing.Size(65, 15);
            this.PasswordLabel.Text = "Пароль:";
            // 
            // IdentificationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.Grid);
            this.Controls.Add(this.InviteLabel);
            this.Controls.Add(this.PasswordTextBox);
            this.Controls.Add(this.MenuButton);
            this.Controls.Add(this.PasswordLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "IdentificationForm";
            this.Text = "Идентификация";
            this.Loading += new System.EventHandler(this.OnIdentificationFormLoading);
            this.Controls.SetChildIndex(this.PasswordLabel, 0);
            this.Controls.SetChildIndex(this.MenuButton, 0);
            this.Controls.SetChildIndex(this.PasswordTextBox, 0);
            this.Controls.SetChildIndex(this.InviteLabel, 0);
            this.Controls.SetChildIndex(this.Grid, 0);
            this.Controls.SetChildIndex(this.HintLabel, 0);
            this.Controls.SetChildIndex(this.BatteryPicture, 0);
            this.Controls.SetChildIndex(this.UserNameLabel, 0);
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox PasswordTextBox;
        private System.Windows.Forms.Label PasswordLabel;
        private System.Windows.Forms.Label InviteLabel;
        private BraroLin.UI.Grid.FullRowSelectDataGrid Grid;
        private System.Windows.Forms.Button MenuButton;
    }
}
