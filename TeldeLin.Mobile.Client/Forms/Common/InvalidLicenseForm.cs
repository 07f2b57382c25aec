using System;
using System.Drawing;
using System.Windows.Forms;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    /// <summary>
    /// Сообщение о том, что терминал не поддерживается или не лицензирован; приложение закрывается.
    /// </summary>
    public class InvalidLicenseForm : Form
    {
        private Label MessageLabel;
        private Button ExitButton;

        public InvalidLicenseForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exit is the only way out: there is no control box, and Enter triggers it through
        /// AcceptButton.
        /// </summary>
        private void OnExitButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            MessageLabel = new Label();
            ExitButton = new Button();
            SuspendLayout();
            // 
            // MessageLabel
            // 
            MessageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            MessageLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            MessageLabel.Location = new Point(3, 20);
            MessageLabel.Name = "MessageLabel";
            MessageLabel.Size = new Size(234, 120);
            MessageLabel.Text = "Сканер штрихкодов терминала не поддерживается или терминал не лицензирован. Работа приложения невозможна.";
            MessageLabel.TextAlign = ContentAlignment.TopCenter;
            // 
            // ExitButton
            // 
            ExitButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ExitButton.Location = new Point(3, 256);
            ExitButton.Name = "ExitButton";
            ExitButton.Size = new Size(234, 32);
            ExitButton.Text = "Выход";
            ExitButton.Click += OnExitButtonClick;
            // 
            // InvalidLicenseForm
            // 
            AcceptButton = ExitButton;
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(240, 291);
            ControlBox = false;
            Controls.Add(MessageLabel);
            Controls.Add(ExitButton);
            FormBorderStyle = FormBorderStyle.None;
            Name = "InvalidLicenseForm";
            Text = "CitySoftOnline";
            WindowState = FormWindowState.Maximized;
            ResumeLayout(false);
        }
    }
}
