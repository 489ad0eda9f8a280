/*
 * Separates fast scanner input from human typing in the barcode box. Each text input counts a
 * burst of characters arriving at most 60 ms apart. When Enter follows within 60 ms of a burst of
 * more than two characters and the view model's IsLeituraInstantanea is false, the Enter key is
 * swallowed. Focus is also kept on the barcode box when the view loads and when the grid is
 * clicked.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Coletor_Galdelia.ViewModels;

namespace Coletor_Galdelia.Views
{
    public partial class OperacoesView : UserControl
    {
        /// <summary>
        /// Shared state between the two preview handlers: time of the last character and length of
        /// the current fast burst.
        /// </summary>
        private DateTime _lastKeystrokeTime = DateTime.MinValue;
        private int _burstCount = 0;

        public OperacoesView()
        {
            InitializeComponent();

            this.Loaded += (s, e) => txtCodigoBarras.Focus();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            txtCodigoBarras.Focus();

            if (!string.IsNullOrEmpty(txtCodigoBarras.Text))
            {
                // Puts the caret at the end so a new read is appended after the existing text.
                txtCodigoBarras.CaretIndex = txtCodigoBarras.Text.Length;
            }
        }

        // 1. OUVINTE ATÔMICO: Registra a digitação a nível de InputMethod (detecta leitor de barras 100%, ignora humanos)
        private void TxtCodigo_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            DateTime agora = DateTime.Now;
            // A gap over 60 ms starts a new burst: a person typing 200 ms apart stays at 1, while
            // a scanner sending 10 characters 5 ms apart reaches 10.
            if ((agora - _lastKeystrokeTime).TotalMilliseconds > 60)
            {
                _burstCount = 1;
            }
            else
            {
                _burstCount++;
            }
            _lastKeystrokeTime = agora;
        }

        // 2. BLOQUEIO SEGURO:
        private void TxtCodigo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (this.DataContext is OperacoesViewModel vm)
                {
                    // For example, Enter 5 ms after a 10-character burst is marked handled when
                    // IsLeituraInstantanea is false, and the counter resets for the next read.
                    if ((DateTime.Now - _lastKeystrokeTime).TotalMilliseconds < 60 && _burstCount > 2)
                    {
                        if (!vm.IsLeituraInstantanea)
                        {
                            e.Handled = true;
                            _burstCount = 0;
                        }
                    }
                }
            }
        }
    }
}
