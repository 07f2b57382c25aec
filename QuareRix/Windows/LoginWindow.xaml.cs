using System.Windows;
using BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Util;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Windows
{
    /// <summary>
    /// Подключение к серверу: адрес и пароль диспетчера.
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Defaults to Consts.Localhost until the user edits the field.
        /// </summary>
        public static readonly DependencyProperty HostProperty =
            DependencyProperty.Register("Host", typeof(string), typeof(LoginWindow), new PropertyMetadata(Consts.Localhost));
        public string Host
        {
            get { return (string)GetValue(HostProperty); }
            set { SetValue(HostProperty, value); }
        }

        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(LoginWindow), new PropertyMetadata(string.Empty));
        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public LoginWindow()
        {
            InitializeComponent();
            // The window binds to its own Host and Password properties.
            DataContext = this;
        }

        /// <summary>
        /// On success the dialog closes with a true result. On failure it stays open with the
        /// returned message shown, so the user can try again.
        /// </summary>
        private void OnConnect(object sender, RoutedEventArgs e)
        {
            string message;
            // Failure is reported through the return value and the message out parameter.
            if (ServiceConnection.Initialize(Host, Password, out message))
            {
                DialogResult = true;
                return;
            }

            MessageBox.Show(message, "Ошибка подключения к серверу " + Host, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
