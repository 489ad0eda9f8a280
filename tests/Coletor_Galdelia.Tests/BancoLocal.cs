using Coletor_Galdelia.Helpers.Data;
using Coletor_Galdelia.Services.Data;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Coletor_Galdelia.Tests
{
    // Banco local limpo (coletor.db na pasta dos testes), criado como a MainWindow cria.
    internal static class BancoLocal
    {
        public static SQLiteDatabaseService Novo()
        {
            if (File.Exists(DatabaseConfig.DatabasePath)) File.Delete(DatabaseConfig.DatabasePath);
            DatabaseConfig.InicializarBancoDeDados();
            return new SQLiteDatabaseService();
        }

        public static Task Configurar(this SQLiteDatabaseService db, string chave, string valor) =>
            db.ExecutarComandoAsync("INSERT INTO Configuracoes (Chave, Valor) VALUES (@chave, @valor) ON CONFLICT(Chave) DO UPDATE SET Valor = @valor;",
                new Dictionary<string, object> { { "@chave", chave }, { "@valor", valor } });
    }
}
