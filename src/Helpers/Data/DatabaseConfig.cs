using System;
using System.Data.SQLite;
using System.IO;

namespace Coletor_Galdelia.Helpers.Data
{
    /// <summary>
    /// Local SQLite file (coletor.db beside the program) and the schema the app reads.
    /// </summary>
    public static class DatabaseConfig
    {
        public static string DatabasePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "coletor.db");

        // Foreign Keys ligado para que as ações saiam junto com a operação excluída
        public static string ConnectionString => $"Data Source={DatabasePath};Foreign Keys=True;";

        /// <summary>
        /// Creates the file and every missing table; existing tables and rows are kept.
        /// </summary>
        public static void InicializarBancoDeDados()
        {
            string sql = @"
                CREATE TABLE IF NOT EXISTS Configuracoes (
                    Chave TEXT NOT NULL UNIQUE,
                    Valor TEXT
                );
                CREATE TABLE IF NOT EXISTS Layouts (
                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                    Acao TEXT NOT NULL,
                    Caminho TEXT NOT NULL
                );
                CREATE TABLE IF NOT EXISTS Operacoes (
                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                    Nome TEXT NOT NULL,
                    LayoutId INTEGER
                );
                CREATE TABLE IF NOT EXISTS AcoesOperacao (
                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                    OperacaoId INTEGER NOT NULL REFERENCES Operacoes(Id) ON DELETE CASCADE,
                    Ordem INTEGER NOT NULL,
                    Tipo TEXT NOT NULL,
                    Nome TEXT,
                    QuerySql TEXT
                );";

            using (var conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
