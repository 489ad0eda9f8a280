using Coletor_Galdelia.Interfaces.Data;
using Coletor_Galdelia.Interfaces.Editor;
using Coletor_Galdelia.Interfaces.Impressao;
using Coletor_Galdelia.Services.Data;
using Coletor_Galdelia.Services.Editor;
using Coletor_Galdelia.Services.Impressao;
using Coletor_Galdelia.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace Coletor_Galdelia.Extensions
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Janela principal: um único MainViewModel para a vida do app.
        /// </summary>
        public static IServiceCollection AddMainModule(this IServiceCollection services)
        {
            services.AddSingleton<MainViewModel>();
            return services;
        }

        /// <summary>
        /// Operações e cadastro (transient: o MainViewModel pede uma tela nova a cada troca),
        /// dados das operações e impressão.
        /// </summary>
        public static IServiceCollection AddOperacoesModule(this IServiceCollection services)
        {
            services.AddTransient<OperacoesViewModel>();
            services.AddTransient<CadastroViewModel>();

            services.AddDataModule();

            services.AddSingleton<IImpressaoEtiquetaService, ImpressaoEtiquetaService>();
            services.AddSingleton<IImpressaoConecteService, ImpressaoConecteService>();
            services.AddSingleton<IImpressaoDimenssaoService, ImpressaoDimenssaoService>();
            services.AddSingleton<IAcaoLayoutService, AcaoLayoutService>();

            return services;
        }

        /// <summary>
        /// Editor de etiquetas: view model e serviços de arquivo e de ações.
        /// </summary>
        public static IServiceCollection AddEditorModule(this IServiceCollection services)
        {
            services.AddTransient<EditorEtiquetaViewModel>();
            services.AddSingleton<IArquivoEditorService, ArquivoEditorService>();
            services.AddSingleton<IAcoesEditorService, AcoesEditorService>();
            return services;
        }
    }
}
