using System.Data;
using Coletor_Galdelia.Models.Operacao;
using Coletor_Galdelia.Services.Data;
using Coletor_Galdelia.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Coletor_Galdelia.Tests
{
    // Servidor remoto: MariaDB e o substituto da API (stubs/), iniciados pelo .ci/run nesta máquina.
    public class RemotoTests
    {
        private const string ApiLocal = "http://127.0.0.1:5080";

        private static async Task<SQLiteDatabaseService> Preparar()
        {
            var db = BancoLocal.Novo();
            await db.Configurar("RPO", "loja1");
            MySqlDatabaseService.Servidor = "127.0.0.1";
            ApiService.BaseUrl = ApiLocal;
            ApiService.Logout();
            return db;
        }

        [Fact]
        public async Task BipagemConsultaEAlteraNoMySql()
        {
            await Preparar();
            var router = new RemoteDataRouterService();
            var parametros = new Dictionary<string, object> { { "@codigoBipado", "7891234567892" } };

            var antes = await router.ObterDataTableAsync("SELECT * FROM produtos WHERE ean = @codigoBipado", parametros);
            var linha = Assert.Single(antes.AsEnumerable());
            Assert.Equal("MEIA ESPORTIVA", linha["descricao"]);

            Assert.Equal(1, await router.ExecutarComandoAsync("UPDATE produtos SET preco = preco + 1 WHERE ean = @codigoBipado", parametros));
            var depois = await router.ObterDataTableAsync("SELECT * FROM produtos WHERE ean = @codigoBipado", parametros);
            Assert.Equal((decimal)linha["preco"] + 1, depois.Rows[0]["preco"]);
        }

        [Fact]
        public async Task LoginPelaApi()
        {
            await Preparar();
            try
            {
                var (ok, _) = await ApiService.LoginAsync("loja1", "11122233344", "senha123");
                Assert.True(ok);
                Assert.Equal(10, ApiService.Usuario!.Id);
                Assert.Equal("Operador Um", ApiService.Usuario.Nome);
                ApiService.Logout();

                var (okErrada, mensagem) = await ApiService.LoginAsync("loja1", "11122233344", "errada");
                Assert.False(okErrada);
                Assert.Equal("CPF ou Senha incorretos.", mensagem);

                ApiService.BaseUrl = "http://127.0.0.1:1";
                var (okSemServidor, semConexao) = await ApiService.LoginAsync("loja1", "11122233344", "senha123");
                Assert.False(okSemServidor);
                Assert.StartsWith("Sem conexão com o servidor", semConexao);
            }
            finally
            {
                ApiService.Logout();
                ApiService.BaseUrl = ApiLocal;
            }
        }

        [Fact]
        public async Task RoteadorUsaApiParaConsultaSimplesEMySqlParaJoin()
        {
            await Preparar();
            try
            {
                Assert.True((await ApiService.LoginAsync("loja1", "11122233344", "senha123")).ok);
                var router = new RemoteDataRouterService();
                var parametros = new Dictionary<string, object> { { "@codigoBipado", "7891234567890" } };

                var pelaApi = await router.ObterDataTableAsync("SELECT * FROM produtos WHERE ean = @codigoBipado", parametros);
                var peloMySql = await router.ObterDataTableAsync("SELECT p.* FROM produtos p JOIN produtos q ON q.id = p.id WHERE p.ean = @codigoBipado", parametros);

                // A API devolve colunas sem tipo (object); o MySQL, colunas tipadas
                Assert.Equal(typeof(object), pelaApi.Columns["ean"]!.DataType);
                Assert.Equal(typeof(string), peloMySql.Columns["ean"]!.DataType);
                Assert.Equal(peloMySql.Columns.Cast<DataColumn>().Select(c => c.ColumnName),
                             pelaApi.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(peloMySql.Rows[0].ItemArray.Select(v => v!.ToString()), Assert.Single(pelaApi.AsEnumerable()).ItemArray.Select(v => v!.ToString()));
            }
            finally
            {
                ApiService.Logout();
            }
        }

        [Fact]
        public async Task BuscaPorTermoPaginadaEPorLoteDeIds()
        {
            await Preparar();
            try
            {
                Assert.True((await ApiService.LoginAsync("loja1", "11122233344", "senha123")).ok);
                static string Ids(DataTable dt) => string.Join(",", dt.AsEnumerable().Select(l => l["id"].ToString()));

                Assert.Equal("1,2", Ids(await ApiService.BuscarProdutosAsync("CA")));
                Assert.Equal("2", Ids(await ApiService.BuscarProdutosAsync("CA", pagina: 2, porPagina: 1)));
                Assert.Equal("1,3", Ids(await ApiService.ObterProdutosPorIdsAsync(new[] { 3, 1 })));
                Assert.Equal(0, (await ApiService.BuscarProdutosAsync("inexistente")).Rows.Count);
            }
            finally
            {
                ApiService.Logout();
            }
        }

        [Fact]
        public async Task EditorCarregaColunasDoServidorEDaOperacaoVinculada()
        {
            var db = await Preparar();
            await new OperacaoService(db).SalvarOperacaoCompletaAsync(new OperacaoDTO
            {
                Nome = "Preço",
                Acoes = { new AcaoOperacaoDTO { Tipo = "QUERY", QuerySql = "SELECT ean, descricao, preco FROM produtos WHERE ean = @codigoBipado" } }
            });
            using var provider = InicioTests.ServicosDoApp();
            var editor = provider.GetRequiredService<EditorEtiquetaViewModel>();

            // Sem operação vinculada: as colunas da tabela de produtos
            await BancoLocal.Esperar(() => string.Join(",", editor.ColunasDisponiveis.ToArray()) == "id,ean,sku,referencia_nota,descricao,preco");
            await BancoLocal.Esperar(() => editor.ListaOperacoesDisponiveis.Count == 1);

            editor.OperacaoVinculada = editor.ListaOperacoesDisponiveis[0];
            await BancoLocal.Esperar(() => string.Join(",", editor.ColunasDisponiveis.ToArray()) == "ean,descricao,preco");
        }
    }
}
