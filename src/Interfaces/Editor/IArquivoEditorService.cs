using System.Collections.Generic;
using System.Threading.Tasks;
using Coletor_Galdelia.Models.Editor;

namespace Coletor_Galdelia.Interfaces.Editor
{
    public interface IArquivoEditorService
    {
        Task<int> SalvarProjetoCompletoAsync(ProjetoEtiquetaDTO projeto, string nomeLayout);
        Task<List<LayoutDTO>> ObterLayoutsSalvosAsync();
        Task<ProjetoEtiquetaDTO?> AbrirProjetoAsync(string caminhoRelativo);
        Task<bool> ExcluirLayoutAsync(LayoutDTO layout);
    }
}
