// Заглушка: Microsoft.WindowsCE.Forms.MessageWindow и Message из .NET Compact Framework.
// Невидимое окно, принимающее сообщения Windows: здесь — окно System.Windows.Forms.NativeWindow,
// сообщения которого передаются в WndProc(ref Message).
using System;

namespace Microsoft.WindowsCE.Forms
{
    /// <summary>
    /// Сообщение Windows.
    /// </summary>
    public struct Message
    {
        public IntPtr HWnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
        public IntPtr Result;

        public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            Message m = new Message();
            m.HWnd = hWnd;
            m.Msg = msg;
            m.WParam = wparam;
            m.LParam = lparam;
            return m;
        }
    }

    /// <summary>
    /// Окно для приёма сообщений Windows.
    /// </summary>
    public class MessageWindow : IDisposable
    {
        private Receiver receiver;

        /// <summary>
        /// Дескриптор окна (окно создаётся при первом обращении).
        /// </summary>
        public IntPtr Hwnd
        {
            get
            {
                if (receiver == null)
                {
                    System.Windows.Forms.CreateParams cp = new System.Windows.Forms.CreateParams();
                    cp.Caption = string.Empty;
                    receiver = new Receiver(this);
                    receiver.CreateHandle(cp);
                }
                return receiver.Handle;
            }
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        public void Dispose()
        {
            if (receiver != null)
            {
                receiver.DestroyHandle();
                receiver = null;
            }
        }

        private class Receiver : System.Windows.Forms.NativeWindow
        {
            private readonly MessageWindow owner;

            public Receiver(MessageWindow owner)
            {
                this.owner = owner;
            }

            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                Message msg = Message.Create(m.HWnd, m.Msg, m.WParam, m.LParam);
                owner.WndProc(ref msg);
                m.Result = msg.Result;
                DefWndProc(ref m);
            }
        }
    }
}
