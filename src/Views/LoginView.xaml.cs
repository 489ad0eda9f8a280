/*
 * Login screen code-behind that focuses the user field on load. It copies the PasswordBox content
 * into LoginViewModel.Senha on each change, since Password is not a bindable dependency property.
 * Enter runs the view model's LoginCommand only when it can execute.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Coletor_Galdelia.ViewModels;

namespace Coletor_Galdelia.Views
{
    public partial class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();

            Loaded += (s, e) => txtUsuario.Focus();
        }

        private void TxtSenha_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // If the DataContext is not a LoginViewModel, the change is simply dropped.
            if (DataContext is LoginViewModel vm)
                vm.Senha = txtSenha.Password;
        }

        // Enter em qualquer campo dispara o login
        private void Campos_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter &&
                DataContext is LoginViewModel vm &&
                vm.LoginCommand.CanExecute(null))
            {
                vm.LoginCommand.Execute(null);
            }
        }
    }
}
