using System.Collections.Generic;
using Coletor_Galdelia.Models.Editor;

namespace Coletor_Galdelia.Interfaces.UI
{
    public interface IDialogService
    {
        void MostrarEditorLayout();
        string? PedirNomeLayout();
        LayoutDTO? SelecionarLayout(List<LayoutDTO> layouts);
    }
}
