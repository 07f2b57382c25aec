namespace BraroLin.Barcode.Metrologic
{
    /// <summary>
    /// Обработчик сообщения, полученного окном EventWindow.
    /// </summary>
    delegate void MsgProcessedEventHandler(ref Microsoft.WindowsCE.Forms.Message msg);
}
