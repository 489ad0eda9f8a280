using Coletor_Galdelia.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Coletor_Galdelia.Tests
{
    public class EditorEtiquetaViewModelTests
    {
        [Fact]
        public void AdicionaMoveConverteDivideEPreencheProdutoTeste()
        {
            BancoLocal.Novo();
            using var provider = InicioTests.ServicosDoApp();
            var editor = provider.GetRequiredService<EditorEtiquetaViewModel>();

            // 104 mm, margens e gap de 2 mm, 2 colunas: uma divisória em 408 pontos
            Assert.Equal(new[] { 408.0 }, editor.LinhasDivisorias);

            // Texto novo 10 pontos dentro das margens (2 mm = 16 pontos)
            editor.AdicionarPresetCommand.Execute("DESCRICAO");
            var texto = editor.ElementoSelecionado!;
            Assert.Equal((26.0, 26.0), (texto.X, texto.Y));
            Assert.Equal("{DESCRICAO}", texto.Valor);

            editor.MoverElementoCommand.Execute("Up");
            editor.MoverElementoCommand.Execute("ShiftRight");
            Assert.Equal((36.0, 25.0), (texto.X, texto.Y));

            editor.UnidadeSelecionada = "cm";
            Assert.Equal((10.4, 0.2), (editor.LarguraMedida, editor.MargemEsquerda));
            Assert.Equal(832.0, editor.LarguraCanvas, 6);
            editor.UnidadeSelecionada = "mm";
            Assert.Equal((104.0, 30.0, 2.0, 2.0), (editor.LarguraMedida, editor.AlturaMedida, editor.GapMedida, editor.MargemTopo));

            editor.AdicionarTextoCommand.Execute(null);
            editor.ElementoSelecionado!.Valor = "Cód. {CODIGO}";
            editor.ProdutoTesteCommand.Execute(null);
            Assert.Equal("PRODUTO TESTE MASTER", texto.Valor);
            Assert.Equal("Cód. 7891234567890", editor.ElementoSelecionado.Valor);
        }
    }
}
