using System.Collections.ObjectModel;
using Coletor_Galdelia.Models.Editor.Zpl;

namespace Coletor_Galdelia.Interfaces.Editor
{
    public interface IAcoesEditorService
    {
        void ReplicarColunas(ObservableCollection<ZplElemento> elementos, int numeroColunas, double larguraCanvas, double gapMedida, double margemEsquerda, double margemDireita, double multiplicadorDots);
    }
}
