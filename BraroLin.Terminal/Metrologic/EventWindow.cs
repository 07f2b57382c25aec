/*
 * Hidden Windows CE message window that hands every message it receives to the MsgProcessedEvent
 * subscribers and then to the default handler. It exposes its native handle so native code can
 * address messages to it.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.WindowsCE.Forms;


namespace BraroLin.Barcode.Metrologic
{
    class EventWindow :
        MessageWindow
    {
        private MsgProcessedEventHandler dl;

        public event MsgProcessedEventHandler MsgProcessedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                dl = (MsgProcessedEventHandler)Delegate.Combine(this.dl, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                dl = (MsgProcessedEventHandler)Delegate.Remove(this.dl, value);
            }
        }
        public IntPtr Handle
        {
            get
            {
                return base.Hwnd;
            }
        }
        protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message msg)
        {
            if (null != this.dl)
            {
                // msg goes by ref, so a subscriber's changes reach base.WndProc.
                this.dl(ref msg);
            }
            base.WndProc(ref msg);
        }
    }

}
