using Coletor_Galdelia.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Coletor_Galdelia.Tests
{
    public class ConfiguracoesViewModelTests
    {
        [Fact]
        public async Task CarregaImpressorasEModosSalvos()
        {
            var db = BancoLocal.Novo();
            await db.Configurar("ImpressoraPadrao", "Argox");
            await db.Configurar("ModoExibicao", "Janela");
            await db.Configurar("ModoLogin", "Automatico");
            await db.Configurar("LeituraInstantanea", "False");
            Spooler.Instalar("Zebra", "Argox");
            using var provider = InicioTests.ServicosDoApp();

            var vm = provider.GetRequiredService<ConfiguracoesViewModel>();
            await BancoLocal.Esperar(() => vm.IsLeituraConfirmacao);
            Assert.Equal(new[] { "Argox", "Zebra" }, vm.ListaImpressoras.Order());
            Assert.Equal("Argox", vm.ImpressoraConfigurada);
            Assert.True(vm.IsModoJanela);
            Assert.False(vm.IsModoMaximizada);
            Assert.True(vm.IsLoginAutomatico);
            Assert.False(vm.IsLoginPadrao);

            // A impressora salva que não está mais instalada não é selecionada
            Spooler.Instalar("Zebra");
            var semSalva = provider.GetRequiredService<ConfiguracoesViewModel>();
            await BancoLocal.Esperar(() => semSalva.IsLeituraConfirmacao);
            Assert.Equal("Zebra", Assert.Single(semSalva.ListaImpressoras));
            Assert.Equal("", semSalva.ImpressoraConfigurada);
        }
    }
}
