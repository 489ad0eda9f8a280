using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;
using System.Threading.Tasks;
using Coletor_Galdelia.Helpers.Data;
using Coletor_Galdelia.Interfaces.Data;

namespace Coletor_Galdelia.Services.Data
{
    public class SQLiteDatabaseService : ILocalDatabaseService
    {
        public async Task<DataTable> ObterDataTableAsync(string sql, Dictionary<string, object>? parametros = null)
        {
            using (var conn = new SQLiteConnection(DatabaseConfig.ConnectionString))
            {
                await conn.OpenAsync();
                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    if (parametros != null)
                    {
                        // Each key goes to AddWithValue as given, so keys must match the parameter
                        // names written in the SQL; a null map runs the SQL with nothing bound.
                        foreach (var p in parametros) cmd.Parameters.AddWithValue(p.Key, p.Value);
                    }

                    var dt = new DataTable();
                    // Leitura assíncrona do reader, carga síncrona no DataTable
                    using (var reader = await cmd.ExecuteReaderAsync())
                    {
                        // Load pulls every row synchronously before the reader and connection are
                        // disposed, so the returned table stays usable after the connection
                        // closes.
                        dt.Load(reader);
                    }
                    return dt;
                }
            }
        }

        public async Task<int> ExecutarComandoAsync(string sql, Dictionary<string, object>? parametros = null)
        {
            using (var conn = new SQLiteConnection(DatabaseConfig.ConnectionString))
            {
                await conn.OpenAsync();
                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    if (parametros != null)
                    {
                        foreach (var p in parametros) cmd.Parameters.AddWithValue(p.Key, p.Value);
                    }
                    return await cmd.ExecuteNonQueryAsync();
                }
            }
        }

        public async Task<List<string>> ObterColunasDaTabelaAsync(string nomeTabela)
        {
            var colunas = new List<string>();
            // SQLite cannot bind a table name as a parameter, so the name is quoted as an
            // identifier with inner double quotes doubled, e.g. my"tab becomes "my""tab"; a null
            // name becomes an empty string.
            string nomeSeguro = (nomeTabela ?? string.Empty).Replace("\"", "\"\"");
            string sql = $"PRAGMA table_info(\"{nomeSeguro}\")";
            using (var conn = new SQLiteConnection(DatabaseConfig.ConnectionString))
            {
                await conn.OpenAsync();
                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    using (var reader = await cmd.ExecuteReaderAsync())
                    {
                        // An unknown table yields no rows, so the method then returns an empty
                        // list.
                        while (await reader.ReadAsync())
                        {
                            // O nome da coluna fica na segunda posição (indice 1) no retorno do PRAGMA table_info
                            colunas.Add(reader["name"].ToString()!);
                        }
                    }
                }
            }
            return colunas;
        }
    }
}
