/*
 * Presents a full-screen menu of up to nine buttons, optionally under a message, and records which
 * one the user picked. The constructor numbers each button, gives it a digit key by position when
 * none is preset, adds it to the form and stacks the message and buttons in one column.
 * SelectActionFormKeyDown routes key presses to the first enabled, visible button whose hot key or
 * digit key matches. Both keys and clicks end in ActionButtonClick. That method asks an optional
 * confirmation, runs the button's action behind a waiting window and stores the button's object in
 * SelectionResult. Unless the button is told not to, it then closes the form with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using BraroLin.TeldeLin.Mobile.Client.Layouts;
using BraroLin.TeldeLin.Mobile.Client.Utilities;
using Keys = System.Windows.Forms.Keys;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Windows.Forms;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    /// <summary>
    /// Форма с диалогом выбора. Для вызова надо создать экземпляр этой формы и задать т.н. кнопочки
    /// </summary>
    internal class SelectActionForm : ApplicationForm
    {
        /// <summary>
        /// Sentinel compared by reference; GetBackButton's button stores it as the selection.
        /// </summary>
        public static readonly object BackAction = new object();

        private readonly List<ActionButton> _buttons;

        /// <summary>
        /// Set only by ActionButtonClick; null when the chosen button was built with an action but
        /// no object.
        /// </summary>
        public object SelectionResult { get; private set; }
        /// <summary>
        /// The constructor sets this to true. When it is false, Escape is matched against the
        /// buttons' hot keys like any other key.
        /// </summary>
        public bool EscapeToCancel { get; set; }

        public sealed class ActionButton : System.Windows.Forms.Button
        {
            /// <summary>
            /// Shared and writable; GetBackButton reads it at call time, so a change affects back
            /// buttons created afterwards.
            /// </summary>
            public static Keys MenuHotKey = Keys.F1;

            public SelectActionForm ParentForm { get; set; }
            public Keys HotKey { get; set; }
            /// <summary>
            /// One of D1–D9, shown as the number before the text; the constructor fills it in by
            /// position while it is still Keys.None.
            /// </summary>
            public Keys DigitHotKey { get; set; }

            public ActionButtonConfirmationOptions ConfirmationOptions { get; set; }

            private readonly Action _action;
            private readonly object _obj;

            public static ActionButton GetBackButton()
            {
                return new ActionButton(@"Назад", BackAction)
                {
                    HotKey = MenuHotKey
                };
            }

            public ActionButton(string pText)
                : this(pText, null, null, true, true)
            {
                
            }

            public ActionButton(string pText, Action pAction)
                : this(pText, pAction, null, true, true)
            {
                
            }

            public ActionButton(string pText, Action pAction, bool pCloseOnSelect)
                : this(pText, pAction, null, pCloseOnSelect, true)
            {

            }
            
            public ActionButton(string pText, object pObjToSelect)
                : this(pText, null, pObjToSelect, true, true)
            {

            }

            public ActionButton(string pText, object pObjToSelect, bool pCloseOnSelect)
                : this(pText, null, pObjToSelect, pCloseOnSelect, true)
            {

            }

            /// <summary>
            /// Every overload chains to the full constructor, which always overwrites this initial
            /// true.
            /// </summary>
            private readonly bool _closeOnSelect = true;

            public ActionButton(string pText, Action pAction, object pObjToSelect, bool pCloseOnSelect, bool pEnabled)
            {
                _action = pAction;
                _closeOnSelect = pCloseOnSelect;
                _obj = pObjToSelect;
                Height = 35;
                Text = pText;
                Enabled = pEnabled;
                Click += ActionButtonClick;
            }

            private void ActionButtonClick(object sender, EventArgs e)
            {
                // NoToConfirm inverts the question. Normally only No cancels the press; with
                // NoToConfirm only Yes does. Any other answer goes on.
                if(ConfirmationOptions != null)
                {
                    var dr = Utils.ShowQuestionMessage(ConfirmationOptions.Message);
                    if(dr == DialogResult.Yes && ConfirmationOptions.NoToConfirm)
                    {
                        return;
                    }
                    if(dr == DialogResult.No && !ConfirmationOptions.NoToConfirm)
                    {
                        return;
                    }
                }

                if (_action != null)
                {
                    try
                    {
                        // The waiting window covers only the action and is disposed even when the
                        // action throws.
                        using(new WaitingWindow(ParentForm))
                        {
                            _action();
                        }
                    }
                    catch(Exception exc)
                    {
                        // A failed action is reported and the press ends here, so SelectionResult
                        // keeps its old value and the form stays open.
                        Utils.ShowUnhandledExceptionMessage(exc);
                        return;
                    }
                }

                // Stored even when the form stays open, so with pCloseOnSelect false the result
                // reflects the last button pressed.
                ParentForm.SelectionResult = _obj;
                if(_closeOnSelect)
                {
                    ParentForm.DialogResult = DialogResult.OK;
                }
            }

            /// <summary>
            /// Lets keyboard handling reuse the click path, confirmation included;
            /// ActionButtonClick never reads the null event args.
            /// </summary>
            public void SimulateClick()
            {
                ActionButtonClick(this, null);
            }
        }

        public class ActionButtonConfirmationOptions
        {
            public string Message { get; set; }
            public bool NoToConfirm { get; set; }

            public ActionButtonConfirmationOptions(string pMessage)
                : this(pMessage, false)
            {
                
            }

            public ActionButtonConfirmationOptions(string pMessage, bool noToConfirm)
            {
                Message = pMessage;
                NoToConfirm = noToConfirm;
            }
        }

        private readonly BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls.Phase _selectActionPhase = new BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls.Phase("SelectActionPhase", BraroLin.Common.Translation.TranslationTools.Translate( @"Выберите действие"));

        /// <summary>
        /// An array position gives the menu number: D1 is 1, and D0 would be 10, which the
        /// nine-button limit keeps out of automatic use.
        /// </summary>
        private readonly Keys[] _digitKeys = new[]
            {
                Keys.D1, Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9, Keys.D0
            };

        /// <summary>
        /// No title, no message and height 0, so AllocateControls adds no message row.
        /// </summary>
        public SelectActionForm(params ActionButton[] buttons)
            : this(null, null, 0, buttons)
        {
            
        }

        public static class MessageHeight
        {
            /// <summary>
            /// Heights grow by 17 pixels per text line (three lines give 51); pass one as
            /// messageHeight.
            /// </summary>
            public static readonly int SingleLine = 17;
            public static readonly int DoubleLine = 34;
            public static readonly int TripleLine = 51;
            public static readonly int QuadLine = 68;
        }

        public SelectActionForm(string title, string message, int messageHeight, params ActionButton[] buttons)
        {
            _buttons = buttons.ToList();

            InitializeComponent();

            WindowState = FormWindowState.Maximized;
            EscapeToCancel = true;
            MessageLbl.Height = messageHeight;
            // Assigning null leaves the label text empty, which is what AllocateControls tests;
            // the designer text is always replaced.
            MessageLbl.Text = message;

            if (!string.IsNullOrEmpty(title))
            {
                Text = title;
            }

            KeyDown += SelectActionFormKeyDown;

            // More than nine buttons would run past D9 in the automatic numbering.
            if (_buttons.Count > 9)
            {
                throw new OverflowException(@"Слишком много кнопок на форме меню!");
            }

            var i = 0;
            foreach (var button in _buttons)
            {
                // Digit keys are reserved for the numbering, so a button's HotKey may not be any
                // of D0–D9.
                if (_digitKeys.Contains(button.HotKey))
                {
                    throw new Exception(@"Нельзя использовать цифровые кнопки в качестве HotKey'я в SelectActionForm!");
                }

                // Keys.None is 0. The automatic key uses the button's position even when earlier
                // buttons had preset keys.
                if (button.DigitHotKey == 0)
                {
                    button.DigitHotKey = _digitKeys[i];
                }

                // The first button "Save" with no HotKey reads "1. Save", and a back button in
                // second place reads "2. <text> (F1)". The number comes from DigitHotKey, so a
                // preset D5 shows 5 whatever the position.
                button.Text = string.Format(button.HotKey == 0 ? @"{0}. {1}" : @"{0}. {1} ({2})",
                                            _digitKeys.ToList().IndexOf(button.DigitHotKey) + 1, button.Text,
                                            button.HotKey);
                i++;
                Controls.Add(button);
                button.ParentForm = this;
            }

            AllocateControls();
            CurrentPhase = _selectActionPhase;
        }

        private void SelectActionFormKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Returning here keeps a None key code from matching buttons whose HotKey is unset
                // and therefore also None.
                case Keys.None:
                    return;
                case Keys.Escape:
                    if (EscapeToCancel)
                    {
                        DialogResult = DialogResult.Cancel; 
                        return;
                    }
                    break;
            }

            // Only the first matching enabled, visible button fires; later buttons with the same
            // key are skipped.
            foreach (ActionButton button in _buttons)
            {
                if (!button.Enabled || !button.Visible) continue;
                if (e.KeyCode == button.HotKey || e.KeyCode == button.DigitHotKey)
                {
                    button.SimulateClick();
                    break;
                }
            }
        }

        private static class Consts
        {
            public const int ButtonsHeight = 35;
        }

        /// <summary>
        /// One stretch column. The message row comes first only when there is message text, so
        /// button rows start at 0 or 1.
        /// </summary>
        private void AllocateControls()
        {
            var row = 0;
            ContentLayout.Cols.Add(SizeMode.Stretch, 1);

            if (!string.IsNullOrEmpty(MessageLbl.Text))
            {
                ContentLayout.Rows.Add(SizeMode.Exact, MessageLbl.Height);
                ContentLayout.Content.Add(new ControlWrapper(MessageLbl, 0, 0));
                row = 1;
            }

            foreach (var button in _buttons)
            {
                ContentLayout.Rows.Add(SizeMode.Exact, GridLayout.Sizes.ButtonHeight);
                ContentLayout.Content.Add(new ControlWrapper(button, row, 0));
                row++;
            }

            MainLayout.AllocateContent();
        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label MessageLbl;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides creating MessageLbl, this restyles labels inherited from ApplicationForm and
        /// brings them in front through SetChildIndex.
        /// </summary>
        private void InitializeComponent()
        {
            this.MessageLbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // HintLabel
            // 
            this.HintLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            // 
            // TitleLabel
            // 
            this.TitleLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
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
            // MessageLbl
            // 
            this.MessageLbl.Location = new System.Drawing.Point(3, 0);
            this.MessageLbl.Name = "MessageLbl";
            this.MessageLbl.Size = new System.Drawing.Size(232, 20);
            this.MessageLbl.Text = "Приветствие";
            this.MessageLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SelectActionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this.MessageLbl);
            this.Name = "SelectActionForm";
            this.Text = "Меню";
            this.Controls.SetChildIndex(this.MessageLbl, 0);
            this.Controls.SetChildIndex(this.HintLabel, 0);
            this.Controls.SetChildIndex(this.TitleLabel, 0);
            this.Controls.SetChildIndex(this.BatteryPicture, 0);
            this.Controls.SetChildIndex(this.UserNameLabel, 0);
            this.ResumeLayout(false);

        }
    }
}
