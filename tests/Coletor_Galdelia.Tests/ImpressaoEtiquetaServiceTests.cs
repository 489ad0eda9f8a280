using System.Data;
using Coletor_Galdelia.Services.Impressao;
using Xunit;

namespace Coletor_Galdelia.Tests
{
    public class ImpressaoEtiquetaServiceTests
    {
        [Fact]
        public async Task SemModeloOuSemDadosNaoImprime()
        {
            var servico = new ImpressaoEtiquetaService();
            var dados = new DataTable();
            dados.Columns.Add("DESCRICAO");
            dados.Rows.Add("CAMISETA");

            var (semModelo, mensagemModelo) = await servico.MontarEImprimirEtiquetaAsync(Path.Combine("Layouts", "inexistente.json"), dados, "", "Zebra");
            Assert.False(semModelo);
            Assert.StartsWith("Layout ZPL não encontrado no diretório:", mensagemModelo);

            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Layouts");
            Directory.CreateDirectory(pasta);
            File.WriteAllText(Path.Combine(pasta, "preco.txt"), "^XA^FD{DESCRICAO}^FS^XZ");
            var (semDados, mensagemDados) = await servico.MontarEImprimirEtiquetaAsync(Path.Combine("Layouts", "preco.json"), new DataTable(), "", "Zebra");
            Assert.False(semDados);
            Assert.Equal("Nenhum produto foi retornado pelo servidor MySQL.", mensagemDados);
        }
    }
}
