using System.Collections.Generic;
using System.Threading.Tasks;

namespace Coletor_Galdelia.Interfaces.Data
{
    /// <summary>
    /// Banco local (SQLite) com as configurações, operações e layouts.
    /// </summary>
    public interface ILocalDatabaseService : IDatabaseService
    {
        Task<List<string>> ObterColunasDaTabelaAsync(string nomeTabela);
    }
}
