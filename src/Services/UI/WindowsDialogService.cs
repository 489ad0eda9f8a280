/*
 * Opens application dialogs by resolving each window from the dependency-injection container and
 * showing it modally. When asking for a name or a layout, the window's value is returned only when
 * ShowDialog yields true. If the dialog is cancelled or closed, the result is null.
 */
using System;
using System.Collections.Generic;
using Coletor_Galdelia.Helpers.UI;
using Coletor_Galdelia.Interfaces.UI;
using Coletor_Galdelia.Models.Editor;
using Coletor_Galdelia.Views;
using Microsoft.Extensions.DependencyInjection;

namespace Coletor_Galdelia.Services.UI
{
    public class WindowsDialogService : IDialogService
    {
        private readonly IServiceProvider _serviceProvider;

        public WindowsDialogService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public void MostrarEditorLayout()
        {
            var editor = _serviceProvider.GetRequiredService<EditorEtiquetaView>();
            DialogHelper.ShowDialogWithBackdrop(editor);
        }

        public string? PedirNomeLayout()
        {
            var janela = _serviceProvider.GetRequiredService<InputDialogWindow>();
            return janela.ShowDialog() == true ? janela.InputText : null;
        }

        public LayoutDTO? SelecionarLayout(List<LayoutDTO> layouts)
        {
            var janela = _serviceProvider.GetRequiredService<SelecaoLayoutWindow>();
            // The layouts must be loaded before ShowDialog, because ShowDialog blocks until the
            // window closes.
            janela.CarregarLayouts(layouts);
            return janela.ShowDialog() == true ? janela.LayoutSelecionado : null;
        }
    }
}
