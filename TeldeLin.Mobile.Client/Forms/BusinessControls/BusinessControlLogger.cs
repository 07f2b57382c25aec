/*
 * Wraps handlers for input fields and buttons so each event is first written to a debug log and
 * then passed to the original handler. Any exception from the logging or the handler is shown as
 * the application's unhandled-exception message instead of escaping to the event source. Each wrap
 * call creates a fresh context object that captures the handler. The returned delegate is that
 * context's instance method, so the context lives as long as the subscription.
 */
using System;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
    internal class BusinessControlLogger
    {
        /// <summary>
        /// Returns a new delegate that is not equal to the handler passed in. Unsubscribing
        /// therefore needs the returned delegate, not the original handler.
        /// </summary>
        public static EventHandler<InputtedEventArgs> WrapInputted(EventHandler<InputtedEventArgs> handler)
        {
            InputtedHandlerContext context = new InputtedHandlerContext()
                                                 {InputtedHandler = handler};
            return context.Inputted;
        }

        public static EventHandler WrapPressed(EventHandler handler)
        {
            PressedHandlerContext context = new PressedHandlerContext()
                                                 {PressedHandler = handler};
            return context.Pressed;
        }

        private class InputtedHandlerContext
        {
            /// <summary>
            /// One static logger is shared by all Inputted contexts. The Logger property below is
            /// not read by Inputted.
            /// </summary>
            private static log4net.ILog _log = log4net.LogManager.GetLogger("InputFieldLogger");

            internal EventHandler<InputtedEventArgs> InputtedHandler { get; set; }
            internal log4net.ILog Logger { get; set; }

            internal void Inputted(object sender, InputtedEventArgs args)
            {
                try
                {
                    // Only InputField and SelectionField senders are logged; any other sender
                    // skips logging but still reaches the handler. Both branches write the field
                    // name and the full type name of the widget's top-level control.
                    if (sender is InputField)
                    {
                        InputField field = (InputField)sender;
                        _log.DebugFormat("Inputted: InputField={0} ({1}), Text=\"{2}\", Source={3}",
                            field.Name,
                            field.TextBox.TopLevelControl.GetType().FullName,
                            args.Text, args.Source);
                    }
                    else if (sender is SelectionField)
                    {
                        SelectionField field = (SelectionField)sender;
                        _log.DebugFormat("Inputted: InputField={0} ({1}), Text=\"{2}\", Source={3}",
                            field.Name,
                            field.ComboBox.TopLevelControl.GetType().FullName,
                            args.Text, args.Source);
                    }
                    
                    // This call is inside the try, so an exception from the wrapped handler is
                    // shown as a message and never reaches the control that raised the event.
                    InputtedHandler(sender, args);
                }
                catch (Exception ex)
                {
                    Utilities.Utils.ShowUnhandledExceptionMessage(ex);
                }
            }

        }

        private class PressedHandlerContext
        {
            private static log4net.ILog _log = log4net.LogManager.GetLogger("PushingButtonLogger");

            internal EventHandler PressedHandler { get; set; }
            internal log4net.ILog Logger { get; set; }

            internal void Pressed(object sender, EventArgs args)
            {
                // The cast sits outside the try, so a sender that is not a PushingButton throws
                // InvalidCastException to the caller instead of being reported.
                PushingButton button = (PushingButton)sender;
                
                try
                {
                    _log.DebugFormat("Pressed: Button={0} ({1})", 
                        button.Name,
                        button.Button.TopLevelControl.GetType().FullName);
                    PressedHandler(sender, args);
                }
                catch (Exception ex)
                {
                    Utilities.Utils.ShowUnhandledExceptionMessage(ex);
                }
            }
        }
    }
}
