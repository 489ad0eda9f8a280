using Coletor_Galdelia.Interfaces.Data;
using Microsoft.Extensions.DependencyInjection;

namespace Coletor_Galdelia.Services.Data
{
    public static class DataServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the data module's services into the given collection and returns it so calls
        /// can be chained.
        /// </summary>
        public static IServiceCollection AddDataModule(this IServiceCollection services)
        {
            // One shared instance for the whole app lifetime, unlike the transient operation
            // service below.
            services.AddSingleton<IDatabaseService, MySqlDatabaseService>();

            // Registro do serviço de operações
            // Usamos Transient para que cada uso tenha acesso ao banco conforme necessário
            services.AddTransient<IOperacaoService, OperacaoService>();

            return services;
        }
    }
}
