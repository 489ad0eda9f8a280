/*
 * Async contract for listing every OperacaoDTO, saving one, and deleting one by integer id; save
 * and delete return a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Coletor_Galdelia.Models.Operacao;

namespace Coletor_Galdelia.Interfaces.Data
{
    public interface IOperacaoService
    {
        Task<List<OperacaoDTO>> ObterTodasOperacoesAsync();
        Task<bool> SalvarOperacaoCompletaAsync(OperacaoDTO operacao);
        Task<bool> ExcluirOperacaoAsync(int operacaoId);
    }
}
