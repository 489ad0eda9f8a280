using Coletor_Galdelia.Interfaces.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Coletor_Galdelia.Services.Data
{
    // Roteador de consultas de produto:
    //  - Banco remoto direto (MySQL) quando o .exe roda na rede da empresa.
    //  - API central (HTTPS) quando o .exe roda pela internet, reconhecendo as
    //    consultas simples e equivalentes do app por identificador.
    // Se a API falhar (rede caiu, erro inesperado), volta para o MySQL.
    public class RemoteDataRouterService : IRemoteDatabaseService
    {
        /// <summary>
        /// Every call that does not go through the API lands on this MySQL service.
        /// </summary>
        private readonly MySqlDatabaseService _mysql;

        public RemoteDataRouterService()
        {
            _mysql = new MySqlDatabaseService();
        }

        public async Task<DataTable> ObterDataTableAsync(string sql, Dictionary<string, object>? parametros = null)
        {
            // Without a signed-in API session, or with ForcarLegado set, every query goes straight
            // to MySQL.
            if (PodeUsarApi())
            {
                var chaveConsulta = ExtrairConsultaProduto(sql, parametros);
                if (chaveConsulta != null)
                {
                    try
                    {
                        var resultado = await ConsultarProdutoNaApi(chaveConsulta.Value.Coluna, chaveConsulta.Value.Valor);
                        // A null result means the column is not served by the API; an empty table
                        // is a valid "not found" and is returned as is.
                        if (resultado != null)
                        {
                            Registrar(resultado.Rows.Count > 0 ? "API" : "API (vazio)", sql);
                            return resultado;
                        }
                        Registrar("MySQL (coluna não suportada na API)", sql);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the API falls back to the same query on MySQL.
                        Registrar($"MySQL (fallback: {ex.Message})", sql);
                    }
                }
                else
                {
                    Registrar("MySQL (query não mapeada na API)", sql);
                }
            }

            return await _mysql.ObterDataTableAsync(sql, parametros);
        }

        public async Task<int> ExecutarComandoAsync(string sql, Dictionary<string, object>? parametros = null)
        {
            // Escritas continuam direto no banco remoto, por enquanto.
            Registrar("MySQL (escrita)", sql);
            // Writes never take the API route.
            return await _mysql.ExecutarComandoAsync(sql, parametros);
        }

        public Task<List<string>> ObterColunasDaConsultaAsync(string sqlConsulta)
        {
            Registrar("MySQL (schema do editor)", sqlConsulta);
            return _mysql.ObterColunasDaConsultaAsync(sqlConsulta);
        }

        private static bool PodeUsarApi() => !ForcarLegado && ApiService.EstaAutenticado;

        // Detecta o padrão "WHERE <coluna permitida> = @param" e retorna (coluna, valor) já
        // preenchido, se os parâmetros batem com o que a query espera.
        private static (string Coluna, string Valor)? ExtrairConsultaProduto(string sql, Dictionary<string, object>? parametros)
        {
            if (parametros == null || parametros.Count == 0) return null;

            // Line breaks are flattened so the patterns below can match across lines.
            var normalizado = sql.Replace("\n", " ").Replace("\r", " ").Trim();
            // Aceita apenas consultas que começam por SELECT.
            bool querySimples = Regex.IsMatch(normalizado, @"^\s*SELECT\b", RegexOptions.IgnoreCase);

            if (!querySimples) return null;
            // Only queries on the produtos table, optionally schema-qualified and backquoted,
            // qualify.
            if (!Regex.IsMatch(normalizado, @"\bFROM\s+(`?\w+`?\.)?`?produtos`?\b", RegexOptions.IgnoreCase)) return null;
            if (Regex.IsMatch(normalizado, @"\bJOIN\b", RegexOptions.IgnoreCase)) return null;

            // Takes the first WHERE equality against a parameter; e.g. "WHERE p.`ean` = @cod"
            // gives coluna "ean", param "cod".
            var match = Regex.Match(normalizado, @"\bWHERE\s+(?:`?\w+`?\.)?`?(?<coluna>\w+)`?\s*=\s*@(?<param>\w+)", RegexOptions.IgnoreCase);
            if (!match.Success) return null;

            var colunaConsulta = match.Groups["coluna"].Value.ToLowerInvariant();
            var nomeParametro = match.Groups["param"].Value;

            bool colunaPermitida = colunaConsulta is "id" or "ean" or "sku" or "referencia_nota";
            if (!colunaPermitida) return null;
            // Any AND or OR after the match makes the query not a single-key lookup, so MySQL
            // handles it.
            if (Regex.IsMatch(normalizado[(match.Index + match.Length)..], @"\b(AND|OR)\b", RegexOptions.IgnoreCase)) return null;

            foreach (var kv in parametros)
            {
                // Dictionary keys may carry or omit the leading @; names compare
                // case-insensitively.
                if (!kv.Key.TrimStart('@').Equals(nomeParametro, StringComparison.OrdinalIgnoreCase)) continue;
                var valor = kv.Value?.ToString()?.Trim();
                // A missing or blank value sends the query to MySQL instead of calling the API
                // with nothing.
                return string.IsNullOrEmpty(valor) ? null : (colunaConsulta, valor);
            }

            return null;
        }

        // id, ean e sku vão para a API; qualquer outra coluna (ex.: referencia_nota)
        // retorna null e a consulta segue pelo MySQL.
        private static async Task<DataTable?> ConsultarProdutoNaApi(string coluna, string valor)
        {
            switch (coluna)
            {
                case "id":
                    // A non-numeric id returns null, which routes the query to MySQL.
                    if (int.TryParse(valor, out var id))
                        return await ApiService.ObterProdutoPorIdAsync(id);
                    return null;
                case "ean":
                    return await ApiService.ObterProdutoPorEanAsync(valor);
                case "sku":
                    return await ApiService.ObterProdutoPorSkuAsync(valor);
                default:
                    return null;
            }
        }

        public static bool LogRotas { get; set; } = true;
        public static bool ForcarLegado { get; set; } = false;

        private static void Registrar(string rota, string sql)
        {
            if (!LogRotas) return;
            try
            {
                var resumo = sql.Replace("\n", " ").Replace("\r", " ").Trim();
                // Summaries are cut at 160 characters plus "...".
                if (resumo.Length > 160) resumo = resumo.Substring(0, 160) + "...";
                System.Diagnostics.Debug.WriteLine($"[Rota] {rota} -> {resumo}");
            }
            catch
            {
            }
        }
    }
}
