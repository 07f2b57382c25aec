// Заглушка Microsoft.WindowsCE.Forms (.NET Compact Framework): MessageWindow и Message.
// Скрытое окно настольных Windows Forms, которое передаёт свои сообщения в WndProc.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public struct Message
	{
		public IntPtr HWnd;
		public int Msg;
		public IntPtr WParam;
		public IntPtr LParam;
		public IntPtr Result;

		public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
		{
			return new Message { HWnd = hWnd, Msg = msg, WParam = wparam, LParam = lparam };
		}
	}

	public class MessageWindow : IDisposable
	{
		private readonly Window window;

		public MessageWindow()
		{
			window = new Window(this);
			window.CreateHandle(new CreateParams());
		}

		public IntPtr Hwnd
		{
			get { return window.Handle; }
		}

		protected virtual void WndProc(ref Message m)
		{
		}

		public void Dispose()
		{
			window.DestroyHandle();
		}

		private class Window : NativeWindow
		{
			private readonly MessageWindow owner;

			public Window(MessageWindow owner)
			{
				this.owner = owner;
			}

			protected override void WndProc(ref System.Windows.Forms.Message m)
			{
				var msg = Message.Create(m.HWnd, m.Msg, m.WParam, m.LParam);
				owner.WndProc(ref msg);
				m.Result = msg.Result;
				base.WndProc(ref m);
			}
		}
	}
}
