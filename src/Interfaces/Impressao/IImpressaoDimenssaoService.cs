using System.Threading.Tasks;

namespace Coletor_Galdelia.Interfaces.Impressao
{
    public interface IImpressaoDimenssaoService
    {
        Task<(bool Sucesso, string Mensagem)> ForcarCalibracaoZebraAsync(string nomeImpressora);
        Task<(bool Sucesso, string Mensagem)> AjustarTemperaturaEVelocidadeZebraAsync(string nomeImpressora, int temperatura, int velocidade);
    }
}
