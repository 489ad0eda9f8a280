/*
 * A modal notice with a single OK button, styled by TipoMensagem. OK returns true from ShowDialog,
 * while Esc closes without setting DialogResult, so ShowDialog then returns false.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Coletor_Galdelia.Services.UI;

namespace Coletor_Galdelia.Views
{
    public partial class MessageBoxWindow : Window
    {
        public MessageBoxWindow(string mensagem, string titulo = "Aviso", TipoMensagem tipo = TipoMensagem.Informacao)
        {
            InitializeComponent();
            MensagemTextBlock.Text = mensagem;
            // For Sucesso, Erro and Aviso, ConfigurarEstilo overwrites this title with a fixed
            // one, so the caller's titulo is shown only for Informacao or unlisted types.
            TituloTextBlock.Text = titulo;
            ConfigurarEstilo(tipo);
            OkButton.Focus();
        }

        private void ConfigurarEstilo(TipoMensagem tipo)
        {
            switch (tipo)
            {
                case TipoMensagem.Sucesso:
                    HeaderBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#10B981"));
                    IconText.Text = "✓";
                    TituloTextBlock.Text = "OPERAÇÃO CONCLUÍDA";
                    break;
                case TipoMensagem.Erro:
                    HeaderBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E11D48"));
                    IconText.Text = "⚠";
                    TituloTextBlock.Text = "ERRO DE PROCESSAMENTO";
                    break;
                case TipoMensagem.Aviso:
                    HeaderBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F59E0B"));
                    IconText.Text = "!";
                    TituloTextBlock.Text = "ATENÇÃO REQUERIDA";
                    break;
                // Unlike the other cases, this one leaves the title set by the constructor.
                default:
                    HeaderBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#111827"));
                    IconText.Text = "ℹ";
                    break;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Checks the button state because DragMove throws when the left button is not pressed.
            if (e.ButtonState == MouseButtonState.Pressed) DragMove();
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Atalho: Esc fecha a mensagem.
            if (e.Key == Key.Escape) this.Close();
        }
    }
}
