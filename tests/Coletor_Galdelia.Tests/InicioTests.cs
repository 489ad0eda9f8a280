using Coletor_Galdelia.Extensions;
using Coletor_Galdelia.Interfaces.Data;
using Coletor_Galdelia.Interfaces.Editor;
using Coletor_Galdelia.Interfaces.Impressao;
using Coletor_Galdelia.Interfaces.UI;
using Coletor_Galdelia.Services.Data;
using Coletor_Galdelia.Services.UI;
using Coletor_Galdelia.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Coletor_Galdelia.Tests
{
    public class InicioTests
    {
        // Os serviços como App.OnStartup os monta depois da verificação do launcher
        // (as janelas registradas ali não se constroem no Linux e ficam de fora).
        internal static ServiceProvider ServicosDoApp()
        {
            MySqlDatabaseService.Servidor = "127.0.0.1";
            var services = new ServiceCollection();
            services.AddSingleton<IDialogService, WindowsDialogService>();
            services.AddTransient<ConfiguracoesViewModel>();
            services.AddSingleton<ILocalDatabaseService, SQLiteDatabaseService>();
            services.AddSingleton<IRemoteDatabaseService, RemoteDataRouterService>();
            services.AddMainModule();
            services.AddOperacoesModule();
            services.AddEditorModule();
            return services.BuildServiceProvider();
        }

        [Fact]
        public void ServicosResolvemComoNoApp()
        {
            BancoLocal.Novo();
            using var provider = ServicosDoApp();

            var main = provider.GetRequiredService<MainViewModel>();
            Assert.IsType<OperacoesViewModel>(main.CurrentViewModel);
            Assert.IsType<LoginViewModel>(Assert.Single(main.ModalDialogs));

            // O login não fecha com Esc
            main.FecharModalCommand.Execute(null);
            Assert.IsType<LoginViewModel>(Assert.Single(main.ModalDialogs));

            main.ShowCadastrosCommand.Execute(null);
            Assert.IsType<CadastroViewModel>(main.CurrentViewModel);

            Assert.IsType<OperacaoService>(provider.GetRequiredService<IOperacaoService>());
            Assert.IsType<MySqlDatabaseService>(provider.GetRequiredService<IDatabaseService>());
            Assert.NotNull(provider.GetRequiredService<IImpressaoEtiquetaService>());
            Assert.NotNull(provider.GetRequiredService<IImpressaoConecteService>());
            Assert.NotNull(provider.GetRequiredService<IImpressaoDimenssaoService>());
            Assert.NotNull(provider.GetRequiredService<IAcaoLayoutService>());
            Assert.NotNull(provider.GetRequiredService<IArquivoEditorService>());
            Assert.NotNull(provider.GetRequiredService<IAcoesEditorService>());
            Assert.NotNull(provider.GetRequiredService<EditorEtiquetaViewModel>());
        }
    }
}
