using System;
using System.Threading.Tasks;
using Coletor_Galdelia.Interfaces.Impressao;  

namespace Coletor_Galdelia.Services.Impressao
{
    public class ImpressaoDimenssaoService : IImpressaoDimenssaoService
    {
        // Dependência da Fundação: Usa o serviço de conexão crua para mandar o comando
        private readonly IImpressaoConecteService _conecteService;

        public ImpressaoDimenssaoService(IImpressaoConecteService conecteService)
        {
            _conecteService = conecteService;
        }

        /// <summary>
        /// Sends a Zebra media calibration and saves it. On success the message tells the operator
        /// that blank labels will be fed.
        /// </summary>
        public async Task<(bool Sucesso, string Mensagem)> ForcarCalibracaoZebraAsync(string nomeImpressora)
        {
            // ~JC força um "JOB com Papel" (Media Calibration), medindo o tamanho real e o offset da etiqueta na bobina.
            // ^XA^JUS^XZ salva essa configuração permanentemente na memória NVRAM da impressora.
            string comando = "~JC^XA^JUS^XZ";

            var resultado = await _conecteService.EnviarComandoRawAsync(nomeImpressora, comando);
            
            if (resultado.Sucesso)
            {
                return (true, "Comando de calibração enviado! A impressora deve ejetar 1 ou 2 etiquetas em branco agora.");
            }
            // On failure the original result from the connection service is passed through
            // unchanged.
            return resultado;
        }

        /// <summary>
        /// The values are not range-checked here; whatever the caller passes goes into ^MD and ^PR,
        /// and ^JUS saves them.
        /// </summary>
        public async Task<(bool Sucesso, string Mensagem)> AjustarTemperaturaEVelocidadeZebraAsync(string nomeImpressora, int temperatura, int velocidade)
        {
            // ^MD = Media Darkness (0 a 30)
            // ^PR = Print Rate (2 a 14)
            string comando = $"^XA^MD{temperatura}^PR{velocidade}^JUS^XZ";
            
            return await _conecteService.EnviarComandoRawAsync(nomeImpressora, comando);
        }
    }
}
