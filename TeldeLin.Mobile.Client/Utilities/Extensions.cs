/*
 * Event-raising helpers that call the handler only when it is not null, so raising an event with
 * no subscribers does nothing.
 */
using System;

namespace BraroLin.TeldeLin.Mobile.Client.Utilities
{
  public static class Extensions
  {
    public static void Raise<TArgsType>(
      this EventHandler<TArgsType> pHandler, object pSender, TArgsType pArgs)
      where TArgsType : EventArgs
    {
      var lHandler = pHandler;
      if (lHandler != null)
        lHandler(pSender, pArgs);
    }

    public static void Raise(this EventHandler handler, object sender, EventArgs args)
    {
      if (handler != null)
        handler(sender, args);
    }
  }

}
