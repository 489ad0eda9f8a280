/*
 * Label editor window that receives its view model through the constructor, so it has to be
 * resolved from the container. Dragging a ZplElemento's thumb moves it in unscaled label units and
 * selects it, as does pressing on it. The zoom buttons step the shared ZoomSlider, whose value
 * also scales drag distances.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Coletor_Galdelia.Models.Editor.Zpl;
using Coletor_Galdelia.ViewModels;

namespace Coletor_Galdelia.Views
{
    public partial class EditorEtiquetaView : Window
    {
        public EditorEtiquetaView(EditorEtiquetaViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void Elemento_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (sender is System.Windows.Controls.Primitives.Thumb thumb &&
                thumb.DataContext is ZplElemento elemento)
            {
                // Screen movement is divided by the zoom: at zoom 2, a 10-pixel drag adds 5 to X.
                var escala = ZoomSlider.Value;
                elemento.X += e.HorizontalChange / escala;
                elemento.Y += e.VerticalChange / escala;

                // Selection is refreshed on every drag step, so a dragged element is always the
                // one selected.
                if (DataContext is EditorEtiquetaViewModel vm)
                    vm.ElementoSelecionado = elemento;
            }
        }

        private void Elemento_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Controls.Primitives.Thumb thumb &&
                thumb.DataContext is ZplElemento elemento)
            {
                if (DataContext is EditorEtiquetaViewModel vm)
                    vm.ElementoSelecionado = elemento;
            }
        }

        private void BtnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Steps of 0.1, only while the value is still above the slider's minimum.
            if (ZoomSlider.Value > ZoomSlider.Minimum)
                ZoomSlider.Value -= 0.1;
        }

        private void BtnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            if (ZoomSlider.Value < ZoomSlider.Maximum)
                ZoomSlider.Value += 0.1;
        }
    }
}
