using System.Threading.Tasks;

namespace Coletor_Galdelia.Interfaces.Data
{
    public interface IAcaoLayoutService
    {
        Task<string?> BuscarCaminhoLayoutAsync(string nomeAcao);
    }
}
