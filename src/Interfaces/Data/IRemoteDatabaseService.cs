using System.Collections.Generic;
using System.Threading.Tasks;

namespace Coletor_Galdelia.Interfaces.Data
{
    /// <summary>
    /// Banco remoto da empresa (MySQL ou API central) onde rodam as ações das operações.
    /// </summary>
    public interface IRemoteDatabaseService : IDatabaseService
    {
        Task<List<string>> ObterColunasDaConsultaAsync(string sqlConsulta);
    }
}
