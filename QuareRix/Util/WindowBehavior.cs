/*
 * Lets a window's XAML name a yes button and a no button that close the window with a dialog
 * result of true or false. Each Click handler is added in the property-changed callback and
 * captures the window the behavior is attached to at that moment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Util
{
    class WindowBehavior : Behavior<System.Windows.Window>
    {
        public static readonly DependencyProperty YesButtonProperty =
            DependencyProperty.Register("YesButton", typeof(Button), typeof(WindowBehavior), new PropertyMetadata(null, OnYesButtonChanged));
        public Button YesButton
        {
            get { return (Button)GetValue(YesButtonProperty); }
            set { SetValue(YesButtonProperty, value); }
        }

        public static readonly DependencyProperty NoButtonProperty =
            DependencyProperty.Register("NoButton", typeof(Button), typeof(WindowBehavior), new PropertyMetadata(null, OnNoButtonChanged));
        public Button NoButton
        {
            get { return (Button)GetValue(NoButtonProperty); }
            set { SetValue(NoButtonProperty, value); }
        }

        private static void OnYesButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            System.Windows.Window window = (d as WindowBehavior).AssociatedObject;
            (e.NewValue as Button).Click += (s, e1) =>
            {
                // Setting DialogResult on a window opened with ShowDialog ends the dialog and
                // makes ShowDialog return this value.
                window.DialogResult = true;
                window.Close();
            };
        }

        private static void OnNoButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            System.Windows.Window window = (d as WindowBehavior).AssociatedObject;
            (e.NewValue as Button).Click += (s, e1) =>
            {
                // Does the same as the yes handler, with false as the dialog result.
                window.DialogResult = false;
                window.Close();
            };
        }
    }
}
