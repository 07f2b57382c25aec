/*
 * Runs application startup from the first activation of a borderless, maximized splash window.
 * Each initializer runs in turn with progress shown, then a loop repeats connection setup,
 * identification and the main menu until the user cancels the connection dialog. A server check
 * decides whether the connection dialog is needed, and a failed identification forces it on the
 * next pass. During initialization an InvalidLicenseException shows its own form, other exceptions
 * are reported, and the splash then closes.
 */
using System;
using System.Windows.Forms;
using BraroLin.TeldeLin.Mobile.Client.Communication;
using System.ComponentModel;
using BraroLin.TeldeLin.Mobile.Client.Exceptions;
using BraroLin.TeldeLin.Mobile.Client.Utilities;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    public class SplashForm : Form
    {
        /// <summary>
        /// Keeps Init from starting again when Activated fires as nested dialogs close and focus
        /// returns.
        /// </summary>
        private bool _inited;
        /// <summary>
        /// Set when identification is not confirmed, so the next pass shows the connection dialog
        /// even if the server is reachable.
        /// </summary>
        private bool _reconnection;
        private IContainer components;
        private ProgressBar ProgressBar;
        private Label ProgressLabel;
        private Label AppNameLabel;

        public SplashForm()
        {
            InitializeComponent();
        }

        private void OnActivated(object sender, EventArgs e)
        {
            if (_inited)
                return;

            // Queues Init on the message loop, so it runs after this handler returns rather than
            // inside it.
            BeginInvoke(new Action(Init));
        }

        private void Init()
        {
            try
            {
                // Set before any work, so activations raised by the modal dialogs below find it
                // already true.
                _inited = true;
                
                var initializers = Program.GetInitializers();
                for (var i = 0; i < initializers.Length; i++)
                {
                    // Integer division spreads steps over 0 to 80: with 4 initializers, 0, 20, 40,
                    // 60. With none, the loop body never runs.
                    SetProgress(string.Format("Загрузка: {0}...", initializers[i].DisplayText), i * 80 / initializers.Length);
                    initializers[i].Action();
                }

                // Cancelling the connection dialog is the only exit; closing the main menu returns
                // to identification.
                while (true)
                {
                    try
                    {
                        // Short-circuit evaluation means the server is contacted only when no
                        // reconnection is pending and an address is set.
                        if (_reconnection ||
                            string.IsNullOrEmpty(Settings.WebServiceAddress) ||
                            !ConnectToServer())
                        {
                            using (var connFrom = new ConnectionForm())
                            {
                                if (connFrom.ShowDialog() != DialogResult.OK)
                                {
                                    Close();
                                    break;   
                                }
                                Program.SynchronizeTime();
                                _reconnection = false;
                            }

                        }

                        DialogResult result;
                        using (var identificationFrom = new IdentificationForm())
                        {
                            Application.DoEvents();
                            result = identificationFrom.ShowDialog();
                        }

                        if (result != DialogResult.OK)
                        {
                            _reconnection = true;
                        }
                        else
                        {
                            using (var menu = new MainMenuForm())
                                menu.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors inside a pass are reported and the loop starts the next pass.
                        Utils.ShowUnhandledExceptionMessage(ex);
                    }
                }
            }
            catch (InvalidLicenseException)
            {
                using (var invalidLicenseForm = new InvalidLicenseForm())
                    invalidLicenseForm.ShowDialog();
            }
            catch (Exception ex)
            {
                Utils.ShowUnhandledExceptionMessage(ex);
            }

            Close();
        }

        private void SetProgress(string text, int progress)
        {
            Program.Log.InfoFormat("Загрузка приложения: {0}", text);
            ProgressLabel.Text = text;
            // Value must stay within the bar's range, 0 to 100 by default.
            ProgressBar.Value = progress;
            Refresh();
        }

        /// <summary>
        /// Reports reachability by calling Noop; any exception is logged and becomes false rather
        /// than propagating.
        /// </summary>
        private bool ConnectToServer()
        {
            Program.Log.InfoFormat("Проверка подключения к серверу {0}", Settings.WebServiceAddress);
            try
            {
                using (var serverAccess = new ServerAccess("проверка подключения"))
                    serverAccess.Service.Noop();

                Program.Log.InfoFormat("Проверка подключения прошла успешно");
                return true;
            }
            catch (Exception e)
            {
                Program.Log.Error("Ошибка при проверке подключения", e);
                return false;
            }
        }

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
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            this.ProgressLabel = new System.Windows.Forms.Label();
            this.AppNameLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // ProgressBar
            // 
            this.ProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ProgressBar.Location = new System.Drawing.Point(3, 457);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(634, 20);
            // 
            // ProgressLabel
            // 
            this.ProgressLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ProgressLabel.Location = new System.Drawing.Point(3, 434);
            this.ProgressLabel.Name = "ProgressLabel";
            this.ProgressLabel.Size = new System.Drawing.Size(634, 20);
            this.ProgressLabel.Text = "Загрузка...";
            this.ProgressLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // AppNameLabel
            // 
            this.AppNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.AppNameLabel.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.AppNameLabel.Location = new System.Drawing.Point(3, 35);
            this.AppNameLabel.Name = "AppNameLabel";
            this.AppNameLabel.Size = new System.Drawing.Size(634, 30);
            this.AppNameLabel.Text = "CitySoft Online";
            this.AppNameLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // SplashForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.ControlBox = false;
            this.Controls.Add(this.ProgressBar);
            this.Controls.Add(this.ProgressLabel);
            this.Controls.Add(this.AppNameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SplashForm";
            this.Text = "CitySoftOnline";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Activated += new System.EventHandler(this.OnActivated);
            this.ResumeLayout(false);
        }
    }
}
