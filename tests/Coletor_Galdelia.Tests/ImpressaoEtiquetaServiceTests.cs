using System.Data;
using System.Text;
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

        [Fact]
        public async Task ImprimeAsEtiquetasNumDocumentoUtf8()
        {
            Spooler.Instalar("Zebra");
            string pasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Layouts");
            Directory.CreateDirectory(pasta);
            File.WriteAllText(Path.Combine(pasta, "gondola.txt"), "^XA^FD{DESCRICAO}^FS^FD{preco}^FS^XZ");
            var dados = new DataTable();
            dados.Columns.Add("descricao");
            dados.Columns.Add("preco");
            dados.Rows.Add("CAMISETA ÁGUA\nAZUL", "10,00");
            dados.Rows.Add("BONÉ", "$1");
            var servico = new ImpressaoEtiquetaService();

            var (sucesso, mensagem) = await servico.MontarEImprimirEtiquetaAsync(Path.Combine("Layouts", "gondola.json"), dados, "", "Zebra");
            Assert.True(sucesso);
            Assert.Equal("Foram impressas 2 etiquetas com sucesso!", mensagem);
            string esperado = "^XA^FDCAMISETA ÁGUA\\&AZUL^FS^FD10,00^FS^XZ" + Environment.NewLine + "^XA^FDBONÉ^FS^FD$1^FS^XZ" + Environment.NewLine;
            Assert.Equal(Encoding.UTF8.GetBytes(esperado), Spooler.DocumentoUnico("Zebra"));

            var (semImpressora, mensagemSemImpressora) = await servico.MontarEImprimirEtiquetaAsync(Path.Combine("Layouts", "gondola.json"), dados, "", "Argox");
            Assert.False(semImpressora);
            Assert.Equal("Falha na porta RAW. Verifique se a impressora está ligada ou o nome está correto.", mensagemSemImpressora);
        }
    }
}
