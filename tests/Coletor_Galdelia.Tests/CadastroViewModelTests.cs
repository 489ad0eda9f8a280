using Coletor_Galdelia.Services.Data;
using Coletor_Galdelia.Services.Editor;
using Coletor_Galdelia.ViewModels;
using Xunit;

namespace Coletor_Galdelia.Tests
{
    public class CadastroViewModelTests
    {
        [Fact]
        public void MoverAcaoRenumeraAOrdemPelaPosicao()
        {
            var db = BancoLocal.Novo();
            var cadastro = new CadastroViewModel(new OperacaoService(db), new ArquivoEditorService(db));

            cadastro.NovaOperacaoCommand.Execute(null);
            for (int i = 0; i < 3; i++) cadastro.AdicionarAcaoCommand.Execute(null);
            var acoes = cadastro.OperacaoSelecionada!.Acoes;
            var (primeira, segunda, terceira) = (acoes[0], acoes[1], acoes[2]);

            cadastro.MoverAcaoCimaCommand.Execute(terceira);
            Assert.Equal(new[] { primeira, terceira, segunda }, acoes);
            Assert.Equal(new[] { 1, 2, 3 }, acoes.Select(a => a.Ordem));

            // A primeira não sobe mais
            cadastro.MoverAcaoCimaCommand.Execute(primeira);
            Assert.Equal(new[] { primeira, terceira, segunda }, acoes);
            Assert.Equal(new[] { 1, 2, 3 }, acoes.Select(a => a.Ordem));
        }
    }
}
