/*
 * Event data that carries an index, an input source and a barcode; ToString writes all three into
 * one line of text.
 */
using System;
using System.Windows.Forms;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
  internal class ListInputtedEventArgs : EventArgs
  {
    public int Index { get; set; }
    public InputSources Source { get; set; }
    public string Barcode { get; set; }

    public override string ToString()
    {
      return string.Format("ListInputtedEventArgs (Index: {0}, Source: {1}, Barcode {2})", Index, Source, Barcode);
    }
  }
}
