/*
 * A modal text prompt: Save stores the trimmed text in InputText and returns true, and Cancel
 * returns false, leaving InputText empty.
 */
using System.Windows;

namespace Coletor_Galdelia.Views
{
    public partial class InputDialogWindow : Window
    {
        public string InputText { get; private set; } = string.Empty;

        public InputDialogWindow()
        {
            InitializeComponent();

            // Foca automaticamente no campo de texto quando a janela abre
            this.Loaded += (s, e) => InputTextBox.Focus();
        }

        private void BtnSalvar_Click(object sender, RoutedEventArgs e)
        {
            // Trimmed on save, so "  abc " is stored as "abc" and blanks-only input becomes empty.
            InputText = InputTextBox.Text.Trim();
            this.DialogResult = true;
            this.Close();
        }

        private void BtnCancelar_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
