using Coletor_Galdelia.Models.Operacao;
using Coletor_Galdelia.Services.Data;
using Coletor_Galdelia.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Coletor_Galdelia.Tests
{
    public class OperacaoServiceTests
    {
        private static OperacaoDTO Operacao(string nome) => new OperacaoDTO
        {
            Nome = nome,
            Acoes =
            {
                new AcaoOperacaoDTO { Nome = "Buscar", Tipo = "QUERY", QuerySql = "SELECT * FROM produtos WHERE ean = @codigoBipado" },
                new AcaoOperacaoDTO { Nome = "Marcar", Tipo = "EXECUTE", QuerySql = "UPDATE produtos SET impresso = 1 WHERE ean = @codigoBipado" },
                new AcaoOperacaoDTO { Nome = "Registrar", Tipo = "EXECUTE", QuerySql = "INSERT INTO log (ean) VALUES (@codigoBipado)" }
            }
        };

        [Fact]
        public async Task SalvarLerDuplicarEExcluirOperacao()
        {
            var db = BancoLocal.Novo();
            var servico = new OperacaoService(db);

            Assert.True(await servico.SalvarOperacaoCompletaAsync(Operacao("Etiqueta Preço")));
            var salva = Assert.Single(await servico.ObterTodasOperacoesAsync());
            Assert.True(salva.Id > 0);
            Assert.Equal(new[] { "Buscar", "Marcar", "Registrar" }, salva.Acoes.Select(a => a.Nome));
            Assert.Equal(new[] { 1, 2, 3 }, salva.Acoes.Select(a => a.Ordem));
            Assert.All(salva.Acoes, a => Assert.Equal(salva.Id, a.OperacaoId));

            Assert.False(await servico.SalvarOperacaoCompletaAsync(Operacao("Etiqueta Preço")));

            Assert.True(await servico.ExcluirOperacaoAsync(salva.Id));
            Assert.Empty(await servico.ObterTodasOperacoesAsync());
            var acoes = await db.ObterDataTableAsync("SELECT * FROM AcoesOperacao");
            Assert.Equal(0, acoes.Rows.Count);
        }

        [Fact]
        public async Task FalhaAoCarregarOperacoesApareceNoStatus()
        {
            var db = BancoLocal.Novo();
            await db.ExecutarComandoAsync("DROP TABLE AcoesOperacao; DROP TABLE Operacoes;");
            try
            {
                using var provider = InicioTests.ServicosDoApp();
                var operacoes = provider.GetRequiredService<OperacoesViewModel>();
                await BancoLocal.Esperar(() => operacoes.Status.StartsWith("Erro ao carregar as operações"));
            }
            finally
            {
                BancoLocal.Novo();
            }
        }
    }
}
