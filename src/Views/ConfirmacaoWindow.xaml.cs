/*
 * A modal yes/no dialog whose header colour, icon, title and confirm button depend on the
 * TipoConfirmacao passed in. The caller reads the answer from Confirmado or from the DialogResult
 * returned by ShowDialog, and both buttons set the two together. Esc follows the same path as No,
 * and pressing on the header border drags the borderless window.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Coletor_Galdelia.Services.UI;

namespace Coletor_Galdelia.Views
{
    public partial class ConfirmacaoWindow : Window
    {
        /// <summary>
        /// False by default, so closing the window any other way also counts as not confirmed.
        /// </summary>
        public bool Confirmado { get; private set; }

        public ConfirmacaoWindow(string mensagem, TipoConfirmacao tipo = TipoConfirmacao.Pergunta)
        {
            InitializeComponent();
            MensagemTextBlock.Text = mensagem;

            ConfigurarEstilo(tipo);

            // Focus starts on the confirm button rather than on No.
            SimButton.Focus();
        }

        private void ConfigurarEstilo(TipoConfirmacao tipo)
        {
            switch (tipo)
            {
                // Only this case relabels the confirm button, and the other cases keep the text
                // from the XAML.
                case TipoConfirmacao.Perigo:
                    HeaderBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E11D48"));
                    IconText.Text = "☢";
                    TituloTextBlock.Text = "AÇÃO IRREVERSÍVEL";

                    SimButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E11D48"));
                    SimButton.Content = "CONFIRMAR EXCLUSÃO";
                    break;

                case TipoConfirmacao.Aviso:
                    HeaderBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F59E0B"));
                    IconText.Text = "⚠";
                    TituloTextBlock.Text = "AVISO DE SEGURANÇA";
                    SimButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F59E0B"));
                    break;

                case TipoConfirmacao.Pergunta:
                // The default also catches any enum value that is not listed, styling it as a
                // question.
                default:
                    HeaderBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#111827"));
                    IconText.Text = "?";
                    TituloTextBlock.Text = "VALIDAÇÃO DE OPERAÇÃO";
                    SimButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#10B981"));
                    break;
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // WPF's DragMove throws unless the left button is down, hence the ButtonState check.
            if (e.ButtonState == MouseButtonState.Pressed) DragMove();
        }

        private void SimButton_Click(object sender, RoutedEventArgs e)
        {
            Confirmado = true;
            // Setting DialogResult works only on a window opened with ShowDialog, and it closes
            // that window.
            this.DialogResult = true;
            this.Close();
        }

        private void NaoButton_Click(object sender, RoutedEventArgs e)
        {
            Confirmado = false;
            this.DialogResult = false;
            this.Close();
        }

        // --- Atalho: Esc = Não ---
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Reuses the No handler so Esc also sets Confirmado and DialogResult to false, and
                // marking it Handled keeps Esc from reaching other handlers.
                NaoButton_Click(sender, new RoutedEventArgs());
                e.Handled = true;
            }
        }
    }
}
