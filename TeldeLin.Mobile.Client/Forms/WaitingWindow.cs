/*
 * Shows a wait cursor and locks a form while a using block runs, then restores both on dispose.
 */
using System;
using System.Windows.Forms;

namespace BraroLin.TeldeLin.Mobile.Client.Forms
{
	internal sealed class WaitingWindow : IDisposable
	{
		private readonly ApplicationForm _form;
		public WaitingWindow(ApplicationForm form)
		{
			_form = form;
			Cursor.Current = (Cursors.WaitCursor);
			_form.Lock();
			_form.Update();
		}

		#region IDisposable Members

		public void Dispose()
		{
			// The cursor resets even if the form was disposed in the meantime.
			if(!_form.IsDisposed)
			{ 
				_form.Unlock();
			}
			Cursor.Current = (Cursors.Default);
		}
		#endregion
	}
}
