/*
 * Opens the application's modal windows. Each window is resolved from the DI container on every
 * call and shown with ShowDialog, which blocks until it closes. The two dialogs that return a
 * value give it only when the dialog result is true, so a cancelled or unset result becomes null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Coletor_Galdelia.Interfaces.UI;
using Coletor_Galdelia.Models.Editor;
using Coletor_Galdelia.Views; 

namespace Coletor_Galdelia.Services.UI
{
    public class DialogService : IDialogService
    {
        private readonly IServiceProvider _serviceProvider;

        public DialogService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public void MostrarEditorLayout()
        {
            // Solicita o Editor através do Injetor de Dependências (DI)
            var editorView = _serviceProvider.GetRequiredService<EditorEtiquetaView>();
            editorView.ShowDialog();
        }

        public string? PedirNomeLayout()
        {
            var inputDialog = _serviceProvider.GetRequiredService<InputDialogWindow>();
            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a cancel.
            if (inputDialog.ShowDialog() == true)
            {
                return inputDialog.InputText;
            }
            return null;
        }

        public LayoutDTO? SelecionarLayout(List<LayoutDTO> layouts)
        {
            var selecaoWindow = _serviceProvider.GetRequiredService<SelecaoLayoutWindow>();
            // The list must be loaded before ShowDialog, because control does not come back here
            // until the window closes.
            selecaoWindow.CarregarLayouts(layouts);
            if (selecaoWindow.ShowDialog() == true)
            {
                return selecaoWindow.LayoutSelecionado;
            }
            return null;
        }
    }
}
