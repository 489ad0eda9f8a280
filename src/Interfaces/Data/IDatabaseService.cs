using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Coletor_Galdelia.Interfaces.Data
{
    /// <summary>
    /// Contrato comum dos bancos de dados (local e remoto): consultas e comandos com parâmetros.
    /// </summary>
    public interface IDatabaseService
    {
        Task<DataTable> ObterDataTableAsync(string sql, Dictionary<string, object>? parametros = null);
        Task<int> ExecutarComandoAsync(string sql, Dictionary<string, object>? parametros = null);
    }
}
