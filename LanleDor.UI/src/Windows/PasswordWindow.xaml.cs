using System.Windows;

namespace LanleDor.UI.Windows
{
    /// <summary>
    /// Asks for a password; ShowModal returns true only when the typed text matches Password.
    /// </summary>
    public partial class PasswordWindow : Window
    {
        public PasswordWindow()
        {
            InitializeComponent();
        }

        public string Password { private get; set; }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.passwordBox.Password != this.Password)
            {
                MessageBox.Show(this, "The password is incorrect.", "Password", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            this.DialogResult = this.passwordBox.Password == this.Password;
        }
    }
}
