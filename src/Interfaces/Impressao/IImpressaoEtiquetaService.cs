using System.Data;
using System.Threading.Tasks;

namespace Coletor_Galdelia.Interfaces.Impressao
{
    public interface IImpressaoEtiquetaService
    {
        Task<(bool Sucesso, string Mensagem)> MontarEImprimirEtiquetaAsync(string caminhoLayout, DataTable dados, string nomeDataSet, string nomeImpressora);
    }
}
