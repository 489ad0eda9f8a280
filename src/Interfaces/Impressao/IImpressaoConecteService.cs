using System.Threading.Tasks;
using FastReport;

namespace Coletor_Galdelia.Interfaces.Impressao
{
    public interface IImpressaoConecteService
    {
        bool VerificarSeImpressoraExiste(string nomeImpressora);
        Task<(bool Sucesso, string Mensagem)> EnviarFastReportParaSpoolerAsync(Report relatorio, string nomeImpressora);
        Task<(bool Sucesso, string Mensagem)> EnviarComandoRawAsync(string nomeImpressora, string comandoNativo);
    }
}
