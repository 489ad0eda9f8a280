using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Coletor_Galdelia.Interfaces.Editor;
using Coletor_Galdelia.Models.Editor;

namespace Coletor_Galdelia.Views
{
    public partial class SelecaoLayoutWindow : Window
    {
        private readonly IArquivoEditorService _arquivoService;

        // =====================================================================
        // Propriedade pública acessível para a janela pai
        // =====================================================================
        public LayoutDTO? LayoutSelecionado { get; private set; }

        public SelecaoLayoutWindow(IArquivoEditorService arquivoService)
        {
            InitializeComponent();

            // Foca automaticamente na lista e seleciona o primeiro item quando abre
            this.Loaded += (s, e) => {
                if (LayoutsListBox.Items.Count > 0)
                {
                    LayoutsListBox.SelectedIndex = 0;
                    LayoutsListBox.Focus(); // Foca na lista para o Enter funcionar de primeira!
                }
            };
            _arquivoService = arquivoService;
        }

        // Popula a lista com os layouts recebidos
        public void CarregarLayouts(List<LayoutDTO> layouts)
        {
            LayoutsListBox.ItemsSource = layouts;
        }

        // ATALHO 1: Duplo clique na lista abre o layout
        private void LayoutsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking empty space leaves SelectedItem null, so nothing opens and no
            // warning is shown.
            if (LayoutsListBox.SelectedItem != null)
            {
                BtnAbrir_Click(sender, e);
            }
        }

        private void BtnAbrir_Click(object sender, RoutedEventArgs e)
        {
            if (LayoutsListBox.SelectedItem is LayoutDTO selecionado)
            {
                LayoutSelecionado = selecionado;
                // Setting DialogResult already closes a window opened with ShowDialog;
                // LayoutSelecionado must be set first so the caller can read it.
                this.DialogResult = true; // Fecha a janela retornando "Verdadeiro"
                this.Close();
            }
            else
            {
                MessageBox.Show("Selecione um layout primeiro!");
            }
        }

        private void BtnCancelar_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false; // Fecha a janela retornando "Falso" (cancelou)
            this.Close();
        }

        private async void BtnExcluir_Click(object sender, RoutedEventArgs e)
        {
            // The layout to delete comes from the clicked button's Tag, not from the list
            // selection.
            if (sender is Button btn && btn.Tag is LayoutDTO layoutParaExcluir)
            {
                var resultado = MessageBox.Show($"Deseja excluir o layout '{layoutParaExcluir.Acao}'?",
                                                "Confirmação",
                                                MessageBoxButton.YesNo);

                if (resultado == MessageBoxResult.Yes)
                {
                    // Chama o service que deleta do banco SQLite
                    await _arquivoService.ExcluirLayoutAsync(layoutParaExcluir);

                    // Recarrega a lista para o item sumir da tela na hora
                    var atualizados = await _arquivoService.ObterLayoutsSalvosAsync();
                    // The list is reloaded from the service rather than removing the item locally,
                    // so it matches what is stored.
                    LayoutsListBox.ItemsSource = atualizados;
                }
            }
        }
    }
}
