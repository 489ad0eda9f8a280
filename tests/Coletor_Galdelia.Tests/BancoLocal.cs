using Coletor_Galdelia.Helpers.Data;
using Coletor_Galdelia.Services.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Coletor_Galdelia.Tests
{
    // Banco local (coletor.db na pasta dos testes) criado como a MainWindow cria, e esvaziado.
    internal static class BancoLocal
    {
        public static SQLiteDatabaseService Novo()
        {
            DatabaseConfig.InicializarBancoDeDados();
            var db = new SQLiteDatabaseService();
            foreach (var tabela in new[] { "AcoesOperacao", "Operacoes", "Layouts", "Configuracoes" })
                db.ExecutarComandoAsync($"DELETE FROM {tabela}").Wait();
            return db;
        }

        public static Task Configurar(this SQLiteDatabaseService db, string chave, string valor) =>
            db.ExecutarComandoAsync("INSERT INTO Configuracoes (Chave, Valor) VALUES (@chave, @valor) ON CONFLICT(Chave) DO UPDATE SET Valor = @valor;",
                new Dictionary<string, object> { { "@chave", chave }, { "@valor", valor } });

        // Espera as cargas assíncronas (async void) dos view models
        public static async Task Esperar(Func<bool> condicao)
        {
            for (int i = 0; i < 100 && !condicao(); i++) await Task.Delay(50);
            Assert.True(condicao());
        }
    }
}
