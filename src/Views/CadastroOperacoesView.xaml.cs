using System.Windows.Controls;
using System.Windows.Input;

namespace Coletor_Galdelia.Views
{
    public partial class CadastroOperacoesView : UserControl
    {
        // Sequência digitada que alterna o modo desenvolvedor
        private const string SENHA_SECRETA = "DEVSQL";
        /// <summary>
        /// Rolling buffer of uppercased typed text, searched for the toggle sequence.
        /// </summary>
        private string _teclasDigitadas = "";

        public CadastroOperacoesView()
        {
            InitializeComponent();

            // Escuta o que o usuário digita na janela inteira
            this.PreviewTextInput += CapturarDigitacao;
        }

        private void CapturarDigitacao(object sender, TextCompositionEventArgs e)
        {
            // Uppercasing lets "devsql" typed in any case match.
            _teclasDigitadas += e.Text.ToUpper();

            // Mantém apenas os últimos 20 caracteres digitados para economizar memória
            if (_teclasDigitadas.Length > 20)
            {
                // Keeps the last 20 characters, which still covers the 6-character sequence.
                _teclasDigitadas = _teclasDigitadas.Substring(_teclasDigitadas.Length - 20);
            }

            // Se os últimos caracteres forem a senha, alterna o modo!
            if (_teclasDigitadas.EndsWith(SENHA_SECRETA))
            {
                // If the DataContext is not a CadastroViewModel, the buffer is still cleared but
                // nothing toggles.
                if (this.DataContext is ViewModels.CadastroViewModel vm)
                {
                    vm.IsModoDesenvolvedor = !vm.IsModoDesenvolvedor;

                    if (vm.IsModoDesenvolvedor)
                    {
                        Services.UI.NotificationService.ShowSuccess("Modo Desenvolvedor Ativado!");
                    }
                }

                // Limpa para não ativar e desativar sem querer em seguida
                _teclasDigitadas = "";
            }
        }
    }
}
