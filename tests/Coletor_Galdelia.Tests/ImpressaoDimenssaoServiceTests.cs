using System.Text;
using Coletor_Galdelia.Interfaces.Impressao;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Coletor_Galdelia.Tests
{
    public class ImpressaoDimenssaoServiceTests
    {
        [Fact]
        public async Task CalibracaoTemperaturaEVelocidadeChegamAImpressora()
        {
            using var provider = InicioTests.ServicosDoApp();
            var servico = provider.GetRequiredService<IImpressaoDimenssaoService>();

            Spooler.Instalar("Zebra");
            var calibracao = await servico.ForcarCalibracaoZebraAsync("Zebra");
            Assert.True(calibracao.Sucesso);
            Assert.Equal("Comando de calibração enviado! A impressora deve ejetar 1 ou 2 etiquetas em branco agora.", calibracao.Mensagem);
            Assert.Equal("~JC^XA^JUS^XZ", Encoding.UTF8.GetString(Spooler.DocumentoUnico("Zebra")));

            Spooler.Instalar("Zebra");
            var ajuste = await servico.AjustarTemperaturaEVelocidadeZebraAsync("Zebra", 25, 4);
            Assert.True(ajuste.Sucesso);
            Assert.Equal("Comando enviado.", ajuste.Mensagem);
            Assert.Equal("^XA^MD25^PR4^JUS^XZ", Encoding.UTF8.GetString(Spooler.DocumentoUnico("Zebra")));

            var semImpressora = await servico.ForcarCalibracaoZebraAsync("Argox");
            Assert.False(semImpressora.Sucesso);
            Assert.Equal("A impressora 'Argox' não existe.", semImpressora.Mensagem);
        }
    }
}
